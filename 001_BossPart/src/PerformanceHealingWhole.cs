/*
 * Plays a heal on several ships at once from index-aligned arrays of targets, amounts and dead
 * flags, whose lengths are asserted equal. After the cut-in and chant effect end, dead targets are
 * relocated. The camera then frames a guild center from target_ship[0], and a skill effect chosen
 * by effect_id is attached in front of the camera. Over 2s later the recovery callback fires, a
 * RecoverSprite appears per ship and every target is relocated. Over 4s later the sky is reset and
 * ForceFinish runs.
 */
using UnityEngine;

public class PerformanceHealingWhole : PerformanceBase {

	private GameObject inv_ship;
	private GameObject[] target_ship;
	private int[] recover_point;
	private RecoverSprite[] recover_sprite;
	/// <summary>
	/// is_dead[k] says whether target_ship[k] is relocated before the camera moves.
	/// </summary>
	private bool[] is_dead;
	//---------------------------------------------------------------------
	// [回復]まとめてダメージ(演出)
	//---------------------------------------------------------------------
	public PerformanceHealingWhole() {

	}

	public override void Awake() {
		base.Awake();
		step = STEP.INIT;
	}

	public void Init(int index, GameObject inv_ship, GameObject[] target_ship, int[] recover_point, bool[] is_dead, int chara_id, string speech, string player_name, string effect_id) {

		DebugUtils.Assert(target_ship.Length == recover_point.Length);
		DebugUtils.Assert(is_dead.Length == recover_point.Length);
		this.index = index;
		this.inv_ship = inv_ship;
		this.recover_point = recover_point;
		this.target_ship = target_ship;
		this.is_dead = is_dead;
		this.effect_id = effect_id;

		SetCutinInfo(chara_id, speech, player_name);
	}

	public override void Start () {
		base.Start();
	}

	public override void Update() {
		switch (step) {
		case STEP.INIT:
			CutinAnimStart(index, false, false);
			SetTgtCamera(inv_ship);

			effect_obj = CreateChantEffect(inv_ship, GetChantEffectName());
			step = STEP.CUT_IN;
			break;
		case STEP.CUT_IN:
			if (!CutinAnimIsPlaying() && (effect_obj == null)) {
				CutinAnimFinish();

				for (int i=0; i<is_dead.Length; i++) {
					if (is_dead[i]) {
						RelocationShip(target_ship[i], true);
					}
				}

				Vector3 camera_position;
				// Unlike the attack sequence, index 0 frames my_guild_center and any other index
				// frames the rival guild.
				if (index == 0) {
					camera_position = GuildShipManager.instance.my_guild_center;
				} else {
					camera_position = GuildShipManager.instance.rival_guild_center;
				}
				Vector3 lookAt = camera_position;
				SetFocusCamera(target_ship[0], false, ref camera_position);
				main_camera.transform.position = camera_position;
				main_camera.transform.LookAt(lookAt);
				SkyManager.Instance.SetSkyPosition(camera_position);


				timer = 0;


				GameObject prefab = null;
				switch(effect_id) {
				case "e2001":
					prefab = EffectManager.Instance.LoadEffectPrefab("skill_g_nr01all");
					break;

				default:
					break;
				}
				GameObject ef = Object.Instantiate(prefab) as GameObject;
				ef.transform.parent = main_camera.transform;
				// Parented to the camera at local (0,0,20), the effect stays 20 units ahead of the
				// camera as it moves.
				ef.transform.localPosition = new Vector3(0, 0 , 20);

				float effect_destroy_time = EffectManager.Instance.GetParticleLifeTime(ef);
				Destroy(ef,effect_destroy_time);

				SoundManager.Play3DSound("se_1001", ef.transform.position, true);

				StartEffect();

				// The timer restarts here, so the numbers come over 2s after the effect and the
				// finish comes over 4s after it.
				timer = 0;

				step = STEP.SEQUENCE1;
			}
			break;
		case STEP.SEQUENCE1:
			timer += Time.deltaTime;
			if (timer > 2.0f) {
				CallbackDispNumberArrayFunc(PerformanceType.HealingWhole, index, target_ship, recover_point);

				StartDamageSprite();

				// Every target is relocated again here, dead or not, once the numbers are shown.
				for (int i=0; i<target_ship.Length; i++) {
					RelocationShip(target_ship[i], true);
				}
				step = STEP.SEQUENCE2;
			}
			break;
		case STEP.SEQUENCE2:
			timer += Time.deltaTime;
			if (timer > 4.0f) {
				SkyManager.Instance.SetSkyPosition(Vector3.zero);
				ForceFinish();
				timer = 0;
				step = STEP.END;
			}
			break;
		case STEP.END:
			is_finish = true;
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Adds one RecoverSprite component per target at the screen projection of its collision
	/// center, with recover_point at the same index.
	/// </summary>
	private void StartDamageSprite() {
		int cnt = 0;
		recover_sprite = new RecoverSprite[target_ship.Length];
		foreach(GameObject ship_obj in target_ship) {
			GuildShipControl gsc = ship_obj.GetComponent<GuildShipControl>();
			Vector3 point = GuildCameraManager.Instance.WorldToScreenPoint(gsc.GetCollisionCenter());
			recover_sprite[cnt] = gameObject.AddComponent<RecoverSprite>();
			recover_sprite[cnt].Init(point, recover_point[cnt]);
			cnt++;
		}
	}

	private void StartEffect() {
		foreach(GameObject ship_obj in target_ship) {
			GuildShipControl gsc = ship_obj.GetComponent<GuildShipControl>();
			SetRandomExplosionEffect(gsc);
		}
	}

	private void SetRandomExplosionEffect(GuildShipControl gsc) {

	}

	/// <summary>
	/// Sends the recovery callback itself, so the amounts are reported even when the sequence is
	/// cut short. It then destroys the chant effect and each sprite still present.
	/// </summary>
	public override void ForceFinish() {
		CallbackDispNumberArrayFunc(PerformanceType.HealingWhole, index, target_ship, recover_point);
		base.ForceFinish();

		if (effect_obj) {
			Destroy(effect_obj);
		}
		if (recover_sprite != null) {
			for (int i=0; i<recover_sprite.Length; i++ ) {
				if (recover_sprite[i]) {
					Destroy(recover_sprite[i]);
				}
			}
		}
	}
}
