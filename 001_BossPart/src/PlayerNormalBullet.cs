/*
 * Drives a player's normal shot from the moment it is fired until it is removed. Init forwards the
 * setup to the base class as a normal bullet, Start caches the mesh and trail materials and
 * parents the bullet under the stage, and Update fades those materials once a hit has registered.
 * Update also removes the bullet when it travels far from the main camera. On collision, the
 * active child trails are detached so they can finish fading on their own after the bullet is
 * gone.
 */
using UnityEngine;

public class PlayerNormalBullet : TargetBulletBase
{
	private void DestroyBullet()
	{
		Object.Destroy( this.gameObject );
	}
	
	//================================================================================
	//  定数・変数定義クラス
	//================================================================================
	private float alpha;
	
	private MeshRenderer	m_pMeshRenderer	= null;
	private Material		m_pMeshMt		= null;
	private TrailRenderer	m_pTrailRenderer= null;
	private Material		m_pTrailMt		= null;

	//================================================================================
	//  パブリック関数
	//================================================================================
	public void Init( int _index, GameObject[] ignore_object, int ship_id, TargetBulletBase.TARGET_COLOR target_color, int damage ) {
		// The bullet type is fixed here, so callers supply only the index, ignored objects, ship,
		// target colour and damage.
		Init( _index, AttackObject.TYPE.BULLET_NORMAL, ignore_object, ship_id, target_color, damage );

		if( this.GetComponent<Rigidbody>() != null ){
			// The tiny mass keeps this bullet from pushing the objects it hits in the physics
			// step.
			this.GetComponent<Rigidbody>().mass = 0.001f;
		}
		alpha				= 1.0f;
	}
	
	//--------------------------------------------------------------------------------
	//   初期化処理.
	//--------------------------------------------------------------------------------
	public override void Awake()
	{
		base.Awake();
		is_destroy = false;
	}
	
	//--------------------------------------------------------------------------------
	//  初期化.
	//--------------------------------------------------------------------------------
	public override void Start()
	{
		base.Start();
		m_pMeshRenderer	= gameObject.GetComponent<MeshRenderer>();
		// Renderer.material returns a per-renderer material instance, so the tint changes made in
		// Update affect only this bullet.
		m_pMeshMt		= m_pMeshRenderer.material;
		
		m_pTrailRenderer= gameObject.GetComponent<TrailRenderer>();
		m_pTrailMt		= m_pTrailRenderer.material;

		// Requires m_pBattleMng and its stage to be set by the base class before this runs.
		gameObject.transform.parent		= m_pBattleMng.stage.transform;
	}

	//--------------------------------------------------------------------------------
	//   更新処理.
	//--------------------------------------------------------------------------------
	public override void Update()
	{
		// 機体追加などの初期化が終わっているか
		if( !IsInit() ){ return; }
		if( IsHit() ){
			// 削除演出
			alpha -= Time.deltaTime / 0.1f;
			// The mesh is hidden at once, while the faded tint on the trail material stays
			// visible.
			m_pMeshRenderer.enabled	= false;
			
			Color multi_color;
			multi_color			= m_pMeshMt.GetColor("_TintColor");
			multi_color.a		= alpha;
			m_pMeshMt.SetColor("_TintColor", multi_color);
			
			multi_color			= m_pTrailMt.GetColor("_TintColor");
			multi_color.a		= alpha;
			m_pTrailMt.SetColor("_TintColor", multi_color);
			
			if(alpha < 0.0f){
				alpha = 0.0f;
				gameObject.SetActive(false);
				// Destroy(this) removes only this component; the deactivated GameObject stays in
				// the scene.
				Destroy( this );
			}
		}
		
		// 撃った弾の距離が一定以上で消す（Objectベース
		float		distance	= (m_pQuestCameraMng.main_camera.transform.position - gameObject.transform.position).magnitude;
		// This check runs every frame whether or not a hit happened, and it measures straight-line
		// distance from the main camera, not from the firing point.
		if( distance > 500.0f ){
			gameObject.SetActive(false);
			Destroy( this );
		}
	}
	
	//--------------------------------------------------------------------------------
	//  エフェクト再生.
	//--------------------------------------------------------------------------------
	protected override void PlayImpactEffect( Vector3 point ){
		GameObject	instance_effect = null;
		
		// プレハブの生成
		GameObject	play_effect		= m_pEffectMng.prefab_impact_fire;
		// A fresh impact effect is created for each call and placed at the contact point.
		instance_effect				= Instantiate( play_effect ) as GameObject;
		
		// エフェクトの再生位置にこのオブジェクトを移動させる
		instance_effect.transform.position	= point;
		
		// 生成したオブジェクトをEffectObjectの子に移動させる
		instance_effect.transform.parent	= m_pEffectMng.effect_object.transform;
	}
	
	//--------------------------------------------------------------------------------
	//  破棄.
	//--------------------------------------------------------------------------------
	public override void Destroy()
	{
		// Only sets the flag and leaves the object alive; actual removal happens in Update.
		is_destroy	= true;
	}
	
	//--------------------------------------------------------------------------------
	//  当たり判定.
	//--------------------------------------------------------------------------------
	protected override void OnCollisionEnter( Collision collision ) {
		base.OnCollisionEnter( collision );

		// Each child is checked, and only active children that carry a TrailRenderer are affected.
		for( int i = 0 ; i < gameObject.transform.childCount; i++ ){
			// トレイルを取り外す
			GameObject trail_object		= gameObject.transform.GetChild(i).gameObject;
			TrailRenderer tr015			= trail_object.GetComponent<TrailRenderer>();
			if( tr015 && tr015.gameObject.activeSelf){
				// 自分が死んでもトレイルは長さ分消えるようにする
				tr015.autodestruct		= true;
				// Unparenting lets the trail outlive this bullet; autodestruct then removes it
				// once its length has faded.
				tr015.gameObject.transform.parent	= null;
			}
		}
	}
}
