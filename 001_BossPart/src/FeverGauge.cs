/*
 * Tracks the fever points earned in battle and runs the fever mode they unlock. AddFeverPoint
 * raises the points during the WAIT step. Reaching 150 plays the band effect and moves to
 * FEVER_START, which waits for that animation and then starts a timed FEVER_WAIT. The fever ends
 * when the timer runs out or no enemies remain; this resets the points and calls
 * fever_finish_func. Update also eases the displayed value toward the real one so the gauge fill
 * moves smoothly.
 */
using UnityEngine;

public class FeverGauge : MonoBehaviour {

	// Externaluse
	public delegate void FeverFinish();
	/// <summary>
	/// Called once at the end of each fever, after marked ships get a 0.6 destroy delay.
	/// </summary>
	public FeverFinish fever_finish_func;

	// フィーバー中に戦闘開始した回数を取得
	public int fever_into_count { get; private set; }


	// Unityから
	public UISprite fever_label_sp;
	public UISprite fever_slider_normal;
	public UISprite fever_slider_burst;
	public Animator fever_gauge_anim;

	public UISprite fever_gauge_flash_sp;
	public UISprite fever_gauge_text;
	public UISprite fever_gauge_text_over;
	public BattleScreenEff battle_screen_eff;

	private float fever_point = 0.0f;
	private float disp_fever_point = 0.0f;
	private const float MAX_FEVER_POINT = 150f;
	/// <summary>
	/// Display catch-up speed in points per second, so the gauge crosses its full 150 range in half
	/// a second.
	/// </summary>
	private const float delta_disp_point = 300f;
	private const float DEC_FEVER_POINT = 0.0f;

	private float fever_time = 0.0f;
	private float fever_time_max = 0.0f;
	private const float MAX_FEVER_TIME = 5f;
	private bool is_fever = false;
	GameObject fever_board;
	GameObject fever_board_texture;
	Quaternion org_quat;

	private GameObject fever_band;
	private Animation fever_band_anim;
	private float fever_effect_timer = 0.0f;

	GameObject prf_fever_band;

	float angle;
	Color sky_default_color = new Color (0.5f, 0.5f, 0.5f);


	private static FeverGauge instance;
	public static FeverGauge Instance {
		get { return instance; }
	}
	public static FeverGauge Get() { return Instance; }

	private BattleStepManager m_pBattleStepManager;
	private PlayerAttackStepManager m_pPlayerAttackStepManager;
	private EnemyShipManager2 m_pEnemyShipManager2;
	private PartsSkillManager m_pPartsSkillManager;
	private TouchManager m_pTouchManager;
	private SkyManager m_pSkyManager;
	private QuestSkillManager m_pQuestSkillManager;

	private enum STEP {
		INIT,
		WAIT,
		FEVER_START,
		FEVER_WAIT,
		FEVER_END,
		END
	}
	private STEP step;
	/// <summary>
	/// When false, the fever countdown holds still.
	/// </summary>
	public bool isCntFeverTime { get; set; }

	void Awake () {
        // Without an object named Initialize in the scene, the instance is not registered and the
        // gauge starts unconfigured.
        if (GameObject.Find("Initialize") == null)
        {
            return;
        }

        // 自身の参照を登録
        instance = this;

		InitFever ();
	}

	// Use this for initialization
	void Start () {

		step = STEP.INIT;
		isCntFeverTime = true;

		m_pBattleStepManager = BaseSingleton<BattleStepManager>.Instance;
		m_pPlayerAttackStepManager = BaseSingleton<PlayerAttackStepManager>.Instance;
		m_pEnemyShipManager2 = BaseSingleton<EnemyShipManager2>.Instance;
		m_pPartsSkillManager = PartsSkillManager.Instance;
		m_pTouchManager = TouchManager.Instance;
		m_pSkyManager = SkyManager.Instance;
		m_pQuestSkillManager = QuestSkillManager.Instance;
	}
	
	// Update is called once per frame
	void Update () {

		// The displayed value chases fever_point at delta_disp_point per second without
		// overshooting; e.g. rising from 0 toward 150, it reads 30 after a 0.1 s frame.
		if (fever_point > disp_fever_point) {
			disp_fever_point += Time.deltaTime * delta_disp_point;
			if (disp_fever_point > fever_point) {
				disp_fever_point = fever_point;
			}
		}

		if (fever_point < disp_fever_point) {
			disp_fever_point -= Time.deltaTime * delta_disp_point;
			if (disp_fever_point < fever_point) {
				disp_fever_point = fever_point;
			}
		}

		fever_slider_normal.fillAmount = disp_fever_point / MAX_FEVER_POINT;

		switch (step) {
		case STEP.INIT:
			step = STEP.WAIT;
			break;
		case STEP.WAIT:
			if (m_pBattleStepManager.IsPlayerAttackPhase () &&
				isCntFeverTime.Equals (true) &&
				m_pPlayerAttackStepManager.IsCountDownStart.Equals (true) &&
				m_pEnemyShipManager2.IsBattleFinish.Equals (false) ) {
				fever_point -= Time.deltaTime * DEC_FEVER_POINT;
			}
			// While waiting, the points never sit below the configured initial value.
			if (fever_point < DebugConfig.QuestBattleSetting.init_fever_point) {
				fever_point = DebugConfig.QuestBattleSetting.init_fever_point;
			}
			break;

		case STEP.FEVER_START:
			is_fever = true;
			fever_effect_timer += Time.deltaTime;
			// The end of the band animation marks the real start of fever, when the band object is
			// destroyed and the timer is set.
			if (fever_band_anim.isPlaying == false) {
				Destroy (fever_band);
				fever_band = null;
				// Duration is the 5 s base plus Category202() minus half the band clip; e.g. a 2 s
				// clip and a return of 1 give 5 + 1 - 1 = 5 s.
				fever_time = MAX_FEVER_TIME + m_pPartsSkillManager.Category202 () - fever_band_anim["fever_eff01"].length/2;
				fever_time_max = fever_time;
				m_pTouchManager.Unlink (null);
                ++fever_into_count;
                step = STEP.FEVER_WAIT;
			}
			break;

		case STEP.FEVER_WAIT:
			if (isCntFeverTime.Equals(true)) {
				fever_time -= Time.deltaTime;
			}
			// During fever the gauge shows the remaining time, overriding the point-based fill set
			// earlier in this frame.
			fever_slider_normal.fillAmount = fever_time / fever_time_max;
			fever_gauge_flash_sp.fillAmount = fever_time / fever_time_max;
			int enemy_num = m_pEnemyShipManager2.EnemyShipList.Count;
			if (fever_time <= 0 || enemy_num == 0) {
				is_fever = false;
				battle_screen_eff.StartFlashAnim();

				fever_gauge_anim.SetBool("Active", false);
				fever_label_sp.spriteName = "img_rush1";
				ResetFeverPoint ();
				m_pSkyManager.SetSkyColor (sky_default_color , 0.3f);
				if(fever_finish_func != null){
                    GameObject stage_obj = GameObject.Find("/Stage");
                    ShipMarker[] blinkings = stage_obj.GetComponentsInChildren<ShipMarker>();
                    foreach (ShipMarker element in blinkings)
                    {
                        element.wait_for_destroy = 0.6f;
                    }
                    
                    fever_finish_func();
                }
				step = STEP.WAIT;
			}
			break;

		case STEP.END:
			break;
		}

	}

	void InitFever () {
		prf_fever_band = ResourceLoader.Load<GameObject>("Prefabs/SpriteAnimation/fever_effect01");

		GameWork gw = BaseSingleton<GameWork>.Instance;
		if( gw.quest_battle_work.tutorial_type == QuestBattleWork.TUTORIAL_TYPE.SCENE_2 ) {
			// This tutorial scene starts 10 points short of a fever.
			fever_point = 140f;
		} else {
			fever_point = DebugConfig.QuestBattleSetting.init_fever_point;
		}
		fever_slider_normal.fillAmount = 0.0f;
	}

	public void ResetFeverPoint () {
		fever_point	= DebugConfig.QuestBattleSetting.init_fever_point;
		disp_fever_point = fever_point;
	}

	public void AddFeverPoint (int point) {
        int addFeverPoint = point;
		GameWork gw = BaseSingleton<GameWork>.Instance;
		// Points are ignored outside WAIT, so nothing accrues during a fever, and they are also
		// ignored in the SCENE_1 tutorial.
		if (step != STEP.WAIT ||
				gw.quest_battle_work.tutorial_type == QuestBattleWork.TUTORIAL_TYPE.SCENE_1 ) {
			return;
		}
		fever_point += addFeverPoint;
		if (m_pQuestSkillManager.fever_point_bonus.turn > 0) {
			// クエストスキルによるボーナス
			fever_point += m_pQuestSkillManager.fever_point_bonus.bonus;
		}
		// With under a second of attack time left, a total that would fill the gauge is held at
		// 149; e.g. 140 + 15 becomes 149 instead of starting a fever.
		if (m_pPlayerAttackStepManager.PlayerAttackTime < 1.0f && fever_point >= MAX_FEVER_POINT) {
			// プレイヤー攻撃ターンカウントの残りが 1 sec 未満ならフィーバーしないようにする
			fever_point = MAX_FEVER_POINT - 1f;
		}
		//clamp
		fever_point = Mathf.Clamp (fever_point, 0f, MAX_FEVER_POINT);
		
		// Only a total clamped to exactly 150 reaches here. The band is parented to the HUD window
		// at its origin with scale one.
		if (fever_point >= MAX_FEVER_POINT) {
			SoundManager.PlaySound("se_1033", true);
			battle_screen_eff.StartBlinkFrameLightAnim();

			fever_effect_timer = 0.0f;
			fever_band = (GameObject)Instantiate(prf_fever_band);
			
			GameObject quest_window = HudManager.Instance.panel_window_00;
			fever_band.transform.parent = quest_window.transform;
			fever_band.transform.localPosition = Vector3.zero;
			fever_band_anim = fever_band.GetComponent<Animation>();
			fever_band.transform.localScale = Vector3.one;



			fever_gauge_flash_sp.fillAmount = 1.0f;

			fever_gauge_anim.SetTrigger("LabelFlash");
			fever_label_sp.spriteName = "img_rush2";
			
			step = STEP.FEVER_START;
		}
	}

	public bool IsFever () {
		// Also true between reaching max and the end of the band animation, before is_fever is
		// set.
		return is_fever || fever_point >= MAX_FEVER_POINT;
	}

	void OnDestroy(){
		prf_fever_band = null;
	}
}
