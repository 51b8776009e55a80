/*
 * After the cut-in, plays a camera-front effect and removes a share of each enemy's current HP. It
 * finishes once two seconds have passed and the effect is gone.
 */
using UnityEngine;

/// <summary>
/// 敵HP減少.
/// </summary>
public class QuestSkillEnemyHpDown : QuestSkillBase
{
	private enum STEP
	{
		INIT,
		WAIT,
		END
	}
	
	private STEP step = STEP.INIT;
	private GameObject target_ship;
	
	private float timer;
	
	private GameObject effect_obj = null;
	
	public override void Awake()
	{
		base.Awake();
		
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
			if (IsFinishCutin() == false) {
				break;
			}
			
			// ｴﾌｪｸﾄの作成
			effect_obj = EffectManager.Instance.CreateCameraFrontEffect(QuestCameraManager.Instance.main_camera, 10.0f, "skill_c_hpdown");
			SoundManager.PlaySound("se_1019", true);
			var time = EffectManager.Instance.GetParticleLifeTime(effect_obj);
			Destroy(effect_obj, time);
			
			// 敵全体を対象
			var sd = this.battle_party_data.quest_skill_data;
			foreach(var e_ship in BaseSingleton<EnemyShipManager2>.Instance.EnemyShipList)
			{
				var esc = e_ship.EnemyShipControl;
				// value_1 is a percent of current HP, which is then reduced by the ship's skill
				// defense: at 2000 HP and 25, 500 goes into CalcReducedDamage.
				int per = sd.value_1;
				int valuse = (int)(esc.NowHP * (per * 0.01f));
				valuse = (int)QuestBattleDamageCalculator.CalcReducedDamage(esc.enemy_ship_info,
				                                                            EnemyShipInfo.DEFENSE_TYPE.SKILL,
				                                                            valuse);
				
				esc.ApplyDamage(valuse);
			}
			
			timer = 0.0f;
			step = STEP.WAIT;
			break;
		case STEP.WAIT:
			timer += Time.deltaTime;
			// Both conditions are checked because the effect's timed Destroy may fire before or
			// after the two seconds.
			if (timer > 2.0f && effect_obj == null) {
				step = STEP.END;
			}
			break;
		case STEP.END:
			FinishSkill();
			Destroy(this);
			break;
		}
	}
}
