/*
 * Singleton that runs the player's attack turn as a three-state step machine, advanced by
 * UpdateManager. In MAIN_PHASE it counts playerAttackTime down by frame time after StartCountDown,
 * clamps it at zero and sends it to the HUD. When time is up, an enemy is alive and fever is off,
 * it hands the turn to the enemy managers. A finished battle goes through DESTROY_ALL_ENEMY to a
 * phase change. Start caches the other managers and must run before the other methods use them.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 味方プレイヤーの攻撃ステップ管理クラス
/// </summary>
public class PlayerAttackStepManager : BaseSingleton<PlayerAttackStepManager>
{
    public STEP step;
    /// <summary>プレイヤーの与ダメージ時間</summary>
    [SerializeField]
    public float initPlayerAttackTime = 20.0f;
    /// <summary>
    /// HUD denominator for the timer. InitAttackTime sets it to the turn's full budget, including
    /// bonuses.
    /// </summary>
    public float maxPlayerAttackTime = 20.0f;

	public float PlayerAttackTime {
		get {
			return playerAttackTime;
		}
	}
	/// <summary>プレイヤーの与ダメージ時間</summary>
	private float playerAttackTime;

    public bool IsCountDownStart
    {
        get
        {
            return isCountDownStart;
        }
    }
    /// <summary>
    /// The countdown in MAIN_PHASE only moves while this is true. StartCountDown sets it and
    /// StopCountDown clears it.
    /// </summary>
    private bool isCountDownStart = false;

    public int ChainNum
    {
        get
        {
            return chainNum;
        }
    }

	/// <summary>コンボ数の画像画像</summary>
	private ChainNumberPlate chainNum_img;
    /// <summary>チェイン数</summary>
    private int chainNum = 0;
	/// <summary>プレイヤーのターンに与えたチェイン数</summary>
	private int turnChainNum = 0;

	/// <summary>グレートのプレハブ</summary>
	private GameObject greatPrefab;

    private QuestBattleWork m_pBattleWork;
    private EnemyShipManager2 m_pEnemyShipMng2;
    private BattlePhaseManager m_pBattlePhaseMng;
    private BattleStepManager m_pBattleStepMng;
    private HudManager m_pHudMng;
    private FeverGauge m_pFeverGauge;
    private QuestBattleManager m_pBattleMng;
    private QuestSkillManager m_pQuestSkillMng;
	private PartsSkillManager m_pPartsSkillMng;

	/// <summary>チュートリアルの攻撃タイマーを止める</summary>
	public bool TutorialCountStop {
		// In a tutorial, while this is true, MAIN_PHASE calls StopCountDown on every frame, so the
		// timer stays frozen.
		set;
		get;
	}

    protected override void Awake()
    {
        base.Awake ();
    }

    private void Start()
    {
        GameWork gamework = BaseSingleton<GameWork>.Instance;
        m_pBattleWork = gamework.quest_battle_work;
        m_pEnemyShipMng2 = BaseSingleton<EnemyShipManager2>.Instance;
        m_pBattlePhaseMng = BaseSingleton<BattlePhaseManager>.Instance;
        m_pHudMng = HudManager.Instance;
        m_pFeverGauge = FeverGauge.Instance;
        m_pBattleMng = QuestBattleManager.Instance;
        m_pQuestSkillMng = QuestSkillManager.Instance;
        m_pBattleStepMng = BaseSingleton<BattleStepManager>.Instance;
		m_pPartsSkillMng = PartsSkillManager.Instance;

        // An attack_timer of 0 means the debug setting's player_attack_time is used; for example,
        // 15 gives 15 seconds.
        initPlayerAttackTime = m_pBattleWork.attack_timer == 0 ? DebugConfig.QuestBattleSetting.player_attack_time : m_pBattleWork.attack_timer;
        maxPlayerAttackTime = initPlayerAttackTime;

        step = STEP.WAIT;

		// The chain number plate is added as a component on this object and initialised once.
		chainNum_img = gameObject.AddComponent<ChainNumberPlate>();
		chainNum_img.Init();

		greatPrefab = ResourceLoader.Load<GameObject>("Prefabs/SpriteAnimation/great");
    }

    public void UpdateManager()
    {
        switch(step)
        {
        case STEP.WAIT:
            break;
        case STEP.MAIN_PHASE:
            // チュートリアルのタイマーストップ確認
            if(IsTutorial){
                if (TutorialCountStop) {
                    StopCountDown();
                }
            }
            // Does not stop the frame. The rest of this case still runs, and DESTROY_ALL_ENEMY is
            // handled on the next call.
            if (m_pEnemyShipMng2.IsBattleFinish ) 
            {
                step = STEP.DESTROY_ALL_ENEMY;
            }

            // ターンタイマーを減らーす
            if (isCountDownStart) {
                playerAttackTime -= Time.deltaTime;
            }

            // ターン時間がゼロになったら、自動的に敵が攻撃ターンを始める
            if (playerAttackTime < 0.0f)
            {
                // Clamps at zero, so the HUD never shows negative time.
                playerAttackTime = 0.0f;

            }
        
            m_pHudMng.SetTimerCount(playerAttackTime, maxPlayerAttackTime);

            // 攻撃ターン終了処理
            if (m_pEnemyShipMng2.IsExistAlivalEnemy && playerAttackTime <= 0.0f && !m_pFeverGauge.IsFever())
            {
                // Sets the enemy attack phase up first, then switches the enemy manager and battle
                // step. Skills are told the player turn ended, and this manager goes idle.
                m_pEnemyShipMng2.InitEnemyAttackPhase();
                m_pEnemyShipMng2.step = EnemyShipManager2.STEP.ATTACK_PHASE;
                m_pBattleStepMng.step = BattleStepManager.STEP.PHASE_ENEMY_ATTACK;
                m_pQuestSkillMng.UpdatePlayerTurnEnd();
                step = STEP.WAIT;
            }
            break;
        case STEP.DESTROY_ALL_ENEMY:
            m_pBattlePhaseMng.step = BattlePhaseManager.STEP.DESTROY_ALL_ENEMY;
            m_pBattleStepMng.step = BattleStepManager.STEP.PHASE_CHANGE;
            step = STEP.WAIT;
            break;
        }
    }

    /// <summary>
    /// 自機の攻撃ターンの初期化を行う
    /// </summary>
    public void InitPlayerAttackPhase()
    {
        // Counts a new turn and leaves the step at WAIT. The countdown runs only after another
        // caller moves the step to MAIN_PHASE.
        m_pBattlePhaseMng.turn++;
        step = STEP.WAIT;
        InitAttackTime();
        m_pEnemyShipMng2.IncrementExtraEnemyCommingCount();

		turnChainNum = 0;
        // 自機の殲滅カウンタを初期化
        ShipControl ship_ctrl = m_pBattleMng.player_ship.GetComponent<ShipControl>();
        ship_ctrl.InitAnnhilate();
    }

    /// <summary>
    /// 攻撃時間を初期化する
    /// </summary>
    public void InitAttackTime()
    {
        // Example: a base of 20, Category201 returning 3 and an active time extension of 5 give
        // 28. The max becomes 28 and the HUD shows a full bar.
        playerAttackTime = initPlayerAttackTime + m_pPartsSkillMng.Category201();
        if(m_pQuestSkillMng.time_extension.turn > 0) {
            playerAttackTime += m_pQuestSkillMng.time_extension.extension_time;
        }
        maxPlayerAttackTime = playerAttackTime;
        m_pHudMng.SetTimerCount(playerAttackTime, maxPlayerAttackTime);
    }
    public void StartCountDown() {
        isCountDownStart = true;
    }
    public void StopCountDown() {
        isCountDownStart = false;
    }

    /// <summary>
    /// 敵へ攻撃
    /// </summary>
    /// <param name="target_ship">攻撃対象</param>
    /// <param name="link_num">何リンク目か</param>
    /// <param name="target_color">ターゲットマーカーの色</param>
    public void AttackEnemy(GameObject target_ship, int link_num, TargetMark.COLOR[] target_color)
    {
        // No attack is made with no target, a finished battle or the turn over.
        if (target_ship == null || m_pEnemyShipMng2.IsBattleFinish || m_pBattlePhaseMng.IsTurnOver)
        {
            return;
        }

        EnemyShipControl enemy_ship_ctrl = target_ship.GetComponent<EnemyShipControl>();
        // link_num is raised to at least 1 for the damage calculation, and only the first marker
        // colour is used. A damage value below 1 fires nothing.
        int damage = (int)QuestBattleDamageCalculator.CalcDamage(target_color[0], Mathf.Max(1, link_num), enemy_ship_ctrl.enemy_ship_info);
        if (damage < 1)
        {
            return;
        }

        ShipControl ship_ctrl = m_pBattleMng.player_ship.GetComponent<ShipControl>();
		// A single link outside fever fires one normal bullet; anything else fires a
		// multi-shot missile.
		if (link_num <= 1 && !m_pFeverGauge.IsFever()) {
			// 1発単体弾
			ship_ctrl.ShotTargetBullet(0, target_ship, AttackObject.TYPE.BULLET_NORMAL, target_color, 1, damage);
		} else {
			// 複数発単体弾
			ship_ctrl.ShotTargetBullet(0, target_ship, AttackObject.TYPE.MISSILE_NORMAL, target_color, link_num, damage);
		}
    }

    /// <summary>
    /// チェイン数を計算する
    /// </summary>
	/// <param name="isChain">連リングしているかどうか</param>
	public void CalcChainNum(bool isChain) {
		// A broken chain closes the plate only if a chain was showing, then zeroes both counters.
		if (!isChain) {
			if (chainNum > 0) {
				chainNum_img.Close();
			}
			chainNum = 0;
			turnChainNum = 0;
		} else {
        
	        // GREATエフェクト表示
			GameObject g_great = (GameObject)GameObject.Instantiate(greatPrefab);
			var p = m_pHudMng.panel.transform;
			var tMgr = TouchManager.Instance;
			var list = tMgr.ObjList;
			// The GREAT effect is placed at the average marker position of the last touched
			// target's ship. For example, markers at (0,0) and (100,50) give (50,25). With no ship
			// marker it stays at zero.
			var sObj = list[list.Count-1].GetComponent<TargetMark>().ship_obj.GetComponent<EnemyShipAiBase>();
			Vector3 pos = Vector3.zero;
			if (sObj.ship_marker != null) {
				List<GameObject> mark_lst = sObj.ship_marker.mark_list;
				foreach( var d in mark_lst ){
					pos += d.transform.localPosition;
				}
				pos /= (float)mark_lst.Count;
			}
			g_great.transform.parent = p;
			g_great.transform.localPosition = pos;
			g_great.transform.localScale = Vector3.one;
			Animation anim = g_great.GetComponent<Animation>();
			// The effect is destroyed after the length of its "great" clip.
			float destroyTime = anim["great"].length;
			var timer = g_great.AddComponent<TimerObjectDestroyer>();
			timer.Set(destroyTime);

			chainNum++;
			turnChainNum++;

			// 画像表示
			if( chainNum == 1 ) {
				// The first chain opens the plate, and each later chain updates it with the new
				// count.
				chainNum_img.Open();
			} else {
				chainNum_img.Count(chainNum);
			}
		}
        
    }

    /// <summary>
    /// 自機の攻撃ターンを実行する
    /// </summary>
    protected void UpdatePlayerAttackPhase()
    {
        // チュートリアルのタイマーストップ確認
        if(IsTutorial){
            // Matches the MAIN_PHASE branch of UpdateManager, except on timeout. There it only
            // ends the skill turn and sets WAIT, without starting the enemy attack phase.
            if (TutorialCountStop) {
                StopCountDown();
            }
        }

        if (m_pEnemyShipMng2.IsBattleFinish)
        {
            step = STEP.DESTROY_ALL_ENEMY;
        }

        // ターンタイマーを減らーす
        if (isCountDownStart) {
            playerAttackTime -= Time.deltaTime;
        }
        
        // ターン時間がゼロになったら、自動的に敵が攻撃ターンを始める
        if (playerAttackTime < 0.0f)
        {
            playerAttackTime = 0.0f;

        }
        
        m_pHudMng.SetTimerCount(playerAttackTime, maxPlayerAttackTime);

        // 攻撃ターン終了処理
        if (m_pEnemyShipMng2.IsExistAlivalEnemy && playerAttackTime <= 0.0f && !m_pFeverGauge.IsFever())
        {
            m_pQuestSkillMng.UpdatePlayerTurnEnd();
            step = STEP.WAIT;
        }
    }

    public enum STEP
    {
        WAIT,
        MAIN_PHASE,
        DESTROY_ALL_ENEMY,
    }
    /// <summary>
    /// ターン時間を設定する
    /// </summary>
    public void SetAttackTime(float time)
    {
        // Can only shorten the remaining time. With 12 left, a time of 5 gives 5, while 30 changes
        // nothing. maxPlayerAttackTime is not touched.
        if (PlayerAttackTime > time)
        {
            playerAttackTime = time;
        }
    }
}
