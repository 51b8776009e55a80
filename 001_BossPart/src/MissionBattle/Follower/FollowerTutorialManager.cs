/*
 * Runs the follower battle tutorial as a per-frame state machine over STEP. Awake parks the
 * machine in WAIT and starts the Init coroutine, which waits for the battle model, sets up BGM,
 * HP, tutorial data, prefabs and flags, and only then switches to INIT. Each frame, Update first
 * drains the follower event queue and then runs the handler for the current step. Most handlers do
 * one-shot work and return to WAIT, and coroutines or outside calls such as FollowerPartClear move
 * the machine on. The anim field is shared by the start effect and the warning effect, and
 * MISSION_START and PART_CHANGE poll it until playback ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace MissionBattle.Follower
{
    public class FollowerTutorialManager : BaseSingleton<FollowerTutorialManager>
    {

        #region Singletonベース初期化処理

        /// <summary>
        /// Setting step to WAIT before starting Init keeps Update idle while Init runs across
        /// frames; Init itself sets INIT as its last action.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            Application.targetFrameRate = 60;

            step = STEP.WAIT;

            StartCoroutine(Init());

			AtlasUtil.CheckAndSetAllMaterialTexture();
        }

        #endregion

        /// <summary>
        /// 対象物のカメラ
        /// </summary>
        public GameObject nguiCameraObj;

        /// <summary>
        ///服出現エフェクト
        /// </summary>
        GameObject missionStartObj;

        /// <summary>
        ///出現用のPrefab
        /// </summary>
        GameObject preMissionStartObj;


        /// <summary>
        /// WARNINGエフェクト
        /// </summary>
        GameObject warningAlertStart;


        /// <summary>
        ///WARNING用Prefab
        /// </summary>
        GameObject preWarningAlertStart;

        /// <summary>
        /// 再生用
        /// </summary>
        Animation anim;

        /// <summary>
        /// SE用
        /// </summary>
        float seVolume;


        /// <summary>
        /// 敵とプレイヤーの
        /// </summary>
        FollowerPlayerManager followerPlayerManager;
        /// <summary>
        /// Assigned only in OnMissionStart, so it stays null until then and TutorialStartFlag
        /// returns early while it is null.
        /// </summary>
        FollowerEnemyManager followerEnemyManager;
        /// <summary>
        /// 状態遷移   
        /// </summary>
        public enum STEP
        {
            /// <summary>
            /// Update has cases for most values, but PLAYER_DEAD and WAIT_CONTINUE fall to the
            /// default branch and do nothing there.
            /// </summary>
            INIT,       //!<  初期化中

            MISSION_START,      //!< ミッション開始中
            BATTLE,       //!<  ミッション中   

            WAIT,           //!< 待機状態            
            PLAYER_DEAD,    //!< 乗り物が敵にやられている

            WAIT_CONTINUE,     //!< フレンドのコンテニュー待ち            

            END,            //!<  終了した


            NEXT_PART_SHIP,
            PART_CHANGE,

            TUTORIAL_START_FLAG,
            FIRST_MISSION_START,
            RUSH_TUTORIAL_START,

            RUN_RUSH,
            RUSH_FINISH,

			TRY_TUTORIAL_START,
        }


        /// <summary>
        /// Filled in Init from FollowerTutorialScene1.Instance and handed this manager through
        /// Init(this); every talk event and the rush gauge value go through it.
        /// </summary>
        FollowerTutorialScene1 tutotialManager1;
        /// <summary>
        /// Init sets these flags to true in two groups chosen by tutorialType: the rush flags for
        /// SCENE_1 or TRIAL, and the lock-on, encounter and damage flags for any other type.
        /// </summary>
        [HideInInspector]
        public bool IsRockOn;
        [HideInInspector]
        public bool IsEnemyEncount;
        [HideInInspector]
        public bool IsEnemyDamage;
        [HideInInspector]
        public bool IsPlayerDamage;

        [HideInInspector]
        public bool IsRunRush;
        [HideInInspector]
        public bool IsRushMax;
        [HideInInspector]
        public bool IsMaxKeep;
        [HideInInspector]
        public bool IsRushFinish;

        public STEP step;


        /// <summary>
        /// チュートリアルの状態
        /// </summary>
        public MissionBattleWork.TUTORIAL_TYPE tutorialType;


        /// <summary>
        /// Written once at the end of Init with half the model HP over the full HP.
        /// </summary>
        [SerializeField]
        private UILabel copyHPLabel;

        IEnumerator Init()
        {

            // Polls each frame because the code below reads MissionBattleWork.Model, which needs
            // the model load to be finished.
            while (!BaseSingleton<MissionBattleWork>.Instance.ModelLoadComplete)
            {
                yield return null;
            }

            //クエストの情報からBGMチェック
            GameWork gw = BaseSingleton<GameWork>.Instance;
            if (string.IsNullOrEmpty(gw.quest_battle_work.stage_info.bgm))
            {
                //クエストに設定されていない場合はデフォルトBGMに設定
                SoundManager.PlayBgm("bgm_2000");
            }
            else
            {
                //クエストに設定されていれば設定されているBGMを再生
                SoundManager.PlayBgm(gw.quest_battle_work.stage_info.bgm);
            }


            //ゲストのHP初期化
            MissionBattleManager mbm = BaseSingleton<MissionBattleManager>.Instance;
            MissionBattleWork mbw = BaseSingleton<MissionBattleWork>.Instance;

            // Max and current HP are both set to the model HP, so the frame starts full.
            mbm.mission_battle_frame_view_controller.SetMaxHP(mbw.Model.hp);
            mbm.mission_battle_frame_view_controller.SetNowHP(mbw.Model.hp);


            followerPlayerManager = BaseSingleton<FollowerPlayerManager>.Instance;

            tutorialType = BaseSingleton<MissionBattleWork>.Instance.tutorial_type;

            MissionBattleManager.IsTutorial = true;

            //チュートリアル用のwork
            BaseSingleton<MissionBattleWork>.Instance.LoadFollowerTutorialData();

            seVolume = SoundSetting.Instance.Se;

            // Must run before OnInit, which instantiates preMissionStartObj; because step only
            // becomes INIT at the end of Init, that order holds.
            LoadBundlResurce();


            tutotialManager1 = FollowerTutorialScene1.Instance;
            tutotialManager1.Init(this);

            if(tutorialType == MissionBattleWork.TUTORIAL_TYPE.SCENE_1 || tutorialType == MissionBattleWork.TUTORIAL_TYPE.TRIAL )
            {
                IsRunRush = true;
                IsRushMax = true;
                IsRushFinish = true;

                // Only the first party entry is passed to SetCharaIconDammyData.
                BattlePartyData partyData = BaseSingleton<MissionBattleWork>.Instance.Model.battle_party_data[0];
                new SetCharaIconDammyData(partyData).AddTask();
            }
            else
            {
                IsRockOn = true;
				IsEnemyEncount = true;
				IsEnemyDamage = true;
				IsPlayerDamage = true;
            }


            // Integer division rounds an odd HP down, so for hp 901 the half is 450.
            long hp = BaseSingleton<MissionBattleWork>.Instance.Model.hp;
            long half_hp = hp / 2;

            // The width is the HP digit count, raised to at least HP_LABEL_DIGIT. For hp 250000
            // the format is D6, giving "125000/250000". For hp 900 it is raised to D4, giving
            // "0450/0900".
            int digitCount = hp.ToString().Length;
            if (digitCount < HP_LABEL_DIGIT)    digitCount = HP_LABEL_DIGIT;

            string format = "D" + digitCount;


            copyHPLabel.text = half_hp.ToString(format) + "/" + hp.ToString(format);

            // Set last, so the state machine starts only after every setup step above is done.
            step = STEP.INIT;
        }

        /// <summary>
        /// Minimum zero-padded width for both numbers in copyHPLabel.
        /// </summary>
        const int HP_LABEL_DIGIT = 4;

        void Update()
        {
            // Runs before the switch on every frame, so queued follower tasks are handled before
            // the current step's handler.
            ExecuteEvent();
            switch (step)
            {
                case STEP.WAIT:
                    break;

                case STEP.INIT:
                    OnInit();
                    break;

                case STEP.MISSION_START:
                    OnMissionStart();
                    break;

                case STEP.BATTLE:
                    OnBattle();
                    break;

                case STEP.END:
                    OnQuestEnd();
                    break;

                case STEP.NEXT_PART_SHIP:

                    NextPartShip();

                    break;

                case STEP.PART_CHANGE:

                    PartChange();

                    break;


                case STEP.TUTORIAL_START_FLAG:
                    TutorialStartFlag();
                    break;

                case STEP.FIRST_MISSION_START:
                    OnFirstMissionStart();
                    break;

                case STEP.RUSH_TUTORIAL_START:
                    OnRushTutorialStart();
                    break;

                case STEP.RUN_RUSH:
                    OnRunRush();
                    break;

                case STEP.RUSH_FINISH:
                    OnRushFinish();
                    break;



                case STEP.TRY_TUTORIAL_START:
                    OnTryFirstMissionStart();
                    break;

                default:
                    break;
            }
        }


        /// <summary>
        /// 初期化
        /// </summary>
        private void OnInit()
        {

            // InitMissionStartObj already assigns anim, so the GetComponent result here is the
            // same Animation.
            InitMissionStartObj();
            anim = missionStartObj.GetComponent<Animation>();

            step = STEP.MISSION_START;
        }

        /// <summary>
        /// スタート演出
        /// </summary>
        private void OnMissionStart()
        {
            // Returning while the start animation plays keeps step at MISSION_START, and the check
            // repeats each frame until playback ends.
            if (anim.isPlaying) return;

            Debug.Log("OnMissionStart");
            Destroy(missionStartObj);

            gameObject.AddComponent<FollowerCameraAppearPlayer>();
            // プレイヤー初期化.
            StartCoroutine( followerPlayerManager.Init() );

            // 敵初期化.
            followerEnemyManager = BaseSingleton<FollowerEnemyManager>.Instance;
            // Both Init coroutines are started in the same frame and run in parallel;
            // NextStepBattelStart waits for both to finish.
            StartCoroutine( followerEnemyManager.Init() );

            step = STEP.WAIT;

            StartCoroutine(NextStepBattelStart());
        }

        IEnumerator NextStepBattelStart()
        {
            // Waits while either manager is still initialising, so the step advances only once
            // both report InitComplete; TutorialStartFlag then checks that the enemy
            // manager exists and the tutorial scene has finished loading before any dialogue
            // starts.
            while (!followerPlayerManager.InitComplete || !followerEnemyManager.InitComplete)
            {
                yield return null;
            }

            step = STEP.TUTORIAL_START_FLAG;
        }





        /// <summary>
        /// ミッション中
        /// </summary>
        private void OnBattle()
        {

            // The handler only parks the machine, so BATTLE lasts a single frame.
            step = STEP.WAIT;
        }

        /// <summary>
        /// ミッション終了した
        /// </summary>
        private void OnQuestEnd()
        {
            Debug.Log("OnQuestEnd");
            // END moves to NEXT_PART_SHIP on the next frame, which spawns the warning effect.
            step = STEP.NEXT_PART_SHIP;
        }


        private void OnFirstMissionStart()
        {
            Debug.Log("OnFirstMissionStart");

            string[] messages = new string[] { "mes_01_00", "mes_01_01" };
			tutotialManager1.StartTalkEvent(messages);

            step = STEP.WAIT;
        }


        private void OnRushTutorialStart()
        {
            Debug.Log("OnRushTutorialStart");

            //定数は確定
            float maxRushPoint = BaseSingleton<MissionBattleManager>.Instance.mission_battle_frame_view_controller.mb_rush_gauge_hl.GetMaxRushPoint();
            // The gauge is set to 90% of its maximum, truncated to int. For a max of 1000, the
            // value 900 is both sent as an event and stored in the tutorial scene.
            new MissionBattle.UI.RushGaugeHandler((int)(maxRushPoint * 0.9f)).SendEvent();

            tutotialManager1.SetRushGauge((int)(maxRushPoint * 0.9f));

            SetSkillGauge();

            // The advice event fires 1.5 seconds later, through RushGaugeUpFinish, after this
            // handler has already returned to WAIT.
            StartCoroutine(RushGaugeUpFinish());

            step = STEP.WAIT;
        }

        IEnumerator RushGaugeUpFinish()
        {
            yield return new WaitForSeconds(1.5f);
            tutotialManager1.RushGaugeAdviceEvent();
        }


        /// <summary>
        /// Sends a gauge event for each party member, so the skill gauges start near full for the
        /// rush tutorial.
        /// </summary>
        void SetSkillGauge()
        {
            MissionBattleWork mbw = BaseSingleton<MissionBattleWork>.Instance;
            BattlePartyData[] datas = mbw.Model.battle_party_data;
            foreach (var bpd in datas)
            {
                // Null slots in the party array are skipped.
                if (bpd == null) continue;

                // 95% of the member's SkillPoint, truncated. For example, 200 becomes 190.
                int point = (int)(bpd.SkillPoint * 0.95f);
                new MissionBattle.UI.SkillGaugeHandler(bpd, point, 0).SendEvent();
            }
        }


        private void OnRunRush()
        {
            Debug.Log("OnRunRush");

            MissionBattle.UI.MissionBattleCharaIconViewController vc = BaseSingleton<MissionBattleManager>.Instance.mission_battle_frame_view_controller.mb_ci_vc;

            StartCoroutine(AllCharaSkillMax(vc));

            step = STEP.WAIT;
        }

        IEnumerator AllCharaSkillMax(MissionBattle.UI.MissionBattleCharaIconViewController charaIconViewController)
        {

            // Polls once per frame until every character's skill gauge reports max, then stops
            // enemy movement through SetEnemyZero.
            while (!charaIconViewController.IsSkillGaugeAllMax())
            {
                yield return null;
            }

            //エネミー移動止める


            BaseSingleton<FollowerEnemyMoveManager>.Instance.SetEnemyZero();
        }


        private void OnRushFinish()
        {
            Debug.Log("OnRushFinish");

            StartCoroutine(RushFinishAdvice());


            step = STEP.WAIT;
        }


        IEnumerator RushFinishAdvice()
        {
            yield return new WaitForSeconds(1.5f);

            string[] messages = { "mes_02_10", "mes_02_11", "mes_02_12" };
            // IsMaxKeep is cleared before the talk event starts.
            IsMaxKeep = false;
            tutotialManager1.StartTalkEvent(messages);
        }

        /// <summary>
        /// 第一ミッション開始
        /// </summary>
        private void OnTryFirstMissionStart()
        {
            Debug.Log("OnFirstMissionStart");


            string[] messages = new string[] { "mes_03_00", "mes_03_01", "mes_03_02", "mes_03_03", "mes_03_04", "mes_03_05" };
            tutotialManager1.StartTalkEvent(messages);

            step = STEP.WAIT;
        }


        /// <summary>
        /// Waits one second through SetTryElementPause, then queues a TutorialElementAdvice task;
        /// step goes to WAIT at once.
        /// </summary>
        private void OnTryElementPause()
        {
            Debug.Log("OntElementPause");

            StartCoroutine(SetTryElementPause());
            step = STEP.WAIT;
        }


        IEnumerator SetTryElementPause()
        {

            yield return new WaitForSeconds(1.0f);
            new TutorialElementAdvice().AddTask();
        }


        /// <summary>
        /// Dequeues and executes tasks until the queue is empty. Because Count is checked again on
        /// each pass, any task enqueued while another executes also runs in the same frame.
        /// </summary>
        private void ExecuteEvent()
        {
            while (true)
            {
                if (0 < FollowerEvent.FollowerEventQueue.Count)
                {
                    IFollowerTask task = FollowerEvent.FollowerEventQueue.Dequeue();
                    task.execute();
                }
                else
                {
                    break;
                }
            }
        }

        /// <summary>
        /// 一ミッションのクリアしたとき
        /// </summary>
        public void FollowerPartClear()
        {
            // Public entry point that moves the machine to END; the warning and part-change
            // sequence then follows over the next frames.
            step = STEP.END;
        }


        public void TutorialStartFlag()
        {
            if (followerEnemyManager == null) return;
            // Both checks return without changing step, so TUTORIAL_START_FLAG is retried every
            // frame until the enemy manager exists and the scene has loaded.
            if (!tutotialManager1.LoadComplete) return;

            // SCENE_1 leads to FIRST_MISSION_START and SCENE_2 to RUSH_TUTORIAL_START. Any other
            // type, TRIAL included, leads to TRY_TUTORIAL_START.
            if(tutorialType == MissionBattleWork.TUTORIAL_TYPE.SCENE_1 )
            {
                step = STEP.FIRST_MISSION_START;
            }
            else if (tutorialType == MissionBattleWork.TUTORIAL_TYPE.SCENE_2    )
            {
                step = STEP.RUSH_TUTORIAL_START;
            }
            else
            {
                step = STEP.TRY_TUTORIAL_START;

            }

        }


        /// <summary>
        /// Spawns the warning effect and points anim at it, so that PartChange can wait for its
        /// playback to end.
        /// </summary>
        private void NextPartShip()
        {
            OnCreateWarning();

            anim = warningAlertStart.GetComponent<Animation>();
            step = STEP.PART_CHANGE;


        }

        /// <summary>
        /// 乗り物変更中
        /// </summary>
        private void PartChange()
        {
            // Same polling as OnMissionStart: step stays at PART_CHANGE until the warning
            // animation finishes.
            if (anim.isPlaying) return;

            Debug.Log("ChangeUI");
            Destroy(warningAlertStart);

            // ユーザー入力を受け付けないようにイベントを挿入する.
            FollowerPlayerShipControl shipControl = BaseSingleton<FollowerPlayerManager>.Instance.shipCtrl;
            // The PartChange task is queued for ExecuteEvent to run.
            new PartChange(shipControl).AddTask();

            step = STEP.WAIT;
        }

        private void ChangeUI()
        {
        }

        /// <summary>
        /// Instantiates the start effect, sets its SE volume from the cached seVolume, and attaches
        /// it to the rush mode main panel.
        /// </summary>
        private void InitMissionStartObj()
        {
            missionStartObj = Instantiate(preMissionStartObj) as GameObject;
            AudioSource au = missionStartObj.GetComponent<AudioSource>();
            au.volume = seVolume;

			AtlasUtil.CheckAndSetTargetMaterialTexture(missionStartObj);

            // The parent is set before the local position and scale are reset, so zero position
            // and unit scale are relative to the panel.
            missionStartObj.transform.parent = BaseSingleton<FollowerRushModeManager>.Instance.mainPanel.transform;

            missionStartObj.transform.localPosition = Vector3.zero; ;
            missionStartObj.transform.localScale = Vector3.one;

            anim = missionStartObj.GetComponent<Animation>();
        }

        private void OnCreateWarning()
        {

            warningAlertStart = Instantiate(preWarningAlertStart) as GameObject;
            AudioSource au = warningAlertStart.GetComponent<AudioSource>();
            au.volume = seVolume;

			AtlasUtil.CheckAndSetTargetMaterialTexture(warningAlertStart);

            warningAlertStart.transform.parent = BaseSingleton<FollowerRushModeManager>.Instance.mainPanel.transform;

            warningAlertStart.transform.localPosition = Vector3.zero; ;
            warningAlertStart.transform.localScale = Vector3.one;

            anim = warningAlertStart.GetComponent<Animation>();
        }



        /// <summary>
        /// Loads both effect prefabs; OnInit and NextPartShip instantiate copies of them later.
        /// </summary>
        void LoadBundlResurce()
        {

            preMissionStartObj = ResourceLoader.Load<GameObject>("Prefabs/SpriteAnimation/mission_effect00");

            preWarningAlertStart = ResourceLoader.Load<GameObject>("Prefabs/SpriteAnimation/warning_alrt");


        }



        /// <summary>
        /// Clears the cached prefab and manager references and the singleton instance field when
        /// this object is destroyed.
        /// </summary>
        void OnDestroy()
        {

            preMissionStartObj = null;
            preWarningAlertStart = null;

            followerPlayerManager = null;
            followerEnemyManager = null;
            tutotialManager1 = null;

            instance = null;
        }

    }
}
