/*
 * Fires a one-off volley of bullets from a boss ship. Init stores the shot settings. Start picks
 * the upper or lower shot point row by which side the target is on, trims it to the bullet count
 * and gives each point a velocity toward the camera's near plane. Update spawns one bullet per
 * point once its delay has passed and keeps each in bullet_list. The CHECK_FINISH step polls that
 * list until every bullet is destroyed, then removes this component. StopShotObject and
 * ReStartShotObject pause and resume the live normal bullets by saving and restoring their
 * rigidbody velocities in list order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BossPart
{
	public class BossShotTargetBullet : MonoBehaviour
	{
		/// <summary>
		/// Delay step between successive shots; at 0 every lag computed in Start is 0, so all
		/// points fire on the first UPDATE frame.
		/// </summary>
		private const float SHOT_INTERVAL = 0.0f;

		private int index;
		private GameObject target;
		private AttackObject.TYPE bullet_type;
		private int bullet_num;
		private string effect_id;
		private float attack_speed;
		private float timer;
		/// <summary>
		/// Stays INIT, where Update does nothing, until Init moves it to UPDATE.
		/// </summary>
		private STEP step = STEP.INIT;
		
		/// <summary>
		/// Every spawned bullet in firing order; CHECK_FINISH waits for all of them to be
		/// destroyed, and pause and resume walk it in this order.
		/// </summary>
		private List<GameObject> bullet_list = new List<GameObject>();
		/// <summary>
		/// Parallel arrays indexed by shot point: shotPoint holds the firing positions, with null
		/// entries skipped, and shot_lag, is_shot and shot_vel are sized to its length in Start.
		/// </summary>
		private GameObject[] shotPoint = null;
		private float[] shot_lag;
		private bool[] is_shot;
		private Vector3[] shot_vel;
		private int ship_id;
		private Element.ELEMENT target_color;
		private int ado_id;
		
		private BossShipControlBase m_pShipCtrlBase;

		/// <summary>
		/// Velocities saved by StopShotObject, one entry per paused normal bullet in bullet_list
		/// order; ReStartShotObject reads them back in the same order and clears them.
		/// </summary>
		private List<Vector3> oldVel = new List<Vector3>();
		private List<Vector3> oldAngVel = new List<Vector3>();
		/// <summary>
		/// isStop blocks a second pause; isStart blocks resume while running and is set again by
		/// every new bullet and by ReStartShotObject.
		/// </summary>
		private bool isStop;
		private bool isStart;

		enum STEP
		{
			INIT = 0,
			UPDATE,
			CHECK_FINISH,
			END,
		}


		private void Awake()
		{
			timer = 0.0f;
			step = STEP.INIT;
		}

		/// <summary>
		/// Must be called before Start runs, since Start reads target and bullet_num; attack_speed
		/// only changes bullets fired at a BLACK target.
		/// </summary>
		public void Init(int index, GameObject target, AttackObject.TYPE bullet_type, int ship_id, Element.ELEMENT target_color, int bullet_num, int ado_id, string effect_id, float attack_speed = 1.0f)
		{
			this.index = index;
			this.target = target;
			this.bullet_type = bullet_type;
			this.bullet_num = bullet_num;
			this.ship_id = ship_id;
			this.target_color = target_color;
			this.ado_id = ado_id;
			this.effect_id = effect_id;
			this.attack_speed = attack_speed;

			step = STEP.UPDATE;
		}

		private void Start()
		{
			// The firing ship's own controller; its shot point table is used here and its hit
			// object in Update.
			BossShipControlBase shipCtrlBase = base.gameObject.GetComponent<BossShipControlBase>();
			m_pShipCtrlBase = shipCtrlBase;

			//攻撃の中心座標を算出
			int side = BossShipControlBase.CheckSide(base.gameObject, target);
			BossShipControlBase targetShipCtrlBase = target.GetComponent<BossShipControlBase>();
			Vector3 targetCenter = targetShipCtrlBase.GetCollisionCenter();

			int Up = 3;
			int Down = 2;
			// The sign from CheckSide picks the row: positive uses ShotPoint[3], otherwise
			// ShotPoint[2].
			if (side > 0)
			{
				if (shipCtrlBase != null)
				{
					//上段左で標的を撃つ
					shotPoint = shipCtrlBase.battle_ship_info.ShotPoint[Up];
				}
			}
			else
			{
				if (shipCtrlBase != null)
				{
					//下段左で標的を撃つ
					shotPoint = shipCtrlBase.battle_ship_info.ShotPoint[Down];
				}
			}

			int max = shotPoint.Length;
			//決められた弾数以上の場合は削る
			if (max > bullet_num)
			{
				// Keeps only the first bullet_num points, e.g. 6 points with bullet_num 4 leave
				// indices 0 to 3; with fewer points than bullet_num nothing is added.
				GameObject[] shotPointBuff = new GameObject[bullet_num];
				for (int i = 0; i < bullet_num; i++)
				{
					shotPointBuff[i] = shotPoint[i];
				}
				shotPoint = shotPointBuff;
				max = bullet_num;
			}

			Vector3 shipCenter = Vector3.zero;
			int shipPoint_for_count = 0;
			// Averages the non-null points only, so null entries do not pull the center toward the
			// origin.
			for (int i = 0; i < max; i++)
			{
				if (shotPoint[i] != null)
				{
					shipCenter += shotPoint[i].transform.position;
					shipPoint_for_count++;
				}
			}
			shipCenter /= shipPoint_for_count;
			Vector3 shipPos = shipCenter;

			Vector3 distVec = targetCenter - shipPos;

			//カメラから見て中心となるスクリーン座標に変換する
			Camera mainCamera = BossQuestCameraManager.Instance.cam_main;

			Vector3 camPos = mainCamera.gameObject.transform.position;
			Vector3 screenPos = mainCamera.WorldToViewportPoint(shipPos);
			float min = float.MaxValue;
			Vector3 shootPoint = Vector3.zero;
			screenPos.z = 0;

			int horizon = 4;
			int vertical = 4;

			// Viewport grid of 4 by 4 cells spanning 0 to 0.9 on each axis (cell 0.225, centers
			// 0.1125, 0.3375, 0.5625, 0.7875); the loop snaps the ship center to the nearest cell
			// center.
			float spanHorizon = 0.9f / horizon;
			float spanVertical = 0.9f / vertical;

			for (int j = 0; j < vertical; j++)
			{
				for (int i = 0; i < horizon; i++)
				{
					Vector3 pos = Vector3.zero;
					pos.x = i * spanHorizon + spanHorizon * 0.5f;
					pos.y = j * spanVertical + spanVertical * 0.5f;
					float dist = (screenPos - pos).magnitude;
					if (min > dist)
					{
						shootPoint = pos;
						min = dist;
					}
				}
			}

			// Random vertical offset of up to 0.225 × 3.8 = 0.855 viewport units either way, which
			// can leave the visible 0 to 1 range.
			shootPoint.y += UnityEngine.Random.Range(-spanVertical * 3.8f, +spanVertical * 3.8f);
			shootPoint.z = mainCamera.nearClipPlane;

			Vector3 worldPos = mainCamera.ViewportToWorldPoint(shootPoint);
			camPos = worldPos;

			distVec = camPos - shipPos;

			float power = 4.0f;
			Vector3 shotVec = distVec.normalized * power;

			//弾道速度を求める
			shot_vel = new Vector3[max];
			shot_lag = new float[max];
			is_shot = new bool[max];
			float[] shotLagBuff = new float[shipPoint_for_count];
			for (int i = 0; i < max; i++)
			{
				if (shotPoint[i] != null)
				{
					// Projects the shot point onto the near clip plane along its own camera ray,
					// so each bullet flies straight toward the screen from where it appears.
					Vector3 shootBuff = mainCamera.WorldToViewportPoint(shotPoint[i].transform.position);
					shootBuff.z = mainCamera.nearClipPlane;
					Vector3 shootWorld = mainCamera.ViewportToWorldPoint(shootBuff);
					distVec = shootWorld - shotPoint[i].transform.position;
					// normalized × 4 × magnitude / 16 equals distVec × 0.25: a point 20 units from
					// the near plane gets speed 5 and covers the gap in 4 seconds at constant
					// velocity.
					shotVec = distVec.normalized * power * distVec.magnitude / 16.0f;
					shot_vel[i] = shotVec;
				}
				//攻撃がバラバラに着弾・着火するようにディレイを算出しとく
				if (i < shipPoint_for_count)
				{
					// Lags are written for the first shipPoint_for_count indices; later entries of
					// shot_lag keep their default 0.
					shotLagBuff[i] = SHOT_INTERVAL * i;
				}
				//発射フラグを落としておく
				is_shot[i] = false;
			}
			// Shuffles the delays so the firing order across points is random; with SHOT_INTERVAL
			// 0 they are all equal.
			shotLagBuff = ArrayUtil.ShuffleArray(shotLagBuff);
			shotLagBuff.CopyTo(shot_lag, 0);
		}

		// Update is called once per frame
		private void Update()
		{
			switch (step)
			{
				case STEP.INIT:
					{
					}
					break;
				case STEP.UPDATE:
					{
						// timer counts from the first UPDATE frame and is compared to each point's
						// lag.
						timer += Time.deltaTime;

						bool allShot = true;

						//有効な発射口の数をカウント
						int shooting_count = 0;
						for (int i = 0, max = shotPoint.Length; i < max; i++)
						{
							if (shotPoint[i] != null)
							{
								shooting_count++;
							}
							// Each point fires once; is_shot is set even for null points so they
							// count as done.
							if (!is_shot[i] && timer >= shot_lag[i])
							{
								if (shotPoint[i] != null)
								{
									// The firing ship's hit object is passed so the new bullet
									// ignores it.
									GameObject[] ignore_objects = new GameObject[] { m_pShipCtrlBase.battle_ship_info.hit_obj };
									GameObject go = CreateBullet(index, shotPoint[i].transform.position, shot_vel[i], bullet_type, ignore_objects, ship_id, false, target_color, ado_id, effect_id, attack_speed);
									bullet_list.Add(go);
								}
								is_shot[i] = true;
							}
							if (!is_shot[i])
							{
								allShot = false;
							}
						}
						// Leaves UPDATE only after every index, null points included, is marked
						// shot.
						if (allShot)
						{
							step = STEP.CHECK_FINISH;
						}
					}
					break;
				case STEP.CHECK_FINISH:
					{
						// Unity's null check is also true for destroyed objects, so this waits
						// until every spawned bullet has been destroyed.
						bool anyAlive = false;
						foreach(GameObject obj in bullet_list)
						{
							if(obj != null)
							{
								anyAlive = true;
								break;
							}
						}
						if(!anyAlive)
						{
							// Removes only this component, not the ship GameObject.
							Destroy(this);
							step = STEP.END;
						}
					}
					break;
				case STEP.END:
					{
						//インスタンスはシーンが切り替わるときに削除するので何もしない
					}
					break;
				default:
					break;
			}
		}

		//ヘルパー関数
		private GameObject CreateBullet(int index, Vector3 pos, Vector3 vel, AttackObject.TYPE type, GameObject[] ignore_object, int ship_id, bool is_upper, Element.ELEMENT target_color, int ado_id, string effect_id, float attack_speed)
		{
			// Spawns one projectile for the type, places it at pos, shrinks it and sets its
			// rigidbody velocity. BULLET_NORMAL gets an effect child: the default effect prefab
			// when effect_id is null or empty, else the one loaded by id. The other types are
			// parented under the attack object root and pass effect_id to their own component.
			GameObject shotObject = null;
			BossAttackObjectManager attackObjectManager = BossAttackObjectManager.Instance;

			switch (type)
			{
				case AttackObject.TYPE.BULLET_NORMAL:
					{
						shotObject = Instantiate(attackObjectManager.prefab_normal_bullet_white) as GameObject;
						shotObject.name = "BulletEnemy(Clone)";

						GameObject preFab = null;
						if (string.IsNullOrEmpty(effect_id))
						{
							preFab = attackObjectManager.prf_attack_effect_e02;
						}
						else
						{
							preFab = BossEffectManager.Instance.LoadEffectPrefab(effect_id);
						}
						GameObject effect_e02 = Instantiate(preFab) as GameObject;
						effect_e02.transform.parent = shotObject.transform;
						effect_e02.transform.localPosition = Vector3.zero;

						preFab = null;
						BossTargetNormalBullet bullet = shotObject.AddComponent<BossTargetNormalBullet>();
						bullet.Init(index, ignore_object, ship_id, target_color, ado_id);
					}
					break;
				case AttackObject.TYPE.BULLET_RED:
					{
						shotObject = Instantiate(attackObjectManager.prefab_bullet_magic) as GameObject;
						shotObject.transform.parent = attackObjectManager.attack_object.transform;
						BossRedBullet magicBullet = shotObject.AddComponent<BossRedBullet>();
						magicBullet.Init(index, ignore_object, ship_id, target_color, ado_id, effect_id);
					}

					break;
				case AttackObject.TYPE.BULLET_BLUE:
					{
						shotObject = Instantiate(attackObjectManager.prefab_bullet_magic) as GameObject;
						shotObject.transform.parent = attackObjectManager.attack_object.transform;
						BossBlueBullet magicBullet = shotObject.AddComponent<BossBlueBullet>();
						magicBullet.Init(index, ignore_object, ship_id, target_color, ado_id, effect_id);
					}
					break;
				case AttackObject.TYPE.BULLET_GREEN:
					{
						shotObject = Instantiate(attackObjectManager.prefab_bullet_magic) as GameObject;
						shotObject.transform.parent = attackObjectManager.attack_object.transform;
						BossGreenBullet magicBullet = shotObject.AddComponent<BossGreenBullet>();
						magicBullet.Init(index, ignore_object, ship_id, target_color, ado_id, effect_id);
					}
					break;
				case AttackObject.TYPE.MISSILE_NORMAL:
					{
						shotObject = Instantiate(attackObjectManager.prefab_normal_missile_enemy) as GameObject;
						shotObject.transform.parent = attackObjectManager.attack_object.transform;
						BossTargetNormalMissile targetNormalMissile = shotObject.AddComponent<BossTargetNormalMissile>();
						targetNormalMissile.Init(index, ignore_object, is_upper, ship_id, target_color, ado_id);
					}
					break;
				default:
					{

					}
					break;
			}

			shotObject.transform.position = pos;

			// 大きさ変えた分、トレイルが細いので...
			shotObject.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
			TrailRenderer trail = shotObject.GetComponent<TrailRenderer>();
			if (trail != null)
			{
				trail.startWidth = 0.3f;
				trail.endWidth = 0.3f;
			}

			Rigidbody rigidbody = shotObject.GetComponent<Rigidbody>();
			if (rigidbody != null)
			{
				// Only against a BLACK target is the velocity divided by attack_speed, e.g.
				// (0,0,8) with attack_speed 2 becomes (0,0,4); other colors keep it.
				vel /= target_color == Element.ELEMENT.BLACK ? attack_speed : 1f;
				rigidbody.velocity = vel;
			}
			// Marks shooting as running, so ReStartShotObject stays a no-op until StopShotObject
			// clears it.
			isStart = true;
			return shotObject;
		}

		public void StopShotObject()
		{
			// A second pause before a resume would push duplicate entries into oldVel, so repeated
			// calls return early.
			if (isStop) return;

			BossTargetNormalBullet script; //確認用
			foreach (GameObject obj in bullet_list)
			{
				if(obj == null) continue;
				script = obj.GetComponent<BossTargetNormalBullet>(); //確認用
				// Only bullets with a BossTargetNormalBullet component are paused and have their
				// motion saved.
				if(script != null)
				{
					Rigidbody rigid = obj.GetComponent<Rigidbody>();
					oldVel.Add(rigid.velocity);
					oldAngVel.Add(rigid.angularVelocity);
					// Velocities are saved before being zeroed, so the resume values are the
					// motion from before the pause.
					rigid.Sleep();
					rigid.velocity = Vector3.zero;
					rigid.angularVelocity = Vector3.zero;
					script.isUpdateStop = true; //確認用
				}
			}
			isStop = true;
			isStart = false;
		}

		public void ReStartShotObject()
		{
			if (isStart) return;
			// i advances only for bullets that were saved, so it lines up with oldVel only when
			// the same live normal bullets remain in the same order as at the pause.
			int i = 0;
			BossTargetNormalBullet script; //確認用
			foreach (GameObject obj in bullet_list)
			{
				if (obj == null) continue;
				script = obj.GetComponent<BossTargetNormalBullet>(); //確認用
				if (script != null)
				{
					Rigidbody rigid = obj.GetComponent<Rigidbody>();
					rigid.WakeUp();
					rigid.velocity = oldVel[i];
					rigid.angularVelocity = oldAngVel[i++];
					script.isUpdateStop = false; //確認用
				}
			}
			// Clearing lets the next pause start fresh lists.
			oldVel.Clear();
			oldAngVel.Clear();
			isStart = true;
			isStop = false;
		}
	}
}
