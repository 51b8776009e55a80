/*
 * Fires a volley of bullets from a formation of points around the ship this component sits on,
 * each flying toward the camera. Init must run before Start so the target, bullet type and
 * formation are set. Start builds fresh shot point objects: a line, block or hexagon on the main
 * camera's right and up axes, or copies of the ship's shot points. It then gives each point a
 * velocity. Update fires each point once its lag has passed, destroys the points after the last
 * one fires, and removes the component once every bullet is gone.
 */
using System;
using System.Collections.Generic;


using UnityEngine;

namespace BossPart {
	public class BossShotFormation : MonoBehaviour {
		/// <summary>
		/// Spacing between firing lags; at 0, every point fires on the first UPDATE frame.
		/// </summary>
		private const float SHOT_INTERVAL = 0.0f;
		
		/// <summary>
		/// フォーメーションタイプ
		/// </summary>
		public enum FORMATION_TYPE {
			LINE_3,			//!< 3列
			LINE_4,			//!< 4列
			LINE_5,			//!< 5列
			BLOCK_3x2,		//!< 3x2のブロック
			BLOCK_4x2,		//!< 4x2のブロック
			CIRCLE,			//!< 6角形
			SPIRAL,			//!< らせん弾
			MAX,
		}
		
		private enum STEP {
			INIT,
			UPDATE,
			END,
		}
		private int index;										//!< プレイヤーインデックス
		private GameObject target;								//!< ターゲット
		private AttackObject.TYPE bullet_type;					//!< バレットの種類

		private float timer;

		private FORMATION_TYPE form_type;	//!< フォーメーションの種類
		private STEP step;	//!< ステップ
		/// <summary>
		/// shotPoint, shot_lag, is_shot, shot_vel and bullet_obj share one length and one index. A
		/// null shot point keeps zero velocity and never gets a bullet.
		/// </summary>
		private GameObject[] shotPoint;
		private float[] shot_lag;
		private bool[] is_shot;
		private Vector3[] shot_vel;
		private int ship_id;	//!< 機体id
		private Element.ELEMENT target_color;
		private GameObject[] bullet_obj;

		BossShipControlBase m_pShipCtrlBase;
		BossAttackObjectManager m_pAtkObjMng;
		BossQuestCameraManager m_pQuestCameraMng;
		Camera m_pMainCamera;

		void Awake() {
			timer = 0;
			step = STEP.INIT;
		}

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="index">プレイヤーインデックス</param>
		/// <param name="target">ターゲット敵部品</param>
		/// <param name="bullet_type">バレットタイプ</param>
		/// <param name="ship_id">機体id</param>
		/// <param name="target_color">自機の属性色</param>
		/// <param name="form_type">フォーメーションの種類</param>
		public void Init(int index, GameObject target, AttackObject.TYPE bullet_type, int ship_id, Element.ELEMENT target_color, 
			FORMATION_TYPE form_type) {
				this.index = index;
				this.target = target;
				this.bullet_type = bullet_type;
				this.form_type = form_type;
				this.ship_id = ship_id;
				this.target_color = target_color;
				
				// Leaving INIT here is what lets Update start firing, so the formation stays idle
				// until Init is called.
				step = STEP.UPDATE;
		}

		// フォーメーションインスタンスが生成された時点で近くにいるボスの船から
		// 攻撃発射元ポジションを生成してフォーメーションを合わせる
		void Start() {
			m_pQuestCameraMng = BossQuestCameraManager.Instance;
			m_pMainCamera = m_pQuestCameraMng.cam_main;

			m_pAtkObjMng = BossAttackObjectManager.Instance;

			//---------------------------------
			// 射撃ポイント生成

			// 撃つ元 ------------
			BossShipControlBase ship_ctrl = this.gameObject.GetComponent<BossShipControlBase>();
			m_pShipCtrlBase = ship_ctrl;
			
			// 射撃ポイントをインスタンス化
			int res = BossShipControlBase.CheckSide(gameObject, target);
			
			// 自分が仲間側->射撃ポイント:味方側
			// 自分が敵側  ->射撃ポイント:敵側
			// targetをもとにもらってるんだけど、targetは仲間側 -> 撃ってくるのは敵側
			//       　　　 targetは敵側   -> 撃ってくるのは味方側
			BossShipControlBase tgt_ctrl = target.GetComponent<BossShipControlBase>();
			Vector3 tgt_center = tgt_ctrl.GetCollisionCenter();
			// Whatever ShotPoint is chosen here is replaced by the formation switch below; SPIRAL
			// fires from temporary copies of it.
			if( res > 0 ) {
				// shotpointは撃ってくる方からのが欲しい
				// targetは仲間側 -> 撃ってくるのは敵側
				// this.gameObject -> shotPoint[3]
				if( ship_ctrl != null ) {
					shotPoint = ship_ctrl.battle_ship_info.ShotPoint[3];
				} else {
					shotPoint = null;
				}
			} else {
				// shotpointは撃ってくる方からのが欲しい
				// targetは敵側   -> 撃ってくるのは味方側
				// this.gameObject -> shotPoint[2]
				if( ship_ctrl != null ) {
					shotPoint = ship_ctrl.battle_ship_info.ShotPoint[2];
				} else {
					shotPoint = null;
				}
			}
			// Every branch makes new GameObjects, so the objects destroyed after firing never
			// include the ship's own points. LINE_n makes n points, BLOCK_3x2 makes six, BLOCK_4x2
			// eight and CIRCLE six, while MAX also takes the default copy.
			switch( form_type ) {
				case FORMATION_TYPE.LINE_3:
					shotPoint = CreateShotPointLine(ship_ctrl.GetCollisionCenter(), 3);
					break;
				case FORMATION_TYPE.LINE_4:
					shotPoint = CreateShotPointLine(ship_ctrl.GetCollisionCenter(), 4);
					break;
				case FORMATION_TYPE.LINE_5:
					shotPoint = CreateShotPointLine(ship_ctrl.GetCollisionCenter(), 5);
					break;
				case FORMATION_TYPE.BLOCK_3x2:
					shotPoint = CreateShotPointBox(ship_ctrl.GetCollisionCenter(), 3, 2);
					break;
				case FORMATION_TYPE.BLOCK_4x2:
					shotPoint = CreateShotPointBox(ship_ctrl.GetCollisionCenter(), 4, 2);
					break;
				case FORMATION_TYPE.CIRCLE:
					shotPoint = CreateShotPointCircle(ship_ctrl.GetCollisionCenter(), 6);
					break;
				default:
					shotPoint = CreateShotPointCopy(shotPoint);
					break;
			}
			bullet_obj = new GameObject[shotPoint.Length];

			Vector3 shot_pos = Vector3.zero;
			int shot_cnt = 0;
			// shot_cnt counts only non-null points and later sizes the lag array.
			for( int i=0; i<shotPoint.Length; i++ ) {
				if( shotPoint[i] != null ) {
					shot_pos += shotPoint[i].transform.position;
					shot_cnt++;
				}
			}
			shot_pos /= shot_cnt;
			Vector3 center = shot_pos;
			Vector3 vel = tgt_center - center;
						
			// 先に攻撃目標の真前のZ=nearClipPlaneに打ちたい場所が見えるので(2Dでいうviewport上のある座標がわかる)、
			// 本来のスコープ越しの画面からみたマズルポインおから攻撃目標の射線がどのviewport座標に行くのかを出して、
			// viewport座標で打ち出し座標を決めて、Z=nearClipPlane座標化してWorld座標に持っていくことで攻撃目標の真前のZ=nearClipPlaneからワールド空間上で打ち出される弾を出している 
			
			Camera cam	 = m_pMainCamera;
			Vector3 mazzu = cam.gameObject.transform.position;
			Vector3 v = cam.WorldToViewportPoint(center);
			float m = float.MaxValue;
			Vector3 pos = Vector3.zero;
			//!< グリッド状で射撃ポイントを展開
			v.z = 0;
			int grid_w = 4;
			int grid_h = 4;
			float width = 0.9f / grid_w;	//!< タテ軸
			float height = 0.9f / grid_h;	//!< ヨコ軸
			for( int j=0; j<grid_h; ++j ) {
				for( int i=0; i<grid_w; ++i ) {
					Vector3 gp = Vector3.zero;
					gp.x = (i*width) + (width*0.5f);
					gp.y = (j*height)+(height*0.5f);
					float mag = (v - gp).magnitude;
					if( mag < m ) {
						pos = gp;
						m = mag;
					}
				}
			}
			//!< タテ軸に少しブレを出す
			pos.y += UnityEngine.Random.Range( -height * 3.8f, height * 3.8f );
			pos.z = cam.nearClipPlane;
			Vector3 vpos = cam.ViewportToWorldPoint(pos);

			mazzu = vpos;

			// 前のフレームでみた真前のXY真っ直ぐが、現在見えてるCamera.LookAtのTransformを中心とした外積っぽい平面上(Cameraのrollが加算されてるのでroll)
			// に対してどこにあるかでviewport空間を構築して、そのままCameraの空間に投影した場所を撃ち出し場所にしているだけ
			Vector3 normal = mazzu - center;
			normal = normal.normalized;
			float speed = 7.0f;
			Vector3 Vbullet = normal * speed;
			shot_vel = new Vector3[shotPoint.Length];
			shot_lag = new float[shotPoint.Length];
			is_shot = new bool[shotPoint.Length];
			float[] lags = new float[ shot_cnt ];
			// Moving a point's viewport position to the near clip distance and back into world
			// space gives a spot on the camera ray through that point. The bullet therefore flies
			// from the point toward the camera at speed 7.
			for( int i=0; i<shotPoint.Length; i++ ) {
				if( shotPoint[i] != null ) {
					Vector3 vpos2 = cam.WorldToViewportPoint(shotPoint[i].transform.position);
					vpos2.z = cam.nearClipPlane;
					Vector3 pos2 = cam.ViewportToWorldPoint(vpos2);
					normal = pos2 - shotPoint[i].transform.position;
					Vbullet = normal.normalized * speed;
					shot_vel[i] = Vbullet;
				}
				// Slots are filled with SHOT_INTERVAL × i; an interval of 0.1 with three points
				// would give 0, 0.1 and 0.2. The array returned by ArrayUtil.ShuffleArray is
				// copied over the front of shot_lag, and any slots past shot_cnt stay 0.
				if( i < shot_cnt ) {
					lags[i] = SHOT_INTERVAL * i;
				}
				is_shot[i] = false;
			}
			lags = ArrayUtil.ShuffleArray<float>(lags);
			lags.CopyTo(shot_lag, 0);
		}
		
		void Update() {
			switch( step ) {
				case STEP.INIT:
					break;
				case STEP.UPDATE:
					timer += Time.deltaTime;
					bool is_all_shot = true;
					for( int i=0; i<is_shot.Length; i++ ) {
						// A point fires once timer reaches its lag. A null point is marked shot
						// without a bullet, so it never holds the volley open. Every bullet
						// ignores the firing ship's hit_obj.
						if( !is_shot[i] && timer >= shot_lag[i] ) {
							if( shotPoint[i] != null ) {
								GameObject[] ignore_object = new GameObject[1]; 
								ignore_object[0] = m_pShipCtrlBase.battle_ship_info.hit_obj;
								bullet_obj[i] = CreateBullet(index, shotPoint[i].transform.position, shot_vel[i], bullet_type, 
									ignore_object, ship_id, false, target_color );
							}
							is_shot[i] = true;
						}
						if( !is_shot[i] ) {
							is_all_shot = false;
						}
						
					}
					//終了
					if( is_all_shot ) {
						// Only the shot point objects created in Start are destroyed here.
						for( int i=0; i<shotPoint.Length; i++ ) {
							GameObject.Destroy(shotPoint[i]);
							shotPoint[i] = null;
						}
						step = STEP.END;
					}
					break;
				case STEP.END:
					bool is_fin = false;
					// Destroyed bullets compare equal to null, so the component lives on while any
					// bullet still exists. Destroy(this) removes only this component, not the ship
					// object.
					for( int i=0; i<bullet_obj.Length; ++i ) {
						if( bullet_obj[i] != null ) {
							is_fin = true;
							break;
						}
					}
					//!< バレットが1つでもあれば終了しない
					if( !is_fin ) {
						Destroy(this);
					}
					break;
			}
		}

		private GameObject CreateBullet(int index, Vector3 pos, Vector3 vel, AttackObject.TYPE type, 
				GameObject[] ignore_object, int ship_id, bool is_upper, Element.ELEMENT target_color ) {
			GameObject info = null;
			// Normal bullets start with their collider disabled and stay unparented; the other
			// types go under the manager's attack_object. ado_id is always 0, and the only caller
			// passes is_upper false.
			int ado_id = 0;
			switch ( type ) {
			case AttackObject.TYPE.BULLET_NORMAL:
				info = GameObject.Instantiate( m_pAtkObjMng.prefab_normal_bullet_enemy ) as GameObject;
				var norm_bullet = info.AddComponent<BossTargetNormalBullet>();
				norm_bullet.Init(index, ignore_object, ship_id, target_color, ado_id);
				norm_bullet.SetColliderEnable(false);
				break;
			case AttackObject.TYPE.BULLET_RED: {
					info = Instantiate(m_pAtkObjMng.prefab_bullet_magic) as GameObject;
					info.transform.parent = m_pAtkObjMng.attack_object.transform;
					var red_bullet = info.AddComponent<BossRedBullet>();
					red_bullet.Init(index, ignore_object, ship_id, target_color, ado_id);
					break;
				}
			case AttackObject.TYPE.BULLET_BLUE: {
					info = Instantiate(m_pAtkObjMng.prefab_bullet_magic) as GameObject;
					info.transform.parent = m_pAtkObjMng.attack_object.transform;
					var blue_bullet = info.AddComponent<BossBlueBullet>();
					blue_bullet.Init(index, ignore_object, ship_id, target_color, ado_id);
					break;
				}
			case AttackObject.TYPE.BULLET_GREEN: {
					info = Instantiate(m_pAtkObjMng.prefab_bullet_magic) as GameObject;
					info.transform.parent = m_pAtkObjMng.attack_object.transform;
					var green_bullet = info.AddComponent<BossGreenBullet>();
					green_bullet.Init(index, ignore_object, ship_id, target_color, ado_id);
					break;
				}
			case AttackObject.TYPE.MISSILE_NORMAL:
				info = GameObject.Instantiate( m_pAtkObjMng.prefab_normal_missile_enemy ) as GameObject;
				info.transform.parent = m_pAtkObjMng.attack_object.transform;
				var missile = info.AddComponent<BossTargetNormalMissile>();
				missile.Init(index, ignore_object, is_upper, ship_id, target_color, ado_id);
				break;
			default:
				break;
			}
			info.transform.position = pos;
			info.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
			
			TrailRenderer trail = info.GetComponent< TrailRenderer >();
			if( trail != null ) {
				trail.startWidth = 0.3f;
				trail.endWidth = 0.3f;
			}
			
			Rigidbody rb = info.GetComponent<Rigidbody>();
			if( rb != null ) {
				rb.velocity = vel;
			}
			
			return info;
		}

		//!< 射撃ポイント生成
		private GameObject[] CreateShotPointLine( Vector3 center, int point_num ) {
			// Points are 2 units apart along the camera's right axis, centred on center. Because
			// the offset is subtracted, index 0 lies on the right: with 3 points the width is 4
			// and the offsets are +2, 0 and -2 along right.
			GameObject[] ret = new GameObject[point_num];
			for( int i=0, n=ret.Length; i<n; ++i ) {
				ret[i] = new GameObject( "ShotPoint" );
			}
			Vector3 right = m_pMainCamera.transform.right;
			float intv = 2.0f;
			float width = (point_num - 1) * intv;
			for( int i=0; i<ret.Length; ++i ) {
				ret[i].transform.position = center - right * (-width*0.5f + intv*i );
			}

			return ret;
		}
		
		//!< 射撃ポイント生成
		private GameObject[] CreateShotPointBox( Vector3 center, int width_num, int height_num ) {
			// Rows are 2 units apart along the camera's up axis, with row 0 on top. Each row is
			// laid out by CreateShotPointLine, copied to index width_num*yi + i, and its temporary
			// objects are then destroyed. For 4x2, the height is 2 and the rows sit at +1 and -1
			// along up.
			GameObject[] ret = new GameObject[ width_num * height_num ];
			for( int i=0, n=ret.Length; i<n; ++i ) {
				ret[i] = new GameObject( "ShotPoint" );
			}
			
			Vector3 up = m_pMainCamera.transform.up;
			float intv = 2.0f;
			float height = (height_num - 1) * intv;
			for( int yi=0; yi<height_num; ++yi ) {
				var pos = center - up * (-height*0.5f + intv*yi );
				var p = CreateShotPointLine( pos, width_num );
				for( int i=0; i<p.Length; ++i ) {
					ret[width_num*yi + i].transform.position = p[i].transform.position;
				}
				for( int i=0; i<p.Length; ++i ) {
					GameObject.Destroy( p[i] );
				}
			}
			
			return ret;
		}
		private GameObject[] CreateShotPointCircle( Vector3 center, int point_num ) {
			GameObject[] ret = new GameObject[ point_num];
			for( int i=0, n=ret.Length; i<n; ++i ) {
				ret[i] = new GameObject( "ShotPoint" );
			}

			Vector3 up = m_pMainCamera.transform.up;
			Vector3 right = m_pMainCamera.transform.right;
			float radius = 2;
			// Points lie on a radius-2 circle in the camera's right-up plane, starting straight
			// up. With 6 points they are 60 degrees apart; index 1 lands about 1.73 right and 1
			// up, so indices run clockwise as seen through the camera.
			float intv = 360.0f / point_num;
			for( int i=0; i<ret.Length; ++i ) {
				float rad = intv*i;
				float px = Mathf.Sin( rad * Mathf.Deg2Rad ) * radius;
				float py = Mathf.Cos( rad * Mathf.Deg2Rad ) * radius;
				ret[i].transform.position = center + right * px + up * py;
			}
			
			return ret;
		}

		//!< 射撃ポイント生成
		private GameObject[] CreateShotPointCopy( GameObject[] src ) {
			GameObject[] ret = new GameObject[ src.Length ];
			for( int i=0; i<ret.Length; ++i ) {
				// Null entries stay null, keeping indices aligned with the source. The copies are
				// what Update later destroys, so the source points remain.
				if( src[i] != null ) {
					ret[i] = new GameObject( "ShotPoint" );
					ret[i].transform.position = src[i].transform.position;
				}
			}
			return ret;
		}
	}
}
