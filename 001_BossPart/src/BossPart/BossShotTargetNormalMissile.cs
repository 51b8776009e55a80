/*
 * Fires a timed volley of arcing missiles from a boss ship. Start reads the firing ship's
 * BossShipControl or BossEnemyShipControl, the latter winning if both exist. It then builds
 * per-point delays and velocities for either the upper or the lower row, aimed at a point derived
 * from the ship's own screen position. Update spawns each missile through that controller's
 * CreateBullet once its delay passes and gives it a constant vertical force matching the gravity
 * assumed in the aim. When all missiles are destroyed the component removes itself, and
 * StopShotObject and ReStartShotObject pause and resume them via state saved in stopObj order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BossPart
{
	public class BossShotTargetNormalMissile : MonoBehaviour
	{
		/// <summary>
		/// Delay step between shots: with n valid points the delays are 0, 0.1, … 0.1 × (n−1)
		/// seconds, in random order.
		/// </summary>
		private const float SHOT_INTERVAL = 0.1f;
		/// <summary>
		/// Vertical acceleration used both in CalcShotVel and, times mass, as the ConstantForce on
		/// each missile; the upper row uses it as is and the lower row with its sign flipped.
		/// </summary>
		private const float GRAVITY = -29.4f;
		/// <summary>
		/// Flight time in seconds that every trajectory is solved for.
		/// </summary>
		private const float arrival_time = 1.0f;

		/// <summary>
		/// Indices into the jagged per-row arrays below; only the row chosen by is_upper is ever
		/// filled.
		/// </summary>
		private const int SLOT_UPPER = 0;
		private const int SLOT_UNDER = 1;
		private const int SLOT_NUM = 2;

		private int index;
		private GameObject target;
		private AttackObject.TYPE missile_type;
		private int bullet_num;
		private string effect_id;
		private float timer;
		private STEP step = STEP.INIT;

		private bool is_upper;
		
		private List<GameObject> bullet_list = new List<GameObject>();

		/// <summary>
		/// Per-row arrays indexed by shot point: delay, fired flag, launch velocity and the point
		/// object itself.
		/// </summary>
		private float[][] shot_lag = new float[SLOT_NUM][];
		private bool[][] is_shot = new bool[SLOT_NUM][];
		private Vector3[][] shot_vel = new Vector3[SLOT_NUM][];
		private GameObject[][] shotPoint = new GameObject[SLOT_NUM][];

		private Element.ELEMENT target_color;
		private int ado_id;
		
		private BossShipControl m_pShipCtrl;
		private BossEnemyShipControl m_pEnemyShipCtrl;
		private Camera m_pMainCamera;

		/// <summary>
		/// Motion saved by StopShotObject for each newly paused missile, in stopObj order; oldPos
		/// is also used to snap already paused missiles back.
		/// </summary>
		private List<Vector3> oldPos = new List<Vector3>();
		private List<Vector3> oldVel = new List<Vector3>();
		private List<Vector3> oldAngVel = new List<Vector3>();
		private bool isStart;
		/// <summary>
		/// Missiles known to the pause logic; StopShotObject appends bullet_list entries it has not
		/// seen yet, so it stays in firing order, and it is never cleared.
		/// </summary>
		private List<GameObject> stopObj = new List<GameObject>();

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
		/// Stores settings only; step stays INIT until Start has built the shot data, so Init must
		/// run before Start.
		/// </summary>
		public void Init(int index, GameObject target, AttackObject.TYPE missile_type, bool is_upper, Element.ELEMENT target_color, int ado_id, string effect_id)
		{
			this.index = index;
			this.target = target;
			this.missile_type = missile_type;
			this.is_upper = is_upper;
			this.target_color = target_color;
			this.ado_id = ado_id;
			this.effect_id = effect_id;
		}

		private void Start()
		{
			m_pShipCtrl = base.gameObject.GetComponent<BossShipControl>();
			m_pEnemyShipCtrl = base.gameObject.GetComponent<BossEnemyShipControl>();
			m_pMainCamera = BossQuestCameraManager.Instance.cam_main;
			// Only one row is prepared, and later fired, per component, chosen by is_upper.
			if (is_upper)
			{
				ShotUpperMissile(index, target, missile_type);
			}
			else
			{
				ShotDownerMissile(index, target, missile_type);
			}

			step = STEP.UPDATE;
		}
		/// <summary>
		///	弾道速度を求める
		/// 詳しくは物理の運動方程式を参照
		/// 弾が放物線を描いて飛ぶイメージ
		/// </summary>
		private Vector3 CalcShotVel(Vector3 shot_pos, Vector3 target_pos, float gravity)
		{
			// Horizontal part: the ground-plane distance divided by arrival_time, so a point 10
			// units away gives horizontal speed 10.
			Vector3 pos = target_pos - shot_pos;
			pos.y = 0.0f;

			float ipy = shot_pos.y;	//射撃座標Y
			float tpy = target_pos.y;	//目標座標Y

			float dist = pos.magnitude;

			float speed = dist / arrival_time;
			Vector3 vec = pos.normalized * speed;

			float grav = gravity;

			// Solves tpy = ipy + vy·t + ½·g·t² for vy; with equal heights, t = 1 and g = −29.4, vy
			// = 14.7, so the missile rises and falls back; with g = +29.4 it is −14.7 and dips
			// first.
			float vy = (tpy - ipy - 0.5f * grav * arrival_time * arrival_time) / arrival_time;

			vec.y = vy;

			return vec;
		}

		//着弾点を算出
		private Vector3 CalcTargetPoint()
		{
			// Starts from the firing ship's own collision center, not the target's; with both
			// controllers present the enemy one is used.
			Vector3 targetCenter = Vector3.zero;

			if (m_pShipCtrl != null)
			{
				targetCenter = m_pShipCtrl.GetCollisionCenter();
			}

			if (m_pEnemyShipCtrl != null)
			{
				targetCenter = m_pEnemyShipCtrl.GetCollisionCenter();
			}

			//標的の座標算出
			Vector3 camPos;
			Vector3 screenPos = m_pMainCamera.WorldToViewportPoint(targetCenter);
			float min = float.MaxValue;

			Vector3 shootPoint = Vector3.zero;
			screenPos.z = 0;


			int horizon = 4;
			int vertical = 4;

			// A 4 by 4 grid over the full viewport (cell 0.25, centers 0.125 to 0.875); e.g. a
			// ship at viewport (0.3, 0.7) snaps to (0.375, 0.625).
			float spanHorizon = 1.0f / horizon;
			float spanVertical = 1.0f / vertical;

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

			// Random vertical offset of up to ±0.95 viewport units; the point is then placed on
			// the near clip plane and returned in world space.
			shootPoint.y += UnityEngine.Random.Range(-spanVertical * 3.8f, +spanVertical * 3.8f);
			shootPoint.z = m_pMainCamera.nearClipPlane;

			Vector3 worldPos = m_pMainCamera.ViewportToWorldPoint(shootPoint);
			camPos = worldPos;

			return camPos;
		}

		private void ShotUpperMissile(int index, GameObject target, AttackObject.TYPE missile_type)
		{
			// Builds the upper row's data from ShotPoint[1].
			Vector3 camPos = CalcTargetPoint();
			
			Vector3 targetCenter = Vector3.zero;

			CapsuleCollider cap = null;
			BossShipControl shipCtrl = target.GetComponent<BossShipControl>();
			if (shipCtrl != null)
			{
				targetCenter = shipCtrl.GetCollisionCenter();
				cap = shipCtrl.battle_ship_info.GetCapsuleCollider();
			}
			BossEnemyShipControl enemyShipCtrl = target.GetComponent<BossEnemyShipControl>();
			if (enemyShipCtrl != null)
			{
				targetCenter = enemyShipCtrl.GetCollisionCenter();
				cap = enemyShipCtrl.battle_ship_info.GetCapsuleCollider();
			}

			// The aim point is the near-plane point; from the target only the capsule is kept, to
			// size the z spread.
			targetCenter = camPos;

			//攻撃の中心座標を算出(固定)
			GameObject[] shooting = null;

			int UpperNum = 1;
			// If both controllers exist, the enemy controller's row wins.
			if (m_pShipCtrl != null)
			{
				shooting = m_pShipCtrl.battle_ship_info.ShotPoint[UpperNum];
			}
			if (m_pEnemyShipCtrl != null)
			{
				shooting = m_pEnemyShipCtrl.battle_ship_info.ShotPoint[UpperNum];
			}
			shotPoint[SLOT_UPPER] = shooting;


			int max = shooting.Length;
			shot_lag[SLOT_UPPER] = new float[max];
			is_shot[SLOT_UPPER] = new bool[max];
			int shooting_count = 0;
			for (int i = 0; i < max; i++)
			{
				//座標が入っていれば有効な発射口とする
				if (shooting[i] != null)
				{
					shooting_count++;
				}
			}
			// One delay per valid point, e.g. 3 valid points give {0, 0.1, 0.2} before shuffling.
			float[] shotLagBuff = new float[shooting_count];
			shot_vel[SLOT_UPPER] = new Vector3[max];

			for (int i = 0; i < max; i++)
			{
				// Lags are filled for the first shooting_count indices, where shooting_count is
				// the number of non-null points. Velocities are filled for every non-null point.
				if (i < shooting_count)
				{
					shotLagBuff[i] = SHOT_INTERVAL * i;
				}
				if (shooting[i] != null)
				{
					Vector3 cometo = targetCenter;
					///////最終的にCapsuleColliderをmodelにきちんと一致させるために必要なよくわからない変換処理
					float max01 = cap.height * 0.5f - cap.radius;
					// max01 is half the capsule height minus its radius, the half-length of its
					// straight part; height 10 and radius 2 spread the aim by up to ±3 along world
					// z.
					float RandDirValue = UnityEngine.Random.Range(-max01, max01);
					cometo.z += RandDirValue;
					///////
					shot_vel[SLOT_UPPER][i] = CalcShotVel(shooting[i].transform.position, cometo, GRAVITY);
				}
				//発射フラグを落としておく
				is_shot[SLOT_UPPER][i] = false;
			}
			// Shuffled so the delays fall on the points in random order; CopyTo fills from index
			// 0, leaving any later entries at 0.
			shotLagBuff = ArrayUtil.ShuffleArray(shotLagBuff);
			shotLagBuff.CopyTo(shot_lag[SLOT_UPPER], 0);
		}

		/// <summary>
		/// Same as ShotUpperMissile but for ShotPoint[0], stored in SLOT_UNDER, and with the
		/// gravity sign flipped for the aim.
		/// </summary>
		private void ShotDownerMissile(int index, GameObject target, AttackObject.TYPE missile_type)
		{
			Vector3 camPos = CalcTargetPoint();

			Vector3 targetCenter = Vector3.zero;

			CapsuleCollider cap = null;
			BossShipControl shipCtrl = target.GetComponent<BossShipControl>();
			if (shipCtrl != null)
			{
				targetCenter = shipCtrl.GetCollisionCenter();
				cap = shipCtrl.battle_ship_info.GetCapsuleCollider();
			}
			BossEnemyShipControl enemyShipCtrl = target.GetComponent<BossEnemyShipControl>();
			if (enemyShipCtrl != null)
			{
				targetCenter = enemyShipCtrl.GetCollisionCenter();
				cap = enemyShipCtrl.battle_ship_info.GetCapsuleCollider();
			}
			targetCenter = camPos;

			//攻撃の中心座標を算出(固定)
			GameObject[] shooting = null;

			int UnderNum = 0;
			if (m_pShipCtrl != null)
			{
				shooting = m_pShipCtrl.battle_ship_info.ShotPoint[UnderNum];
			}
			if (m_pEnemyShipCtrl != null)
			{
				shooting = m_pEnemyShipCtrl.battle_ship_info.ShotPoint[UnderNum];
			}
			shotPoint[SLOT_UNDER] = shooting;
			
			int max = shooting.Length;
			shot_lag[SLOT_UNDER] = new float[max];
			is_shot[SLOT_UNDER] = new bool[max];
			int shooting_count = 0;
			for (int i = 0; i < max; i++)
			{
				//座標が入っていれば有効な発射口とする
				if (shooting[i] != null)
				{
					shooting_count++;
				}
			}
			float[] shotLagBuff = new float[shooting_count];
			shot_vel[SLOT_UNDER] = new Vector3[max];

			for (int i = 0; i < max; i++)
			{
				if (i < shooting_count)
				{
					shotLagBuff[i] = SHOT_INTERVAL * i;
				}
				if (shooting[i] != null)
				{
					Vector3 cometo = targetCenter;

					///////最終的にCapsuleColliderをmodelにきちんと一致させるために必要なよくわからない変換処理
					float max01 = cap.height * 0.5f - cap.radius;
					float RandDirValue = UnityEngine.Random.Range(-max01, max01);
					cometo.z += RandDirValue;
					///////

					shot_vel[SLOT_UNDER][i] = CalcShotVel(shooting[i].transform.position, cometo, -GRAVITY);
				}
				//発射フラグを落としておく
				is_shot[SLOT_UNDER][i] = false;
			}
			shotLagBuff = ArrayUtil.ShuffleArray(shotLagBuff);
			shotLagBuff.CopyTo(shot_lag[SLOT_UNDER], 0);
		}

		// ゲーム中の更新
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
						// timer is shared by all points and compared to each point's delay.
						timer += Time.deltaTime;

						bool allShot = true;

						Vector3 a_zero = new Vector3(0.0f, 0.0f, 0.0f);

						if(is_upper)
						{
							GameObject[] shooting = shotPoint[SLOT_UPPER];
							//有効な発射口の数をカウント
							int shotPointCount = shooting.Length;
							int shotRobberCount = 0;
							for (int i = 0; i < shotPointCount; i++)
							{
								if (shooting[i] != null)
								{
									shotRobberCount++;
								}
							}

							bool[] isShotCount = is_shot[SLOT_UPPER];
							float[] shoting = shot_lag[SLOT_UPPER];

							Vector3[] vel = shot_vel[SLOT_UPPER];
							// Iterates over the fired-flag array, which has the same length as the
							// shot point row.
							shotPointCount = isShotCount.Length;
							for (int i = 0; i < shotPointCount; i++)
							{
								if(!isShotCount[i])
								{
									if (timer >= shoting[i])
									{
										// Null points fire nothing but are still marked as fired
										// so the row can finish.
										if (shooting[i] != null)
										{
											GameObject[] ignore_objects = new GameObject[] { null };
											GameObject bullet = null;
											// Each controller has its own CreateBullet; true marks
											// an upper-row missile, and only the enemy controller
											// receives target_color and effect_id.
											if (m_pShipCtrl != null)
											{
												ignore_objects[0] = m_pShipCtrl.battle_ship_info.hit_obj;
												bullet = m_pShipCtrl.CreateBullet(index, shooting[i].transform.position, vel[i], missile_type, ignore_objects,  true, ado_id);
												isStart = true;
											}
											if (m_pEnemyShipCtrl != null)
											{
												ignore_objects[0] = m_pEnemyShipCtrl.battle_ship_info.hit_obj;
												bullet = m_pEnemyShipCtrl.CreateBullet(index, shooting[i].transform.position, vel[i], missile_type, ignore_objects , true, target_color, ado_id, effect_id);
												isStart = true;
											}
											bullet_list.Add(bullet);

											Rigidbody rigid = bullet.GetComponent<Rigidbody>();
											ConstantForce force = bullet.GetComponent<ConstantForce>();

											// Force = mass × GRAVITY gives the acceleration of
											// −29.4 that CalcShotVel assumed for this row's arc.
											a_zero.y = rigid.mass * GRAVITY;
											force.force = a_zero;
										}
										isShotCount[i] = true;
									}
								}
								if (!isShotCount[i])
								{
									allShot = false;
								}
							}
						}
						else
						{
							GameObject[] shooting = shotPoint[SLOT_UNDER];
							//有効な発射口の数をカウント
							int shotPointCount = shooting.Length;
							int shotRobberCount = 0;
							for (int i = 0; i < shotPointCount; i++)
							{
								if (shooting[i] != null)
								{
									shotRobberCount++;
								}
							}

							bool[] isShotCount = is_shot[SLOT_UNDER];
							float[] shoting = shot_lag[SLOT_UNDER];

							Vector3[] vel = shot_vel[SLOT_UNDER];
							shotPointCount = isShotCount.Length;
							for (int i = 0; i < shotPointCount; i++)
							{
								if (!isShotCount[i])
								{
									if (timer >= shoting[i])
									{
										if (shooting[i] != null)
										{

											GameObject[] ignore_objects = new GameObject[] { null };
											GameObject bullet = null;
											if (m_pShipCtrl != null)
											{
												ignore_objects[0] = m_pShipCtrl.battle_ship_info.hit_obj;
												// Lower-row missiles pass false for the row flag,
												// and the enemy controller gets an empty effect id
												// instead of effect_id.
												bullet = m_pShipCtrl.CreateBullet(index, shooting[i].transform.position, vel[i], missile_type, ignore_objects , false, ado_id);
												isStart = true;
											}
											if (m_pEnemyShipCtrl != null)
											{
												ignore_objects[0] = m_pEnemyShipCtrl.battle_ship_info.hit_obj;
												bullet = m_pEnemyShipCtrl.CreateBullet(index, shooting[i].transform.position, vel[i], missile_type, ignore_objects , false,target_color, ado_id, string.Empty);
												isStart = true;
											}
											bullet_list.Add(bullet);
											Rigidbody rigid = bullet.GetComponent<Rigidbody>();
											ConstantForce force = bullet.GetComponent<ConstantForce>();

											// Upward force of mass × 29.4, matching the −GRAVITY
											// used for this row's aim.
											a_zero.y = rigid.mass * -GRAVITY;
											force.force = a_zero;
										}
										isShotCount[i] = true;
									}
								}
								if (!isShotCount[i])
								{
									allShot = false;
								}
							}
						}

						// Moves on only after every index of the row is marked fired.
						if (allShot)
						{
							step = STEP.CHECK_FINISH;
						}
					}
					break;
				case STEP.CHECK_FINISH:
					{
						// Waits until Unity reports every spawned missile destroyed, then removes
						// this component.
						bool anyBulletLeft = false;

						foreach (GameObject obj in bullet_list)
						{
							if (obj != null)
							{
								anyBulletLeft = true;
								break;
							}
						}

						if (!anyBulletLeft)
						{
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

		public void StopShotObject()
		{
			// Adds missiles fired since the previous call, so stopObj keeps bullet_list's order
			// and earlier entries keep their indices.
			if(bullet_list.Count > stopObj.Count)
			{
				for(int i = stopObj.Count; i < bullet_list.Count; i++)
				{
					stopObj.Add(bullet_list[i]);
				}
			}
			int j = 0;
			BossTargetNormalMissile script;
			foreach (GameObject obj in stopObj)
			{
				if(obj == null) continue;
				script = obj.GetComponent<BossTargetNormalMissile>();
				if (script != null)
				{
                    // First pause of a missile: saves its local position and motion, turns gravity
                    // off and cuts its velocities to a tenth rather than to zero.
                    if (script.isUpdateStop == false)
                    {
                        oldPos.Add(obj.transform.localPosition);

                        Rigidbody rigid = obj.GetComponent<Rigidbody>();
                        oldVel.Add(rigid.velocity);
                        oldAngVel.Add(rigid.angularVelocity);
                        rigid.useGravity = false;
                        rigid.Sleep();
                        rigid.velocity = rigid.velocity / 10.0f;
                        rigid.angularVelocity = rigid.angularVelocity / 10.0f;
                        script.isUpdateStop = true;
                    }
                    else if(j < oldPos.Count)
					{
						obj.transform.localPosition = oldPos[j++];
					}
				}
			}
			// Clearing isStart lets ReStartShotObject run; a missile fired later in UPDATE sets it
			// again.
			isStart = false;
		}

		public void ReStartShotObject()
		{
			// i below advances only for missiles with saved state and assumes the same ones
			// remain, in the same order, as when they were paused.
			if (isStart) return;
			int i = 0;
			BossTargetNormalMissile script; //確認用
			foreach (GameObject obj in stopObj)
			{
				if (obj != null)
				{
					script = obj.GetComponent<BossTargetNormalMissile>();
					if (script != null)
					{
						Rigidbody rigid = obj.GetComponent<Rigidbody>();
                        // Gravity stays off after resuming.
                        rigid.useGravity = false;
                        rigid.WakeUp();
						rigid.velocity = oldVel[i];
						rigid.angularVelocity = oldAngVel[i++];
						script.isUpdateStop = false; //確認用
					}
				}
			}
			// Saved states are cleared but stopObj is not, so the next pause saves every listed
			// missile again, as isUpdateStop is now false.
			oldPos.Clear();
			oldVel.Clear();
			oldAngVel.Clear();
			isStart = true;
		}

	}
}
