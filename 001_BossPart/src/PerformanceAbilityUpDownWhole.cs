/*
 * Plays a team-wide ability up or down sequence on a step machine. It runs a cut-in and chant on
 * the casting ship, then pulls the camera back onto one guild's center with an effect in front of
 * the camera, then shows per-ship number sprites and sends the array callback, then finishes.
 * index picks the side: 0 means my guild, and any other value means the rival guild. target_ship
 * and recover_point are parallel arrays, read by position.
 */
using UnityEngine;

public class PerformanceAbilityUpDownWhole : PerformanceBase
{
	private GameObject inv_ship;
	private GameObject[] target_ship;
	private int[] recover_point;
	private SupportSprite[] support_sprite;
	
	public override void Awake()
	{
		base.Awake();
		step = PerformanceBase.STEP.INIT;
	}
	
	public void Init(int index, GameObject inv_ship, GameObject[] target_ship, int[] recover_point, int chara_id, string speech, string player_name, string effect_id, Element.ELEMENT elem)
	{
		this.index = index;
		this.inv_ship = inv_ship;
		this.recover_point = recover_point;
		this.target_ship = target_ship;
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
				if(CutinAnimIsPlaying() == false && effect_obj == null)
				{
					this.CutinAnimFinish();
					Vector3 pos;
					// SetFocusCamera rewrites pos by ref into the camera position, so the guild
					// center is kept in watch_pos for the LookAt.
					if(index == 0)
					{
						pos = GuildShipManager.instance.my_guild_center;
					}
					else
					{
						pos = GuildShipManager.instance.rival_guild_center;
					}
					Vector3 watch_pos = pos;
					this.SetFocusCamera(target_ship[0], false, ref pos);
					main_camera.transform.position = pos;
					main_camera.transform.LookAt(watch_pos);
					SkyManager.Instance.SetSkyPosition(pos);
					timer = 0.0f;
					GameObject effect_prefab = null;
					string soundId = "se_1002";
					// e2021 loads its own prefab and plays se_1003; e2011 plays se_1002.
					switch (effect_id)
					{
						case "e2011":
							effect_prefab = EffectManager.Instance.LoadEffectPrefab("skill_g_nsu00all");
							soundId = "se_1002";
							break;
						case "e2021":
							effect_prefab = EffectManager.Instance.LoadEffectPrefab("skill_g_nsd00all");
							soundId = "se_1003";
							break;
					}
					GameObject all_effect = (GameObject)Instantiate(effect_prefab);
					effect_prefab = null;
					// Parenting the effect to the camera 20 units ahead keeps it fixed in front of
					// the view. It is destroyed after its particle lifetime.
					all_effect.transform.parent = main_camera.transform;
					all_effect.transform.localPosition = new Vector3(0.0f, 0.0f, 20.0f);
					SoundManager.PlaySound(soundId, true);
					float delay_time = EffectManager.Instance.GetParticleLifeTime(all_effect);
					Destroy(all_effect, delay_time);
					this.StartEffect();
					timer = 0.0f;
					step = PerformanceBase.STEP.SEQUENCE1;
				}
				break;
			case PerformanceBase.STEP.SEQUENCE1:
				timer += Time.deltaTime;
				if(timer > 2.0f)
				{
					this.CallbackDispNumberArrayFunc(PerformanceBase.PerformanceType.AbilityUpDownWhole, index, target_ship, recover_point);
					this.StartDamageSprite();
					step = PerformanceBase.STEP.SEQUENCE2;
				}
				break;
			case PerformanceBase.STEP.SEQUENCE2:
				// timer is not reset after SEQUENCE1, so this fires about 2 s after the sprites
				// appear.
				timer += Time.deltaTime;
				if(timer > 4.0f)
				{
					this.ForceFinish();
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
	/// recover_point[count] pairs with the count-th target ship, so recover_point must be at least
	/// as long as target_ship. The value is passed without Mathf.Abs, unlike the single-target
	/// version.
	/// </summary>
	private void StartDamageSprite()
	{
		int count = 0;
		support_sprite = new SupportSprite[target_ship.Length];
		foreach(GameObject ship in target_ship)
		{
			GuildShipControl ship_control = ship.GetComponent<GuildShipControl>();
			Vector3 pos = GuildCameraManager.Instance.WorldToScreenPoint(ship_control.GetCollisionCenter(), false);
			this.support_sprite[count] = gameObject.AddComponent<SupportSprite>();
			this.support_sprite[count].Init(pos, recover_point[count]);
			count++;
		}
	}
	
	private void StartEffect()
	{
		// With index 0, the rival guild's ships are passed on; otherwise my guild's ships are.
		if(index == 0)
		{
			foreach(GameObject ship in GuildShipManager.instance.rival_guild_ship)
			{
				GuildShipControl ship_control = ship.GetComponent<GuildShipControl>();
				this.SetRandomExplosionEffect(ship_control);
			}
		}
		else
		{
			foreach(GameObject ship in GuildShipManager.instance.my_guild_ship)
			{
				GuildShipControl ship_control = ship.GetComponent<GuildShipControl>();
				this.SetRandomExplosionEffect(ship_control);
			}
		}
	}
	
	private void SetRandomExplosionEffect(GuildShipControl gsc)
	{
	}
	
	/// <summary>
	/// Sends the array callback again so an early finish still reports every value. It then
	/// destroys the effect and whichever sprites exist; the truth check skips entries that were
	/// never set or are already destroyed.
	/// </summary>
	public override void ForceFinish()
	{
		this.CallbackDispNumberArrayFunc(PerformanceBase.PerformanceType.AbilityUpDownWhole, index, target_ship, recover_point);
		base.ForceFinish();
		if(effect_obj != null)
		{
			Destroy(effect_obj);
		}
		if(support_sprite != null)
		{
			for(int i=0; i<support_sprite.Length; i++)
			{
				if(support_sprite[i])
				{
					Destroy(support_sprite[i]);
				}
			}
		}
	}
}
