/*
 * Plays a single-target ability up or down sequence as a step machine driven from Update. It runs
 * a cut-in with a chant effect on the casting ship, then a buff or debuff effect and sound on the
 * target, then the number sprite and result callback, then the finish. Steps only move forward,
 * and END sets is_finish for the caller to poll.
 */
using UnityEngine;

public class PerformanceAbilityUpDown : PerformanceBase
{
	private GameObject inv_ship;
	private GameObject target_ship;
	private SupportSprite support_sprite;
	private int ability_point;
	private bool is_disp_number;

	public override void Awake()
	{
		base.Awake();
		step = PerformanceBase.STEP.INIT;
	}

	public void Init(int index, GameObject inv_ship, GameObject target_ship, int ability_point, int chara_id, string speech, string player_name, string effect_id, Element.ELEMENT elem)
	{
		this.index = index;
		this.inv_ship = inv_ship;
		this.target_ship = target_ship;
		this.ability_point = ability_point;
		this.effect_id = effect_id;
		this.elem = elem;
		SetCutinInfo(chara_id, speech, player_name);
	}
	
	// Use this for initialization
	public override void Start()
	{
		base.Start();
	}
	
	// Update is called once per frame
	public override void Update()
	{
		switch(step)
		{
			case PerformanceBase.STEP.INIT:
				this.CutinAnimStart(index, false, false);
				this.SetTgtCamera(inv_ship);
				effect_obj = CreateChantEffect(inv_ship, GetChantEffectName(elem));
				step = PerformanceBase.STEP.CUT_IN;
				break;
			case PerformanceBase.STEP.CUT_IN:
				// The chant effect reference reads as null once Unity has destroyed it, so this
				// waits for both the cut-in and the chant to end.
				if(CutinAnimIsPlaying() == false && effect_obj == null)
				{
					this.CutinAnimFinish();
					this.SetTgtCamera(target_ship);
					GuildShipControl target_ship_control = target_ship.GetComponent<GuildShipControl>();
					Vector3 pos = target_ship_control.GetCollisionCenter();
					GameObject effect_prefab = null;
					string soundId = "se_1002";
					// Any effect id other than e1021 falls back to the same prefab and sound as
					// e1011.
					switch (effect_id)
					{
						case "e1011":
							effect_prefab = EffectManager.Instance.LoadEffectPrefab("skill_c_nsu00");
                            soundId = "se_1002";
                            break;
						case "e1021":
							effect_prefab = EffectManager.Instance.LoadEffectPrefab("skill_c_nsd00");
                            soundId = "se_1003";
                            break;
						default:
							effect_prefab = EffectManager.Instance.LoadEffectPrefab("skill_c_nsu00");
							soundId = "se_1002";
							break;
					}
					effect_obj = (GameObject)Instantiate(effect_prefab);
					effect_obj.transform.position = pos;
                    SoundManager.Play3DSound(soundId, effect_obj.transform.position, true);
					step = PerformanceBase.STEP.SEQUENCE1;
				}
				break;
			case PerformanceBase.STEP.SEQUENCE1:
				timer += Time.deltaTime;
				// is_disp_number limits the sprite and callback to a single run once 2 s have
				// passed. The sprite shows the magnitude, while the callback gets the signed
				// value.
				if(timer > 2.0f && is_disp_number == false)
				{
					this.support_sprite = gameObject.AddComponent<SupportSprite>();
					GuildShipControl target_ship_control = target_ship.GetComponent<GuildShipControl>();
					Vector3 pos = GuildCameraManager.Instance.WorldToScreenPoint(target_ship_control.GetCollisionCenter(), false);
					support_sprite.Init(pos, Mathf.Abs(ability_point));
					this.CallbackDispNumberFunc(PerformanceBase.PerformanceType.AbilityUpDown, index, target_ship, ability_point);
					is_disp_number = true;
				}
				// Finishing also waits for the target effect's particles to die, so this step can
				// run past 4 s.
				if(timer > 4.0f && !EffectManager.Instance.IsAliveParticle(effect_obj))
				{
					this.ForceFinish();
					Destroy(effect_obj);
					timer = 0.0f;
					step = PerformanceBase.STEP.END;
				}
				break;
			case PerformanceBase.STEP.END:
				is_finish = true;
				break;
		}
	}
	
	/// <summary>
	/// Sends the value through the callback as well, so a ForceFinish before the 2 s mark still
	/// reports it. It then removes the effect and the sprite.
	/// </summary>
	public override void ForceFinish()
	{
		this.CallbackDispNumberFunc(PerformanceBase.PerformanceType.AbilityUpDown, index, target_ship, ability_point);
		base.ForceFinish();
		if(effect_obj != null)
		{
			Destroy(effect_obj);
		}
		if(support_sprite != null)
		{
			Destroy(support_sprite);
		}
	}
}
