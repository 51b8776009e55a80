/*
 * Runs a single-target elemental attack skill. With two or more enemies, INIT puts a tappable
 * marker over each one, and SELECT_TARGET waits until OnTapTarget picks one. With exactly one
 * enemy, that enemy is chosen directly. With none, no target is set and SELECT_TARGET does not
 * advance. After a half-second close delay and the cut-in, CUTIN either spawns a hit effect at the
 * target (effect ids r1002, g1002 and b1002) or launches a ShotElementBullet from the player ship.
 * SHOT waits for whichever was made, applying damage in this class only on the effect path.
 * CHECK_RECOVER may heal the player, and END re-enables the other ships' colliders before
 * finishing.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 単体属性攻撃.
/// </summary>
public class QuestSkillElementAttackSimple : QuestSkillBase
{
	private enum STEP
	{
		INIT,
		SELECT_TARGET,
		TARGET_CLOSE,
		CUTIN,
		SHOT,
		CHECK_RECOVER,
		WAIT_RECOVER,
		END
	}
	
	private STEP step = STEP.INIT;
	/// <summary>
	/// The chosen enemy. It is set in INIT when only one enemy exists, or by OnTapTarget, and every
	/// step from TARGET_CLOSE on reads it.
	/// </summary>
	private GameObject target_ship;
	private ShotElementBullet seb;
	/// <summary>
	/// Marker buttons, kept in the same order as target_ship_list; OnTapTarget maps a button to a
	/// ship through that shared index.
	/// </summary>
	private List<GameObject> target_obj_list = new List<GameObject>();
	private List<GameObject> target_ship_list = new List<GameObject>();
	private float timer = 0;
	
	private GameObject effect_obj = null;
	/// <summary>
	/// Marks that the hit-effect path was taken; later code branches on this flag because
	/// effect_obj itself becomes null when its timed Destroy runs.
	/// </summary>
	private bool is_effect_obj = false;
	
	public override void Awake()
	{
		base.Awake();
		
		step = STEP.INIT;
	}
	
	public override void Start()
	{
		base.Start();
	}
	
	public override void Update()
	{
		base.Update();
		
		EnemyShipControl esc = null;
		
		switch (step) {
		case STEP.INIT:
			// Markers are made only when there is a choice to make.
			if (BaseSingleton<EnemyShipManager2>.Instance.EnemyShipList.Count > 1) {
				foreach (var e_ship in BaseSingleton<EnemyShipManager2>.Instance.EnemyShipList) {
					esc = e_ship.ship.GetComponent<EnemyShipControl>();
					var pos3d = esc.GetCollisionCenter();
					var element = Element.GetElement(this.battle_party_data.quest_skill_data.element);
					CreateMaker(esc.gameObject, pos3d, element);
					
					target_ship_list.Add(esc.gameObject);
				}
			} else if (BaseSingleton<EnemyShipManager2>.Instance.EnemyShipList.Count > 0) {
				esc = BaseSingleton<EnemyShipManager2>.Instance.EnemyShipList[0].EnemyShipControl;
				target_ship_list.Add(esc.gameObject);
				target_ship = esc.gameObject;
			}
			
			SoundManager.PlaySound("se_1029", true);
			this.step = STEP.SELECT_TARGET;
			break;
		case STEP.SELECT_TARGET:
			// For a single enemy target_ship is already set and the marker list is empty, so this
			// step passes at once.
			if (target_ship != null) {
				foreach (var target_obj in target_obj_list) {
					var color_ob = target_obj.transform.parent.gameObject;
					var anime = color_ob.GetComponent<Animation>();
					anime.Play("target_close");
					// The marker root is removed one second later, which leaves the target_close
					// animation time to play.
					Destroy(target_obj.transform.parent.gameObject, 1.0f);
				}
				target_obj_list.Clear();
				
				timer = 0f;
				step = STEP.TARGET_CLOSE;
			}
			break;
		case STEP.TARGET_CLOSE:
			timer += Time.deltaTime;
			// Half a second passes between closing the markers and starting the cut-in.
			if (timer > 0.5f) {
				this.StartCutin();
				this.step = STEP.CUTIN;
			}
			break;
		case STEP.CUTIN:
			if (IsFinishCutin() == true) {
				var damage = CalcDamage();
				var element = Element.GetElement(this.battle_party_data.quest_skill_data.element);
				// The damage object is registered on both paths, but only the bullet path receives
				// its id.
				var damege_object = new AttackDamageObject(damage, this.gameObject, target_ship);
				var ado_id = AttackDamageManager.Instance.AddAttackDamageObject(damege_object);
				var effect_id = this.battle_party_data.quest_skill_data.effect_id;
				switch (effect_id) {
				case "r1002":
				case "g1002":
				case "b1002":
					esc = target_ship.GetComponent<EnemyShipControl>();
					effect_obj = CreateEffectObject(element, esc.GetCollisionCenter());
					is_effect_obj = true;
					// The effect lives for its particle lifetime; SHOT treats its destruction as
					// the moment of impact.
					var time = EffectManager.Instance.GetParticleLifeTime(effect_obj);
					Destroy(effect_obj, time);
					break;
				default:
					seb = CreateEllementBullet(element, ado_id, this.battle_party_data.quest_skill_data.effect_id);
					break;
				}
				
				if (is_effect_obj == true) {
					esc = target_ship.GetComponent<EnemyShipControl>();
					effect_obj.transform.parent = target_ship.transform.parent;
					effect_obj.transform.position = esc.GetCollisionCenter();
					// Relies on Unity's "(Clone)" suffix to spot the BLUE effect from
					// CreateEffectObject, then turns its "ice" child to face the main camera.
					if (effect_obj.name == "skill_c_ba00(Clone)") {
						Transform ice_transform = effect_obj.transform.Find("ice");
						if (ice_transform)
							ice_transform.LookAt(QuestCameraManager.Instance.main_camera.transform.position);
					}
					
					// Casts from the main camera toward the target and moves the effect to the
					// nearest hit on layer 28; if nothing on that layer is hit, the effect stays
					// at the collision center set above.
					var enemy_pos = esc.GetCollisionCenter();
					var camera_pos = QuestCameraManager.Instance.main_camera.transform.position;
					var dir = (enemy_pos - camera_pos).normalized;
					var ray = new Ray();
					ray.origin = camera_pos;
					ray.direction = dir;
					RaycastHit[] hits = Physics.RaycastAll(ray);
					if (hits.Length > 0) {
						float min_dist = float.MaxValue;
						foreach (RaycastHit hit in hits) {
							if (hit.collider.gameObject.layer == 28 && hit.distance < min_dist) {
								effect_obj.transform.position = hit.point;
								min_dist = hit.distance;
							}
						}
					}
				}
				
				step = STEP.SHOT;
			}
			break;
		case STEP.SHOT:
			if (is_effect_obj == true) {
				esc = target_ship.GetComponent<EnemyShipControl>();
				// Damage is computed and applied only after the timed Destroy has removed the
				// effect, so the number appears when the effect ends.
				if (effect_obj == null) {
					var damage = CalcDamage();
					esc.ApplyDamage(damage);
					
					var edm = this.gameObject.AddComponent<FollowerDamageSprite>();
					var pos2d = QuestCameraManager.Instance.WorldToScreenPoint(esc.GetCollisionCenter());
					edm.Init(pos2d, damage, 1.25f);
					
					step = STEP.CHECK_RECOVER;
				}
			} else if (seb == null) {
				step = STEP.CHECK_RECOVER;
			}
			break;
		case STEP.CHECK_RECOVER:
			// Heals only when the skill's second target is the player. ATTACK_HP_RECOVER adds
			// value_2 as a flat amount. Other categories add value_2 * 0.01 and truncate: at 1000
			// HP, a value_2 of 50 gives 1000.5 and adds nothing, while 150 gives 1001.5 and adds
			// 1.
			if (this.battle_party_data.quest_skill_data.target_type_2 == BattlePartyData.QuestSkillData.TARGET_TYPE.SELF) {
				var player_ship = QuestBattleManager.Instance.player_ship;
				var ship = player_ship.GetComponent<ShipControl>();
				if (this.battle_party_data.quest_skill_data.skill_category_id == BattlePartyData.QuestSkillData.SKILL_CATEGORY_ID.ATTACK_HP_RECOVER) {
					ship.NowHP += this.battle_party_data.quest_skill_data.value_2;
				} else {
					ship.NowHP = (long)(ship.NowHP + this.battle_party_data.quest_skill_data.value_2 * 0.01f);
				}
				
				timer = 0f;
				step = STEP.WAIT_RECOVER;
			} else {
				this.step = STEP.END;
			}
			break;
		case STEP.WAIT_RECOVER:
			timer += Time.deltaTime;
			// One second pause after healing before END.
			if (timer > 1.0f) {
				step = STEP.END;
			}
			break;
		case STEP.END:
			// Restores the ShipCollider objects that OnTapTarget hid on the ships that were not
			// chosen.
			foreach (var target in target_ship_list) {
				if (this.target_ship != target) {
					target.transform.FindChild("ShipCollider").gameObject.SetActive(true);
				}
			}
			FinishSkill();
			Destroy(this);
			break;
		}
	}
	
	private int CalcDamage()
	{
		// Fetches the chosen ship's EnemyShipControl and defers to the base overload; target_ship
		// must already be set.
		var esc = this.target_ship.GetComponent<EnemyShipControl>();
		return CalcDamage(esc);
	}
	
	// ﾀｰｹﾞｯﾄﾏｰｶｰ作成.
	private void CreateMaker(GameObject ship_obj, Vector3 pos3d, Element.ELEMENT element)
	{
		// The ship's collision center becomes a screen point used as the marker's local position
		// under the HUD panel. The three sprites are tinted by element, with any unlisted element
		// using the RED tint. The button is wired to call OnTapTarget on this object.
		var pos2d = QuestCameraManager.Instance.WorldToScreenPoint(pos3d);
		
		GameObject prefab = ResourceLoader.Load<GameObject>("Prefabs/SpriteAnimation/target00", false, false);	//ターゲットマーカー
		GameObject new_obj = Instantiate(prefab) as GameObject;
		GameObject panel_obj = GameObject.Find(HudManager.panel_path);
		new_obj.transform.parent = panel_obj.transform;
		new_obj.transform.localScale = Vector3.one;
		new_obj.transform.localPosition = pos2d;
		
		UISprite sprite_center = new_obj.transform.Find("target_center").gameObject.GetComponent<UISprite>();
		UISprite sprite_vector = new_obj.transform.Find("target_vector").gameObject.GetComponent<UISprite>();
		UISprite sprite_curosor = new_obj.transform.Find("target_cursor").gameObject.GetComponent<UISprite>();
		Color color;
		switch(element){
		case Element.ELEMENT.RED:
			color = new Color(1.0f, 0.19215687f, 0.11764706f);
			break;
		case Element.ELEMENT.GREEN:
			color = new Color(0.11764706f, 1.0f, 0.27058825f);
			break;
		case Element.ELEMENT.BLUE:
			color = new Color(0.11764706f, 0.16078432f, 1.0f);
			break;
		default:
			color = new Color(1.0f, 0.19215687f, 0.11764706f);
			break;			
		}
		sprite_center.color = color;
		sprite_vector.color = color;
		sprite_curosor.color = color;
		
		// ﾀｰｹﾞｯﾄﾎﾞﾀﾝ設定
		GameObject target_button = new_obj.transform.Find("Button").gameObject;
		var button = target_button.GetComponent<UIButtonMessage>();
		button.target = this.gameObject;
		button.functionName = "OnTapTarget";
		target_obj_list.Add(target_button);
		
		// 開くｱﾆﾒ再生
		var new_anim = new_obj.GetComponent<Animation>();
		new_anim.Play("target_open");
		prefab = null;
	}
	
	/// <summary>
	/// Finds the tapped button's index in target_obj_list and takes the ship at the same index in
	/// target_ship_list, then hides the ShipCollider of every other ship. An unknown go leaves
	/// target_ship unchanged, and once SELECT_TARGET has cleared the list, later taps find no
	/// match.
	/// </summary>
	void OnTapTarget(GameObject go)
	{
		int i = 0;
		foreach (var target in target_obj_list) {
			if (target == go) {
				target_ship = target_ship_list[i];
				foreach (var t_target in target_ship_list) {
					if (target_ship != t_target) {
						t_target.transform.FindChild("ShipCollider").gameObject.SetActive(false);
					}
				}
				break;
			}
			++i;
		}
	}
	
	// 属性ｴﾌｪｸﾄの作成
	private GameObject CreateEffectObject(Element.ELEMENT elem, Vector3 pos)
	{
		GameObject go = null;
		GameObject prefab = null;
		// Loads a prefab and plays a 3D sound for each element at pos. Any other element returns
		// null. pos is used only for the sound; the caller places the object.
		switch (elem) {
		case Element.ELEMENT.RED:
			prefab = EffectManager.Instance.LoadEffectPrefab("skill_c_ra00");
			go = Instantiate(prefab) as GameObject;
			SoundManager.Play3DSound("se_1010", pos, true);
			break;
		case Element.ELEMENT.GREEN:
			prefab = EffectManager.Instance.LoadEffectPrefab("skill_c_ga03");
			go = Instantiate(prefab) as GameObject;
			SoundManager.Play3DSound("se_1005", pos, true);
			break;
		case Element.ELEMENT.BLUE:
			prefab = EffectManager.Instance.LoadEffectPrefab("skill_c_ba00");
			go = Instantiate(prefab) as GameObject;
			SoundManager.Play3DSound("se_1006", pos, true);
			break;
		}
		prefab = null;
		
		return go;
	}
	
	/// <summary>
	/// The bullet component goes on the player ship, not on this object, and is initialized for the
	/// element and the damage object id. For any other element it is added but never initialized.
	/// </summary>
	private ShotElementBullet CreateEllementBullet(Element.ELEMENT elem, int ado_id, string effect_id)
	{
		ShotElementBullet seb = null;
		
		GameObject player_ship = QuestBattleManager.Instance.player_ship;
		
		seb = player_ship.AddComponent<ShotElementBullet>();
		switch (elem) {
		case Element.ELEMENT.RED:
			seb.Init(0, this.target_ship, AttackObject.TYPE.BULLET_RED, -1, Element.ELEMENT.RED, 1, ado_id, effect_id);
			break;
		case Element.ELEMENT.GREEN:
			seb.Init(0, this.target_ship, AttackObject.TYPE.BULLET_GREEN, -1, Element.ELEMENT.GREEN, 1, ado_id, effect_id);
			break;
		case Element.ELEMENT.BLUE:
			seb.Init(0, this.target_ship, AttackObject.TYPE.BULLET_BLUE, -1, Element.ELEMENT.BLUE, 1, ado_id, effect_id);
			break;
		}
		
		return seb;
	}
}
