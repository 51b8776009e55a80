/*
 * Runs a skill that, once the cut-in finishes, writes a turn count and a from/to element pair into
 * QuestSkillManager.change_target from the party's skill data. It then shows a UI effect whose two
 * sprites display those elements. Update drives three steps. INIT waits for the cut-in started in
 * Start. WAIT polls the effect's Animation until it stops and destroys the effect. END calls
 * FinishSkill and removes this component.
 */
using UnityEngine;

/// <summary>
/// 属性属性変更スキル.
/// </summary>
public class QuestSkillChangeTarget : QuestSkillBase
{
	private enum STEP
	{
		INIT,
		WAIT,
		END
	}
	
	private STEP step = STEP.INIT;
	private GameObject target_ship;
	
	/// <summary>
	/// Animation on the instantiated effect; WAIT reads it every frame, so it must be assigned
	/// before step becomes WAIT.
	/// </summary>
	private Animation eff_anim;
	private float timer = 0.0f;
	private GameObject eff = null;
	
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
			{
				var qm = QuestSkillManager.Instance;
				var sd = this.battle_party_data.quest_skill_data;
				
				qm.change_target.turn = sd.value_1;
				qm.change_target.from_element = Element.GetElement(sd.value_2);
				qm.change_target.to_element = Element.GetElement(sd.value_3);
				
				// Both sprite names start as the RED sprite, so an element other than RED, GREEN
				// or BLUE shows the same sprite as RED.
				string from_target = "target_hi_2";
				string to_target = "target_hi_2";
				switch (qm.change_target.from_element) {
				case Element.ELEMENT.RED: from_target = "target_hi_2"; break;
				case Element.ELEMENT.GREEN: from_target = "target_kaze_2"; break;
				case Element.ELEMENT.BLUE: from_target = "target_mizu_2"; break;
				}
				switch (qm.change_target.to_element) {
				case Element.ELEMENT.RED: to_target = "target_hi_2"; break;
				case Element.ELEMENT.GREEN: to_target = "target_kaze_2"; break;
				case Element.ELEMENT.BLUE: to_target = "target_mizu_2"; break;
				}
				
				var prefab = ResourceLoader.Load<GameObject>("Effects/ui_effect/prefabs/skill_c_change00", true, false);
				eff = Instantiate(prefab) as GameObject;
				
				// Local position and scale are set after parenting, so they are measured in the
				// HUD panel's space.
				eff.transform.parent = HudManager.Instance.panel_window_00.transform;
				eff.transform.localPosition = Vector3.zero;
				eff.transform.localScale = Vector3.one;
				
				GameObject go = null;
				UISprite sp = null;
				// target00 shows the from element and target01 the to element.
				go = eff.transform.FindChild("target00").gameObject;
				sp = go.GetComponent<UISprite>();
				sp.spriteName = from_target;
				
				go = eff.transform.FindChild("target01").gameObject;
				sp = go.GetComponent<UISprite>();
				sp.spriteName = to_target;
				
				eff_anim = eff.GetComponent<Animation>();
				prefab = null;
				
				SoundManager.PlaySound("se_skill_change", true);
				
				this.timer = 0.0f;
				this.step = STEP.WAIT;
			}
			break;
		case STEP.WAIT:
			this.timer += Time.deltaTime;
			// The effect is destroyed here rather than by a timed Destroy, so the skill lasts
			// exactly as long as the effect's animation.
			if (eff_anim.isPlaying == false) {
				Destroy(eff);
				this.step = STEP.END;
			}
			break;
		case STEP.END:
			// Destroy(this) removes only this component, not its GameObject.
			FinishSkill();
			Destroy(this);
			break;
		}
	}
}
