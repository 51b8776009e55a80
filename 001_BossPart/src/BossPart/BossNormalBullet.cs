using UnityEngine;

namespace BossPart
{
	/// <summary>
	/// ノーマル弾クラス.
	/// 流用のために作っただけ
	/// </summary>
	public class BossNormalBullet : BossBulletBase
	{
		float alpha;
		/// <summary>
		/// Init the specified _index and ignore_object.
		/// </summary>
		/// <param name="_index">Index.</param>
		/// <param name="ignore_object">Ignore object.</param>
		public void Init(int _index, GameObject[] ignore_object)
		{
			Init(_index, AttackObject.TYPE.BULLET_NORMAL, ignore_object);
			
			Rigidbody rigidbody = this.gameObject.GetComponent<Rigidbody>();
			if( rigidbody != null )
			{
				rigidbody.mass = 0.1f;
			}
			// Fade starts fully opaque and is used only after a hit.
			alpha = 1.0f;//消すときのアルファ値
		}
		
		/// <summary>
		/// Awake this instance.
		/// </summary>
		public override void Awake()
		{
			base.Awake();
		}
		
		/// <summary>
		/// Start this instance.
		/// </summary>
		public override void Start()
		{
			base.Start();
			
		}
		
		/// <summary>
		/// Update this instance.
		/// </summary>
		public override void Update()
		{
			if( !IsInit() ) return;
			if( IsHit() )
			{
				// Alpha falls from 1 to below 0 in about 0.2 seconds.
				alpha -=Time.deltaTime/0.2f ;
                MeshRenderer mr = this.gameObject.GetComponent<MeshRenderer>();//MeshRendererを取ってきて
				// The mesh is hidden at once on hit; from then on the fade is seen only on the
				// trail.
				mr.enabled = false;
				// Reading materials makes a per-object copy of each material, so the fade does not
				// change other bullets that share the material.
				Color color = mr.materials[0].GetColor("_TintColor");//アルファ値の調整
				color.a = alpha;
				mr.materials[0].SetColor("_TintColor",color);
				TrailRenderer tr =this.gameObject.GetComponent<TrailRenderer>();//TrailRendererを取ってきて
				color = tr.materials[0].GetColor("_TintColor");//アルファ値の調整
				color.a = alpha;
				tr.materials[0].SetColor("_TintColor",color);
				if( alpha < 0.0f )//消す
				{
					// Removed from the manager before it is destroyed so the manager keeps no dead
					// entry.
					BossAttackObjectManager.Instance.Remove( this.gameObject );
					Destroy( this.gameObject );
					alpha = 0.0f;
				}

			}
		}
		
		/// <summary>
		/// Plaies the impact effect.
		/// </summary>
		/// <param name="point">Point.</param>
		protected override void PlayImpactEffect(Vector3 point)
		{
			GameObject impact_effect = null;

				// Every hit uses the fire impact effect, whatever the bullet.
				GameObject impact_prefab = BossEffectManager.Instance.prefab_impact_fire;
				impact_effect = GameObject.Instantiate(impact_prefab) as GameObject;
			
            impact_effect.transform.position = point;
			impact_effect.transform.parent = BossEffectManager.Instance.effect_object.transform;
		}
		
		/// <summary>
		/// Raises the collision enter event.
		/// </summary>
		/// <param name="collision">Collision.</param>
		protected override void OnCollisionEnter(Collision collision)
		{
			base.OnCollisionEnter( collision );
		}
		
		/// <summary>
		/// デバッグ用。コリジョンを有効にしてみたわね。
		/// </summary>
		/// <param name="collision">Collision.</param>
		void OnCollisionStay(Collision collision)
		{
		}
		
		/// <summary>
		/// デバッグ用。コリジョンを有効にしてみたの。
		/// </summary>
		/// <param name="collision">Collision.</param>
		void OnCollisionExit(Collision collision)
		{
		}
	}
}
