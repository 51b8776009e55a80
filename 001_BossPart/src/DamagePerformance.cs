/*
 * Plays the visible part of a damage hit on the object this component sits on, then removes
 * itself. Init must run before Start, because Start reads the attacker's shot points and gives
 * each one a shuffled firing delay. Each frame, Update sends three effect ids to a one-off ship
 * effect and every other id to a bullet volley. The volley fires one bullet per non-null shot
 * point once its delay has passed. It then waits until every spawned bullet is gone and destroys
 * the component, and OnDestroy clears any bullets and effect still alive.
 */
using UnityEngine;
using System.Collections.Generic;

public class DamagePerformance : MonoBehaviour {
	/// <summary>
	/// Step between staggered shot delays, also handed to AddShipEffect as its interval.
	/// </summary>
	private const float SHOT_INTERVAL		= 0.2f;

	private int index;
	private GameObject target;
	private float timer;
	private STEP step;
	private GameObject attack_ship;
	private GameObject damage_ship;
	private string effect_id;
	/// <summary>
	/// Nothing in this class assigns this, so every GuildBullet is initialised with TYPE.MAX.
	/// </summary>
	private AttackObject.TYPE bullet_type = AttackObject.TYPE.MAX;
	/// <summary>
	/// Jagged arrays indexed [shot point direction][slot]; the rows of the three arrays built in
	/// Start are sized from ShipShotPoint.Max.
	/// </summary>
	private GameObject[][] shotPoint;
	private float[][] shot_lag;
	private bool[][] is_shot;
	private Vector3[][] shot_vel;
	private List<GameObject> attack_object_list = new List<GameObject>();
	private GameObject effect_obj;
	private AddShipEffect ase;

	private enum STEP {
		INIT,
		UPDATE,
		CHECK_END,
		END,
	}

	private void Awake() {
		timer = 0;
		step = STEP.INIT;
	}

	/// <summary>
	/// Store the inputs only; Start uses attack_ship, so this must be called before Unity runs
	/// Start.
	/// </summary>
	public void Init(int index, GameObject attack_ship, GameObject damage_ship, string effect_id) {
		this.index = index;
		this.attack_ship = attack_ship;
		this.damage_ship = damage_ship;
		this.effect_id = effect_id;
	}
	
	private void Start () {
		GuildShipControl gsc = attack_ship.GetComponent<GuildShipControl>();

		// Start builds exactly ShipShotPoint.Max rows, but Update walks every row of shotPoint, so
		// this array needs exactly that many rows.
		shotPoint = gsc.battle_ship_info.ShotPoint;
		
		shot_lag = new float[(int)ShipShotPoint.Max][];
		is_shot = new bool[(int)ShipShotPoint.Max][];
		shot_vel = new Vector3[(int)ShipShotPoint.Max][];
		
		for (int i = 0; i < shot_lag.Length; i++) {
			shot_lag[i] = new float[shotPoint[i].Length];
			is_shot[i] = new bool[shotPoint[i].Length];
			shot_vel[i] = new Vector3[shotPoint[i].Length];
		}
		
		for (int i = 0; i < (int)ShipShotPoint.Max; i++) {
			// Counts the non-null points in row i; only that many delays are generated.
			int val_count = 0;
			for (int j = 0; j < shotPoint[i].Length; j++) {
				is_shot[i][j] = false;
				shot_lag[i][j] = 0.0f;
				
				if (shotPoint[i][j] == null) {
					continue;
				}
				
				Vector3 vel = Vector3.zero;
				switch ((ShipShotPoint)i) {
				case ShipShotPoint.ShotPointF:
					vel = attack_ship.transform.forward;
					break;
				case ShipShotPoint.ShotPointU:
					vel = attack_ship.transform.up;
					break;
				case ShipShotPoint.ShotPointD:
					vel = - attack_ship.transform.up;
					break;
				case ShipShotPoint.ShotPointL:
					vel = - attack_ship.transform.right;
					break;
				case ShipShotPoint.ShotPointR:
					vel = attack_ship.transform.right;
					break;
				default:
					break;
				}
				// 縲蠑ｾ騾溘ｏ縲
				vel *= 25.0f;
				shot_vel[i][j] = vel;
				
				val_count++;
			}
			// 騾溷ｺｦ蠕ｮ隱ｿ謨ｴ逕ｨ縺ｮ驕・ｻｶ謖・ｮ壹し繝悶Ν繝√Φ譎る俣
			float[] tmp_lag = new float[val_count];
			// Delays are 0, 0.2, 0.4 and so on; with 3 valid points the last shot leaves 0.4 s
			// after the first.
			for (int j = 0; j < val_count; j++) {
				tmp_lag[j] = SHOT_INTERVAL * j;
			}

			// The shuffled delays fill the first val_count slots of the row, whatever those slots
			// hold; any later slots keep delay 0 and fire on the first UPDATE frame.
			tmp_lag = ArrayUtil.ShuffleArray(tmp_lag);
			tmp_lag.CopyTo(shot_lag[i], 0);
		}

	}
	
	private void Update () {
		// The three listed ids use a single area effect instead of bullets; any other id,
		// including unknown ones, fires bullets.
		switch (effect_id) {
		case "r1002":	// 轣ｫ螻樔ｸ翫￡
		case "g1002":	// 閠先ｧ伜・蜉帶軟謖・
		case "b1002":	// 豌ｷ髮ｪ蠢懈・
			UpdateExplosionDamage();
			break;
		default:
			UpdateShotDamage();
			break;
		}
	}
	
	private void UpdateShotDamage() {
		GuildShipControl gsc = attack_ship.GetComponent<GuildShipControl>();
		switch (step) {
		case STEP.INIT:
			
			// INIT only advances, so no shot can leave before the next frame.
			step = STEP.UPDATE;
			break;
		case STEP.UPDATE:
			timer += Time.deltaTime;
			
			bool finish_flag = true;
			
			for (int i = 0; i < shotPoint.Length; i++) {
				for (int j = 0; j < shotPoint[i].Length; j++) {
					
					// 騾溷ｺｦ縺檎ｴ譖ｿ縺医〒蠢・ｦ√↑菴咲ｽｮ蛻・ｭ後▲縺ｦ縲譖ｿ繧邱壼ｽ｢陬懷ｮ
					if (!is_shot[i][j] && timer >= shot_lag[i][j]) {
						// A null slot is still marked shot below without a bullet, so the volley
						// can finish.
						if (shotPoint[i][j] != null) {

							Vector3 vel = Vector3.zero;

							// 蜿嶺ｻ倥ｒ縺薙ｓ縺ｪ諢溘§縺ｫ
							GuildShipControl gsc_util = base.gameObject.GetComponent<GuildShipControl>();
							Vector3 target_pos = gsc_util.GetCollisionCenter();

							if(gsc_util.battle_ship_info.GetType() == typeof(CapitalInfo)) {
								// 螟ｧ蝙狗愭悴
								BoxCollider box = gsc_util.battle_ship_info.hit_obj.GetComponent<BoxCollider>();

								// Half the box diagonal: a box of size (4,4,2) has magnitude 6, so
								// range is 3, x and y vary by ±3 and z by ±1.5.
								float range = box.size.magnitude * 0.5f;
								target_pos.z += Random.Range(-range*0.5f, range*0.5f);
								target_pos.x += Random.Range(-range, range);
								target_pos.y += Random.Range(-range, range);
							}
							else {
								// 謨ｰ蟇・嶌謗｢!?
								Vector3 size = gsc_util.battle_ship_info.bounds.size;
								// Other ship infos spread the aim over their bounds, ±half the
								// size on each axis.
								target_pos.z += Random.Range(-size.z*0.5f, size.z*0.5f);
								target_pos.x += Random.Range(-size.x*0.5f, size.x*0.5f);
								target_pos.y += Random.Range(-size.y*0.5f, size.y*0.5f);
							}

							switch ((ShipShotPoint)i) {
							case ShipShotPoint.ShotPointF:
								vel = base.gameObject.transform.forward;
								break;
							case ShipShotPoint.ShotPointU:
								vel = base.gameObject.transform.up;
								break;
							case ShipShotPoint.ShotPointD:
								vel = - base.gameObject.transform.up;
								break;
							case ShipShotPoint.ShotPointL:
								vel = - base.gameObject.transform.right;
								break;
							case ShipShotPoint.ShotPointR:
								vel = base.gameObject.transform.right;
								break;
							default:
								break;
							}

							// 笆ｽ譚謨ｰ謠・ｮ壻ｽ咲ｽｮ隱ｿ謨ｴ笆ｽ
							vel = (vel * 10f) + base.gameObject.transform.position + (base.gameObject.transform.forward * 30f); 
							
							// vel now holds the spawn point, 10 units along the shot direction
							// plus 30 ahead; for ShotPointF that is 40 units ahead. The normalized
							// difference gives a bullet speed of 40 toward the aim point.
							Vector3 mem = target_pos - vel; 
							mem.Normalize();

							Vector3 bullet_vel = mem * 40.0f;
							
							// Damage grade comes from the attacker's strength, while the bullet
							// spawns around this object.
							CreateDamageBullet(index, base.gameObject, gsc.battle_ship_info.strength, vel, bullet_vel);
						}
						is_shot[i][j] = true;
					}
					
					if (!is_shot[i][j]) {
						finish_flag = false;
					}
				}
			}
			
			// True only once every slot of every row has been marked shot.
			if (finish_flag) {
				step = STEP.CHECK_END;
			}
			break;
		case STEP.CHECK_END:
		{
			bool all_destroyed = true;
			// 蜈ｨ蠑ｾ襍ｰ邱壿◆繧企壼ｽ｢縺ｧ陦晉ｮ℃侭謇譎ら嶌谿九ｊ蠑ｾ蟇ｾ遲匁署
			foreach (GameObject attack_object in attack_object_list) {
				// Unity objects convert to false once destroyed, so any surviving bullet keeps the
				// state waiting.
				if (attack_object) {
					all_destroyed = false;
					break;
				}
			}
			
			if (all_destroyed) {
				// Removes only this component; OnDestroy runs next, and END keeps any remaining
				// Update call idle.
				Destroy(this);
				step = STEP.END;
			}
			break;
		}
		case STEP.END:
			break;
		default:
			break;
		}
	}
	
	private void UpdateExplosionDamage() {
		switch (step) {
		case STEP.INIT:
		{
			// 縲鬨皮尅霑ｽ蜉縲
			ase = base.gameObject.AddComponent<AddShipEffect>();
			switch (effect_id) {
			case "r1002":	// 轣ｫ螻樔ｸ翫￡
			{
				// Each effect targets only damage_ship, with a 2 s argument and the shot interval;
				// r1002 also plays a sound.
				ase.Init("skill_c_ra00", new GameObject[] {damage_ship}, 2f, SHOT_INTERVAL, null);
				SoundManager.PlaySound ("se_1010", true); //atack
				break;
			}
			case "g1002":	// 閠先ｧ伜・蜉帶軟謖・
			{
				ase.Init("skill_c_ga03", new GameObject[] {damage_ship}, 2f, SHOT_INTERVAL, null);
				break;
			}
			case "b1002":	// 豌ｷ髮ｪ蠢懈・
			{
				// b1002 is the only effect given the main camera.
				ase.Init("skill_c_ba00", new GameObject[] {damage_ship}, 2f, SHOT_INTERVAL, GuildCameraManager.Instance.main_camera);
				break;
			}
			}
			step = STEP.UPDATE;
			break;
		}
		case STEP.UPDATE:
		{
			// Unity reports the component as null once AddShipEffect has destroyed it, which ends
			// this performance.
			if (ase == null) {
				Destroy(this);
				step = STEP.END;
			}
			break;
		}
		case STEP.END:
			break;
		default:
			break;
		}
	}
	
	/// <summary>
	/// Spawns one bullet at pos with velocity vel, marks it for destruction after 3 s and records
	/// it so CHECK_END and OnDestroy can track it.
	/// </summary>
	private GameObject CreateDamageBullet(int index, GameObject ship, float strength, Vector3 pos, Vector3 vel) {
		GameObject new_bullet = null;
		
		//縲窶ｻ逡ｰ蟶ｸ陦晉ｮ玲凾縺ｫ蝠城｡後↓縺ｪ繧玖ｨ倥′繧翫∪縺吶・
		//謨ｰ險倅ｸ九ｒ縺九＠縺・ｘ驕ｿ譏ｯ豁｢縺ｨ縺励※蝠城｡後↑縺・ｼ壼ｽ｢縺悟盾蜉縺ｧ縺阪↑縺・ｼ［ｼｯ・ｼｭ謨咎未菫よｭ魂ｼｼ
		AttackObject.IgnoreCollisionLayer();

		switch (effect_id) {
		default: {
			GameObject prefab = AttackObjectManager.Instance.prefab_normal_bullet_white;
			new_bullet = Instantiate(prefab) as GameObject;
				// BS蠑ｾ閭ｽ蜿門ｾ・
				int bullet_grade = PerformanceNormalDemo.ChangeGrade (strength);
				// The grade is formatted as two digits, so grade 3 loads "gvg_attack03" and
				// parents it under the bullet.
				GameObject effect = EffectManager.Instance.LoadEffectPrefab ("gvg_attack" + bullet_grade.ToString ("d2"));
				GameObject inst = Instantiate (effect) as GameObject;
				inst.transform.parent = new_bullet.transform;
				inst.transform.localPosition = Vector3.zero; 
			break;}
		case "r1001":	// 轣ｫ譽剰ｻ溯ｸ誉
			new_bullet = EffectManager.Instance.CreateBullet("skill_c_ra01loop");
			break;
		case "g1001":	// 閠先ｧ伜・蜉帶軟蜻ｽ謖・
			new_bullet = EffectManager.Instance.CreateBullet("skill_c_ga01loop");
			break;
		case "g1003":	// 閠先ｧ伜・蜉帶軟謖・
			new_bullet = EffectManager.Instance.CreateBullet("skill_c_ga02loop");
			break;
		case "b1001":	// 豌ｷ髮ｪ蠢懈・
			new_bullet = EffectManager.Instance.CreateBullet("skill_c_ba01loop");
			// b1001 adds OrientedObject so its named child turns along the bullet's velocity.
			OrientedObject oo = new_bullet.AddComponent<OrientedObject>();
			oo.Init("skill_c_ba01loop(Clone)/ice_block");
			break;
		case "b1003":	// 豌ｷ髮ｪ蠢懈・
			new_bullet = EffectManager.Instance.CreateBullet("skill_c_ba09loop");
			break;
		case "b1005":	// 豌ｷ髮ｪ蠢懈・
			new_bullet = EffectManager.Instance.CreateBullet("skill_c_ba10loop");
			break;
		}
		
		// 笆ｽ蠑ｾ菴懈・笆ｽ
		GuildBullet bullet = new_bullet.AddComponent<GuildBullet>();
		// The bullet is told damage_ship as its target, whichever object fired it.
		bullet.Init(index, bullet_type, damage_ship, null);
		
		// 逋ｺ蟆・
		// 豎守畑逋ｺ蟆・
		new_bullet.transform.position = pos;
		Rigidbody rb = new_bullet.GetComponent<Rigidbody>();
		// Effect bullets may lack a Rigidbody; one is added so velocity can be set.
		if (rb == null) {
			rb = new_bullet.AddComponent<Rigidbody>();
		}
		if (rb != null) {
			rb.velocity = vel;
		}
		

		// 3遘呈ｭ｣邱壹わ繝・ヨ譎ょ炎髯､ 笘・和蠖薙◆繧灘・蜑頑署緇?
		Destroy(new_bullet, 3.0f);
		
		// 笆ｽ繝ｪ繧ｹ繝医↓逋ｻ骭ｲ笆ｽ. 蜍輔″邨ゅｏ縺｣縺溘ｉ蜑企勁
		attack_object_list.Add(new_bullet);
		
		// With the 3 s lifetime, CHECK_END ends at most about 3 s after the last shot.
		return new_bullet;
	}

	private void OnDestroy() {
		// Cleans up anything still alive when the component is removed early or by itself.
		if (ase) {
			Destroy(ase);
		}
		foreach (GameObject attack_object in attack_object_list) {
			if (attack_object) {
				Destroy(attack_object);
			}
		}
		attack_object_list.Clear ();
	}

}
