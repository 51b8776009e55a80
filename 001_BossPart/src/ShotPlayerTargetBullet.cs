/*
 * Fires a single aimed shot from the ship this component sits on at a target ship, then removes
 * itself. Awake resets the timer and state, and Init stores the shot parameters and arms the state
 * machine. Start reads the target set by Init, picks the shot point group and computes one
 * velocity that covers the gap to the target's predicted position in 0.2 seconds. On the first
 * Update after arming, CreateBullet spawns the shot from the ship's current collision centre, and
 * the component destroys itself in that same frame. CreateBullet picks a prefab and behaviour
 * component by bullet type and owner index, then places the bullet and sets its rigidbody
 * velocity.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 弾のタイミングスクリプト
/// </summary>
public class ShotPlayerTargetBullet : MonoBehaviour
{
	/// <summary>
	/// 主な流れ
	/// </summary>
	enum STEP
	{
		INIT,
		UPDATE,
		END,
	}

	/// <summary>
	/// At 0 every lag built from this is 0, so every slot is due on the first armed frame.
	/// </summary>
	private const float SHOT_INTERVAL = 0.00f;          //発射間隔.

	private int index;
	private GameObject target;
	private AttackObject.TYPE bullet_type;
	private float timer;
	private STEP step;
	private GameObject[] shotPoint;
	private float[] shot_lag;				// 発射時間.
	private bool[] is_shot;
	private Vector3 shot_vel;				// 発射先の速度.
	private int ship_id;
	private TargetMark.COLOR target_color;
	private int ado_id;

	ShipControlBase m_pShipCtrlBase;

	void Awake()
	{
		timer = 0;
		// Awake runs inside AddComponent, before a caller can reach Init, so the UPDATE step that
		// Init sets is not overwritten.
		step = STEP.INIT;
	}
	public void Init(int index,GameObject target, AttackObject.TYPE bullet_type, int ship_id, TargetMark.COLOR target_color, int bullet_num,int ado_id)
	{
		this.index = index;
		this.target = target;
		this.bullet_type = bullet_type;
		this.ship_id = ship_id;
		this.target_color = target_color;
		this.ado_id = ado_id;

		// Until this runs, Update stays in INIT and fires nothing.
		step = STEP.UPDATE;
	}

	// Use this for initialization
	void Start()
	{
		//発射元
		ShipControl shipcontrol = gameObject.GetComponent<ShipControl>();
		EnemyShipControl enemyshipcontrol = gameObject.GetComponent<EnemyShipControl>();
		BattleShipInfo battleshipinfo;
		// Player ships carry ShipControl and enemy ships carry EnemyShipControl; the shot point
		// info comes from whichever one is present.
		if(shipcontrol != null)
		{
			battleshipinfo = shipcontrol.battle_ship_info;
		}
		else
		{
			battleshipinfo = enemyshipcontrol.battle_ship_info;
		}

		QuestBattleManager qbm = QuestBattleManager.Instance;

		int side = ShipControlBase.CheckSide(gameObject, target);
		ShipControlBase tshipcontrolbase = target.GetComponent<ShipControlBase>();
		Vector3 targetpos = tshipcontrolbase.GetCollisionCenter();

		//ターゲットの何処に飛ばすか.
		const int AOIS_SIDE_SIDE = 3;
		const int AOIS_SIDE_CENTER = 2;
		// A positive CheckSide result takes shot point group 3, and anything else takes group 2.
		if (side > 0)
		{
			shotPoint = battleshipinfo.ShotPoint[AOIS_SIDE_SIDE];
		}
		else
		{
			shotPoint = battleshipinfo.ShotPoint[AOIS_SIDE_CENTER];
		}

		// 発射点.
		Vector3 shotpos = new Vector3();
		int shotpoint_num = 0;
		int max = shotPoint.Length;
		// Null shot points still get an is_shot slot, so the indices line up with shotPoint.
		is_shot = new bool[max];
		for (int i = 0; i < max; ++i)
		{
			if (shotPoint[i] != null)
			{
				shotpos += shotPoint[i].transform.position;
				++shotpoint_num;
			}
			is_shot[i] = false;
		}
		// 平均値を出す
		shotpos /= shotpoint_num;

		//発射弾の軌道ベクトル算出.
		//　弾も発射元と同じだけの時間をかけて進ませる。
		ShipControlBase shipcontrolbase = gameObject.GetComponent<ShipControlBase>();
		m_pShipCtrlBase = shipcontrolbase;
		Vector3 playerpos = shipcontrolbase.GetCollisionCenter();

		float Timer = 0.2f;		// Timerとは→弾が設置時間約0.2秒で届くという事.
		// Aims at where the target will be after 0.2 seconds of stage scrolling, measured from
		// this ship's collision centre.
		Vector3 vel = (targetpos + (qbm.stage_velocity * Timer)) - playerpos;
		float length = vel.magnitude;

		// timer秒で届くように調整.
		float speed = length / Timer;
		// normalized times length/Timer equals vel/0.2, so the bullet covers the gap in 0.2 s; a
		// gap of 10 units gives a speed of 50 units per second.
		Vector3 shotdir = vel.normalized * speed;

		shot_vel = shotdir;

		// 発射タイミング設定
		shot_lag = new float[max];
		// temp holds one lag per non-null point; after the shuffle, CopyTo fills the front of
		// shot_lag and any remaining slots keep 0.
		float[] temp_shot_lag = new float[shotpoint_num];
		for (int i = 0; i < max; ++i)
		{
			if (i < shotpoint_num)
			{
				temp_shot_lag[i] = SHOT_INTERVAL * i;
			}
		}
		temp_shot_lag = ArrayUtil.ShuffleArray<float>(temp_shot_lag);
		temp_shot_lag.CopyTo(shot_lag, 0);
	}

	// Update is called once per frame
	void Update()
	{
		//自分の船の位置を取得
		Vector3 playerpos = m_pShipCtrlBase.GetCollisionCenter();

		//主な流れ
		switch (step)
		{
			case STEP.INIT:
				{
				}
				break;
			case STEP.UPDATE:
				{
					//開始時間からの差分
					timer += Time.deltaTime;

					//弾
					bool all_shot = true;

					//発射時刻になったらshotpointの最寄りから発射.
					if (is_shot[0] == false && timer >= shot_lag[0])
					{
						if (shotPoint[0] != null)
						{
							GameObject[] ignore_object = new GameObject[1];
							ignore_object[0] = m_pShipCtrlBase.battle_ship_info.hit_obj;
							CreateBullet(index, playerpos, shot_vel, bullet_type, ignore_object, ship_id, false, TargetBulletBase.TARGET_COLOR.MAX, ado_id);
						}
						is_shot[0] = true;
					}

					// all_shot is never set false, so the component removes itself right after the
					// first armed frame; Destroy takes effect at frame end, and END keeps any
					// further call idle.
					if (all_shot == true)
					{

						//処理終了
						Destroy(this);
						step = STEP.END;
					}

				}
				break;
			case STEP.END:
				{ }
				break;
		}
	}
	GameObject CreateBullet(int index, Vector3 pos, Vector3 vel, AttackObject.TYPE type, GameObject[] ignore_object, int ship_id, bool is_upper, TargetBulletBase.TARGET_COLOR target_color, int ado_id)
	{
		Debug.Log("*****************************************CreateBullet:" + type);
		GameObject bullet = null;
		AttackObjectManager aom = AttackObjectManager.Instance;
		switch (type)
		{
			case AttackObject.TYPE.BULLET_NORMAL:
				{
					if (index == 0)
					{
						// Owner index 0 reuses any inactive pooled object from AttackObjectList
						// before instantiating a new white bullet.
						bullet = aom.AttackObjectList.Where(go => go != null && !go.activeSelf).FirstOrDefault();
						if (bullet == null)
						{
							bullet = (GameObject)Object.Instantiate(aom.prefab_normal_bullet_white);
						}
						else
						{
							bullet.SetActive(true);
							// A reused object has its collider re-enabled and its ConstantForce
							// disabled before the new behaviour component is attached.
							bullet.GetComponent<SphereCollider>().enabled = true;
							//リセット
							bullet.GetComponent<ConstantForce>().enabled = false;
						}

						AttackObjectManager.SetAttackObjectColor(bullet, this.target_color);
						//翼から弾が出る演出
						GameObject effect = null;
						// The effect is chosen by fever state first, then by target colour, and is
						// placed at the bullet's origin as its child so it moves with it.
						if (FeverGauge.Instance.IsFever())
						{
							effect = (GameObject)Object.Instantiate(aom.prf_attack_effect_f);
						}
						else
						{
							switch (this.target_color)
							{
								case TargetMark.COLOR.RED:
									{
										effect = (GameObject)Object.Instantiate(aom.prf_attack_effect_r);
									}
									break;
								case TargetMark.COLOR.GREEN:
									{
										effect = (GameObject)Object.Instantiate(aom.prf_attack_effect_g);
									}
									break;
								case TargetMark.COLOR.BLUE:
									{
										effect = (GameObject)Object.Instantiate(aom.prf_attack_effect_b);
									}
									break;
							}
						}
						effect.transform.parent = bullet.transform;
						effect.transform.localPosition = Vector3.zero;

						PlayerNormalBullet pbullet = bullet.AddComponent<PlayerNormalBullet>();
						pbullet.Init(index, ignore_object, ship_id, target_color, ado_id);
						// Only newly instantiated bullets are added, which keeps the pool list
						// free of duplicates.
						if(aom.AttackObjectList.Contains(bullet) == false)
						{
							aom.Add(bullet);
						}

						//【SE】
						SoundManager.Play3DSound("se_1031", pos, true);
					}
					else
					{

						// Any nonzero index gets a fresh enemy bullet with no pooling, effect or
						// sound.
						bullet = (GameObject)Object.Instantiate(aom.prefab_normal_bullet_enemy);
						TargetNormalBullet tbullet = bullet.AddComponent<TargetNormalBullet>();

						tbullet.Init(index, ignore_object, ship_id, target_color, ado_id);
					}
					break;
				}
			case AttackObject.TYPE.BULLET_RED:
				{
					bullet = (GameObject)Object.Instantiate(aom.prefab_bullet_magic);
					bullet.transform.parent = aom.attack_object.transform;

					RedBullet rbullet = bullet.AddComponent<RedBullet>();
					rbullet.Init(index, ignore_object, ship_id, target_color, ado_id);
				}
				break;
			case AttackObject.TYPE.BULLET_BLUE:
				{
					bullet = (GameObject)Object.Instantiate(aom.prefab_bullet_magic);
					bullet.transform.parent = aom.attack_object.transform;

					BlueBullet bbullet = bullet.AddComponent<BlueBullet>();
					bbullet.Init(index, ignore_object, ship_id, target_color, ado_id, string.Empty);
				}
				break;
			case AttackObject.TYPE.BULLET_GREEN:
				{
					bullet = (GameObject)Object.Instantiate(aom.prefab_bullet_magic);
					bullet.transform.parent = aom.attack_object.transform;

					GreenBullet gbullet = bullet.AddComponent<GreenBullet>();
					gbullet.Init(index, ignore_object, ship_id, target_color, ado_id);
				}
				break;
			case AttackObject.TYPE.MISSILE_NORMAL:
				{
					// Index 0 selects the player missile prefab, and any other index the enemy
					// one.
					if (index == 0)
					{
						bullet = (GameObject)Object.Instantiate(aom.prefab_normal_missile_player);
					}
					else
					{
						bullet = (GameObject)Object.Instantiate(aom.prefab_normal_missile_enemy);
					}
					bullet.transform.parent = aom.attack_object.transform;

					NormalMissile nmissile = bullet.AddComponent<NormalMissile>();
					nmissile.Init(index, ignore_object, is_upper, ado_id);
				}
				break;
			default:
				break;
		}

		//初速度の指定
		bullet.transform.position = pos;
		Rigidbody rb = bullet.GetComponent<Rigidbody>();
		if (rb != null)
		{
			rb.velocity = vel;
		}

		return bullet;
	}
}
