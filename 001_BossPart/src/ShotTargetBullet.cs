/*
 * Fires a volley from a ship's shot points, at most one bullet per point and at most the requested
 * count, and stays alive until every bullet it spawned is gone. Awake resets timer and state, and
 * Init stores the parameters and arms the state machine. Start needs the target and bullet_num
 * from Init; it picks and trims the shot points and gives each one a velocity toward a spot on the
 * camera's near plane. Update spawns each due bullet through CreateBullet and records it in
 * bullet_list, then moves to CHECK_FINISH and polls that list until all entries are destroyed
 * before removing the component. CreateBullet builds the type-specific bullet and then applies
 * shared scale, trail and velocity settings.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 弾のタイミングスクリプト
/// </summary>
public class ShotTargetBullet : MonoBehaviour
{
	/// <summary>
	/// 主な流れ
	/// </summary>
	enum STEP
	{
		INIT,
		UPDATE,
		CHECK_FINISH,
		END,
	}

	/// <summary>
	/// At 0 every shot lag is 0, so all points fire on the first armed frame.
	/// </summary>
	private const float SHOT_INTERVAL = 0.00f;          //発射間隔.

	private int index;
	private GameObject target;
	private AttackObject.TYPE bullet_type;
	private int bullet_num;
	//エフェクト
	private string effect_id;
	/// <summary>
	/// Divisor for the bullet velocity, applied only to BLACK shots; it defaults to 1.
	/// </summary>
	private float attack_speed;

	private float timer;
	private STEP step;
	private GameObject[] shotPoint;
	private float[] shot_lag;				// 発射時間.
	private bool[] is_shot;
	private Vector3[] shot_vel;				// 発射先の速度.
	private int ship_id;
	private TargetBulletBase.TARGET_COLOR target_color;
	private int ado_id;

	/// <summary>
	/// Holds every spawned bullet; CHECK_FINISH waits until none of them is left.
	/// </summary>
	private List<GameObject> bullet_list = new List<GameObject>();
	ShipControlBase m_pShipCtrlBase;

	void Awake()
	{
		timer = 0;
		// Awake runs inside AddComponent, before Init can be called, so the UPDATE step that Init
		// sets survives.
		step = STEP.INIT;
	}
	public void Init(int index, GameObject target, AttackObject.TYPE bullet_type, int ship_id, TargetBulletBase.TARGET_COLOR target_color, int bullet_num, int ado_id, string effect_id, float attack_speed = 1.0f)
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

		// Update stays idle in INIT until this is called.
		step = STEP.UPDATE;
	}

	// Use this for initialization
	void Start()
	{
		//発射元
		ShipControlBase shipcontrolbase = gameObject.GetComponent<ShipControlBase>();
		m_pShipCtrlBase = shipcontrolbase;

		int side = ShipControlBase.CheckSide(gameObject, target);
		ShipControlBase tshipcontrolbase = target.GetComponent<ShipControlBase>();
		Vector3 targetpos = tshipcontrolbase.GetCollisionCenter();

		//ターゲットの何処に飛ばすか.
		int AOIS_SIDE_SIDE = 3;
		int AOIS_SIDE_CENTER = 2;
		// A positive CheckSide result selects shot point group 3, and anything else group 2.
		if (side > 0)
		{
			if(shipcontrolbase != null)
				shotPoint = shipcontrolbase.battle_ship_info.ShotPoint[AOIS_SIDE_SIDE];
		}
		else
		{
			if (shipcontrolbase != null)
				shotPoint = shipcontrolbase.battle_ship_info.ShotPoint[AOIS_SIDE_CENTER];
		}

		//	AOIS発射位置.
		int shotPointNum = shotPoint.Length;
		// Keeps only the first bullet_num points; 5 points with bullet_num 3 keep indices 0 to 2,
		// so no more than bullet_num bullets are fired.
		if (shotPointNum > bullet_num)	//射出点より発射数が多い時、射出点の配置を少ない時と同じ(スキル処理メソッド参照)
		{
			// 指定発射数に射出点配数を減らす.
			GameObject[] array_trg = new GameObject[bullet_num];
			for (int i = 0; i < bullet_num; ++i)
			{
				array_trg[i] = shotPoint[i];
			}
			shotPoint = array_trg;
			shotPointNum = bullet_num;
		}

		// 発射点.
		Vector3 shotpos = new Vector3();
		int shotpoint_num = 0;
		// Null entries are left out of both the position sum and the count used for the average.
		for (int i = 0; i < shotPointNum; ++i)
		{
			if (shotPoint[i] != null)
			{
				shotpos += shotPoint[i].transform.position;
				++shotpoint_num;
			}
		}

		shotpos /= shotpoint_num;

		// ターゲットまでのベクトル
		Vector3 targetBaseVec = targetpos - shotpos;

		// 矢印発射位置.
		Camera cam = QuestCameraManager.Instance.cam_main;
		Vector3 camPos = cam.gameObject.transform.position;
		Vector3 camViewP = cam.WorldToViewportPoint(shotpos);
		float length = float.MaxValue;
		Vector3 aroowViewP = Vector3.zero;
		camViewP.z = 0.0f;								// とりあえずz処理.
		int cameraViewSize_x = 4;
		int cameraViewSize_y = 4;
		float viewportScale_x = 0.9f / cameraViewSize_x;		// 上下左右(x2の2分割)分から引いた所.
		float viewportScale_y = 0.9f / cameraViewSize_y;
		for(int j = 0; j < cameraViewSize_y; ++j) {
			for(int i = 0; i < cameraViewSize_x; ++i)
			{
				Vector3 vp = Vector3.zero;
				vp.x = (i * viewportScale_x) + (viewportScale_x * 0.5f); // 中心にして応答させる為.
				vp.y = (j * viewportScale_y) + (viewportScale_y * 0.5f);

				float len = (camViewP - vp).magnitude;
				if(len < length) {
					aroowViewP = vp;
					length = len;
				}
			}
		}

		const float scale_y = 3.8f;
		aroowViewP.y += Random.Range(-viewportScale_y * scale_y, viewportScale_y * scale_y);

		aroowViewP.z = cam.nearClipPlane;

		Vector3 aroowPos = cam.ViewportToWorldPoint(aroowViewP);
		camPos = aroowPos;

		targetBaseVec = camPos - shotpos;

		float speed = 4;
		Vector3 shotdirbase = targetBaseVec.normalized * speed;

		//発射弾の軌道ベクトル算出.
		shot_vel = new Vector3[shotPointNum];
		shot_lag = new float[shotPointNum];					// 発射タイミング設定.
		is_shot = new bool[shotPointNum];

		float[] temp_shot_lag = new float[shotpoint_num];
		for (int i = 0; i < shotPointNum; ++i)
		{
			if(shotPoint[i] != null)
			{
				//とりあえず、少し中央にめがけて撃つ
				Vector3 screen = cam.WorldToViewportPoint(shotPoint[i].transform.position);
				screen.z = cam.nearClipPlane;

				Vector3 aroowPos1 = cam.ViewportToWorldPoint(screen);
				targetBaseVec = aroowPos1 - shotPoint[i].transform.position;
				// normalized * 4 * magnitude / 16 equals the offset times 0.25, so at constant
				// velocity the bullet reaches that spot in 4 s; an offset of 8 units gives a speed
				// of 2.
				shotdirbase = targetBaseVec.normalized * speed * targetBaseVec.magnitude / 16;  // 16は画面上の基準矢印とビューポート移射した発射先座標の距離.

				shot_vel[i] = shotdirbase;
			}

			// temp_shot_lag has one entry per non-null point, so only the first shotpoint_num
			// indices are written, each as 0.
			if (i < shotpoint_num)
			{
				temp_shot_lag[i] = 0.00f * i;
			}
			is_shot[i] = false;
		}
		// The shuffled lags fill the front of shot_lag, and any slots past the non-null count stay
		// 0.
		temp_shot_lag = ArrayUtil.ShuffleArray<float>(temp_shot_lag);
		temp_shot_lag.CopyTo(shot_lag, 0);
	}

	// Update is called once per frame
	void Update()
	{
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
					int shotpoint_num = 0;
					// Each slot fires once, when timer reaches its lag; null points are marked as
					// shot without spawning, so they never hold up completion.
					for (int i = 0, max = shotPoint.Length; i < max; ++i)
					{
						if (shotPoint[i] != null)
						{
							++shotpoint_num;
						}

						//発射時刻になったらshotpointの最寄りから発射.
						if (is_shot[i] == false && timer >= shot_lag[i])
						{
							if (shotPoint[i] != null)
							{
								GameObject[] ignore_object = new GameObject[1];
								// The firing ship's own hit object is passed as the object the
								// bullet should ignore.
								ignore_object[0] = m_pShipCtrlBase.battle_ship_info.hit_obj;
								GameObject bu = CreateBullet(index, shotPoint[i].transform.position, shot_vel[i], bullet_type, ignore_object, ship_id, false, target_color, ado_id, effect_id, this.attack_speed);
								bullet_list.Add(bu);
							}
							is_shot[i] = true;
						}

						// all_shot stays true only if every slot has fired in this frame or an
						// earlier one.
						if (is_shot[i] == false)
						{
							all_shot = false;
						}
					}

					//発射完了(遅延でないタイプのバレットを考慮)
					if (all_shot == true)
					{
						step = STEP.CHECK_FINISH;
					}

				}
				break;
			case STEP.CHECK_FINISH:
				{
					// isDelete becomes true while any spawned bullet still exists; destroyed Unity
					// objects compare equal to null, so the list counts as empty once every bullet
					// is destroyed.
					bool isDelete = false;
					//発射点で撃った弾が全部消えたら自分を消去
					foreach (GameObject go in bullet_list)
					{
						if (go != null)
						{
							isDelete = true;
							break;
						}
					}
					if (isDelete == false)
					{
						// Removes only this component, not the ship; END keeps Update idle for the
						// rest of the frame.
						Destroy(this);
						this.step = STEP.END;
					}
				}
				break;
			case STEP.END:
				{ }
				break;
		}
	}
	GameObject CreateBullet(int index, Vector3 pos, Vector3 vel, AttackObject.TYPE type, GameObject[] ignore_object, int ship_id, bool is_upper, TargetBulletBase.TARGET_COLOR target_color, int ado_id, string effect_id, float attack_speed)
	{
		GameObject bullet = null;
		AttackObjectManager aom = AttackObjectManager.Instance;
		switch (type)
		{
			case AttackObject.TYPE.BULLET_NORMAL:
				{
					// Normal bullets are always freshly instantiated and renamed; no pool is used
					// here.
					bullet = (GameObject)Object.Instantiate(aom.prefab_normal_bullet_white);
					bullet.name = "BulletEnemy(Clone)";
					//エフェクトを射出
					GameObject prf_effect_p;
					// A null or empty effect_id uses the default e02 effect, and any other value
					// loads the prefab through EffectManager.
					if (string.IsNullOrEmpty(effect_id)) { prf_effect_p = aom.prf_attack_effect_e02; }
					else
					{
						prf_effect_p = EffectManager.Instance.LoadEffectPrefab(effect_id);
					}
					GameObject effect = (GameObject)Object.Instantiate(prf_effect_p);
					effect.transform.parent = bullet.transform;
					effect.transform.localPosition = Vector3.zero;
					prf_effect_p = null;

					TargetNormalBullet tbullet = bullet.AddComponent<TargetNormalBullet>();

					tbullet.Init(index, ignore_object, ship_id, target_color, ado_id);
				}
				break;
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
					bbullet.Init(index, ignore_object, ship_id, target_color, ado_id, effect_id);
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
					// Missiles always use the enemy missile prefab with TargetNormalMissile,
					// whatever the index.
					bullet = (GameObject)Object.Instantiate(aom.prefab_normal_missile_enemy);
					bullet.transform.parent = aom.attack_object.transform;

					TargetNormalMissile tmissile = bullet.AddComponent<TargetNormalMissile>();
					tmissile.Init(index, ignore_object, is_upper, ship_id, target_color, ado_id);
				}
				break;
			default:
				break;
		}

		//初速度の指定
		bullet.transform.position = pos;
		// Every type is scaled to 0.4 and, if it has a TrailRenderer, gets a trail 0.3 wide at
		// both ends.
		bullet.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
		TrailRenderer trail = bullet.GetComponent<TrailRenderer> ();
		if(trail != null) {
			trail.startWidth = 0.3f;
			trail.endWidth = 0.3f;
		}

		Rigidbody rb = bullet.GetComponent<Rigidbody>();
		if (rb != null)
		{
			// Only BLACK shots are slowed by attack_speed; attack_speed 2 turns a velocity of
			// (0,0,4) into (0,0,2), while every other colour divides by 1.
			vel = vel / (target_color == TargetBulletBase.TARGET_COLOR.BLACK ? attack_speed : 1f);
			rb.velocity = vel;
		}

		return bullet;
	}
}
