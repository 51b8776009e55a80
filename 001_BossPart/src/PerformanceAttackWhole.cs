/*
 * Plays a group attack skill against several ships as a step machine driven by Update, and reports
 * the damage through a base-class callback. Init stores the attacker, index-aligned target and
 * damage arrays, the effect id and optional stun flags, and decides from the first target whether
 * a capital is hit. Update runs the cut-in and chant on the attacker, then frames the target side
 * with a darkened sky. Timed sequences then start the skill effect, show the damage numbers and,
 * once the effect is gone, restore the sky and call ForceFinish.
 */
using UnityEngine;
using System.Collections.Generic;

public class PerformanceAttackWhole : PerformanceBase {

	private GameObject inv_ship;
	/// <summary>
	/// Index-aligned with damage: damage[k] is the amount shown and reported for target_ship[k].
	/// </summary>
	private GameObject[] target_ship;
	private int[] damage;
	private DamageSprite[] damage_sprite;
	/// <summary>
	/// Decided from target_ship[0] alone; when true, only that ship is activated, framed and given
	/// a damage number.
	/// </summary>
	private bool is_capital = false;
	private bool isMyUserActionFlg;
	// スタンを受けたかどうかのフラグ
	private List<bool> stunnedList;
	//---------------------------------------------------------------------
	// [攻撃]まとめてダメージ(演出)
	//---------------------------------------------------------------------
	public PerformanceAttackWhole() {
	}

	public override void Awake() {
		base.Awake();
		step = STEP.INIT;
	}

	/// <summary>
	/// target_ship must be non-empty, since target_ship[0] is read below; stunnedThisTimesList may
	/// be null and is only forwarded to the damage callback.
	/// </summary>
	public void Init(int index, GameObject inv_ship, GameObject[] target_ship, int[] damage, int chara_id, string speech, string player_name, string effect_id, bool isMyUserAction = false, List<bool> stunnedThisTimesList = null)
	{
		DebugUtils.Assert(target_ship.Length == damage.Length);
		this.index = index;
		this.inv_ship = inv_ship;
		this.target_ship = target_ship;
		this.damage = damage;
		this.effect_id = effect_id;
		this.isMyUserActionFlg = isMyUserAction;
		this.stunnedList = stunnedThisTimesList;

		SetCutinInfo(chara_id, speech, player_name);

		is_capital = IsCapital(target_ship[0]);
	}

	public override void Start () {
		base.Start();
	}

	public override void Update() {
		switch (step) {
		case STEP.INIT:
			CutinAnimStart(index, false, false);
			SetTgtCamera(inv_ship);
			{
				string chant_effect_name = GetChantEffectName(effect_id);
				// An empty name means no chant effect; GetChantEffectName must return non-null,
				// because Equals is called on its result.
				if (!chant_effect_name.Equals(string.Empty)) {
					CreateChantEffect(inv_ship, chant_effect_name);
				}
			}

			timer = 0;
			step = STEP.CUT_IN;
			break;
		case STEP.CUT_IN:
			// Waits until the cut-in is over and effect_obj is null or destroyed; Unity's ==
			// reports a destroyed object as null.
			if (!CutinAnimIsPlaying() && (effect_obj == null)) {
				CutinAnimFinish();

				Vector3 camera_position;
				// Index 0 frames the rival side and any other index frames the own side, using the
				// capital center for capital attacks; for example, index 1 on ordinary ships aims
				// at my_guild_center.
				if (index == 0) {
					if (is_capital) {
						camera_position = GuildShipManager.instance.rival_capital_center;
					} else {
						camera_position = GuildShipManager.instance.rival_guild_center;
					}
				} else {
					if (is_capital) {
						camera_position = GuildShipManager.instance.my_capital_center;
					} else {
						camera_position = GuildShipManager.instance.my_guild_center;
					}
				}

				// lookAt keeps the unadjusted center because SetFocusCamera may rewrite
				// camera_position by ref; the camera sits at the adjusted point and faces the
				// original center.
				Vector3 lookAt = camera_position;
				SetFocusCamera(target_ship[0], is_capital, ref camera_position);
				main_camera.transform.position = camera_position;
				main_camera.transform.LookAt(lookAt);
				SkyManager.Instance.SetSkyPosition(camera_position);

				timer = 0;
				/* 攻撃前なのでスカイボックスはあえて真っ黒に */
				Color sky_color = new Color(64f/255f, 64f/255f, 64f/255f);
				SkyManager.Instance.SetSkyColor(sky_color, 0.2f);

				// A capital target is switched on for the sequence and switched off again in
				// SEQUENCE3 before its parts are vanished.
				if (is_capital) {
					target_ship[0].SetActive(true);
				}

				// From here a single timer runs through the sequences: the skill effect starts
				// after 1s, the damage numbers after 2s, and the finish comes no sooner than 4s.
				timer = 0f;
				step = STEP.SEQUENCE1;
			}
			break;
		case STEP.SEQUENCE1:
			timer += Time.deltaTime;
			if (timer > 1.0f) {
				StartEffect();
				step = STEP.SEQUENCE2;
			}
			break;
		case STEP.SEQUENCE2:
			timer += Time.deltaTime;
			if (timer > 2.0f) {
				CallbackAttackDispNumberArrayFunc(PerformanceType.AttackWhole, index, target_ship, damage, isMyUserActionFlg, stunnedList);

				StartDamageSprite();

				step = STEP.SEQUENCE3;
			}
			break;
		case STEP.SEQUENCE3:
			timer += Time.deltaTime;
			{
				// is_finish_effect is true while effect_obj exists and its particles are still
				// alive, so the finish waits until the effect is gone or dead.
				bool is_finish_effect = false;
				if(effect_obj && EffectManager.Instance.IsAliveParticle(effect_obj))
				{
					is_finish_effect = true;
				}
				if (timer > 4.0f && is_finish_effect == false) {
					/* スカイボックスの色が戻りきるまで大破演出はまたないとダメ */
					if(is_capital) {
						target_ship[0].SetActive(false);
						VanishCapitalParts(target_ship[0]);
					}

					// The sky goes back to mid grey with 0 as the second argument, where the
					// darkening used 0.2, and is recentred at the origin.
					Color sky_color = new Color(128f/255f, 128f/255f, 128f/255f);
					SkyManager.Instance.SetSkyColor(sky_color, 0);
					SkyManager.Instance.SetSkyPosition(Vector3.zero);

					ForceFinish();
					timer = 0;
					step = STEP.END;
				}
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
	/// Adds one DamageSprite component per target at the screen projection of its collision center,
	/// with the matching damage. For a capital, only slot 0 is filled and the rest stay null. Both
	/// index branches run the same code.
	/// </summary>
	private void StartDamageSprite() {
		int cnt = 0;
		damage_sprite = new DamageSprite[target_ship.Length];
		if (index == 0) {
			if (is_capital) {
				GuildShipControl gsc = target_ship[0].GetComponent<GuildShipControl>();
				Vector3 point = GuildCameraManager.Instance.WorldToScreenPoint(gsc.GetCollisionCenter());
				damage_sprite[cnt] = gameObject.AddComponent<DamageSprite>();
				damage_sprite[cnt].Init(point, damage[cnt]);
			} else {
				foreach(GameObject ship_obj in target_ship) {
					GuildShipControl gsc = ship_obj.GetComponent<GuildShipControl>();
					Vector3 point = GuildCameraManager.Instance.WorldToScreenPoint(gsc.GetCollisionCenter());
					damage_sprite[cnt] = gameObject.AddComponent<DamageSprite>();
					damage_sprite[cnt].Init(point, damage[cnt]);
					cnt++;
				}
			}
		} else {
			if (is_capital) {
				GuildShipControl gsc = target_ship[0].GetComponent<GuildShipControl>();
				Vector3 point = GuildCameraManager.Instance.WorldToScreenPoint(gsc.GetCollisionCenter());
				damage_sprite[cnt] = gameObject.AddComponent<DamageSprite>();
				damage_sprite[cnt].Init(point, damage[cnt]);
			} else {
				foreach(GameObject ship_obj in target_ship) {
					GuildShipControl gsc = ship_obj.GetComponent<GuildShipControl>();
					Vector3 point = GuildCameraManager.Instance.WorldToScreenPoint(gsc.GetCollisionCenter());
					damage_sprite[cnt] = gameObject.AddComponent<DamageSprite>();
					damage_sprite[cnt].Init(point, damage[cnt]);
					cnt++;
				}
			}
		}
	}

	/// <summary>
	/// Starts the skill visual once, on target_ship[0]: the capital branch uses it directly, and
	/// the foreach breaks after its first ship. It also swaps in an empty damage_sprite array,
	/// which StartDamageSprite replaces a second later.
	/// </summary>
	private void StartEffect() {
		damage_sprite = new DamageSprite[target_ship.Length];
		if (index == 0) {
			if (is_capital) {
				GuildShipControl gsc = target_ship[0].GetComponent<GuildShipControl>();
				SetRandomExplosionEffect(gsc);
			} else {
				foreach(GameObject ship_obj in target_ship) {
					GuildShipControl gsc = ship_obj.GetComponent<GuildShipControl>();
					SetRandomExplosionEffect(gsc);

					break;
				}
			}
		} else {
			if (is_capital) {
				GuildShipControl gsc = target_ship[0].GetComponent<GuildShipControl>();
				SetRandomExplosionEffect(gsc);
			} else {
				foreach(GameObject ship_obj in target_ship) {
					GuildShipControl gsc = ship_obj.GetComponent<GuildShipControl>();
					SetRandomExplosionEffect(gsc);

					break;
				}
			}
		}
	}

	/// <summary>
	/// Chooses the camera-front effect and sound by effect_id and keeps the effect in effect_obj,
	/// which SEQUENCE3 waits on. r2002, g2001 and g2002 also add an AddShipEffect that scatters hit
	/// effects over every target.
	/// </summary>
	private void SetRandomExplosionEffect(GuildShipControl gsc) {
		Vector3 center = gsc.battle_ship_info.bounds.center;
		float size = gsc.battle_ship_info.bounds.size.magnitude * 0.5f;
		Vector3 dir = GuildCameraManager.Instance.main_camera.transform.position - center;
		dir.Normalize();
		center += (dir*size);

		EffectManager ef_mana = EffectManager.Instance;

		AddShipEffect add_effect = null;

		switch(effect_id) {
		case "r2001":
			effect_obj = ef_mana.CreateCameraFrontEffect(GuildCameraManager.Instance.main_camera, 3.0f, "skill_c_ra02all");
			SoundManager.PlaySound("se_1004", true);
			break;
		case "r2002":
			effect_obj = ef_mana.CreateCameraFrontEffect(GuildCameraManager.Instance.main_camera, 3.0f, "skill_c_ra03all");
			// Runs alongside on this GameObject with the default 1.5s interval and destroys itself
			// after 3 seconds.
			add_effect = gameObject.AddComponent<AddShipEffect>();
			add_effect.Init("skill_c_ra01hit", target_ship, 3.0f);
			break;
		case "g2001":
			effect_obj = ef_mana.CreateCameraFrontEffect(GuildCameraManager.Instance.main_camera, 3.0f, "skill_c_ga06all");
			add_effect = gameObject.AddComponent<AddShipEffect>();
			add_effect.Init("skill_c_ga06hit", target_ship, 3.0f);
			SoundManager.PlaySound("se_1011", true);
			break;
		case "g2002":
			effect_obj = ef_mana.CreateCameraFrontEffect(GuildCameraManager.Instance.main_camera, 3.0f, "skill_c_ga04all");
			add_effect = gameObject.AddComponent<AddShipEffect>();
			add_effect.Init("skill_c_ga01hit", target_ship, 3.0f);
			break;
		case "g2003":
			effect_obj = ef_mana.CreateCameraFrontEffect(GuildCameraManager.Instance.main_camera, 3.0f, "skill_c_ga05all");
			SoundManager.PlaySound("se_1011", true);
			break;
		case "b2001":
			effect_obj = ef_mana.CreateCameraFrontEffect(GuildCameraManager.Instance.main_camera, 3.0f, "skill_c_ba02all");
			SoundManager.PlaySound("se_1012", true);
			break;
		case "b2002":
			effect_obj = ef_mana.CreateCameraFrontEffect(GuildCameraManager.Instance.main_camera, 3.0f, "skill_c_ba03all");
			SoundManager.PlaySound("se_1007", true);
			break;
		case "b2003":
			effect_obj = ef_mana.CreateCameraFrontEffect(GuildCameraManager.Instance.main_camera, 3.0f, "skill_c_ba11all");
			SoundManager.PlaySound("se_1015", true);
			break;
		case "b2004":
			effect_obj = ef_mana.CreateCameraFrontEffect(GuildCameraManager.Instance.main_camera, 3.0f, "skill_c_ba07all");
			SoundManager.PlaySound("se_1017", true);
			break;
		case "b2005":
			effect_obj = ef_mana.CreateCameraFrontEffect(GuildCameraManager.Instance.main_camera, 3.0f, "skill_c_ba08all");
			SoundManager.PlaySound("se_1014", true);
			break;
		case "b2006":
			effect_obj = ef_mana.CreateCameraFrontEffect(GuildCameraManager.Instance.main_camera, 3.0f, "skill_c_ra02all_ar");
			SoundManager.PlaySound("se_1004", true);
			break;
		}

		// The delayed Destroy lets the effect play out on its own; until then, IsAliveParticle
		// keeps SEQUENCE3 waiting.
		float effect_destroy_time = EffectManager.Instance.GetParticleLifeTime(effect_obj);
		Destroy(effect_obj,effect_destroy_time);
	}

	private void ExplosionEffect(Vector3 point) {
		GameObject explosion = null;

		GameObject prefab = EffectManager.Instance.prefab_explosion;
		explosion = Object.Instantiate(prefab) as GameObject;
		explosion.transform.position = point;
		explosion.transform.parent = EffectManager.Instance.effect_object.transform;
	}

	/// <summary>
	/// Sends the damage callback itself, so the numbers are reported even if the sequence is cut
	/// short. It then runs base cleanup and destroys the effect and every DamageSprite still
	/// present; empty capital slots are skipped by the check.
	/// </summary>
	public override void ForceFinish() {
		CallbackAttackDispNumberArrayFunc(PerformanceType.AttackWhole, index, target_ship, damage, isMyUserActionFlg, stunnedList);
		base.ForceFinish();

		if (effect_obj) {
			Destroy(effect_obj);
		}
		if (damage_sprite != null) {
			for (int i=0; i<damage_sprite.Length; i++ ) {
				if (damage_sprite[i]) {
					Destroy(damage_sprite[i]);
				}
			}
		}
	}
}
