/*
 * Shows the player ship's HP the same way as the enemy gauge, adding a now/max label and colour
 * bands. The colours come from the DefinePlayerHpGaugeColor fields, and CheckGaugeColorState
 * applies them by ratio.
 */
using UnityEngine;

public class HpGaugeBarPlayer : MonoBehaviour {

	// 外部参照可能
	public UISprite hp_base_sp;
	public UISprite hp_main_sp;
	public UISprite hp_damage_sp;
	public UISprite hp_top_sp;
	public UILabel hp_label;
	public DefinePlayerHpGaugeColor define_gauge_color;
	public Animator hp_damage_blinking_anim;

	// 内部のみ参照
	private ShipControl ship_con;
	private float now_hp				= 0.0f;
	private float max_hp				= 0.0f;
	private float disp_main_hp			= 0.0f;
	private float disp_damage_hp		= 0.0f;
	private int prev_tween_id			= 0;

	// Use this for initialization
	void Start () {
		// Requires QuestBattleManager's player_ship to be set before this Start runs.
		ship_con = QuestBattleManager.Instance.player_ship.GetComponent<ShipControl>();
		hp_top_sp.fillAmount = 1.0f;
		// The label stays empty until HP first differs from the displayed 0, which happens on the
		// first frame with HP above zero.
		hp_label.text = string.Empty;
	}
	
	// Update is called once per frame
	void Update () {
		now_hp = (float)ship_con.NowHP;
		max_hp = (float)ship_con.MaxHP;

		if (disp_main_hp > now_hp) {
			LeanTween.value(this.gameObject, OnUpdateHpMainGauge, disp_main_hp, now_hp, 0.2f);
			// A new hit cancels the pending trail so only the latest one runs, starting from where
			// the previous one stopped.
			if (prev_tween_id != 0) {
				LeanTween.cancel(this.gameObject, prev_tween_id);
			}
			LTDescr descr = LeanTween.value(
				this.gameObject, OnUpdateHpDamageGauge, disp_damage_hp, now_hp, 0.3f).setDelay(0.8f);
			prev_tween_id = descr.id;

			hp_damage_blinking_anim.enabled = true;
			
			hp_label.text = now_hp + "/" + max_hp;

			disp_main_hp = now_hp;
		}
		else if (disp_main_hp < now_hp) {

			LeanTween.value(this.gameObject, OnUpdateHpGaugeRecover, disp_main_hp, now_hp, 0.3f);

			hp_damage_blinking_anim.enabled = false;

			hp_label.text = now_hp + "/" + max_hp;

			disp_main_hp = now_hp;

			disp_damage_hp = now_hp;

			// On recovery the colour is set once from the final ratio, while on damage
			// OnUpdateHpMainGauge recolours at every tween step.
			CheckGaugeColorState(now_hp / max_hp);
		}
	}

	void OnUpdateHpMainGauge (float newvalue) {
		float ratio = newvalue / max_hp;
		hp_main_sp.fillAmount = ratio;
		CheckGaugeColorState(ratio);
	}
	void OnUpdateHpDamageGauge (float newvalue) {
		disp_damage_hp = newvalue;
		float ratio = newvalue / max_hp;
		hp_damage_sp.fillAmount = ratio;
		// Blinking stops when the trailing bar reaches the current HP.
		if (newvalue == now_hp) {
			hp_damage_blinking_anim.enabled = false;
		}
	}
	void OnUpdateHpGaugeRecover (float newvalue) {
		float ratio = newvalue / max_hp;
		hp_main_sp.fillAmount = ratio;
		hp_damage_sp.fillAmount = ratio;
	}
	void CheckGaugeColorState (float check_ratio) {
		// Bands: exactly 1 is full, 0.5 up to 1 is normal, 0.25 up to 0.5 is warning, and below
		// 0.25 is danger; e.g. 40 of 100 gives 0.4, which is warning.
		if (check_ratio == 1.0f) {
			hp_main_sp.color = define_gauge_color.color_full;
			hp_base_sp.color = define_gauge_color.color_full;
		}
		else if (check_ratio < 1.0f && check_ratio >= 0.5f) {
			hp_main_sp.color = define_gauge_color.color_normal;
			hp_base_sp.color = define_gauge_color.color_normal;
		}
		else if (check_ratio < 0.5f && check_ratio >= 0.25f) {
			hp_main_sp.color = define_gauge_color.color_warning;
			hp_base_sp.color = define_gauge_color.color_warning;
		}
		else if (check_ratio < 0.25f) {
			hp_main_sp.color = define_gauge_color.color_danger;
			hp_base_sp.color = define_gauge_color.color_danger;
		}
	}

	// ゲームオブジェクト解放の際に呼ばれる
	void OnDestroy()
	{
	}

}
