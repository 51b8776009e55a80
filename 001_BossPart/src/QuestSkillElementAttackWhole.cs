/*
 * Runs an all-enemy elemental attack. Awake slows time to PAUSE_TIME until the cut-in ends. CUTIN
 * then restores normal time, collects every living enemy ship and starts the camera-front effect
 * chosen by effect_id. Two seconds later DAMAGE hits each living enemy and shows a damage number.
 * ATTACK waits for the effect's particles to finish, and a flat HP heal may follow before END
 * resets the time scale and finishes.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

/// <summary>
/// 全体属性攻撃.
/// </summary>
public class QuestSkillElementAttackWhole : QuestSkillBase
{
	private enum STEP
	{
		INIT,
		CUTIN,
		DAMAGE,
		ATTACK,
		WAIT_RECOVER,
		END
	}
	
	private STEP step = STEP.INIT;
	
	float timer = 0;
	float skill_timer = 0.0f;
	
	GameObject effect_obj = null;
	
	public override void Awake()
	{
		base.Awake();
		
		// ﾎﾟｰｽﾞﾃﾞｨﾚｲをかける
		Time.timeScale = PAUSE_TIME;
		
		this.step = STEP.INIT;
	}
	
	public override void Start()
	{
		base.Start();
		
		StartCutin();
	}
	
	public override void Update()
	{
		base.Update();
		
		switch (step) {
		case STEP.INIT:
			step = STEP.CUTIN;
			break;
		case STEP.CUTIN:
			if (IsFinishCutin() == true) {
				
				Time.timeScale = 1.0f;
				HudManager.Instance.SetPauseEnable(true);
				
				var ships = new List<GameObject>();
				
				foreach (var e_ship in BaseSingleton<EnemyShipManager2>.Instance.EnemyShipList) {
					// Only living ships with an object take part in the effects; ApplyDamage skips
					// the same entries.
					if (e_ship.ship != null) {
						var esc = e_ship.ship.GetComponent<EnemyShipControl>();
						if (esc.IsDead() == false) {
							ships.Add(e_ship.ship);
						}
					}
				}
				
				StartAttack(QuestCameraManager.Instance.main_camera, ships.ToArray());
				
				skill_timer = 0;
				step = STEP.DAMAGE;
			}
			break;
		case STEP.DAMAGE:
			skill_timer += Time.deltaTime;
			// Damage lands two seconds after the effect starts, measured in scaled frame time.
			if (skill_timer > 2) {
				ApplyDamage();
				step = STEP.ATTACK;
			}
			break;
		case STEP.ATTACK:
			if (UpdateAttack() == true) {
				
				// Unlike the single-target skill, only ATTACK_HP_RECOVER heals here, and always by
				// a flat value_2.
				if (this.battle_party_data.quest_skill_data.skill_category_id == BattlePartyData.QuestSkillData.SKILL_CATEGORY_ID.ATTACK_HP_RECOVER &&
				    this.battle_party_data.quest_skill_data.target_type_2 == BattlePartyData.QuestSkillData.TARGET_TYPE.SELF) {
					var player_ship = QuestBattleManager.Instance.player_ship;
					var ship = player_ship.GetComponent<ShipControl>();
					ship.NowHP += this.battle_party_data.quest_skill_data.value_2;
					
					timer = 0f;
					step = STEP.WAIT_RECOVER;
				} else {
					this.step = STEP.END;
				}
			}
			break;
		case STEP.WAIT_RECOVER:
			timer += Time.deltaTime;
			if (timer > 1.0f) {
				step = STEP.END;
			}
			break;
		case STEP.END:
			// Time scale is set back to 1 here as well as in CUTIN.
			Time.timeScale = 1.0f;
			FinishSkill();
			Destroy(this);
			break;
		}
	}
	
	/// <summary>
	/// The prefab named by effect_id is instantiated first. For ids in the switch, effect_obj is
	/// replaced by a camera-front effect, and some of those ids also add AddShipEffect to the
	/// target ships. For other ids, effect_obj keeps the first instance, or null if no prefab was
	/// found. effect_obj is then destroyed after its particle lifetime.
	/// </summary>
	private void StartAttack(GameObject main_camera, GameObject[] target_ship)
	{
		var effect_id = this.battle_party_data.quest_skill_data.effect_id;
		
		GameObject prefab = null;
		prefab = EffectManager.Instance.LoadEffectPrefab(effect_id);
		if (prefab != null) {
			this.effect_obj = Instantiate(prefab) as GameObject;
		}
		prefab = null;
		
		var forward = QuestCameraManager.Instance.cam_main.transform.forward;
		forward.Normalize();
		var em = EffectManager.Instance;
		switch (effect_id) {
		case "r2001":
			effect_obj = em.CreateCameraFrontEffect(main_camera, 3.0f, "skill_c_ra02all");
			SoundManager.PlaySound("se_1004", true);
			break;
		case "r2002":
			effect_obj = em.CreateCameraFrontEffect(main_camera, 3.0f, "skill_c_ra03all");
			var avf = this.gameObject.AddComponent<AddShipEffect>();
			avf.Init("skill_c_ra01hit", target_ship, 3.0f, 1.5f);
			break;
		case "g2001":
			effect_obj = em.CreateCameraFrontEffect(main_camera, 3.0f, "skill_c_ga06all");
			avf = this.gameObject.AddComponent<AddShipEffect>();
			avf.Init("skill_c_ga06hit", target_ship, 3.0f, 1.5f);
			break;
		case "g2002":
			effect_obj = em.CreateCameraFrontEffect(main_camera, 3.0f, "skill_c_ga04all");
			avf = this.gameObject.AddComponent<AddShipEffect>();
			avf.Init("skill_c_ga01hit", target_ship, 3.0f, 1.5f);
			break;
		case "g2003":
			effect_obj = em.CreateCameraFrontEffect(main_camera, 3.0f, "skill_c_ga05all");
			break;
		case "b2001":
			effect_obj = em.CreateCameraFrontEffect(main_camera, 3.0f, "skill_c_ba02all");
			break;
		case "b2002":
			effect_obj = em.CreateCameraFrontEffect(main_camera, 3.0f, "skill_c_ba03all");
			SoundManager.PlaySound("se_1006", true);
			break;
		case "b2003":
			effect_obj = em.CreateCameraFrontEffect(main_camera, 3.0f, "skill_c_ba11all");
			SoundManager.PlaySound("se_1015", true);
			break;
		case "b2004":
			effect_obj = em.CreateCameraFrontEffect(main_camera, 3.0f, "skill_c_ba07all");
			SoundManager.PlaySound("se_1017", true);
			break;
		case "b2005":
			effect_obj = em.CreateCameraFrontEffect(main_camera, 3.0f, "skill_c_ba08all");
			SoundManager.PlaySound("se_1014", true);
			break;
		}
		
		var life_time = EffectManager.Instance.GetParticleLifeTime(effect_obj);
		Destroy(effect_obj, life_time);
	}
	
	void ApplyDamage()
	{
		// Skips entries with no ship object or a dead ship, the same filter CUTIN uses. For each
		// remaining enemy it computes damage separately and shows a FollowerDamageSprite at its
		// screen position.
		if (BaseSingleton<EnemyShipManager2>.Instance.EnemyShipList.Count > 0) {
			foreach (var e_ship in BaseSingleton<EnemyShipManager2>.Instance.EnemyShipList) {
				var esc = e_ship.EnemyShipControl;
				if (e_ship.ship == null || esc.IsDead()) {
					continue;
				}
				var damage = CalcDamage(e_ship.ship.GetComponent<EnemyShipControl>());
				esc.ApplyDamage(damage);
				
				var edc = this.gameObject.AddComponent<FollowerDamageSprite>();
				var pos2d = QuestCameraManager.Instance.WorldToScreenPoint(esc.GetCollisionCenter());
				edc.Init(pos2d, damage, 1.25f);
			}
		}
	}
	
	/// <summary>
	/// Returns true once effect_obj is null, whether from its timed Destroy or because none was
	/// made. It also returns true once the particles are no longer alive, destroying the effect
	/// early in that case.
	/// </summary>
	bool UpdateAttack()
	{
		if (effect_obj == null) {
			return true;
		}
		
		if (EffectManager.Instance.IsAliveParticle(effect_obj) == false) {
			Destroy(effect_obj);
			effect_obj = null;
			return true;
		}
		
		return false;
	}
}
