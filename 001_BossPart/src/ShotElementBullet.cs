/*
 * Fires one volley of skill bullets from the ship this component is attached to at a target ship,
 * then removes itself once every bullet is gone. Init supplies the target and bullet settings and
 * switches the state from INIT to UPDATE. Start, which runs before the first Update, reads the
 * target to pick a side's shot points, so Init must be called in the same frame as AddComponent.
 * Update spawns all bullets in one frame through CreateBullet, keeps them in bullet_list and then
 * polls that list until every bullet has been destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShotElementBullet : MonoBehaviour {
	private enum STEP {
		INIT,
		UPDATE,
		WAIT_FINISH,
		END
	};

	// 弾発射の間隔
	private const float SHOT_INTERVAL = 0.0f;

	/// <summary>
	/// Holds every spawned bullet so that WAIT_FINISH can tell when all of them have been
	/// destroyed.
	/// </summary>
	private List< GameObject >	bullet_list = new List<GameObject>();

	private int					index;					// 陣営のインデックス
	private GameObject			target;					// 攻撃対象
	private AttackObject.TYPE	bullet_type;			// 弾の種類
	private int					bullet_num;				// 総弾数
	private string				effect_id;				// 攻撃に使用するエフェクトID
	private float				timer;
	private ShotElementBullet.STEP	step;
	private GameObject[]		shotPoint;
	private float[]				shot_lag;
	private bool[]				is_shot;
	private int					ship_id;
	private int					ado_id;

	void Awake() {
		this.timer			= 0.0f;
		this.step			= STEP.INIT;
	}

	// 初期化
	public void Init( int index, GameObject target, AttackObject.TYPE bullet_type, int ship_id, Element.ELEMENT element, int bullet_num, int ado_id, string effect_id ) {
		this.index				= index;
		this.target				= target;
		this.bullet_type		= bullet_type;
		this.bullet_num			= bullet_num;
		this.ship_id			= ship_id;
		this.ado_id				= ado_id;
		this.effect_id			= effect_id;
		this.step				= STEP.UPDATE;
	}

	void Start() {
		ShipControlBase sc = this.gameObject.GetComponent< ShipControlBase >();
		

		// Side 1 (target to the right or exactly in line) uses shot point group 3, otherwise group
		// 2. Both groups must exist in ShotPoint.
		int side = ShipControlBase.CheckSide( this.gameObject, this.target );
		if(side > 0 ){
			this.shotPoint = sc.battle_ship_info.ShotPoint[3];
		}else{
			// クエストではフロントしかない
			this.shotPoint = sc.battle_ship_info.ShotPoint[2];
		}

		Vector3 pos = new Vector3();
		int count = 0;
		for(int i = 0 ; i < this.shotPoint.Length; i++ ){
			if( this.shotPoint[ i ] != null ){
				pos += this.shotPoint[ i ].transform.position;
				count ++;
			}
		}
		pos = pos / count;

		this.shot_lag = new float[ this.shotPoint.Length ];
		this.is_shot  = new bool[ this.shotPoint.Length ];
		float[] lags  = new float[ count ];

		// lags has only count entries, one per non-null shot point, so the shuffled array fits
		// into the start of shot_lag and any later slots stay 0.
		for(int i = 0 ; i < this.shotPoint.Length; i++ ){
			if( i < count ){
				lags[ i ] = ShotElementBullet.SHOT_INTERVAL * i;
			}
			this.is_shot[ i ] = false;
		}
		//ランダムになるようにシャッフル
		lags = ArrayUtil.ShuffleArray<float>( lags );

		lags.CopyTo( this.shot_lag, 0 );
	}

	// 標的に当たるように弾の進行方向を決める
	private Vector3 CalcShotVelocity( Vector3 shot_pos, Vector3 target_pos ){
		float approx_time		= 0.2f;
		Vector3 approx_velocity	= target_pos + QuestBattleManager.Instance.stage_velocity * approx_time - shot_pos;
		// 近似時間に敵船の位置にくることが明確になる
		float dist = approx_velocity.magnitude;
		float scale = dist / approx_time;
		Vector3 shot_velocity = approx_velocity.normalized * scale;
		return shot_velocity;
	}

	void Update() {
		ShipControlBase sc = this.gameObject.GetComponent< ShipControlBase >();
		// Read every frame from this ship's collision center, so bullets start where the ship is
		// at firing time.
		Vector3 shot_pos	= sc.GetCollisionCenter();

		switch (this.step) {
		case STEP.INIT: // 初期化
			{
			}
			break;

		case STEP.UPDATE: // 弾を発射
			{
				this.timer += Time.deltaTime;

		                // 1パネルの弾数
		                int bullet_num = this.bullet_num;

		        		GameObject target			= this.target;
		        		ShipControlBase target_sc	= target.GetComponent< ShipControlBase >();

						Vector3[] target_pos = new Vector3[ bullet_num ];
						Vector3 offset = target_sc.GetCollisionCenter();
						// Every bullet aims at the same point, the target's collision center.
						for( int j = 0 ; j < bullet_num ; j++ ){
							target_pos[ j ] = offset;
			            }

			            // 弾を生成
			            for (int j = 0; j < bullet_num; j++) {
					        Vector3 shot_velocity = CalcShotVelocity( shot_pos, target_pos[ j ] );
			                // The firing ship's own hit object is excluded so that its bullets do
			                // not strike it.
			                GameObject[] ignore_objects = new GameObject[]{sc.battle_ship_info.hit_obj};
			                
			                GameObject bullet = this.CreateBullet( this.index, shot_pos, shot_velocity, bullet_type, ignore_objects, this.ship_id, false, TargetBulletBase.TARGET_COLOR.MAX, this.ado_id, this.effect_id );
							this.bullet_list.Add( bullet );
			            }
			            // All bullet_num bullets are created in this one frame. With 0 bullets the
			            // list stays empty, and the next frame finishes at once.
			            this.step = STEP.WAIT_FINISH;
			}
			break;

		case STEP.WAIT_FINISH: // 終了待ち
			bool is_finish = true;
			foreach( GameObject b in this.bullet_list ){
				// Unity's overloaded null check is true for bullets that have already been
				// destroyed.
				if( b != null ){	//1つでも残っている弾があればまだ攻撃は途中
					is_finish = false;
					break;
				}
			}

			// 攻撃が終わったらこの親も消す
			if( is_finish ){
				// Destroy takes effect after this frame, so END is set and no further Update
				// follows.
				Destroy( this );
				this.step = STEP.END;
			}
			break;

		case STEP.END: // 終了
			break;
		}
	}

	// 弾の生成
	// @param pos 発射位置
	// @param vel 発射する弾のベクトル
	// @param type 弾の種類
	// @param ignore_object 当たり判定から除外するオブジェクトのリスト
	// @param ship_id 生成時の船ID
	// @param is_upper ミサイル限定。弾が上から来るかどうか
	// @param target_color ターゲット弾の色
	private GameObject CreateBullet( int index, Vector3 pos, Vector3 vel, AttackObject.TYPE type, GameObject[] ignore_object, int ship_id, bool is_upper, TargetBulletBase.TARGET_COLOR target_color, int ado_id, string effect_id ) {
		GameObject bullet = null;
		switch (type) {
		// 通常弾
		case AttackObject.TYPE.BULLET_NORMAL:
			if (index == 0) {
				bullet = GameObject.Instantiate( AttackObjectManager.Instance.prefab_normal_bullet_player ) as GameObject;
				PlayerNormalBullet pnb = bullet.AddComponent< PlayerNormalBullet >();
				pnb.Init( index, ignore_object, ship_id, target_color, ado_id );
			} else {
				bullet = GameObject.Instantiate( AttackObjectManager.Instance.prefab_normal_bullet_enemy ) as GameObject;
				TargetNormalBullet tnb = bullet.AddComponent< TargetNormalBullet >();
				tnb.Init( index, ignore_object, ship_id, target_color, ado_id );
			}
			break;

		// 赤ターゲット弾
		case AttackObject.TYPE.BULLET_RED:
			bullet = GameObject.Instantiate( AttackObjectManager.Instance.prefab_bullet_magic ) as GameObject;
			bullet.transform.parent = AttackObjectManager.Instance.attack_object.transform;
			RedBullet rb = bullet.AddComponent< RedBullet >();
			rb.Init( index, ignore_object, ship_id, target_color, ado_id );
			
			SoundManager.Play3DSound( this.GetSeLabel(effect_id), pos, true );
			break;

		// 青ターゲット弾
		case AttackObject.TYPE.BULLET_BLUE:
			bullet = GameObject.Instantiate( AttackObjectManager.Instance.prefab_bullet_magic ) as GameObject;
			bullet.transform.parent = AttackObjectManager.Instance.attack_object.transform;
			BlueBullet bb = bullet.AddComponent< BlueBullet >();
			bb.Init( index, ignore_object, ship_id, target_color, ado_id, effect_id );
			
			SoundManager.Play3DSound( this.GetSeLabel(effect_id), pos, true );
			break;

		// 緑ターゲット弾
		case AttackObject.TYPE.BULLET_GREEN:
			bullet = GameObject.Instantiate( AttackObjectManager.Instance.prefab_bullet_magic ) as GameObject;
			bullet.transform.parent = AttackObjectManager.Instance.attack_object.transform;
			GreenBullet gb = bullet.AddComponent< GreenBullet >();
			gb.Init( index, ignore_object, ship_id, target_color, ado_id );
			
			SoundManager.Play3DSound( this.GetSeLabel(effect_id), pos, true );
			break;

		// 通常ミサイル
		case AttackObject.TYPE.MISSILE_NORMAL:
			if (index == 0) {
				bullet = GameObject.Instantiate( AttackObjectManager.Instance.prefab_normal_missile_player ) as GameObject;
			} else {
				bullet = GameObject.Instantiate( AttackObjectManager.Instance.prefab_normal_missile_enemy ) as GameObject;
			}
			bullet.transform.parent = AttackObjectManager.Instance.attack_object.transform;
			NormalMissile nm = bullet.AddComponent< NormalMissile >();
			nm.Init( index, ignore_object, is_upper, ado_id );
            break;

		default:
            break;
		}

		// 共通パラメータ
		bullet.transform.position		= pos;
		Rigidbody rigid_body = bullet.GetComponent< Rigidbody >();
		if (rigid_body != null) {
			rigid_body.velocity = vel;
		}

		return bullet;
	}


	// 効果音ラベル取得
	private string GetSeLabel( string effect_id ){
		// とりあえずベタ書きで・・、各属性1001だからｗｗ
		if( effect_id == "b1001" ){
			return "se_skill_lightfrost";
		}else if( effect_id == "g1001" ){
			return "se_skill_spark";
		}else if( effect_id == "r1001" ){
			return "se_skill_fire";
		}
		// Any other effect_id, null included, gets this fallback label.
		return "se_1009";
	}
}
