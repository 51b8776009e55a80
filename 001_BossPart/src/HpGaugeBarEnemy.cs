/*
 * Shows one enemy ship's HP as a HUD gauge. A main bar follows HP quickly and a damage bar trails
 * behind after a delay. Init places the gauge, colours it by the ship's element and hides it;
 * OnEnable moves non-boss gauges under the ship's screen position. Each frame, CheckEnemyHp
 * compares the ship's HP with the displayed value and starts LeanTween animations to close the
 * gap.
 */
using UnityEngine;

public class HpGaugeBarEnemy : MonoBehaviour {

	// 外部参照可能
	public UISprite hp_main_sp;
	public UISprite hp_damage_sp;
	public UISprite hp_top_sp;
	public UISprite hp_count_sp;
	public DefineEnemyHpGaugeColor define_gauge_color;
	public Animator hp_damage_blinking_anim;

	// 内部参照のみ
	private EnemyShipControl enemy_ship_con;
	private float gauge_posY = -154f;

	// 攻撃ゲージ更新に関わる
	private float now_hp				= 0.0f;
	private float max_hp				= 0.0f;
	private float disp_main_hp			= 0.0f;
	private float disp_damage_hp		= 0.0f;
	private int prev_tween_id			= 0;

	public bool activityFlag { get; set; }

	void Awake()
	{
		hp_count_sp.spriteName = "no_0_s_si";
		hp_top_sp.fillAmount = 1.0f;

        //すべてのクエストで線無しする場合は、ここをfalseに
			activityFlag = true;
        // Starts at zero scale so nothing shows until Init sets scale one.
        this.transform.localScale = Vector3.zero;
	}

	// Use this for initialization
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
		CheckEnemyHp();

		if (activityFlag == false) {
			// Clearing activityFlag hides the gauge on the next frame, after that frame's HP
			// check.
			this.gameObject.SetActive( false );
		}

	}

	// 初期化
	public void Init(EnemyShipControl esc)
	{
		enemy_ship_con = esc;
		this.transform.parent	= HudManager.Instance.anchor_top.transform;
		this.transform.localPosition = new Vector3(0.0f, gauge_posY, 0.0f);
		if (esc.IsBoss) {
			this.transform.localPosition += new Vector3(0.0f, -5f, 0.0f);
		}
		this.transform.localScale	= Vector3.one;
		switch (enemy_ship_con.enemy_ship_info.element) {
		case Element.ELEMENT.RED:
			hp_main_sp.spriteName = "gauge_skill_red";
			break;
		case Element.ELEMENT.GREEN:
			hp_main_sp.spriteName = "gauge_skill_green";
			break;
		case Element.ELEMENT.BLUE:
			hp_main_sp.spriteName = "gauge_skill_blue";
			break;
		default:
                hp_main_sp.spriteName = "gauge_skill";
                break;
		}

        this.gameObject.SetActive (false);
	}
	// 攻撃ターン表示カウンタ更新
	public void SetAttackTurn(string turn_num)
	{
		// turn_num is spliced into the sprite name as given, so it must match an existing numbered
		// sprite.
		hp_count_sp.spriteName = "no_" + turn_num + "_s_si";
	}

	// 敵機のHP状態を更新
	void CheckEnemyHp()
	{

		now_hp = (float)enemy_ship_con.NowHP;
		max_hp = (float)enemy_ship_con.MaxHP;
		
		// disp_main_hp starts at 0, so the first check with HP above zero takes the recovery
		// branch and fills both bars from empty.
		if (disp_main_hp > now_hp) {

			// On damage the main bar drops over 0.2 s, while the damage bar waits 0.8 s and then
			// follows over 0.3 s; e.g. going from 100 to 70 of 100 moves the fill from 1.0 to 0.7.
			LeanTween.value(this.gameObject, OnUpdateHpMainGauge, disp_main_hp, now_hp, 0.2f);

			// Cancelling the pending trail means a second hit restarts it from disp_damage_hp,
			// where the previous trail left off.
			if (prev_tween_id != 0) {
				LeanTween.cancel(this.gameObject, prev_tween_id);
			}
			LTDescr descr = LeanTween.value(
				    this.gameObject, OnUpdateHpDamageGauge, disp_damage_hp, now_hp, 0.3f).setDelay(0.8f);
			prev_tween_id = descr.id;

			hp_damage_blinking_anim.enabled = true;

			disp_main_hp = now_hp;
		} else if (disp_main_hp < now_hp) {

			LeanTween.value(this.gameObject, OnUpdateHpGaugeRecover, disp_main_hp, now_hp, 0.3f);

			hp_damage_blinking_anim.enabled = false;

			disp_main_hp = now_hp;

			disp_damage_hp = now_hp;
		}
	}

	void OnUpdateHpMainGauge (float newvalue) {
		float hp_ratio = newvalue / max_hp;
		hp_main_sp.fillAmount = hp_ratio;
	}
	void OnUpdateHpDamageGauge (float newvalue) {
		disp_damage_hp = newvalue;
		float hp_ratio = newvalue / max_hp;
		hp_damage_sp.fillAmount = hp_ratio;
		// Blinking stops once the trailing bar reaches the current HP.
		if (newvalue == now_hp) {
			hp_damage_blinking_anim.enabled = false;
		}
	}
	void OnUpdateHpGaugeRecover (float newvalue) {
		float hp_ratio = newvalue / max_hp;
		hp_main_sp.fillAmount = hp_ratio;
		hp_damage_sp.fillAmount = hp_ratio;
	}
	// 座標判定
	void DetectHpGaugePosition()
	{
		if( enemy_ship_con != null ) {

			if( enemy_ship_con.IsBoss == false ) {

				Vector3 wp = enemy_ship_con.GetCollisionCenter();

				Vector3 ip_vec3 = QuestCameraManager.Instance.WorldToScreenPoint( wp );
				this.transform.localPosition = new Vector3( ip_vec3.x, gauge_posY, 0.0f );
				this.transform.localScale	= Vector3.one;
			}
		}
	}

	// アクティブになったら
	void OnEnable() {
		DetectHpGaugePosition();
	}

	// ゲームオブジェクト解放の際に呼ばれる
	void OnDestroy()
	{

	}
}
