/*
 * Plays a single-ship heal. It runs a cut-in, which special skills skip, and a chant effect at the
 * caster. It then plays a heal effect and 3D sound on the healed ship, shows a recovery number
 * after over 2s, and finishes after over 4s. A dead target is repositioned before the camera turns
 * to it. When the number appears, the callback fires and ReloadShip replaces recovery_ship.
 * ForceFinish sends the callback again and destroys the chant effect and the sprite.
 */
using UnityEngine;

public class PerformanceHealing : PerformanceBase {

	private GameObject inv_ship;
	private GameObject recovery_ship;
	private RecoverSprite recover_sprite;
	private int recover_point;
	private bool is_dead;
	private bool IsSpecialSkill;
	//---------------------------------------------------------------------
	// [回復]ダメージ(演出)
	//---------------------------------------------------------------------
	public PerformanceHealing() {

	}

	public override void Awake() {
		base.Awake();
		step = STEP.INIT;
	}

	public void Init(int index, GameObject inv_ship, GameObject recovery_ship, int recover_point, int chara_id, string speech, bool IsSpecialSkill, string player_name, bool is_dead) {
		this.index = index;
		this.inv_ship = inv_ship;
		this.recover_point = recover_point;
		this.recovery_ship = recovery_ship;
		this.is_dead = is_dead;
		this.IsSpecialSkill = IsSpecialSkill;

		SetCutinInfo(chara_id, speech, player_name);
	}

	public override void Start () {
		base.Start();
	}

	public override void Update() {
		switch (step) {
		case STEP.INIT:
			// Special skills start no cut-in; CUT_IN still waits for the chant effect in
			// effect_obj to be destroyed.
			if (!IsSpecialSkill)
				CutinAnimStart(index, false, false);
			SetTgtCamera(inv_ship);

			effect_obj = CreateChantEffect(inv_ship, GetChantEffectName());
			step = STEP.CUT_IN;
			break;
		case STEP.CUT_IN:
			if (!CutinAnimIsPlaying() && (effect_obj == null)) {
				CutinAnimFinish();

				if (is_dead) {
					RelocationShip(recovery_ship, false);
				}
				SetTgtCamera(recovery_ship);

				GuildShipControl gsc = recovery_ship.GetComponent<GuildShipControl>();
				Vector3 point = gsc.GetCollisionCenter();
				GameObject ef = GameObject.Instantiate(EffectManager.Instance.prf_skill_c_nr00) as GameObject;
				ef.transform.position = point;
				SoundManager.Play3DSound("se_1001", ef.transform.position, true);
				timer = 0f;

				Destroy(ef, 3.0f);

				step = STEP.SEQUENCE1;
			}
			break;
		case STEP.SEQUENCE1:
			timer += Time.deltaTime;
			// The null check makes this block run once. timer is not reset, so SEQUENCE2's 4s is
			// measured from the heal effect, two seconds after the number.
			if (timer > 2.0f && recover_sprite == null) {
				recover_sprite = gameObject.AddComponent<RecoverSprite>();
				GuildShipControl gsc = recovery_ship.GetComponent<GuildShipControl>();
				Vector3 point = GuildCameraManager.Instance.WorldToScreenPoint(gsc.GetCollisionCenter());
				recover_sprite.Init(point, recover_point);
				CallbackDispNumberFunc(PerformanceType.Healing, index, recovery_ship, recover_point);
				// recovery_ship becomes ReloadShip's return value, and ForceFinish later reports
				// on that object.
				recovery_ship = ReloadShip(index, recovery_ship, false);

				step = STEP.SEQUENCE2;
			}
			break;
		case STEP.SEQUENCE2:
			timer += Time.deltaTime;
			if (timer > 4.0f) {
				// The field is cleared after the Destroy call so that ForceFinish does not destroy
				// the sprite a second time.
				if (recover_sprite != null) {
					Destroy(recover_sprite);
					recover_sprite = null;
				}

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

	public override void ForceFinish() {
		CallbackDispNumberFunc(PerformanceType.Healing, index, recovery_ship, recover_point);
		base.ForceFinish();

		if (effect_obj) {
			Destroy(effect_obj);
		}
		if (recover_sprite) {
			Destroy(recover_sprite);
		}
	}
}
