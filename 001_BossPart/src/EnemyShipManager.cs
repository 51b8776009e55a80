/*
 * Runs the enemy side of a quest battle as a per-frame state machine with a single scene-wide
 * instance. Start preloads every enemy ship prefab and copies the battle phases. Update then moves
 * the STEP value through the mission banner, the player ship's entrance, enemy arrival, an
 * optional skill prompt, tap-to-start, the timed player attack and the enemy attack, repeating
 * turns until a phase is cleared. A cleared phase goes through a camera phase change into the next
 * phase, a boss sequence or the quest end, while player death leads to a continue window or back
 * to the quest list. Enemies live in enemy_list as EnemyShip components whose ship objects carry
 * the AI and control components, and other objects report hits and chains back through Get(),
 * AttackEnemy and CalcChainNum.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EnemyShipManager : MonoBehaviour
{
	/// <summary>
	/// States for the switch in Update. Values with no case there, such as the SCENE_, TUTORIAL_
	/// and numbered PHASE_ entries, do nothing in this class's Update.
	/// </summary>
	protected enum STEP
	{
		INIT = 0,
		MISSION_START = 1,
		APPEAR_PLAYER_SHIP = 2,
		CHANGE_CAMERA_DIR = 3,
		ENEMY_COMMING_IN = 4,
		PHASE_PLAYER_ATTACK = 5,
		PHASE_ENEMY_ATTACK = 6,
		PHASE_SKILL_ENABLE = 7,
		PHASE_TAP_SCREEN = 8,
		PHASE_CHANGE = 9,
		PLAYER_DEAD = 10,
		BEFORE_GAME_OVER = 11,
		GAME_OVER = 12,
		WAIT_CONTINUE = 13,
		QUEST_END = 14,
		SCENE_MOVE_TEST = 15,
		SCENE_SLIP_TEST = 16,
		SCENE_INFIGHT_TEST = 17,
		SCENE_HITANDAWAY_TEST = 18,
		SCENE_00 = 19,
		SCENE_01 = 20,
		SCENE_02 = 21,
		SCENE_03 = 22,
		SCENE_04 = 23,
		SCENE_05 = 24,
		BEFORE_BOSS_START = 25,
		BOSS_START = 26,
		BOSS_WAIT = 27,
		BOSS_IN = 28,
		BOSS_LOOP = 29,
		BOSS_OUT = 30,
		TUTORIAL_00 = 31,
		TUTORIAL_01 = 32,
		TUTORIAL_02 = 33,
		TUTORIAL_03 = 34,
		TUTORIAL_04 = 35,
		TUTORIAL_05 = 36,
		TUTORIAL_06 = 37,
		TUTORIAL_07 = 38,
		TUTORIAL_08 = 39,
		TUTORIAL_09 = 40,
		TUTORIAL_10 = 41,
		TUTORIAL_11 = 42,
		TUTORIAL_12 = 43,
		TUTORIAL_13 = 44,
		TUTORIAL_14 = 45,
		TUTORIAL_15 = 46,
		TUTORIAL_16 = 47,
		TUTORIAL_17 = 48,
		TUTORIAL_18 = 49,
		TUTORIAL_19 = 50,
		PHASE_PLAYER_ATTACK_00 = 51,
		PHASE_PLAYER_ATTACK_01 = 52,
		PHASE_PLAYER_ATTACK_02 = 53,
		PHASE_PLAYER_ATTACK_03 = 54,
		PHASE_PLAYER_ATTACK_04 = 55,
		PHASE_PLAYER_ATTACK_05 = 56,
		PHASE_ENEMY_ATTACK_00 = 57,
		PHASE_ENEMY_ATTACK_01 = 58,
		PHASE_ENEMY_ATTACK_02 = 59,
		PHASE_ENEMY_ATTACK_03 = 60,
		PHASE_ENEMY_ATTACK_04 = 61,
		PHASE_ENEMY_ATTACK_05 = 62,
		PHASE_TAP_SCREEN_00 = 63,
		PHASE_TAP_SCREEN_01 = 64,
		PHASE_TAP_SCREEN_02 = 65,
		PHASE_TAP_SCREEN_03 = 66,
		END = 67
	}

	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so Get() returns the most recently awakened manager,
	/// or null once it is destroyed.
	/// </summary>
	private static EnemyShipManager instance;

	/// <summary>
	/// Live enemies of the current phase, in spawn order. Code that reads index 0 treats that entry
	/// as the boss during boss phases. Outside boss phases the list is pruned every frame by
	/// UpdateEnemyShipList.
	/// </summary>
	protected List<EnemyShip> enemy_list = new List<EnemyShip>();

	/// <summary>
	/// Running counter handed to each new EnemyShip and then incremented, so ids stay distinct for
	/// the whole battle. SearchEnemeyShip looks ships up by this id.
	/// </summary>
	private int ship_id;

	public GameObject prf_target_tap;

	public GameObject prf_target_mark;

	public GameObject prf_target_lock;

	public GameObject prf_hp_gauge;

	public GameObject prf_hp_gauge_boss;

	public GameObject panel;

	public List<GameObject> enemy_ship_base_list = new List<GameObject>();

	/// <summary>
	/// Chain hits in a row across turns. Only a non-chain call to CalcChainNum resets it.
	/// </summary>
	private int chain_num;

	/// <summary>
	/// Chain hits within the current player attack turn. Update also clears it on every frame whose
	/// step is not PHASE_PLAYER_ATTACK.
	/// </summary>
	private int turn_chain_num;

	/// <summary>
	/// Current state read by Update. next_step holds the state to enter after ENEMY_COMMING_IN or
	/// PHASE_CHANGE has finished.
	/// </summary>
	protected STEP step;

	protected STEP next_step;

	protected float boss_out_timer;

	protected float before_boss_start_timer;

	protected float boss_start_no_sound_timer;

	private float player_attack_time;

	/// <summary>
	/// Base seconds for a player turn before skill bonuses. Start replaces it with the battle's
	/// attack_timer, or with the debug default when that is 0.
	/// </summary>
	protected float INIT_PLAYER_ATTACK_TIME = 20f;

	/// <summary>
	/// Total seconds of the current turn, bonuses included. It is passed to the HUD as the timer
	/// gauge's maximum.
	/// </summary>
	protected float MAX_PLAYER_ATTACK_TIME = 20f;

	/// <summary>
	/// Set by StartCountdown and cleared at the start of each player turn. The turn timer only runs
	/// down while it is true.
	/// </summary>
	protected bool is_countdown_start;

	public QuestCameraManager.DIRECTION appear_direction;

	protected CameraEffectBase ceb;

	protected int now_battle_phase;

	protected int now_ship_num;

	public int turn;

	protected ItemGetEffect item_get_effect;

	private ChainNumberPlate chain_number_sprite;

	protected BattlePhase[] battle_phase;

	protected ContinueWindow continue_window;

	/// <summary>
	/// Makes ENEMY_COMMING_IN start the player turn only once per arrival, even though that state
	/// runs for many frames.
	/// </summary>
	protected bool timer_reset_flag;

	private GameWork m_pGameWork;

	private QuestBattleWork m_pBattleWork;

	private QuestCameraManager m_pCameraMng;

	private QuestBattleManager m_pBattleMng;

	private QuestSkillManager m_pSkillMng;

	private HudManager m_pHudMng;

	private FeverGauge m_pFeverGauge;

	private ScoreBoard m_pScoreBoard;

	private PartsSkillManager m_pPartsSkillMng;

	private TutorialStepManager m_pTutorialStepMng;

	private TouchManager m_pTouchMng;

	/// <summary>
	/// Seconds since the last spawn, compared with the phase's create_interval. A value of 100 or
	/// the interval itself lets the next spawn check pass immediately, as long as the interval is
	/// no larger.
	/// </summary>
	protected float create_timer;

	protected bool is_boss;

	protected int loop_cnt;

	/// <summary>
	/// Positions of the current enemies, refreshed every frame while any exist. When the list
	/// empties, the last refreshed positions tell where the reward box should appear.
	/// </summary>
	private List<Vector3> enemy_ship_pos = new List<Vector3>();

	/// <summary>
	/// Stays true only while every target in the current turn is hit as part of a chain. A missed
	/// chain clears it, and so does a turn with all enemies dead. Update sets it back to true
	/// outside the player attack step.
	/// </summary>
	private bool isGreatPerfect = true;

	private GameObject skill_enable;

	private GameObject mission_start;

	private GameObject clear_effect;

	private GameObject warning_alrt_start;

	private GameObject gameover_effect;

	private GameObject great;

	private ShipControl m_pPlayerShipCtrl;

	private float update_quest_end_timer;

	private float effect_timer;

	public ShipReward ship_reward = new ShipReward();

	/// <summary>
	/// Screen-space arrival points for the phase being spawned, built once when the first ship of
	/// the phase is created.
	/// </summary>
	private Vector3[] arrival_screen_pos;

	/// <summary>
	/// False until the HUD reports its timer gauge has filled, so the countdown waits for the
	/// gauge's fill-up.
	/// </summary>
	private bool is_full_timer;

	/// <summary>
	/// When true, the skill prompt and tap-to-start screens are skipped and play goes straight to
	/// the player attack.
	/// </summary>
	private bool is_through_tap_screen;

	public List<EnemyShip> EnemyList
	{
		get
		{
			return enemy_list;
		}
	}

	public int Chain_Num
	{
		get
		{
			return chain_num;
		}
	}

	public float GetPlayerAttackTime()
	{
		return player_attack_time;
	}

	public float GetMaxPlayerAttackTime()
	{
		return MAX_PLAYER_ATTACK_TIME;
	}

	public int GetNowPhase()
	{
		return now_battle_phase;
	}

	/// <summary>
	/// Uses the cached phase array once Start has built it, and falls back to the battle work's
	/// list before that.
	/// </summary>
	public int GetMaxPhase()
	{
		if (battle_phase != null)
		{
			return battle_phase.Length;
		}
		return m_pBattleWork.battle_phase_list.Count;
	}

	public virtual void Awake()
	{
		instance = this;
	}

	public static EnemyShipManager Get()
	{
		return instance;
	}

	/// <summary>
	/// Picks one of eight directions uniformly. The int overload of Random.Range excludes its upper
	/// bound, so the index is 0 to 7.
	/// </summary>
	protected void ChangeDirection()
	{
		QuestCameraManager.DIRECTION[] values = new QuestCameraManager.DIRECTION[8]
		{
			QuestCameraManager.DIRECTION.FRONT,
			QuestCameraManager.DIRECTION.BACK,
			QuestCameraManager.DIRECTION.RIGHT,
			QuestCameraManager.DIRECTION.LEFT,
			QuestCameraManager.DIRECTION.FRONT_UP,
			QuestCameraManager.DIRECTION.FRONT_DOWN,
			QuestCameraManager.DIRECTION.BACK_UP,
			QuestCameraManager.DIRECTION.BACK_DOWN
		};
		appear_direction = values[UnityEngine.Random.Range(0, values.Length)];
	}

	/// <summary>
	/// Caches the singleton managers, sets the turn time and aims the camera. It loads the
	/// targeting and gauge prefabs, then creates a parked, inactive copy of every enemy ship
	/// prefab.
	/// </summary>
	public virtual void Start()
	{
		m_pCameraMng = QuestCameraManager.Instance;
		m_pBattleMng = QuestBattleManager.Instance;
		m_pSkillMng = QuestSkillManager.Instance;
		m_pHudMng = HudManager.Instance;
		m_pFeverGauge = FeverGauge.Instance;
		m_pScoreBoard = BaseSingleton<ScoreBoard>.Instance;
		m_pPartsSkillMng = PartsSkillManager.Instance;
		m_pTutorialStepMng = BaseSingleton<TutorialStepManager>.Instance;
		m_pTouchMng = TouchManager.Instance;
		m_pGameWork = BaseSingleton<GameWork>.Instance;
		m_pBattleWork = m_pGameWork.quest_battle_work;
		// An attack_timer of 0 means the battle gives no value, so the debug setting supplies the
		// turn length instead.
		if (m_pBattleWork.attack_timer == 0)
		{
			INIT_PLAYER_ATTACK_TIME = DebugConfig.QuestBattleSetting.player_attack_time;
		}
		else
		{
			INIT_PLAYER_ATTACK_TIME = m_pBattleWork.attack_timer;
		}
		MAX_PLAYER_ATTACK_TIME = INIT_PLAYER_ATTACK_TIME;
		step = STEP.INIT;
		ship_id = 0;
		ChangeDirection();
		m_pCameraMng.SetLookAt(appear_direction, Vector3.zero, false);
		prf_target_tap = ResourceLoader.Load<GameObject>("Prefabs/Quest/TargetTap");
		prf_target_mark = ResourceLoader.Load<GameObject>("Prefabs/Quest/TargetMark");
		prf_target_lock = ResourceLoader.Load<GameObject>("Prefabs/Quest/TargetLock");
		prf_hp_gauge = ResourceLoader.Load<GameObject>("Prefabs/Quest/Gauge");
		prf_hp_gauge_boss = ResourceLoader.Load<GameObject>("Prefabs/Quest/Boss_HpGauge");
		chain_number_sprite = base.gameObject.AddComponent<ChainNumberPlate>();
		chain_number_sprite.Init();
		panel = m_pHudMng.panel;
		// Ships are parked 1000 units above the origin under inactive parents until a phase spawns
		// them.
		Vector3 init_pos = new Vector3(0f, 1000f, 0f);
		for (int i = 0; i < m_pBattleWork.enemy_ship_list.Count; i++)
		{
			BattleShipInfo battleShipInfo = m_pBattleWork.enemy_ship_list[i];
			// The parent names are zero-padded to three digits, for example index 7 becomes
			// "Enemy007".
			GameObject shipBase = new GameObject("Enemy" + i.ToString("d3"));
			enemy_ship_base_list.Add(shipBase);
			battleShipInfo.LoadPrefab(AttackObject.ENEMY_SHIP_LAYER);
			battleShipInfo.obj_ship.transform.position = init_pos;
			battleShipInfo.obj_ship.transform.rotation = Quaternion.identity;
			battleShipInfo.obj_ship.transform.parent = shipBase.transform;
			Rigidbody shipRigidbody = battleShipInfo.obj_ship.GetComponent<Rigidbody>();
			// Gravity is turned off so the parked ships stay in place once they are activated.
			shipRigidbody.useGravity = false;
			shipBase.SetActive(false);
		}
		// Copies the phases to an array. The score board gets one drop-item flag per phase, so
		// CreateAddDropItem can grant an extra drop at most once per phase.
		battle_phase = m_pBattleWork.battle_phase_list.ToArray();
		m_pScoreBoard.InitDropItemGetFlagTbl(battle_phase.Length);
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Adds an EnemyShip component to this manager, gives it the next ship_id and positions it. It
	/// then attaches the AI component that matches ai_type to the ship object. Only STAY, TUTORIAL
	/// and BOSS AIs receive the attack turn data and swipe count here. An ai_type with no case gets
	/// no AI component.
	/// </summary>
	private EnemyShip CreateEnemyShip(int ship_index, Vector3 init_pos, BattlePhase.AI_TYPE ai_type, bool is_boss, EnemyShipInfo enemy_ship_info, Vector3 arrival_point2d)
	{
		EnemyShip enemyShip = base.gameObject.AddComponent<EnemyShip>();
		enemyShip.Init(ship_id, ship_index, init_pos, is_boss, enemy_ship_info);
		ship_id++;
		enemyShip.ship_base.transform.position = Vector3.zero;
		enemyShip.ship.transform.position = init_pos;
		switch (ai_type)
		{
		case BattlePhase.AI_TYPE.SLIP:
			enemyShip.ship.AddComponent<EnemyShipAiSlip>();
			break;
		case BattlePhase.AI_TYPE.INFIGHT:
			enemyShip.ship.AddComponent<EnemyShipAiInfight>();
			break;
		case BattlePhase.AI_TYPE.HIT_AND_AWAY:
			enemyShip.ship.AddComponent<EnemyShipAiHitAndAway>();
			break;
		case BattlePhase.AI_TYPE.STAY:
		{
			EnemyShipAiStay enemyShipAiStay = enemyShip.ship.AddComponent<EnemyShipAiStay>();
			enemyShipAiStay.Init(arrival_point2d, enemy_ship_info.attack_turn_info, enemy_ship_info.swipe_count);
			break;
		}
		case BattlePhase.AI_TYPE.TUTORIAL:
		{
			EnemyShipAiTutorial enemyShipAiTutorial = enemyShip.ship.AddComponent<EnemyShipAiTutorial>();
			enemyShipAiTutorial.Init(arrival_point2d, enemy_ship_info.attack_turn_info, enemy_ship_info.swipe_count);
			break;
		}
		// The boss AI is one of two kinds, each with a 50% chance, each time a boss is created.
		case BattlePhase.AI_TYPE.BOSS:
			if (UnityEngine.Random.Range(0, 2) == 0)
			{
				EnemyShipAiBoss enemyShipAiBoss = enemyShip.ship.AddComponent<EnemyShipAiBoss>();
				enemyShipAiBoss.Init(enemy_ship_info.attack_turn_info, enemy_ship_info.swipe_count);
			}
			else
			{
				EnemyShipAiBossII enemyShipAiBossII = enemyShip.ship.AddComponent<EnemyShipAiBossII>();
				enemyShipAiBossII.Init(enemy_ship_info.attack_turn_info, enemy_ship_info.swipe_count);
			}
			break;
		}
		return enemyShip;
	}

	/// <summary>
	/// Places the boss 30 units below and 40 units along negative world z from the camera. It adds
	/// the boss to enemy_list and sets is_boss, which stops the per-frame pruning of the list.
	/// </summary>
	protected void CreateBossShip(int ship_index, EnemyShipInfo enemy_ship_info)
	{
		Vector3 spawnPos = Vector3.zero;
		spawnPos.x = 0f;
		spawnPos.y = -30f;
		spawnPos.z = -40f;
		spawnPos += m_pCameraMng.main_camera.transform.position;
		Vector3 arrival_point2d = new Vector3(0f, 0f, 20f);
		EnemyShip bossShip = CreateEnemyShip(ship_index, spawnPos, BattlePhase.AI_TYPE.BOSS, true, enemy_ship_info, arrival_point2d);
		enemy_list.Add(bossShip);
		is_boss = true;
	}

	/// <summary>
	/// Runs one frame of the state machine. It resets the per-turn chain tracking outside the
	/// player turn and re-aims the camera when allowed. Then it runs the current step's case, and
	/// prunes dead ships unless a boss is active.
	/// </summary>
	public virtual void Update()
	{
		if (step != STEP.PHASE_PLAYER_ATTACK)
		{
			isGreatPerfect = true;
			turn_chain_num = 0;
		}
		// The player ship is looked up lazily because it may not exist yet when Start runs.
		// WAIT_CONTINUE also replaces this reference after a continue.
		if (m_pPlayerShipCtrl == null)
		{
			m_pPlayerShipCtrl = m_pBattleMng.player_ship.GetComponent<ShipControl>();
		}
		create_timer += Time.deltaTime;
		QuestCameraManager questCameraManager = m_pCameraMng;
		// Keeps the camera aimed from appear_direction every frame, except during transitions that
		// drive the camera themselves, a camera shake, or trace mode.
		if (step != STEP.SCENE_03 && step != STEP.BOSS_OUT && step != STEP.APPEAR_PLAYER_SHIP && step != STEP.PHASE_CHANGE && step != STEP.PLAYER_DEAD && step != STEP.WAIT_CONTINUE && step != STEP.QUEST_END && !questCameraManager.is_shake && !questCameraManager.IsTraceMode())
		{
			questCameraManager.SetLookAt(appear_direction, Vector3.zero, false);
		}
		GameObject prefab = null;
		Animation animation = null;
		BattlePhase battlePhase = null;
		EnemyShip enemyShip = null;
		EnemyShipAi enemyShipAi = null;
		EnemyShipControl enemyShipControl = null;
		EnemyShipInfo enemyShipInfo = null;
		switch (step)
		{
		// Hides the player ship and plays the mission start banner on the HUD panel. MISSION_START
		// waits for it to finish.
		case STEP.INIT:
			m_pPlayerShipCtrl.SetAlpha(0f, 0f);
			prefab = ResourceLoader.Load<GameObject>("Prefabs/SpriteAnimation/mission_effect00");
			mission_start = UnityEngine.Object.Instantiate(prefab);
			SoundSetting.Instance.SetSeSound(mission_start);
			mission_start.transform.parent = m_pHudMng.panel.transform;
			mission_start.transform.localPosition = Vector3.zero;
			mission_start.transform.localScale = Vector3.one;
			prefab = null;
			step = STEP.MISSION_START;
			break;
		// Once the banner's animation stops, it removes the banner, shows the player ship and
		// starts the camera's player entrance effect.
		case STEP.MISSION_START:
			animation = mission_start.GetComponent<Animation>();
			if (!animation.isPlaying)
			{
				UnityEngine.Object.Destroy(mission_start);
				turn = 0;
				create_timer = 100f;
				is_boss = false;
				m_pPlayerShipCtrl.SetAlpha(1f, 0f);
				ceb = base.gameObject.AddComponent<CameraAppearPlayer>();
				step = STEP.APPEAR_PLAYER_SHIP;
			}
			break;
		// After the entrance finishes, the first phase begins with enemy arrival, or with the boss
		// intro when the first phase is a boss. The debug boss loop setting jumps straight to the
		// last phase's boss.
		case STEP.APPEAR_PLAYER_SHIP:
			if (ceb.IsFinish())
			{
				UnityEngine.Object.Destroy(ceb);
				ceb = null;
				create_timer = 0f;
				now_ship_num = 0;
				next_step = STEP.PHASE_PLAYER_ATTACK;
				step = STEP.ENEMY_COMMING_IN;
				if (battle_phase[0].is_boss)
				{
					turn = 0;
					step = STEP.BEFORE_BOSS_START;
				}
				if (DebugConfig.QuestBattleSetting.is_boss_loop)
				{
					now_battle_phase = battle_phase.Length - 1;
					turn = 0;
					step = STEP.BEFORE_BOSS_START;
				}
			}
			break;
		// Spawns at most one ship per call, paced by create_interval, until the phase's count is
		// reached. The code below waits until every ship of the phase has been created.
		case STEP.ENEMY_COMMING_IN:
			battlePhase = battle_phase[now_battle_phase];
			if (!battlePhase.is_boss)
			{
				GenerateEnemyShips(battlePhase);
			}
			if (enemy_list.Count != battlePhase.enemy_ship_info.Length)
			{
				break;
			}
			// Starts the player turn (timer, turn count) once, and hides the HP gauges while the
			// ships fly in.
			if (!timer_reset_flag)
			{
				InitPlayerAttackPhase();
				SwitchHpGaugeBarActivity(false);
				timer_reset_flag = true;
			}
			enemyShip = enemy_list[0];
			EnemyShipAiBase enemyAi = enemyShip.ship.GetComponent<EnemyShipAiBase>();
			enemyShipControl = enemyShip.ship.GetComponent<EnemyShipControl>();
			// The first ship decides when arrival is over. If it is already dead, play goes
			// straight to the player attack. Once its AI is no longer coming in, play moves to
			// next_step, and the skill phase is prepared first when that is the target.
			if (enemyShipControl != null && enemyShipControl.IsDead())
			{
				step = STEP.PHASE_PLAYER_ATTACK;
				timer_reset_flag = false;
			}
			if (enemyAi != null && !enemyAi.IsComingInStage())
			{
				if (next_step == STEP.PHASE_SKILL_ENABLE)
				{
					InitSkillEnablePhase();
				}
				step = next_step;
				timer_reset_flag = false;
			}
			break;
		case STEP.PHASE_PLAYER_ATTACK:
			UpdatePlayerAttackPhase(is_countdown_start);
			break;
		case STEP.PHASE_ENEMY_ATTACK:
			UpdateEnemyAttackPhase();
			break;
		case STEP.PHASE_SKILL_ENABLE:
			UpdateSkillEnablePhase();
			break;
		case STEP.PHASE_TAP_SCREEN:
			UpdateTapScreenPhase();
			break;
		case STEP.PHASE_CHANGE:
			UpdatePhaseChange();
			break;
		// Goes straight to BOSS_START when no BGM source exists or the boss BGM is already
		// playing. Otherwise it waits just over one second, accumulated across frames.
		case STEP.BEFORE_BOSS_START:
		{
			AudioSource bgmAudioSource = SoundManager.GetBgmAudioSource();
			if (bgmAudioSource == null || IsPlayBossBGM)
			{
				step = STEP.BOSS_START;
				break;
			}
			before_boss_start_timer += Time.deltaTime;
			if (before_boss_start_timer > 1f)
			{
				step = STEP.BOSS_START;
			}
			break;
		}
		// Stops the stage BGM unless the boss track is already playing. It waits just over 1.5
		// seconds of silence and then shows the warning banner.
		case STEP.BOSS_START:
			if (!IsPlayBossBGM)
			{
				SoundManager.StopBgm();
			}
			boss_start_no_sound_timer += Time.deltaTime;
			if (boss_start_no_sound_timer <= 1.5f)
			{
				break;
			}
			prefab = ResourceLoader.Load<GameObject>("Prefabs/SpriteAnimation/warning_alrt");
			warning_alrt_start = UnityEngine.Object.Instantiate(prefab);
			SoundSetting.Instance.SetSeSound(warning_alrt_start);
			warning_alrt_start.transform.parent = m_pHudMng.panel.transform;
			warning_alrt_start.transform.localPosition = Vector3.zero;
			warning_alrt_start.transform.localScale = Vector3.one;
			prefab = null;
			step = STEP.BOSS_WAIT;
			break;
		case STEP.BOSS_WAIT:
			animation = warning_alrt_start.GetComponent<Animation>();
			if (!animation.isPlaying)
			{
				UnityEngine.Object.Destroy(warning_alrt_start);
				step = STEP.BOSS_IN;
			}
			break;
		// Switches to the stage's boss BGM with a 1 second change when one is set and it is not
		// already playing. It picks a side view at random and creates the boss from the phase's
		// first ship entry. After the boss arrives, play goes to the skill prompt.
		case STEP.BOSS_IN:
		{
			if (!string.IsNullOrEmpty(m_pBattleWork.stage_info.boss_bgm) && !IsPlayBossBGM)
			{
				SoundManager.ChangeBgm(1f, m_pBattleWork.stage_info.boss_bgm);
			}
			if (UnityEngine.Random.Range(0, 2) == 0)
			{
				appear_direction = QuestCameraManager.DIRECTION.RIGHT;
			}
			else
			{
				appear_direction = QuestCameraManager.DIRECTION.LEFT;
			}
			battlePhase = battle_phase[now_battle_phase];
			enemyShipInfo = battlePhase.enemy_ship_info[0];
			CreateBossShip(enemyShipInfo.ship_index, enemyShipInfo);
			next_step = STEP.PHASE_SKILL_ENABLE;
			step = STEP.ENEMY_COMMING_IN;
			break;
		}
		// Waits for the first enemy to die. It then starts the explosion, hands the wreck the
		// stage velocity as it leaves its parent, and moves to BOSS_OUT.
		case STEP.BOSS_LOOP:
			if (enemy_list.Count <= 0)
			{
				break;
			}
			enemyShip = enemy_list[0];
			enemyShipAi = enemyShip.ship.GetComponent<EnemyShipAi>();
			enemyShipControl = enemyShip.ship.GetComponent<EnemyShipControl>();
			if (enemyShipControl.IsDead())
			{
				questCameraManager.SetTraceMode(false);
				ExplosiveBoss(enemyShipControl);
				enemyShipAi.StopAnim();
				enemyShip.ship.transform.parent = null;
				Rigidbody bossRigidbody = enemyShip.ship.GetComponent<Rigidbody>();
				bossRigidbody.velocity = m_pBattleMng.stage_velocity;
				turn = 0;
				create_timer = 100f;
				step = STEP.BOSS_OUT;
				boss_out_timer = 0f;
				m_pPlayerShipCtrl.SetAlpha(1f, 1f);
			}
			break;
		case STEP.BOSS_OUT:
			UpdateBossOut();
			break;
		// These two states each pass in one frame, so PLAYER_DEAD starts two frames after death is
		// detected.
		case STEP.BEFORE_GAME_OVER:
			step = STEP.GAME_OVER;
			break;
		case STEP.GAME_OVER:
			step = STEP.PLAYER_DEAD;
			break;
		// Waits for the death camera effect to finish while the game is not paused.
		case STEP.PLAYER_DEAD:
			if (!(ceb.IsFinish() && !m_pBattleMng.IsPause))
			{
				break;
			}
			bool isLastPhaseCleared = false;
			// The last phase counts as cleared when it is the current phase and none of its
			// enemies is alive, which includes an empty list.
			if (now_battle_phase + 1 == battle_phase.Length)
			{
				if (enemy_list.Count == 0)
				{
					isLastPhaseCleared = true;
				}
				else
				{
					isLastPhaseCleared = true;
					foreach (EnemyShip enemy in enemy_list)
					{
						EnemyShipControl enemyControl = enemy.ship.GetComponent<EnemyShipControl>();
						if (!enemyControl.IsDead())
						{
							isLastPhaseCleared = false;
							break;
						}
					}
				}
			}
			// With no crystals left, or with the last phase cleared, the battle returns to the
			// quest list. Otherwise the continue window is offered.
			if (m_pGameWork.quest_battle_work.crystal_num == 0 || isLastPhaseCleared)
			{
				m_pBattleMng.BackQuestListPage(3);
				step = STEP.END;
			}
			else
			{
				continue_window = ContinueWindow.CreateWindow(base.gameObject);
				step = STEP.WAIT_CONTINUE;
			}
			break;
		// A destroyed window converts to false, so this waits until the continue window has
		// closed. The player ship is then rebuilt at full HP on the y = 0 plane with physics
		// turned off, and play resumes in the enemy attack phase.
		case STEP.WAIT_CONTINUE:
			if ((bool)continue_window)
			{
				break;
			}
			m_pPlayerShipCtrl.NowHP = m_pPlayerShipCtrl.MaxHP;
			BattleShipInfo battle_ship_info = m_pPlayerShipCtrl.battle_ship_info;
			battle_ship_info.ReloadPrefab(27, true);
			m_pBattleMng.player_ship = battle_ship_info.obj_ship;
			Vector3 position = battle_ship_info.obj_ship.transform.position;
			position.y = 0f;
			battle_ship_info.obj_ship.transform.position = position;
			Rigidbody playerRigidbody = battle_ship_info.obj_ship.GetComponent<Rigidbody>();
			playerRigidbody.useGravity = false;
			playerRigidbody.isKinematic = true;
			m_pPlayerShipCtrl = battle_ship_info.obj_ship.AddComponent<ShipControl>();
			m_pPlayerShipCtrl.Init(0, battle_ship_info, 0f);
			battle_ship_info.SetAlpha(0f);
			UnityEngine.Object.Destroy(ceb);
			ceb = null;
			step = STEP.PHASE_ENEMY_ATTACK;
			break;
		case STEP.QUEST_END:
			if (UpdateQuestEnd())
			{
				step = STEP.END;
			}
			break;
		case STEP.END:
			break;
		}
		// During a boss the list is managed by the boss steps instead. BOSS_OUT destroys the boss
		// and clears the list itself.
		if (!is_boss)
		{
			UpdateEnemyShipList();
		}
	}

	/// <summary>
	/// Waits 3 seconds unless the player taps the full screen. EndQuest is called when the clear
	/// effect has finished, or has no object, or on a tap. The return value is true only when the
	/// effect has finished, and that moves the caller to END.
	/// </summary>
	protected bool UpdateQuestEnd()
	{
		update_quest_end_timer += Time.deltaTime;
		if (update_quest_end_timer <= 3f && !m_pBattleMng.IsTapFullScreen)
		{
			return false;
		}
		bool isEffectFinished = false;
		if ((bool)clear_effect)
		{
			Animation clearAnimation = clear_effect.GetComponent<Animation>();
			if (!clearAnimation.isPlaying)
			{
				isEffectFinished = true;
			}
		}
		else
		{
			isEffectFinished = true;
		}
		if (isEffectFinished || m_pBattleMng.IsTapFullScreen)
		{
			EndQuest();
		}
		return isEffectFinished;
	}

	/// <summary>
	/// Rebuilds enemy_list each frame. Dead ships stop smoking and are detached from their parent.
	/// A ship is removed once its AI is finished, it is dead and its damage sprite is gone: it gets
	/// a 2 second explosive smoke, its base is destroyed after 3 seconds and its EnemyShip
	/// component right away. All other ships stay in the list.
	/// </summary>
	protected void UpdateEnemyShipList()
	{
		List<EnemyShip> remainingShips = new List<EnemyShip>();
		foreach (EnemyShip enemy in enemy_list)
		{
			GameObject ship = enemy.ship;
			EnemyShipAiBase enemyAi = ship.GetComponent<EnemyShipAiBase>();
			EnemyShipControl enemyControl = ship.GetComponent<EnemyShipControl>();
			if (enemyControl.IsDead())
			{
				enemyControl.UpdateSmoke(false);
				enemy.ship_base.transform.parent = null;
			}
			if (enemyAi.IsFinish() && enemyControl.IsDead() && enemyControl.enemy_damage_sprite == null)
			{
				if (enemyControl.IsDead())
				{
					enemyControl.ExplosiveSmokeLost(2f);
					enemyControl.IsExplosion = true;
					UnityEngine.Object.Destroy(enemy.ship_base, 3f);
				}
				else
				{
					UnityEngine.Object.Destroy(enemy.ship_base);
				}
				UnityEngine.Object.Destroy(enemy);
			}
			else
			{
				remainingShips.Add(enemy);
			}
		}
		enemy_list.Clear();
		enemy_list = remainingShips;
	}

	/// <summary>
	/// Fires the player's shot at target_ship when at least one enemy still has HP above 0. A
	/// single link outside fever fires one normal bullet whose damage is calculated for a link of
	/// 1. Longer chains, or any fever shot, fire a missile whose damage uses link_num. A negative
	/// damage fires nothing. Only target_color[0] affects the damage.
	/// </summary>
	public void AttackEnemy(GameObject target_ship, int link_num, TargetMark.COLOR[] target_color)
	{
		if (!(target_ship == null))
		{
			List<EnemyShip> enemyList = instance.EnemyList;
			List<EnemyShip> aliveShips = new List<EnemyShip>();
			foreach (EnemyShip enemy in enemyList)
			{
				EnemyShipControl enemyControl = enemy.ship.GetComponent<EnemyShipControl>();
				if (enemyControl.NowHP > 0)
				{
					aliveShips.Add(enemy);
				}
			}
			if (aliveShips.Count != 0)
			{
				ShipControl playerControl = m_pBattleMng.player_ship.GetComponent<ShipControl>();
				int damage = 0;
				EnemyShipControl targetControl = target_ship.GetComponent<EnemyShipControl>();
				if (link_num <= 1 && !m_pFeverGauge.IsFever())
				{
					damage = (int)QuestBattleDamageCalculator.CalcDamage(target_color[0], 1, targetControl.enemy_ship_info);
					if (damage >= 0)
					{
						playerControl.ShotTargetBullet(0, target_ship, AttackObject.TYPE.BULLET_NORMAL, target_color, 1, damage);
					}
				}
				else
				{
					damage = (int)QuestBattleDamageCalculator.CalcDamage(target_color[0], link_num, targetControl.enemy_ship_info);
					if (damage >= 0)
					{
						playerControl.ShotTargetBullet(0, target_ship, AttackObject.TYPE.MISSILE_NORMAL, target_color, link_num, damage);
					}
				}
			}
		}
	}

	/// <summary>
	/// Accumulates frame time and triggers one explosion step each time it reaches 1 second.
	/// Callers must call it every frame for the explosions to keep coming.
	/// </summary>
	protected void ExplosiveBoss(EnemyShipControl esc)
	{
		effect_timer += Time.deltaTime;
		if (!(effect_timer < 1f))
		{
			effect_timer = 0f;
			esc.UpdateSmoke(is_boss);
			esc.IsBoss = is_boss;
			esc.UpdateExplosiveLoop();
		}
	}

	/// <summary>
	/// Linear search by the id from CreateEnemyShip. It returns null when the ship has already been
	/// pruned or never existed.
	/// </summary>
	public EnemyShip SearchEnemeyShip(int ship_id)
	{
		foreach (EnemyShip enemy in enemy_list)
		{
			if (enemy.ship_id == ship_id)
			{
				return enemy;
			}
		}
		return null;
	}

	public void StartCountdown()
	{
		is_countdown_start = true;
	}

	public bool IsCountDownStart()
	{
		return is_countdown_start;
	}

	public virtual bool IsPlayerAttackPhase()
	{
		return step == STEP.PHASE_PLAYER_ATTACK;
	}

	public virtual bool IsEnemyAttackPhase()
	{
		return step == STEP.PHASE_ENEMY_ATTACK;
	}

	public virtual bool IsEnemyCommingIn()
	{
		return step == STEP.ENEMY_COMMING_IN;
	}

	public bool IsTouchStartPhase()
	{
		if (step == STEP.PHASE_TAP_SCREEN)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Starts a turn. The timer is the base time plus the parts skill bonus, plus the time
	/// extension skill while it has turns left. For example, 20 + 3 + 5 gives 28 seconds, and that
	/// total also becomes the gauge maximum.
	/// </summary>
	protected void InitPlayerAttackPhase()
	{
		turn++;
		is_countdown_start = false;
		player_attack_time = INIT_PLAYER_ATTACK_TIME + m_pPartsSkillMng.Category201();
		if (m_pSkillMng.time_extension.turn > 0)
		{
			player_attack_time += m_pSkillMng.time_extension.extension_time;
		}
		MAX_PLAYER_ATTACK_TIME = player_attack_time;
		m_pHudMng.SetTimerCount(player_attack_time, MAX_PLAYER_ATTACK_TIME);
		is_full_timer = false;
	}

	/// <summary>
	/// Runs the timed player turn. It waits for the HUD gauge to fill, then counts down only after
	/// StartCountdown. It hands the turn to the enemies when the time runs out, unless fever is
	/// active or all enemies are dead. While the turn is still running, it checks for a boss kill
	/// or a cleared phase, and finally for player death, which overrides either.
	/// </summary>
	protected void UpdatePlayerAttackPhase(bool is_countdown_start)
	{
		if (IsAllDead())
		{
			// Killing every enemy in the first turn of a phase, with every hit chained, earns the
			// extra drop. Clearing the flag afterwards stops a second award on later frames.
			if (turn == 1 && isGreatPerfect)
			{
				CreateAddDropItem();
			}
			isGreatPerfect = false;
		}
		if (!is_full_timer)
		{
			if (m_pHudMng.IsFullTimerCount())
			{
				is_full_timer = true;
			}
			return;
		}
		if (is_countdown_start)
		{
			// Detects the frame on which the timer crosses 1 second, for example from 1.02 to
			// 0.98. It plays the warning sound only if some enemy's attack turn count is 1 and an
			// enemy is still alive.
			if (player_attack_time > 1f && player_attack_time - Time.deltaTime <= 1f)
			{
				bool hasTurnOneEnemy = false;
				foreach (EnemyShip enemy in enemy_list)
				{
					EnemyShipAiBase enemyAi = enemy.ship.GetComponent<EnemyShipAiBase>();
					if (enemyAi.attack_turn_info.now_attack_turn == 1)
					{
						hasTurnOneEnemy = true;
						break;
					}
				}
				if (hasTurnOneEnemy && !IsAllDead())
				{
					SoundManager.PlaySound("se_1030", true);
				}
			}
			player_attack_time -= Time.deltaTime;
		}
		if (player_attack_time < 0f)
		{
			player_attack_time = 0f;
		}
		m_pHudMng.SetTimerCount(player_attack_time, MAX_PLAYER_ATTACK_TIME);
		if (!IsAllDead() && player_attack_time <= 0f && !m_pFeverGauge.IsFever())
		{
			InitEnemyAttackPhase();
			step = STEP.PHASE_ENEMY_ATTACK;
			m_pSkillMng.UpdatePlayerTurnEnd();
		}
		else
		{
			ShipControl playerControl = m_pBattleMng.player_ship.GetComponent<ShipControl>();
			if (battle_phase[now_battle_phase].is_boss)
			{
				if (BossDead())
				{
					step = STEP.BOSS_OUT;
				}
			}
			else
			{
				BattlePhase bp = battle_phase[now_battle_phase];
				GoNextScenario(bp);
			}
			if (playerControl.IsDead())
			{
				AttackObject.IgnoreCollisionLayer();
				ceb = base.gameObject.AddComponent<CameraPlayerDead>();
				step = STEP.BEFORE_GAME_OVER;
			}
		}
	}

	/// <summary>
	/// Creates the next ship of the phase once create_timer reaches the interval and ships remain
	/// to spawn. The first spawn of a phase builds all arrival points. Each arrival point is pushed
	/// off screen to get the spawn point, and the AI later flies the ship in to the unmodified
	/// point.
	/// </summary>
	protected void GenerateEnemyShips(BattlePhase bp)
	{
		Vector3 spawnPos = Vector3.zero;
		if (!(create_timer < bp.create_interval) && now_ship_num < bp.enemy_ship_info.Length && !is_boss)
		{
			if (now_ship_num == 0)
			{
				arrival_screen_pos = new Vector3[bp.enemy_ship_info.Length];
				arrival_screen_pos = CalcArrivalScreenPos(bp);
			}
			spawnPos.x = 0f;
			spawnPos.y = 0f;
			spawnPos.z = -50f;
			switch (appear_direction)
			{
			case QuestCameraManager.DIRECTION.FRONT:
			case QuestCameraManager.DIRECTION.FRONT_UP:
			case QuestCameraManager.DIRECTION.FRONT_DOWN:
				spawnPos.x = ((UnityEngine.Random.Range(0, 2) != 0) ? (-20) : 20);
				spawnPos.z = 0f;
				break;
			case QuestCameraManager.DIRECTION.BACK:
			case QuestCameraManager.DIRECTION.BACK_UP:
			case QuestCameraManager.DIRECTION.BACK_DOWN:
				spawnPos.x = ((UnityEngine.Random.Range(0, 2) != 0) ? (-20) : 20);
				spawnPos.z = 0f;
				break;
			}
			spawnPos += m_pCameraMng.main_camera.transform.position;
			Vector3 arrivalPos = arrival_screen_pos[now_ship_num];
			Vector2 screenSize = m_pCameraMng.GetScreenSize();
			// Moves the point one full screen width and height further out on the side it already
			// lies. For example, x = 200 on a 640 wide screen becomes 840, and x = -200 becomes
			// -840.
			arrivalPos.x = ((!(arrivalPos.x >= 0f)) ? (arrivalPos.x - screenSize.x) : (arrivalPos.x + screenSize.x));
			arrivalPos.y = ((!(arrivalPos.y >= 0f)) ? (arrivalPos.y - screenSize.y) : (arrivalPos.y + screenSize.y));
			arrivalPos.z *= 0.5f;
			spawnPos = m_pCameraMng.ScreenToWorldPoint(arrivalPos);
			EnemyShip enemyShip = CreateEnemyShip(bp.enemy_ship_info[now_ship_num].ship_index, spawnPos, bp.ai_type, false, bp.enemy_ship_info[now_ship_num], arrival_screen_pos[now_ship_num]);
			enemy_list.Add(enemyShip);
			now_ship_num++;
			create_timer = 0f;
		}
	}

	/// <summary>
	/// Tracks enemy positions while ships remain. When the list empties, it drops the phase's
	/// reward box at the first remembered position. The phase advances only after every ship has
	/// spawned, the list is empty and the box effect is gone. The next step is then a phase change
	/// into the player turn (tutorial), the skill prompt, the boss intro or the quest end.
	/// </summary>
	private void GoNextScenario(BattlePhase bp)
	{
		if (enemy_list.Count == 0)
		{
			create_timer = bp.create_interval;
			if (item_get_effect == null && enemy_ship_pos.Count > 0)
			{
				CreateItemGetEffect(bp, enemy_ship_pos[0]);
				enemy_ship_pos.Clear();
			}
		}
		else
		{
			enemy_ship_pos.Clear();
			foreach (EnemyShip enemy in enemy_list)
			{
				enemy_ship_pos.Add(enemy.ship.transform.position);
			}
		}
		if (enemy_list.Count != 0 || now_ship_num < bp.enemy_ship_info.Length || !(item_get_effect == null))
		{
			return;
		}
		create_timer = 0f;
		now_ship_num = 0;
		now_battle_phase++;
		turn = 0;
		// Compares the exact runtime type, so a subclass of TutorialEnemyShipManager would take
		// the non-tutorial path.
		if (GetType() == typeof(TutorialEnemyShipManager))
		{
			next_step = STEP.PHASE_PLAYER_ATTACK;
		}
		else
		{
			next_step = STEP.PHASE_SKILL_ENABLE;
		}
		step = STEP.PHASE_CHANGE;
		if (now_battle_phase >= battle_phase.Length)
		{
			next_step = STEP.QUEST_END;
		}
		else if (battle_phase[now_battle_phase].is_boss)
		{
			next_step = STEP.BEFORE_BOSS_START;
			if (!IsPlayBossBGM)
			{
				// Starts fading the stage music out early so the boss intro can take over.
				SoundManager.FadeoutBgm(10f);
			}
		}
		if (IsAllDead())
		{
			m_pSkillMng.UpdatePlayerTurnEnd();
			m_pSkillMng.UpdateDamageReduce();
		}
	}

	/// <summary>
	/// Returns true when the current phase is a boss phase and the first enemy is dead. As side
	/// effects it advances the explosion, releases the wreck with the stage velocity, shows the
	/// player ship and drops the phase's reward box at the boss's collision centre once.
	/// </summary>
	private bool BossDead()
	{
		if (!battle_phase[now_battle_phase].is_boss)
		{
			return false;
		}
		ShipControl playerControl = m_pBattleMng.player_ship.GetComponent<ShipControl>();
		EnemyShip enemyShip = enemy_list[0];
		EnemyShipControl bossControl = enemyShip.ship.GetComponent<EnemyShipControl>();
		if (bossControl.IsDead())
		{
			ExplosiveBoss(bossControl);
			enemyShip.ship.transform.parent = null;
			Rigidbody bossRigidbody = enemyShip.ship.GetComponent<Rigidbody>();
			bossRigidbody.velocity = m_pBattleMng.stage_velocity;
			turn = 0;
			create_timer = 100f;
			boss_out_timer = 0f;
			playerControl.SetAlpha(1f, 1f);
			if (item_get_effect == null)
			{
				CreateItemGetEffect(battle_phase[now_battle_phase], bossControl.GetCollisionCenter());
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Turns off collisions between the player ship layer and the enemy attack object layer.
	/// </summary>
	protected void InitEnemyAttackPhase()
	{
		Physics.IgnoreLayerCollision(AttackObject.PLAYER_SHIP_LAYER, AttackObject.ENEMY_ATTACK_OBJECT_LAYER, true);
	}

	/// <summary>
	/// Waits until every enemy AI reports its shots finished. Bosses are checked through the base
	/// AI, other ships as a tutorial or stay AI. The damage board must also be hidden and the
	/// camera still. Then collisions are reset, damage reduction is updated and a new player turn
	/// starts at the skill prompt. Player death is checked afterwards, so it takes priority on the
	/// same frame.
	/// </summary>
	protected void UpdateEnemyAttackPhase()
	{
		bool isAllShotFinished = true;
		if (is_boss)
		{
			foreach (EnemyShip enemy in enemy_list)
			{
				EnemyShipAiBase enemyAi = enemy.ship.GetComponent<EnemyShipAiBase>();
				if (!enemyAi.IsFinishShot())
				{
					isAllShotFinished = false;
					break;
				}
			}
		}
		else
		{
			foreach (EnemyShip enemy in enemy_list)
			{
				EnemyShipAiBase enemyAi = enemy.ship.GetComponent<EnemyShipAiBase>();
				if (object.ReferenceEquals(enemyAi.GetType(), typeof(EnemyShipAiTutorial)))
				{
					EnemyShipAiTutorial tutorialAi = enemy.ship.GetComponent<EnemyShipAiTutorial>();
					if (!tutorialAi.IsFinishShot())
					{
						isAllShotFinished = false;
						break;
					}
				}
				else
				{
					EnemyShipAiStay stayAi = enemy.ship.GetComponent<EnemyShipAiStay>();
					if (!stayAi.IsFinishShot())
					{
						isAllShotFinished = false;
						break;
					}
				}
			}
		}
		if (isAllShotFinished && !m_pHudMng.damage_board.activeSelf && !m_pCameraMng.IsShake())
		{
			AttackObject.IgnoreCollisionLayer();
			m_pSkillMng.UpdateDamageReduce();
			InitPlayerAttackPhase();
			InitSkillEnablePhase();
			step = STEP.PHASE_SKILL_ENABLE;
		}
		ShipControl playerControl = m_pBattleMng.player_ship.GetComponent<ShipControl>();
		if (playerControl.IsDead())
		{
			AttackObject.IgnoreCollisionLayer();
			ceb = base.gameObject.AddComponent<CameraPlayerDead>();
			step = STEP.BEFORE_GAME_OVER;
		}
	}

	/// <summary>
	/// The prompt is skipped when no character can use a skill or every enemy is dead.
	/// </summary>
	protected void InitSkillEnablePhase()
	{
		is_through_tap_screen = !m_pHudMng.IsExistSkillUsableChara() || IsAllDead();
	}

	/// <summary>
	/// Shows the skill charge banner once and waits for its animation to end before enabling the
	/// tap-to-start screen. When the prompt is being skipped, it goes there at once.
	/// </summary>
	protected void UpdateSkillEnablePhase()
	{
		if (!is_through_tap_screen)
		{
			if (skill_enable == null)
			{
				GameObject prefab = ResourceLoader.Load<GameObject>("Prefabs/SpriteAnimation/skill_charge");
				skill_enable = UnityEngine.Object.Instantiate(prefab);
				SoundSetting.Instance.SetSeSound(skill_enable);
				skill_enable.transform.parent = m_pHudMng.panel.transform;
				skill_enable.transform.localPosition = Vector3.zero;
				skill_enable.transform.localScale = Vector3.one;
				prefab = null;
			}
			else
			{
				Animation skillAnimation = skill_enable.GetComponent<Animation>();
				if (!skillAnimation.isPlaying)
				{
					UnityEngine.Object.Destroy(skill_enable);
					skill_enable = null;
					InitTapScreenPhase();
					step = STEP.PHASE_TAP_SCREEN;
				}
			}
		}
		else
		{
			InitTapScreenPhase();
			step = STEP.PHASE_TAP_SCREEN;
		}
	}

	/// <summary>
	/// Re-evaluates the skip condition because it may have changed while the banner played. It
	/// enables the tap prompt and skill board only when skills can still be used.
	/// </summary>
	protected void InitTapScreenPhase()
	{
		is_through_tap_screen = false;
		if (!m_pHudMng.IsExistSkillUsableChara() || IsAllDead())
		{
			is_through_tap_screen = true;
		}
		else
		{
			m_pHudMng.SetTapStartEnable(true);
			m_pHudMng.DispSkillBoad(true);
		}
	}

	/// <summary>
	/// Leaves for the player attack when the phase was skipped, when a boss has died (to BOSS_OUT),
	/// when a normal phase has no live enemy and no quest skill is running, or when the player taps
	/// start. Every exit except the skip hides the tap prompt and skill board.
	/// </summary>
	protected void UpdateTapScreenPhase()
	{
		if (is_through_tap_screen)
		{
			is_through_tap_screen = false;
			step = STEP.PHASE_PLAYER_ATTACK;
			return;
		}
		bool skipTapScreen = false;
		if (battle_phase[now_battle_phase].is_boss)
		{
			if (BossDead())
			{
				m_pHudMng.SetTapStartEnable(false);
				m_pHudMng.DispSkillBoad(false);
				step = STEP.BOSS_OUT;
				return;
			}
		}
		else
		{
			skipTapScreen = true;
			foreach (EnemyShip enemy in enemy_list)
			{
				EnemyShipControl enemyControl = enemy.ship.GetComponent<EnemyShipControl>();
				if (!enemyControl.IsDead())
				{
					skipTapScreen = false;
					break;
				}
			}
			if (m_pBattleMng.quest_skill_base != null)
			{
				skipTapScreen = false;
			}
		}
		if (skipTapScreen)
		{
			m_pHudMng.SetTapStartEnable(false);
			m_pHudMng.DispSkillBoad(false);
			step = STEP.PHASE_PLAYER_ATTACK;
		}
		if (m_pHudMng.IsTapStart())
		{
			m_pHudMng.SetTapStartEnable(false);
			m_pHudMng.DispSkillBoad(false);
			step = STEP.PHASE_PLAYER_ATTACK;
		}
	}

	/// <summary>
	/// Builds one screen-space arrival point per ship. The depth is a random value between the near
	/// and far distances from CalcBaseZ, based on the first ship's bounds. centerY is (-308 + 262)
	/// * 0.5 = -23. The vertical spread is half the height left after the 308 and 262 margins: on a
	/// 1136 high screen, (1136 - 570) / 2 = 283.
	/// </summary>
	private Vector3[] CalcArrivalScreenPos(BattlePhase bp)
	{
		Vector3[] arrivalPositions = new Vector3[bp.enemy_ship_info.Length];
		float depth = 20f;
		float near_z = 0f;
		float far_z = 0f;
		int ship_index = bp.enemy_ship_info[0].ship_index;
		BattleShipInfo battleShipInfo = m_pBattleWork.enemy_ship_list[ship_index];
		CalcBaseZ(battleShipInfo.bounds.size, bp.enemy_ship_info.Length, ref near_z, ref far_z);
		depth = UnityEngine.Random.Range(near_z, far_z);
		float jitterX = 75f;
		float minSideX = jitterX * 4f;
		float topMargin = 308f;
		float bottomMargin = 262f;
		float centerY = (0f - topMargin + bottomMargin) * 0.5f;
		Vector2 screenSize = m_pCameraMng.GetScreenSize();
		Vector3 center = new Vector3(0f, centerY, depth);
		if (bp.enemy_ship_info.Length == 1)
		{
			Vector3 v = center;
			float rangeX = jitterX;
			float rangeY = (screenSize.y - topMargin - bottomMargin) / 2f;
			v.x -= UnityEngine.Random.Range(0f - rangeX, rangeX);
			v.y += UnityEngine.Random.Range(0f - rangeY, rangeY);
			arrivalPositions[0] = v;
		}
		else if (bp.enemy_ship_info.Length == 2)
		{
			Vector3 v2 = center;
			float leftOffset = screenSize.x * 0.25f;
			float leftRangeX = jitterX;
			float leftRangeY = (screenSize.y - topMargin - bottomMargin) / 2f;
			v2.x -= leftOffset + UnityEngine.Random.Range(0f - leftRangeX, leftRangeX);
			v2.y += UnityEngine.Random.Range(0f - leftRangeY, leftRangeY);
			arrivalPositions[0] = v2;
			Vector3 v3 = center;
			float rightOffset = screenSize.x * 0.25f;
			float rightRangeX = jitterX;
			float rightRangeY = (screenSize.y - topMargin - bottomMargin) / 2f;
			v3.x += rightOffset + UnityEngine.Random.Range(0f - rightRangeX, rightRangeX);
			v3.y += UnityEngine.Random.Range(0f - rightRangeY, rightRangeY);
			arrivalPositions[1] = v3;
		}
		else if (bp.enemy_ship_info.Length == 3)
		{
			float maxX = screenSize.x / 2f - minSideX * 0.5f;
			float min = minSideX;
			float sign = (float)UnityEngine.Random.Range(0, 2) * 2f - 1f;
			float offsetY = (screenSize.y - topMargin - bottomMargin) / 2f;
			Vector3 v4 = center;
			v4.x = 0f - UnityEngine.Random.Range(min, maxX);
			v4.y -= offsetY * sign;
			arrivalPositions[0] = v4;
			Vector3 v5 = center;
			v5.x = UnityEngine.Random.Range(min, maxX);
			v5.y -= offsetY * sign;
			arrivalPositions[1] = v5;
			Vector3 v6 = center;
			v6.x = 0f;
			v6.y += offsetY * sign;
			arrivalPositions[2] = v6;
		}
		return arrivalPositions;
	}

	/// <summary>
	/// Finds a depth at which the ship fits on screen. The projection matrix scale terms turn ship
	/// size into the distance needed, and the larger of the height fit and the width fit becomes
	/// near_z. For example, a height of 4 with m11 = 1.73 gives 1.1 * 4 * 1.73 = 7.6. A side view
	/// with a length of 10 and m00 = 1 gives 10, so near_z is 10 and far_z is 10 plus the ship's x
	/// size.
	/// </summary>
	private void CalcBaseZ(Vector3 ship_size, int enemy_ship_num, ref float near_z, ref float far_z)
	{
		Camera cam_main = m_pCameraMng.cam_main;
		float m00 = cam_main.projectionMatrix.m00;
		float m11 = cam_main.projectionMatrix.m11;
		float heightFit = 1.1f * ship_size.y * m11;
		float widthFit = 0f;
		switch (instance.appear_direction)
		{
		case QuestCameraManager.DIRECTION.RIGHT:
		case QuestCameraManager.DIRECTION.LEFT:
			widthFit = 1f * ship_size.z * m00;
			near_z = ((!(heightFit > widthFit)) ? widthFit : heightFit);
			far_z = near_z + ship_size.x;
			break;
		case QuestCameraManager.DIRECTION.FRONT:
		case QuestCameraManager.DIRECTION.BACK:
		case QuestCameraManager.DIRECTION.FRONT_UP:
		case QuestCameraManager.DIRECTION.FRONT_DOWN:
		case QuestCameraManager.DIRECTION.BACK_UP:
		case QuestCameraManager.DIRECTION.BACK_DOWN:
			widthFit = 1.75f * ship_size.x * m00;
			near_z = ((!(heightFit > widthFit)) ? widthFit : heightFit);
			far_z = near_z + ship_size.z * 0.5f;
			break;
		default:
			DebugUtils.Assert(false);
			break;
		}
	}

	/// <summary>
	/// Returns true as soon as one listed enemy is not dead, and false for an empty list.
	/// </summary>
	public bool IsExistAlivalEnemy()
	{
		bool result = false;
		foreach (EnemyShip enemy in enemy_list)
		{
			EnemyShipControl enemyControl = enemy.ship.GetComponent<EnemyShipControl>();
			if (!enemyControl.IsDead())
			{
				result = true;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Reads the score, skill use count, fever entry count and the per-phase drop CSV. Tutorial
	/// battles run the tutorial step check, and stage "1" opens the debug quest end page in a web
	/// view. Every other battle opens the mission result page with those four values as strings.
	/// </summary>
	protected void EndQuest()
	{
		long score = m_pScoreBoard.GetScore();
		string scoreText = score.ToString();
		int skill_use_num = m_pHudMng.skill_use_num;
		string skillUseNumText = skill_use_num.ToString();
		int fever_into_count = m_pFeverGauge.fever_into_count;
		string feverIntoCountText = fever_into_count.ToString();
		string dropItemGetBattleNumCsv = m_pScoreBoard.GetDropItemGetBattleNumCsv();
		if (m_pBattleWork.tutorial_type == QuestBattleWork.TUTORIAL_TYPE.SCENE_1)
		{
			m_pTutorialStepMng.Check();
		}
		else if (m_pBattleWork.tutorial_type == QuestBattleWork.TUTORIAL_TYPE.SCENE_2)
		{
			m_pTutorialStepMng.Check();
		}
		else if (m_pBattleWork.stage_id == "1")
		{
			m_pGameWork.simple_webview_url = EnvironmentConfig.DebugQuestEndURL;
			TFSceneManager.ChangeScene(TFSceneManager.SIMPLE_WEBVIEW);
		}
		else
		{
			MyPageSceneManager.ScenePageName missionResultSceneNames = MyPageSceneManager.MissionResultSceneNames;
			List<object> parameters = new List<object>
			{
				scoreText,
				skillUseNumText,
				feverIntoCountText,
				dropItemGetBattleNumCsv
			};
			MyPageSceneManager.ChangeSceneAsync(missionResultSceneNames.SceneName, missionResultSceneNames.PageName, parameters);
		}
	}

	public bool IsOpenContinueWindow()
	{
		return continue_window != null;
	}

	/// <summary>
	/// Plays the clear banner on the HUD panel and enables full-screen tapping. UpdateQuestEnd and
	/// UpdateBossOut use that tap to skip ahead.
	/// </summary>
	private GameObject CreateClearEffect()
	{
		GameObject prefab = ResourceLoader.Load<GameObject>("Prefabs/SpriteAnimation/clear_effect00");
		GameObject effect = UnityEngine.Object.Instantiate(prefab);
		SoundSetting.Instance.SetSeSound(effect);
		effect.transform.parent = m_pHudMng.panel.transform;
		effect.transform.localPosition = Vector3.zero;
		effect.transform.localScale = Vector3.one;
		prefab = null;
		m_pBattleMng.TapFullScreenEnable(true);
		return effect;
	}

	/// <summary>
	/// Can only shorten the current turn, never lengthen it.
	/// </summary>
	public void SetAttackTime(float time)
	{
		if (player_attack_time > time)
		{
			player_attack_time = time;
		}
	}

	/// <summary>
	/// The first call waits until no enemy bullet object remains in the stage, then adds the phase
	/// change camera effect. For the quest end, only the ship-in part of that effect is used, and
	/// the clear banner appears after 2 seconds. The phase ends when the camera effect and, for the
	/// quest end, the banner have both finished. The boss intro and quest end are entered directly,
	/// and everything else goes through enemy arrival with a new random direction.
	/// </summary>
	protected void UpdatePhaseChange()
	{
		if (ceb == null)
		{
			m_pCameraMng.SetSmoothLookAtEnable(false);
			GameObject enemyBullet = GameObject.Find("Stage/BulletEnemy(Clone)");
			if (!(enemyBullet != null))
			{
				ceb = base.gameObject.AddComponent<CameraPhaseChange>();
				if (next_step == STEP.QUEST_END)
				{
					((CameraPhaseChange)ceb).SetShipInOnly(true);
					effect_timer = 0f;
				}
			}
			return;
		}
		bool isFinished = false;
		if (next_step == STEP.QUEST_END)
		{
			effect_timer += Time.deltaTime;
			if (effect_timer > 2f && clear_effect == null)
			{
				clear_effect = CreateClearEffect();
			}
			if ((bool)clear_effect)
			{
				Animation clearAnimation = clear_effect.GetComponent<Animation>();
				if (!clearAnimation.isPlaying && ceb.IsFinish())
				{
					isFinished = true;
				}
			}
		}
		else if (ceb.IsFinish())
		{
			isFinished = true;
		}
		if (isFinished)
		{
			UnityEngine.Object.Destroy(ceb);
			ceb = null;
			Resources.UnloadUnusedAssets();
			ChangeDirection();
			if (next_step == STEP.BEFORE_BOSS_START || next_step == STEP.QUEST_END)
			{
				step = next_step;
			}
			else
			{
				step = STEP.ENEMY_COMMING_IN;
			}
		}
	}

	/// <summary>
	/// Plays the boss's death. It keeps the explosions going and aims the camera at the midpoint
	/// between boss and player, pulling it back 3 units per second. On the last phase it shows the
	/// clear banner after 5 seconds. It ends when the wreck falls below y = -40, after 7 seconds,
	/// or on a full-screen tap, and then destroys the boss and picks the next phase, the boss debug
	/// loop, the quest debug loop or the quest end.
	/// </summary>
	protected void UpdateBossOut()
	{
		m_pHudMng.SetTapStartEnable(false);
		m_pHudMng.DispSkillBoad(false);
		boss_out_timer += Time.deltaTime;
		if (enemy_list.Count <= 0)
		{
			return;
		}
		EnemyShip enemyShip = enemy_list[0];
		EnemyShipControl bossControl = enemyShip.ship.GetComponent<EnemyShipControl>();
		ExplosiveBoss(bossControl);
		Vector3 lookAtPos = bossControl.GetCollisionCenter();
		ShipControl playerControl = m_pBattleMng.player_ship.GetComponent<ShipControl>();
		Vector3 collisionCenter = playerControl.GetCollisionCenter();
		m_pCameraMng.SetLookAt(QuestCameraManager.DIRECTION.FIX, (lookAtPos + collisionCenter) * 0.5f, true);
		GameObject mainCamera = m_pCameraMng.main_camera;
		Vector3 position = mainCamera.transform.position;
		position -= mainCamera.transform.forward * 3f * Time.deltaTime;
		mainCamera.transform.position = position;
		if (clear_effect == null && boss_out_timer > 5f && !HasNextPhase)
		{
			clear_effect = CreateClearEffect();
		}
		if (enemyShip.ship.transform.position.y < -40f || boss_out_timer > 7f || m_pBattleMng.IsTapFullScreen)
		{
			bossControl.IsExplosion = true;
			bossControl.ExplosiveSmokeLost();
			UnityEngine.Object.Destroy(enemyShip.ship);
			UnityEngine.Object.Destroy(enemyShip.ship_base);
			UnityEngine.Object.Destroy(enemyShip);
			enemy_list.Clear();
			turn = 0;
			create_timer = 100f;
			if (HasNextPhase)
			{
				m_pCameraMng.SetTraceMode(false);
				now_ship_num = 0;
				now_battle_phase++;
				playerControl.SetAlpha(0f, 0f);
				BattlePhase battlePhase = battle_phase[now_battle_phase];
				if (battlePhase.is_boss)
				{
					next_step = STEP.BEFORE_BOSS_START;
				}
				else
				{
					// A normal phase after a boss restores per-frame pruning. Its spawn timer is
					// primed to the interval so the first ship appears at once.
					is_boss = false;
					create_timer = battlePhase.create_interval;
					enemy_ship_pos.Clear();
					next_step = STEP.PHASE_SKILL_ENABLE;
				}
				step = STEP.PHASE_CHANGE;
			}
			else if (DebugConfig.QuestBattleSetting.is_boss_loop)
			{
				next_step = STEP.BEFORE_BOSS_START;
				step = STEP.PHASE_CHANGE;
			}
			else
			{
				loop_cnt = 0;
				is_boss = false;
				if (DebugConfig.QuestBattleSetting.is_quest_loop)
				{
					TFSceneManager.ChangeScene("QuestBattle");
				}
				else
				{
					step = STEP.QUEST_END;
				}
			}
		}
	}

	/// <summary>
	/// Returns true for an empty list, so a phase with no enemies left counts as all dead.
	/// </summary>
	public bool IsAllDead()
	{
		foreach (EnemyShip enemy in enemy_list)
		{
			EnemyShipControl enemyControl = enemy.ship.GetComponent<EnemyShipControl>();
			if (!enemyControl.IsDead())
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// A chain reward always adds one wooden box, even when an effect already exists. Otherwise a
	/// box is created only when no reward effect is showing, with wood taking priority over gold,
	/// and nothing is created when the phase has neither.
	/// </summary>
	private void CreateItemGetEffect(BattlePhase bp, Vector3 pos, bool isChain = false)
	{
		if (isChain)
		{
			item_get_effect = base.gameObject.AddComponent<ItemGetEffect>();
			item_get_effect.Init(ItemGetEffect.BoxType.WOOD, 1, pos, true);
		}
		else if (item_get_effect == null)
		{
			if (bp.wood_box > 0)
			{
				item_get_effect = base.gameObject.AddComponent<ItemGetEffect>();
				item_get_effect.Init(ItemGetEffect.BoxType.WOOD, bp.wood_box, pos, false);
			}
			else if (bp.gold_box > 0)
			{
				item_get_effect = base.gameObject.AddComponent<ItemGetEffect>();
				item_get_effect.Init(ItemGetEffect.BoxType.GOLD, bp.gold_box, pos, false);
			}
		}
	}

	/// <summary>
	/// On a chain hit, it plays the "great" banner at the average local position of the last
	/// touched target's markers, or at the panel origin when the target has none. It then counts
	/// the chain: the first hit opens the counter, and the tenth hit in a turn shows the drop
	/// counter in normal battles and adds the phase's extra drop. Any other call breaks the chain
	/// and closes the counter.
	/// </summary>
	public void CalcChainNum(bool isChain)
	{
		if (isChain)
		{
			GameObject original = ResourceLoader.Load<GameObject>("Prefabs/SpriteAnimation/great");
			great = UnityEngine.Object.Instantiate(original);
			List<GameObject> objList = m_pTouchMng.ObjList;
			GameObject lastTarget = objList[objList.Count - 1];
			TargetMark targetMark = lastTarget.GetComponent<TargetMark>();
			EnemyShipAiBase enemyAi = targetMark.ship_obj.GetComponent<EnemyShipAiBase>();
			Vector3 markCenter = Vector3.zero;
			if (enemyAi.ship_marker != null)
			{
				List<GameObject> mark_list = enemyAi.ship_marker.mark_list;
				foreach (GameObject mark in mark_list)
				{
					Vector3 localPosition = mark.transform.localPosition;
					markCenter += localPosition;
				}
				markCenter /= (float)mark_list.Count;
			}
			Vector3 localPosition2 = markCenter;
			Transform parent = m_pHudMng.panel.transform;
			Vector3 vector = localPosition2;
			great.transform.parent = parent;
			great.transform.localPosition = vector;
			great.transform.localScale = Vector3.one;
			Animation greatAnimation = great.GetComponent<Animation>();
			float length = greatAnimation["great"].length;
			// The banner object is destroyed after its "great" clip's length, so the effect
			// removes itself.
			UnityEngine.Object.Destroy(great, length);
			chain_num++;
			turn_chain_num++;
			if (chain_num == 1)
			{
				chain_number_sprite.Open();
			}
			else if (turn_chain_num == 10)
			{
				if (m_pBattleWork.tutorial_type == QuestBattleWork.TUTORIAL_TYPE.NORMAL)
				{
					chain_number_sprite.Drop(chain_num);
				}
				else
				{
					chain_number_sprite.Count(chain_num);
				}
				CreateAddDropItem();
			}
			else
			{
				chain_number_sprite.Count(chain_num);
			}
		}
		else
		{
			isGreatPerfect = false;
			if (chain_num != 0)
			{
				chain_number_sprite.Close();
			}
			chain_num = 0;
			turn_chain_num = 0;
		}
	}

	/// <summary>
	/// Grants the extra drop only in normal battles, and only once per phase through the score
	/// board's flags. The phase must have an addition, and be a boss phase or have recorded enemy
	/// positions.
	/// </summary>
	private void CreateAddDropItem()
	{
		if (m_pBattleWork.tutorial_type != QuestBattleWork.TUTORIAL_TYPE.NORMAL)
		{
			return;
		}
		if (!m_pScoreBoard.IsUpdatedDropItemGetFlagTbl(now_battle_phase))
		{
			BattlePhase battlePhase = battle_phase[now_battle_phase];
			if (battlePhase.hasAddition && (battlePhase.is_boss || (enemy_ship_pos != null && enemy_ship_pos.Count != 0)))
			{
				CreateItemGetEffect(battlePhase, Vector3.zero, true);
				m_pScoreBoard.UpdateDropItemGetFlagTbl(now_battle_phase);
			}
		}
	}

	/// <summary>
	/// Does nothing for a null or empty list. Otherwise it shows or hides the HP gauge of every
	/// listed enemy.
	/// </summary>
	protected void SwitchHpGaugeBarActivity(bool isEnabled)
	{
		if (enemy_list == null || enemy_list.Count == 0)
		{
			return;
		}
		foreach (EnemyShip enemy in enemy_list)
		{
			EnemyShipControl enemyControl = enemy.ship.GetComponent<EnemyShipControl>();
			if (isEnabled)
			{
				enemyControl.HpGaugeEnable();
			}
			else
			{
				enemyControl.HpGaugeDisable();
			}
		}
	}

	/// <summary>
	/// True while a phase follows the current one. For example, with 3 phases it is true at index 1
	/// and false at index 2.
	/// </summary>
	public bool HasNextPhase
	{
		get
		{
			return battle_phase.Length - 1 > now_battle_phase;
		}
	}

	/// <summary>
	/// Compares the current BGM clip's name with the stage's boss BGM name. It is false when there
	/// is no source or no clip.
	/// </summary>
	public bool IsPlayBossBGM
	{
		get
		{
			AudioSource bgmAudioSource = SoundManager.GetBgmAudioSource();
			if (bgmAudioSource != null && bgmAudioSource.clip != null && bgmAudioSource.clip.name.Equals(m_pBattleWork.stage_info.boss_bgm))
			{
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Drops the prefab references and the static instance so Get() no longer returns a destroyed
	/// manager.
	/// </summary>
	private void OnDestroy()
	{
		prf_target_tap = null;
		prf_target_mark = null;
		prf_target_lock = null;
		prf_hp_gauge = null;
		prf_hp_gauge_boss = null;
		instance = null;
	}
}
