/*
 * Plays one ship's attack on another as a timed step machine. It runs an optional cut-in and a
 * chant or shot effect from the attacker, then a damage performance on the target 2 s later, then
 * the damage number and result callback 2 s after that, then cleanup. A capital-type target is
 * activated for the hit and deactivated afterward. ForceFinish also sends the callback, and END
 * calls ForceFinish, so the result goes out even when the performance is cut short.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PerformanceAttack : PerformanceBase
{
	private GameObject attack_ship;
	private GameObject damage_ship;
	private GameObject cloud;
	private DamageSprite damage_sprite;
	private int damage;
	private bool isSpecialSkill;
	private bool isMyUserActionFlg;
	private List<bool> stunnedList;


	public override void Awake()
	{
		base.Awake();
		step = PerformanceBase.STEP.INIT;
	}
	
	public void Init(int index, GameObject attack_ship, GameObject damage_ship, int damage, int chara_id, string speech, string player_name, string effect_id, bool isSpecialSkill = false, bool isMyUserAction = false, List<bool> stunnedThisTimeList = null )
	{
        this.index = index;
		this.damage = damage;
		this.attack_ship = attack_ship;
		this.damage_ship = damage_ship;
		this.isMyUserActionFlg = isMyUserAction;
		this.stunnedList = stunnedThisTimeList;

		SetCutinInfo(chara_id, speech, player_name);
		this.effect_id = effect_id;
		this.isSpecialSkill = isSpecialSkill;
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
				// Special skills skip the cut-in animation.
				if(!isSpecialSkill)
				{
					this.CutinAnimStart(index, false, false);
				}
				step = PerformanceBase.STEP.CUT_IN;
				break;
				
			case PerformanceBase.STEP.CUT_IN:
				GuildShipControl attack_ship_control = attack_ship.GetComponent<GuildShipControl>();
				List<GameObject> ship_list = new List<GameObject>();
				ship_list.AddRange(GuildShipManager.instance.my_guild_ship);
				ship_list.AddRange(GuildShipManager.instance.rival_guild_ship);
				this.SetTgtCamera(attack_ship);
				string chant_prefab_name = GetChantEffectName(effect_id);
				// An empty chant name means the attacker plays its own shot performance instead.
				if(!chant_prefab_name.Equals(string.Empty))
				{
					CreateChantEffect(attack_ship, chant_prefab_name);
				}
				else
				{
					this.shot_performance = attack_ship_control.ShotPerformance(index, effect_id);
				}
				step = PerformanceBase.STEP.SEQUENCE1;
				break;

			case PerformanceBase.STEP.SEQUENCE1:
				timer += Time.deltaTime;
				if(timer > 2.0f)
				{
					GuildShipControl damage_ship_control = damage_ship.GetComponent<GuildShipControl>();
					cloud = null;
					// This is an exact type comparison, so a subclass of CapitalInfo does not
					// match. The ship is activated here and deactivated again in SEQUENCE3.
					if(damage_ship_control.battle_ship_info.GetType() == typeof(CapitalInfo))
					{
						damage_ship.SetActive(true);
					}

					this.SetTgtCamera(damage_ship);
					damage_performance = damage_ship_control.DamagePerformance(index, attack_ship, damage_ship, effect_id);

					if(cloud != null)
					{
						cloud.transform.position = damage_ship.transform.position-main_camera.transform.forward*10;
					}
					// Resetting the timer makes SEQUENCE2 count its 2 s from the damage
					// performance.
					timer = 0.0f;
					step = PerformanceBase.STEP.SEQUENCE2;
				}
				break;
				
			case PerformanceBase.STEP.SEQUENCE2:
				timer += Time.deltaTime;
				if(timer > 2.0f && damage_sprite == null)
				{
					damage_sprite = gameObject.AddComponent<DamageSprite>();
					GuildShipControl damage_ship_control = damage_ship.GetComponent<GuildShipControl>();
					Vector3 pos = GuildCameraManager.Instance.WorldToScreenPoint(damage_ship_control.GetCollisionCenter(), false);
					damage_sprite.Init(pos, damage);
					this.CallbackAttackDispNumberFunc(PerformanceBase.PerformanceType.Attack, index, damage_ship, damage, isMyUserActionFlg, stunnedList);
					step = PerformanceBase.STEP.SEQUENCE3;
				}
				break;
				
			case PerformanceBase.STEP.SEQUENCE3:
				timer += Time.deltaTime;
				// timer keeps counting from SEQUENCE2, so this fires about 2 s after the number
				// appears.
				if(timer > 4.0f)
				{
					GuildShipControl damage_ship_control = damage_ship.GetComponent<GuildShipControl>();
					if(damage_ship_control.battle_ship_info.GetType() == typeof(CapitalInfo))
					{
						damage_ship.SetActive(false);
						this.VanishCapitalParts(damage_ship);
					}
					if(cloud != null)
					{
						Destroy(cloud);
						cloud = null;
					}		
					step = PerformanceBase.STEP.END;
				}
				break;

			case PerformanceBase.STEP.END:
				// The is_finish guard runs the cut-in finish, the sky reset and ForceFinish only
				// once, even though Update keeps entering END.
				if(!is_finish)
				{
					this.CutinAnimFinish();
					SkyManager.Instance.SetSkyPosition(Vector3.zero);
					this.ForceFinish();
				}
				is_finish = true;
				break;
		}
	}
	
	/// <summary>
	/// Sends the attack callback with the stun list, then removes the damage sprite. END calls
	/// this, and calling it earlier cuts the performance short.
	/// </summary>
	public override void ForceFinish()
	{
		this.CallbackAttackDispNumberFunc(PerformanceBase.PerformanceType.Attack, index, damage_ship, damage, isMyUserActionFlg, stunnedList);
		base.ForceFinish();
		if(damage_sprite != null)
		{
			Destroy(damage_sprite);
		}
	}
}
