/*
 * Runs a boss quest as a state machine keyed on STEP. Each UpdateManager call runs the handler for
 * the current step, and that handler changes step when its wait ends. The battle goes from the
 * boss BGM and warning alert, through the player-ship entrance, boss and enemy arrival, the defeat
 * sequence and phase changes, to the quest end. Start caches the shared battle singletons and must
 * run before UpdateManager, because the handlers read those references. CurrentPhaseNumber indexes
 * BattlePhase and is advanced only in OnCheckLastPhase. After the last phase, or on a turn over,
 * EndQuest hands off to tutorial, result or mission-end handling.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MissionBattle;

namespace BossPart
{
    /// <summary>
    /// Singleton that owns the boss battle's step and phase index, and sets the skill, battle,
    /// camera and enemy managers' steps at fixed points. Nothing in this class moves into
    /// DESTROY_ALL_ENEMY, so that step begins only when the public step field is assigned from
    /// outside.
    /// </summary>
    public class BossBattlePhaseManager : BaseSingleton<BossBattlePhaseManager>
    {
        private const float ACTIVE_HP_TIME = 0.0f;   // ボスHPゲージ出現してからHP可視になるまでの時間
        /// <summary>
        /// With this at 0, the warning timer in OnBossStart resets on the same call that it grows,
        /// whenever deltaTime is positive.
        /// </summary>
        private const float WARNING_WAIT_TIME = 0.0f;   // 警報エフェクト表示するまでのウェイト
        /// <summary>
        /// Seconds that OnCheckLastPhase waits after the final camera effect starts before it
        /// spawns the clear effect.
        /// </summary>
        private const float END_WAIT_TIME = 2.0f;   // クリアの演出

        /// <summary>
        /// When true, OnBossStart goes to the warning alert even with a follower part, and OnBossIn
        /// skips creating the boss ship; OnWaitFirstEnemyCommingIn sets it back to false.
        /// </summary>
        public bool isReload = false;
        /// <summary>
        /// WAIT, QUEST_END_WAIT and QUEST_END_RETRY have no handler in UpdateManager, so the
        /// machine stays in them until step is assigned again.
        /// </summary>
        public enum STEP : int
        {
            BEFORE_BOSS_START = 0,  // ボス戦開始直前
            BOSS_START,          // ボス戦開始
            CREATE_WORNING,      // 警報演出生成
            BOSS_WAIT,           // 警報演出待ち
            APPEAR_PLAYER_SHIP,  // 自機出現演出
            WAIT,                // 待機
            ENEMY_COMMING_IN,    // 敵出現ステップ
            WAIT_FIRST_ENEMY_COMMING_IN, // 1体目の敵出現待ち
            BOSS_IN,             // ボス出現ステップ
            DESTROY_ALL_ENEMY,   // 雑魚撃破ステップ
            NORMAL_OUT,          // 雑魚死亡
            CHECK_BOSS_OUT,      // ボス撃破演出チェック
            BOSS_OUT,            // ボス撃破演出ステップ
            CHECK_LAST_PHASE,
            PHASE_CHANGE,
            QUEST_END,
            QUEST_END_WAIT,
            QUEST_END_RETRY,
            QUEST_END_RETRY_WAIT,
        }
        public STEP step;
        /// <summary>
        /// Set to 0 at mission start and whenever a boss or normal defeat is resolved; nothing in
        /// this class increments it.
        /// </summary>
        public int turn;
        /// <summary>
        /// Holds the last effect made by CreateOneItemGetEffect; when tutorial_type is NORMAL,
        /// OnNormalOut waits while it is non-null.
        /// </summary>
        private BossItemGetEffect itemGetEffect;
        Animation anim;
        /// <summary>
        /// The active camera effect component: the player entrance added in OnMissionStart, or a
        /// phase-change effect. Handlers poll IsFinish and then destroy it, and OnCheckLastPhase
        /// and OnPhaseChange treat null as not yet created.
        /// </summary>
        private BossCameraEffectBase ceb;
        /// <summary>
        /// Accumulates in OnBeforeBossStart and is never reset in this class, so once it passes 1
        /// s, later visits to that step move on at once.
        /// </summary>
        private float bossBgmTimer;
        private GameObject warningAlertStart;
        private float warningTimer;
        private float bossOutTimer;
        private GameObject clearEffect;
        private float effectTimer;
        /// <summary>
        /// Grows in OnQuestEnd and is not reset, so its 2 s and 2.2 s thresholds count from the
        /// first frame spent in QUEST_END.
        /// </summary>
        private float questEndTimer;

        private BattlePhase[] battlePhase;
        /// <summary>
        /// Calls InitBattlePhase when the array is missing. That call reads m_pBattleWork and
        /// m_pScoreBoard, which Start assigns, so the lazy path works only after Start has run.
        /// </summary>
        public BattlePhase[] BattlePhase
        {
            get
            {
                if (this.battlePhase == null)
                {
                    this.InitBattlePhase();
                }
                return this.battlePhase;
            }
        }

        private GameObject turnOverEffect;

        private HttpClient httpClient;
        private MessageWindowYesNo retry_window;
        private HttpClientWindow httpClientWindow;

        private MissionBattleWork m_pBattleWork;
        private MissionScoreBoard m_pScoreBoard;
        private SoundManager m_pSoundMng;
        private BossQuestBattleManager m_pBattleMng;
        private BossShipControl m_pShipCtrl;
        private BossHudManager m_pHudMng;
        private BossAttackObjectManager m_pAtkObjMng;
        private BossCameraWorkManager m_pCameraWorkMng;
        private BossEnemyShipManager2 m_pEnemyShipMng2;
        private BossSkillStepManager m_pSkillStepMng;
        private BossBattleStepManager m_pBattleStepMng;
        private BossQuestCameraManager m_pQuestCameraMng;

        /// <summary>
        /// Zero-based index into BattlePhase; it starts at 0 and only OnCheckLastPhase advances it.
        /// </summary>
        public int CurrentPhaseNumber
        {
            get;
            private set;
        }

        /// <summary>
        /// Indexes without a bounds check, so CurrentPhaseNumber must stay below Length.
        /// </summary>
        public BattlePhase CurrentBatlePhase
        {
            get
            {
                return this.BattlePhase[this.CurrentPhaseNumber];
            }
        }

        public int Length
        {
            get { return this.BattlePhase.Length; }
        }

        /// <summary>
        /// True when no phase follows the current one. With Length 3, phases 0 and 1 give false and
        /// phase 2 gives true, since 2 + 1 &gt;= 3. With an empty array it is already true at 0.
        /// </summary>
        public bool IsLastPhase
        {
            get { return (CurrentPhaseNumber + 1) >= Length; }
        }
        public bool IsBossPhase
        {
            get { return this.CurrentBatlePhase.is_boss; }
        }
        public bool HasAdditionDrop
        {
            get { return CurrentBatlePhase.hasAddition; }
        }

        /// <summary>
        /// True only when a BGM source exists, has a clip, and that clip's name equals the stage's
        /// boss_bgm string; any missing piece gives false. It depends on m_pBattleWork, which Start
        /// sets.
        /// </summary>
        public bool IsPlayBossBGM
        {
            get 
            {
                AudioSource audio = SoundManager.GetBgmAudioSource();
                if (null != audio && null != audio.clip && audio.clip.name.Equals(m_pBattleWork.Model.stage_info.boss_bgm))
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// 敵が出現中か
        /// </summary>
        public virtual bool IsEnemyCommingIn
        {
            get { return this.step == STEP.ENEMY_COMMING_IN; }
        }

        private bool bossCommingIn = false;

        /// <summary>
        /// ボスが出現中か（敵が出現するより前のフェーズである可能性もある）
        /// </summary>
        public virtual bool IsBossCommingIn
        {
            get { return bossCommingIn; }
        }

        /// <summary>
        /// Marks the boss as arriving and moves straight to WAIT_FIRST_ENEMY_COMMING_IN. That
        /// handler reads EnemyShipList[0], so at least one enemy ship must exist when this is
        /// called. OnBossStart clears the flag again.
        /// </summary>
        public void SetBossCommingIn()
        {
            this.bossCommingIn = true;
            this.step = STEP.WAIT_FIRST_ENEMY_COMMING_IN;
        }

        /// <summary>
        /// ターンオーバーかどうか
        /// </summary>
        public bool IsTurnOver
        {
            get;
            set;
        }

        /// <summary>
        /// Caches every manager the handlers use and disables the character-icon and rush buttons,
        /// which OnWaitFirstEnemyCommingIn later enables. It then builds the phases, pools missiles
        /// and prepares the entrance effect; OnInit and OnMissionStart both leave step at
        /// BEFORE_BOSS_START.
        /// </summary>
        void Start()
        {
            m_pBattleWork = BaseSingleton<MissionBattleWork>.Instance;
            m_pScoreBoard = BaseSingleton<MissionScoreBoard>.Instance;
            m_pBattleMng = BossQuestBattleManager.Instance;
            // The ship control comes from the battle manager's player_ship; OnMissionStart can
            // replace it later.
            m_pShipCtrl = m_pBattleMng.player_ship.GetComponent<BossShipControl>();
            m_pHudMng = BossHudManager.Instance;
            m_pAtkObjMng = BossAttackObjectManager.Instance;
            m_pCameraWorkMng = BaseSingleton<BossCameraWorkManager>.Instance;
            m_pEnemyShipMng2 = BaseSingleton<BossEnemyShipManager2>.Instance;
            m_pSkillStepMng = BaseSingleton<BossSkillStepManager>.Instance;
            m_pQuestCameraMng = BossQuestCameraManager.Instance;
            m_pBattleStepMng = BaseSingleton<BossBattleStepManager>.Instance;
            MissionBattleManager.Instance.mission_battle_frame_view_controller.mb_ci_vc.SetCharaIconButtonEnable(false, -1);
            MissionBattleManager.Instance.mission_battle_frame_view_controller.mb_r_g_hl.SetRushButtonEnable(false);
            this.InitBattlePhase();
            this.OnInit();
            this.OnMissionStart();
        }

        /// <summary>
        /// Takes the phase array from boss_battle_phase_list and sizes the score board's drop-flag
        /// table to the total number of drops across phases: drop lists of 2, 0 and 3 entries give
        /// 5. Model.boss_phase_list is read with the same index, so it needs at least as many
        /// entries as the phase array.
        /// </summary>
        public void InitBattlePhase()
        {
            this.battlePhase = this.m_pBattleWork.boss_battle_phase_list.ToArray();

            int score_allocate_max = 0;
            for (int i = 0; i < this.battlePhase.Length; i++)
            {
                score_allocate_max += m_pBattleWork.Model.boss_phase_list[i].drop_list.Count;
            }

            this.m_pScoreBoard.InitDropItemGetFlagTbl(score_allocate_max);
        }

        /// <summary>
        /// Runs one handler per call for the current step. The handlers use Time.deltaTime, so it
        /// is meant to be called once per frame. A step change made by a handler is acted on in the
        /// next call.
        /// </summary>
        public void UpdateManager()
        {
            switch (this.step)
            {
                case STEP.WAIT:
                    break;
                case STEP.BEFORE_BOSS_START:
                    OnBeforeBossStart();
                    break;
                case STEP.BOSS_START:
                    OnBossStart();
                    break;
                case STEP.CREATE_WORNING:
                    OnCreateWorning();
                    break;
                case STEP.BOSS_WAIT:
                    OnBossWait();
                    break;
                case STEP.APPEAR_PLAYER_SHIP:
                    OnAppearPlayerShip();
                    break;
                case STEP.BOSS_IN:
                    OnBossIn();
                    break;
                case STEP.ENEMY_COMMING_IN:
                    OnEnemyCommingIn();
                    break;
                case STEP.WAIT_FIRST_ENEMY_COMMING_IN:
                    OnWaitFirstEnemyCommingIn();
                    break;
                case STEP.DESTROY_ALL_ENEMY:
                    OnDestroyAllEnemy();
                    break;
                case STEP.CHECK_BOSS_OUT:
                    OnCheckBossOut();
                    break;
                case STEP.BOSS_OUT:
                    OnBossOut();
                    break;
                case STEP.NORMAL_OUT:
                    OnNormalOut();
                    break;
                case STEP.CHECK_LAST_PHASE:
                    OnCheckLastPhase();
                    break;
                case STEP.PHASE_CHANGE:
                    OnPhaseChange();
                    break;
                case STEP.QUEST_END:
                    OnQuestEnd();
                    break;
                case STEP.QUEST_END_WAIT:
                    break;
                case STEP.QUEST_END_RETRY:
                    break;
                // Stays here, logging on each call, while retry_window is set. Once it is null,
                // step becomes QUEST_END_WAIT before EndQuest runs, so EndQuest is called once
                // even on its early-return tutorial paths.
                case STEP.QUEST_END_RETRY_WAIT:
                    Debug.Log("QUEST_END_RETRY_WAIT..");
                    if(retry_window != null)
                    {
                        return;
                    }
                    this.step = STEP.QUEST_END_WAIT;
                    EndQuest();
                    break;
            }
        }


        /// <summary>
        /// Sets the opening step and pools 20 inactive white missiles under the stage through the
        /// attack object manager before combat starts.
        /// </summary>
        private void OnInit()
        {

            this.step = STEP.BEFORE_BOSS_START;

            // モバト残機分ミサイルのオブジェクト生成
            for (int i = 0; i < 20; i++)
            {
                GameObject missile = GameObject.Instantiate(m_pAtkObjMng.prefab_normal_missile_white) as GameObject;
                missile.transform.parent = m_pBattleMng.stage.transform;
                missile.SetActive(false);
                m_pAtkObjMng.Add(missile);
            }

            // ターンオーバーをfalse
            this.IsTurnOver = false;

        }

        /// <summary>
        /// ミッションスタートの際に毎回呼ばれる
        /// </summary>
        public void OnMissionStart(BossShipControl shipCtrl = null)
        {
            // A non-null ship control replaces the one cached from player_ship in Start; null
            // keeps the current one.
            if (shipCtrl != null)
            {
                m_pShipCtrl = shipCtrl;
            }

            turn = 0;

            //自機のalpha値をセットする
            this.m_pShipCtrl.SetAlpha(1, 0);

            // 自機出現演出表示
            this.ceb = this.gameObject.AddComponent<BossCameraAppearPlayer>();

            // カメラワーク
            this.m_pCameraWorkMng.step = BossCameraWorkManager.STEP.WAIT;
            // ceb now holds the entrance effect. OnAppearPlayerShip calls IsFinish on it without a
            // null check, so it must still exist when that step is reached.
            this.step = STEP.BEFORE_BOSS_START;
        }

        /// <summary>
        /// Reached after the warning alert or straight from OnBossStart. It recentres the ship and
        /// resets the enemy spawn counters, and fades the BGM only in a boss phase that is not
        /// already on the boss track, so OnBossIn can start that track.
        /// </summary>
        private void OnAppearPlayerShip()
        {
            // 演出待ちならば何もしない
            if (!this.ceb.IsFinish())
            {
                return;
            }

            // 演出オブジェクト削除
            GameObject.Destroy(this.ceb);
            this.ceb = null;
            this.anim = null;

            this.m_pShipCtrl.shipObject.transform.position = Vector3.zero;
            // カメラワーク
            this.m_pCameraWorkMng.step = BossCameraWorkManager.STEP.NORMAL;
            this.m_pEnemyShipMng2.createTimer = 0.0f;
            this.m_pEnemyShipMng2.createShipNum = 0;
            this.step = STEP.BOSS_IN;

            if (IsBossPhase && false == IsPlayBossBGM)
            {
                SoundManager.FadeoutBgm(1.0f);
            }
        }

        /// <summary>
        /// Runs on every call while in ENEMY_COMMING_IN, and a non-boss phase calls
        /// GenerateEnemyShips on each pass. If the first listed enemy is already dead, the skill
        /// and battle step managers take over and this manager waits. When the count matches the
        /// phase, the player attack phase is initialised and enemy updates are permitted. Step is
        /// not changed there, so that repeats until step moves.
        /// </summary>
        private void OnEnemyCommingIn()
        {
            if (!CurrentBatlePhase.is_boss)
            {
                this.m_pEnemyShipMng2.GenerateEnemyShips(CurrentBatlePhase);
            }

            if (m_pEnemyShipMng2.EnemyShipList.Count > 0)
            {
                BossEnemyShipControl escs = m_pEnemyShipMng2.EnemyShipList[0].EnemyShipControl;
                if (escs != null && escs.IsDead())
                {
                    //ザコ敵撃破 スキルを使えるようにする
                    step = STEP.WAIT;
                    m_pSkillStepMng.step = BossSkillStepManager.STEP.CHECK_SKILL_ENABLE_PHASE;
                    m_pBattleStepMng.step = BossBattleStepManager.STEP.PHASE_SKILL_ATTACK;
                }  
            }

            int currentEnemyNum = m_pEnemyShipMng2.EnemyShipList.Count;
            // A normal phase needs every enemy_ship_info entry spawned and a boss phase needs at
            // least one ship. For example, with 4 entries, counts 0 to 3 return early and 4 runs
            // the code below.
            if ((!IsBossPhase && currentEnemyNum != CurrentBatlePhase.enemy_ship_info.Length)
                || (IsBossPhase && currentEnemyNum < 1))
            {
                return;
            }

            BaseSingleton<BossPlayerAttackStepManager>.Instance.InitPlayerAttackPhase();
            BaseSingleton<BossEnemyShipManager2>.Instance.isUpdatePermit = true;
            
        }   

        /// <summary>
        /// Re-enables the buttons that Start disabled. It hands over to the skill and battle step
        /// managers once the first enemy is dead or its AI reports it is no longer coming in. It
        /// reads index 0 without a check, so EnemyShipList must not be empty.
        /// </summary>
        private void OnWaitFirstEnemyCommingIn()
        {
            MissionBattleManager.Instance.mission_battle_frame_view_controller.mb_ci_vc.SetCharaIconButtonEnable(true, -1);
            MissionBattleManager.Instance.mission_battle_frame_view_controller.mb_r_g_hl.SetRushButtonEnable(true);
            MissionBattleManager.Instance.mission_battle_frame_view_controller.SetSkillEnable(true);

             BossEnemyShip ese = m_pEnemyShipMng2.EnemyShipList[0];
             BossEnemyShipAiBase ebase = ese.ship.GetComponent<BossEnemyShipAiBase>();

             BossEnemyShipControl escs = ese.EnemyShipControl;
             if (escs != null && escs.IsDead())
             {
                 //ザコ敵撃破 スキルを使えるようにする
                 step = STEP.WAIT;
                 m_pSkillStepMng.step = BossSkillStepManager.STEP.CHECK_SKILL_ENABLE_PHASE;
                 m_pBattleStepMng.step = BossBattleStepManager.STEP.PHASE_SKILL_ATTACK;
             }   

            if (ebase != null && !ebase.IsComingInStage())
            {
                m_pSkillStepMng.step = BossSkillStepManager.STEP.CHECK_SKILL_ENABLE_PHASE;
                m_pBattleStepMng.step = BossBattleStepManager.STEP.PHASE_SKILL_ATTACK;
                // 早く出現しちゃったぜ（仕方ないか・・・）
                step = STEP.WAIT;
            }

            // The reload flag is cleared here, so later boss entries create the boss ship again.
            if(isReload)
            {
                isReload = false;
            }
        }

        /// <summary>
        /// Moves on at once when there is no BGM source or the boss track is already playing.
        /// Otherwise the current music gets just over 1 s of accumulated time first.
        /// </summary>
        private void OnBeforeBossStart()
        {
            AudioSource audio = SoundManager.GetBgmAudioSource();
            if (null == audio || IsPlayBossBGM)
            {
                step = STEP.BOSS_START;
            }
            else
            {
                this.bossBgmTimer += Time.deltaTime;
                if (this.bossBgmTimer > 1.0f)
                {
                    step = STEP.BOSS_START;
                }
            }
        }

        /// <summary>
        /// When the boss track is not playing, the BGM stops here and OnBossIn starts the boss
        /// track later. When it is playing, its volume is set from the BGM setting.
        /// </summary>
        private void OnBossStart()
        {
            // ボス戦BGMが再生中ならパスする
            if (!IsPlayBossBGM)
            {
                SoundManager.StopBgm();
                this.warningTimer += Time.deltaTime;
                if (this.warningTimer > WARNING_WAIT_TIME)
                {
                    this.warningTimer = 0.0f;
                }
            }
            else
            {
                SoundManager.ChangeBgmVolume(SoundSetting.Instance.Bgm, 1.0f);
            }

            this.bossCommingIn = false;

            // A follower part without a reload goes straight to the player entrance; every other
            // case shows the warning alert first.
            if(BaseSingleton<MissionBattleWork>.Instance.Model.ExistFollowerPart && !isReload)
            {
                step = STEP.APPEAR_PLAYER_SHIP;
            }
            else
            {
                step = STEP.CREATE_WORNING;
            }
        }

        /// <summary>
        /// Instantiates the warning alert under the HUD panel, applies the atlas texture and sound
        /// settings, and keeps its Animation so OnBossWait can poll it. It runs once, because step
        /// becomes BOSS_WAIT in the same call.
        /// </summary>
        private void OnCreateWorning()
        {
            GameObject loadData = ResourceLoader.Load<GameObject>("Prefabs/SpriteAnimation/warning_alrt");

            this.warningAlertStart = GameObject.Instantiate(loadData) as GameObject;
            AtlasUtil.CheckAndSetTargetMaterialTexture(warningAlertStart);
            SoundSetting.Instance.SetSeSound(this.warningAlertStart);
            this.warningAlertStart.transform.parent = m_pHudMng.panel.transform;
            this.warningAlertStart.transform.localPosition = Vector3.zero;
            this.warningAlertStart.transform.localScale = Vector3.one;
            this.anim = this.warningAlertStart.GetComponent<Animation>();
            loadData = null;
            this.step = STEP.BOSS_WAIT;
            MissionBattleManager.Instance.mission_battle_frame_view_controller.ResetSwipeGuideEffect();
        }

        /// <summary>
        /// Needs the anim set by OnCreateWorning. When the animation stops, the alert object is
        /// destroyed before the player entrance starts.
        /// </summary>
        private void OnBossWait()
        {
            if (this.anim.isPlaying)
            {
                return;
            }

            GameObject.Destroy(this.warningAlertStart);
            this.warningAlertStart = null;
            this.anim = null;
            this.step = STEP.APPEAR_PLAYER_SHIP;
        }

        /// <summary>
        /// Entered after the player entrance and after each phase change. It starts the stage's
        /// boss BGM when one is named and not already playing; otherwise it only calls
        /// ChangeBgmVolume. The ship is created from enemy_ship_info[0] of the current phase, so
        /// any phase that reaches here without isReload needs at least one entry.
        /// </summary>
        private void OnBossIn()
        {
            this.m_pShipCtrl.transform.localPosition = Vector3.zero;
            BossQuestCameraManager.Instance.main_camera.transform.localPosition = Vector3.zero;

            String bossbgm = this.m_pBattleWork.Model.stage_info.boss_bgm;
            if(!String.IsNullOrEmpty(bossbgm) && false == IsPlayBossBGM)
            {
                SoundManager.ChangeBgm(1.0f, bossbgm);
            }
            else
            {
                SoundManager.ChangeBgmVolume(SoundSetting.Instance.Bgm, 1.5f);
            }

            // カメラワーク
            this.m_pCameraWorkMng.SetBossDirection();

            if (!isReload)
            {
                EnemyShipInfo esInfo = this.CurrentBatlePhase.enemy_ship_info[0];
                this.m_pEnemyShipMng2.CreateBossShip(esInfo.ship_index, esInfo);
            }

            this.step = STEP.ENEMY_COMMING_IN;
        }

        /// <summary>
        /// いわゆる雑魚敵撃破演出
        /// </summary>
        private void OnDestroyAllEnemy()
        {
            // Makes the player invincible, sends away any living enemies, stops enemy updates and
            // disables the buttons, then passes to OnCheckBossOut in a single call.
            this. m_pShipCtrl.SetInvincible(true);

            if (this.m_pEnemyShipMng2.IsExistAlivalEnemy)
            {
                this.m_pEnemyShipMng2.EscapeAllEnemy();
            }

            BaseSingleton<BossEnemyShipManager2>.Instance.isUpdatePermit = false;

            MissionBattleManager.Instance.mission_battle_frame_view_controller.mb_ci_vc.SetCharaIconButtonEnable(false, -1);
            MissionBattleManager.Instance.mission_battle_frame_view_controller.mb_r_g_hl.SetRushButtonEnable(false);

            step = STEP.CHECK_BOSS_OUT;
        }



        /// <summary>
        /// Branches on whether the first listed ship is the boss. A boss resets bossOutTimer and
        /// shows the player ship fully before BOSS_OUT; an empty list or a non-boss first ship goes
        /// to NORMAL_OUT.
        /// </summary>
        private void OnCheckBossOut()
        {
            if (this.m_pEnemyShipMng2.EnemyShipList.Count > 0 &&
                this.m_pEnemyShipMng2.EnemyShipList[0].EnemyShipControl.IsBoss)
            {
                this.bossOutTimer = 0;

                BossShipControl sc = this.m_pBattleMng.player_ship.GetComponent<BossShipControl>();
                sc.SetAlpha(1.0f, 1.0f);

                // カメラワーク
                this.m_pCameraWorkMng.step = BossCameraWorkManager.STEP.BOSS_OUT;
                step = STEP.BOSS_OUT;
            }
            else
            {
                step = STEP.NORMAL_OUT;
            }
        }

        /// <summary>
        /// While ships remain, it waits and then destroys them. When the list is empty, it resets
        /// the spawn counters and camera, then ends the quest on the last phase or a turn over, or
        /// hides the player ship and checks for the next phase.
        /// </summary>
        private void OnBossOut()
        {
            List<BossEnemyShip> deleteTargetList = this.m_pEnemyShipMng2.EnemyShipList;
            this.bossOutTimer += Time.deltaTime;

            if (deleteTargetList.Count < 1)
            {
                this.turn = 0;
                this.m_pEnemyShipMng2.createTimer = 100;
                this.m_pEnemyShipMng2.createShipNum = 0;

                // カメラワーク
                this.m_pCameraWorkMng.step = BossCameraWorkManager.STEP.WAIT;
                this.m_pQuestCameraMng.SetTraceMode(false);

                if (this.IsLastPhase || this.IsTurnOver)
                {
                    this.step = STEP.QUEST_END;
                }
                else
                {
                    BossShipControl sc = this.m_pBattleMng.player_ship.GetComponent<BossShipControl>();
                    sc.SetAlpha(0.0f, 0.0f);
                    step = STEP.CHECK_LAST_PHASE;
                }
            }
            else
            {
                // クリア演出（プレハブは場所に関係なく生成できるはず）
                if (this.clearEffect == null && this.bossOutTimer > 5.0f && this.IsLastPhase && !IsTurnOver)
                {
                    this.clearEffect = this.CreateClearEffect();
                }

                // Whichever condition comes first ends the wait. For example, with no tap and the
                // drops still above -40, the ships are removed once bossOutTimer passes 7 s.
                if (this.m_pEnemyShipMng2.NormalItemDropPosition.y < -40.0f ||
                    this.bossOutTimer > 7.0f ||
                    m_pBattleMng.IsTapFullScreen)
                {
                    // On a turn over the ship objects are left in place and only the list is
                    // emptied.
                    if(!IsTurnOver)
                    {
                        foreach (BossEnemyShip o in deleteTargetList)
                        {
                            GameObject.Destroy(o.ship);
                            GameObject.Destroy(o.ship_base);
                            GameObject.Destroy(o);
                        }
                    }
                    deleteTargetList.Clear();
                }
            }
        }

        //振り向きで雑魚倒したときの処理
        private void OnNormalOut()
        {
            // Only when tutorial_type is NORMAL does this wait for the item-get effect to clear
            // and the enemy list to empty; any other type moves on at once.
            if(BaseSingleton<MissionBattleWork>.Instance.tutorial_type == MissionBattleWork.TUTORIAL_TYPE.NORMAL)
            {
                if (null != this.itemGetEffect || this.m_pEnemyShipMng2.EnemyShipList.Count > 0)
                {
                    return;
                }
            }

            this.turn = 0;
            this.m_pEnemyShipMng2.createTimer = 100;
            this.m_pEnemyShipMng2.createShipNum = 0;

            // カメラワーク
            this.m_pCameraWorkMng.step = BossCameraWorkManager.STEP.WAIT;
            this.m_pQuestCameraMng.SetTraceMode(false);

            // A turn over ends the quest without a phase check or clear sequence.
            if (this.IsTurnOver)
            {
                step = STEP.QUEST_END;
            }
            else
            {
                step = STEP.CHECK_LAST_PHASE;
            }
        }

        /// <summary>
        /// On the last phase it runs the closing sequence. It waits until no BulletEnemy clone
        /// remains under Stage, adds a ship-in-only phase-change effect, spawns the clear effect
        /// after END_WAIT_TIME, and finishes when both the clear animation and the camera effect
        /// are done. Otherwise it advances the phase, re-permits enemy updates and starts the phase
        /// change.
        /// </summary>
        private void OnCheckLastPhase()
        {
            if (this.IsLastPhase)
            {
                if (null == this.ceb)
                {
                    this.m_pQuestCameraMng.SetSmoothLookAtEnable(false);
                    // The Find is retried on each call, so the effect is added only after enemy
                    // bullets are gone.
                    if (GameObject.Find("Stage/BulletEnemy(Clone)") == null)
                    {
                        this.ceb = this.gameObject.AddComponent<BossCameraPhaseChange>();
                        ((BossCameraPhaseChange)this.ceb).SetShipInOnly(true);
                        this.effectTimer = 0;
                    }
                }
                else
                {
                    this.effectTimer += Time.deltaTime;

                    // With END_WAIT_TIME at 2.0, the clear effect is created on the first call
                    // after effectTimer passes 2 s. The else branch cannot run in that same call,
                    // so the end check starts on the next one.
                    if (this.effectTimer > END_WAIT_TIME && null == this.clearEffect)
                    {
                        this.clearEffect = this.CreateClearEffect();
                        this.anim = this.clearEffect.GetComponent<Animation>();
                    }
                    else if (null != this.anim && false == this.anim.isPlaying && ceb.IsFinish())
                    {
                        GameObject.Destroy(ceb);
                        ceb = null;
                        Resources.UnloadUnusedAssets();
                        step = STEP.QUEST_END;
                    }
                }
            }
            else
            {
                // Incremented before IsBossPhase is read, so the BGM check below looks at the
                // phase being entered.
                this.CurrentPhaseNumber++;

                if (IsBossPhase && false == IsPlayBossBGM)
                {
                    SoundManager.FadeoutBgm(1.0f);
                }

                this.m_pQuestCameraMng.SetSmoothLookAtEnable(false);
                BaseSingleton<BossEnemyShipManager2>.Instance.isUpdatePermit = true;
                this.step = STEP.PHASE_CHANGE;
            }
        }

        /// <summary>
        /// Adds a phase-change camera effect once no BulletEnemy clone is found. When that effect
        /// finishes, it destroys it, unloads unused assets, turns the camera direction and returns
        /// to BOSS_IN for the new phase.
        /// </summary>
        private void OnPhaseChange()
        {
            if (null == ceb)
            {
                if (GameObject.Find("Stage/BulletEnemy(Clone)") == null)
                {
                    this.ceb = gameObject.AddComponent<BossCameraPhaseChange>();
                }
            }
            else if (ceb.IsFinish())
            {
                GameObject.Destroy(ceb);
                ceb = null;
                Resources.UnloadUnusedAssets();
                this.m_pCameraWorkMng.ChangeDirection();
                // カメラワーク
                this.m_pCameraWorkMng.step = BossCameraWorkManager.STEP.NORMAL;

                step = STEP.BOSS_IN;
            }
        }

        /// <summary>
        /// Called by name through Invoke in OnQuestEnd, so renaming it breaks that string.
        /// </summary>
        private void testSound()
        {
            SoundManager.PlaySound("se_1009", true);
        }

        /// <summary>
        /// Without a turn over, it waits 2 s or for a tap, then waits for a playing clear animation
        /// unless tapped. With a turn over, it shows the escape effect at once, schedules testSound
        /// 1.2 s later, and needs both 2.2 s elapsed and a tap. Either way it sets WAIT before
        /// EndQuest, so it does not run again.
        /// </summary>
        private void OnQuestEnd()
        {
            this.questEndTimer += Time.deltaTime;

            bool isTap = this.m_pBattleMng.IsTapFullScreen;

            // クリアの余韻
            if (questEndTimer < 2.0f && false == isTap && false == IsTurnOver)
            {
                return;
            }

            if (IsTurnOver)
            {
                // Created only once; the null check keeps later calls from stacking effects and
                // sounds.
                if (this.turnOverEffect == null)
                {
                    this.turnOverEffect = this.CreateTurnOverEffect();
                    Invoke("testSound", 1.2f);
                }

                if (this.questEndTimer < 2.2f)
                {
                    return;
                }

                if (false == isTap)
                {
                    return;
                }
            }
            // エフェクトをタップでスキップ
            else if (null != this.clearEffect && null != this.anim &&
                    this.anim.isPlaying && false == isTap)
            {
                return;
            }

            step = STEP.WAIT;
            EndQuest();
        }

        /// <summary>
        /// 獲得素材ビンエフェクト表示
        /// </summary>
        public void CreateOneItemGetEffect(bool isNormalDrop, Vector3 pos)
        {
            // Skipped during a turn over. Each call adds a new component and the field keeps only
            // the latest, which OnNormalOut watches. Normal drops use the WOOD box and others use
            // GOLD.
            if (IsTurnOver)
            {
                return;
            }

            if (isNormalDrop)
            {
                this.itemGetEffect = this.gameObject.AddComponent<BossItemGetEffect>();
                this.itemGetEffect.Init(BossItemGetEffect.BoxType.WOOD, 1, pos, false);
            }
            else
            {
                this.itemGetEffect = this.gameObject.AddComponent<BossItemGetEffect>();
                this.itemGetEffect.Init(BossItemGetEffect.BoxType.GOLD, 1, pos, false);
            }
        }

        /// <summary>
        /// Stops voices, plays the Kill voice, disables the frame buttons and places the clear
        /// animation under the HUD panel. It then calls TapFullScreenEnable(true); the waits in
        /// OnBossOut and OnQuestEnd end early when IsTapFullScreen is true.
        /// </summary>
        private GameObject CreateClearEffect()
        {
            SoundManager.StopAllVoice();
            MissionBattleManager.Instance.OnPlayVoice(SoundManager.VoiceType.Kill);
            MissionBattleManager.Instance.mission_battle_frame_view_controller.ButtonEnable(false);
            GameObject loadData = ResourceLoader.Load<GameObject>("Prefabs/SpriteAnimation/clear_effect00");

            GameObject prefab = GameObject.Instantiate(loadData) as GameObject;
            AtlasUtil.CheckAndSetTargetMaterialTexture(prefab);
            SoundSetting.Instance.SetSeSound(prefab);
            prefab.transform.parent = this.m_pHudMng.panel.transform;
            prefab.transform.localPosition = Vector3.zero;
            prefab.transform.localScale = Vector3.one;
            loadData = null;
            m_pBattleMng.TapFullScreenEnable(true);
            return prefab;
        }

        /// <summary>
        /// Loads the escape effect with extra loader arguments, parents it to the HUD panel,
        /// enables full-screen tap as CreateClearEffect does, and plays its sound. No atlas texture
        /// step is applied here.
        /// </summary>
        private GameObject CreateTurnOverEffect()
        {
            GameObject loadData = ResourceLoader.Load<GameObject>("Effects/StageEffect/Prefabs/RaidEscape", true, false);

            GameObject prefab = GameObject.Instantiate(loadData) as GameObject;
            SoundSetting.Instance.SetSeSound(prefab);
            prefab.transform.parent = m_pHudMng.panel.transform;
            prefab.transform.localPosition = Vector3.zero;
            prefab.transform.localScale = Vector3.one;
            loadData = null;
            m_pBattleMng.TapFullScreenEnable(true);

            SoundManager.PlaySound("se_1033", true);

            return prefab;
        }

        // ================================================
        // コルーチン用便利メソッド：何かを待ってから処理を実行する
        // ================================================
        protected IEnumerator WaitThenCallback(float sec, Action callback)
        {
            // A zero delay yields null, which waits one frame in a Unity coroutine; any other
            // value waits that many seconds before callback runs.
            yield return (sec == 0) ? null : new WaitForSeconds(sec);

            callback();
        }

        /// <summary>
        /// Routes by tutorial type. Scenes 1 and 2 hand control to TutorialStepManager, and TRIAL
        /// loads the tutorial result scene; all three return without touching step. Otherwise a
        /// raid event whose boss_hp exceeds add_damage counts as a loss, any other result goes
        /// through MissionEnd, and only this path sets QUEST_END_WAIT.
        /// </summary>
        protected void EndQuest()
        {
            MissionInfo _missionInfo = m_pBattleWork.Model.mission_info;
            if (m_pBattleWork.tutorial_type == MissionBattleWork.TUTORIAL_TYPE.SCENE_1)
            {
                BaseSingleton<TutorialStepManager>.Instance.Check();
                return;
            }
            else if (m_pBattleWork.tutorial_type == MissionBattleWork.TUTORIAL_TYPE.SCENE_2)
            {
                BaseSingleton<TutorialStepManager>.Instance.Check();
                return;
            }
            else if (m_pBattleWork.tutorial_type == MissionBattleWork.TUTORIAL_TYPE.TRIAL)
            {
                BaseSingleton<GameWork>.Instance.mypage_work.tutorial_type = MyPageWork.TUTORIAL_TYPE.TRIAL;
                TFSceneManager.LoadLevelAsync("TutorialMissionResult");
                return;
            }
            else
            {
                // レイドイベントでボスのHPが残っている場合は敗北扱い
                if (_missionInfo.is_raid_event &&
                    _missionInfo.boss_hp - _missionInfo.add_damage > 0)
                {
                    int bossHp = _missionInfo.boss_hp - _missionInfo.add_damage;

                    DebugUtils.Log("loseEnd nowHp = " + bossHp);

                    MissionPageUtil.MissionLoseEnd(3, null, null);
                }
                else
                {
                    MissionPageUtil.MissionEnd(false, null, null);
                }
            }
            this.step = BossBattlePhaseManager.STEP.QUEST_END_WAIT;
        }
    }
}
