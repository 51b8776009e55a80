/*
 * Plays an item heal on one ship. After the cut-in ends, the camera moves to the target, where a
 * particle effect and a 3D sound play. After over 1.5s, a SupportSprite shows recover_point at the
 * ship's screen position and the recovery callback fires. Over 3s later the sky is reset and
 * ForceFinish runs. No chant effect is created, so CUT_IN waits on the cut-in alone.
 */
using UnityEngine;

public class PerformanceUseItem : PerformanceBase {

	private GameObject target_ship;
	private SupportSprite support_sprite;
	private int recover_point;
	//---------------------------------------------------------------------
	// [アイテム]回復(演出)
	//---------------------------------------------------------------------
	public PerformanceUseItem() {

	}

	public override void Awake() {
		base.Awake();
		step = STEP.INIT;
	}

	public void Init(int index, GameObject target_ship, int recover_point, int chara_id, string speech, string player_name) {
		this.index = index;
		this.target_ship = target_ship;
		this.recover_point = recover_point;

		SetCutinInfo(chara_id, speech, player_name);
	}

	public override void Start () {
		base.Start();
	}

	public override void Update() {
		switch (step) {
		case STEP.INIT:
			CutinAnimStart(index, true, true);

			step = STEP.CUT_IN;
			break;
		case STEP.CUT_IN:
			if (!CutinAnimIsPlaying()) {
				CutinAnimFinish();

				SetTgtCamera(target_ship);

				GuildShipControl gsc = target_ship.GetComponent<GuildShipControl>();
				Vector3 point = gsc.GetCollisionCenter();
				GameObject prefab = EffectManager.Instance.LoadEffectPrefab("skill_g_nc00");
				effect_obj = GameObject.Instantiate(prefab) as GameObject;
				effect_obj.transform.position = point;
				SoundManager.Play3DSound("se_1001", effect_obj.transform.position, true);

				float effect_destroy_time = EffectManager.Instance.GetParticleLifeTime(effect_obj);
				// effect_obj is left to expire after its particle lifetime; ForceFinish destroys
				// it sooner if it still exists.
				Destroy(effect_obj, effect_destroy_time);

				step = STEP.SEQUENCE1;
			}
			break;
		case STEP.SEQUENCE1:
			timer += Time.deltaTime;
			// The null check makes this block run once, and resetting timer makes SEQUENCE2 count
			// its 3s from the number.
			if (timer > 1.5f && support_sprite == null) {

				support_sprite = gameObject.AddComponent<SupportSprite>();
				GuildShipControl gsc = target_ship.GetComponent<GuildShipControl>();
				Vector3 point = GuildCameraManager.Instance.WorldToScreenPoint(gsc.GetCollisionCenter());
				support_sprite.Init(point, recover_point);

				CallbackDispNumberFunc(PerformanceType.UseItem, index, target_ship, recover_point);
				timer = 0;
				step = STEP.SEQUENCE2;
			}
			break;
		case STEP.SEQUENCE2:
			timer += Time.deltaTime;
			if (timer > 3.0f) {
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
	/// Repeats the callback, so the amount is reported even when the sequence is cut short, then
	/// destroys the effect and the sprite if they are present.
	/// </summary>
	public override void ForceFinish() {
		CallbackDispNumberFunc(PerformanceType.UseItem, index, target_ship, recover_point);
		base.ForceFinish();

		if (effect_obj) {
			Destroy(effect_obj);
		}
		if (support_sprite) {
			Destroy(support_sprite);
		}
	}
}
