namespace MissionBattle.UI {
    using Follower;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// バトル画面デバッグ用
    /// </summary>
    public class MissionBattleDebugViewController : MonoBehaviour {
        /// <summary>サーバー使用</summary>
        private const int SERVER_USE = 1;
        /// <summary>サーバー未使用</summary>
        private const int SERVER_DONT_USE = 0;
        /// <summary>サーバー使用PlayerPref用文字列</summary>
        private const string SERVER_KEY = "SERVER";

        /// <summary>メニュー</summary>
        public GameObject objDebugMenuWindow;
        /// <summary>サーバー</summary>
        public GameObject objServerDebugMenuWindow;
        /// <summary>その他</summary>
        public GameObject objOtherDebugMenuWindow;
        /// <summary>スキルコントローラー</summary>
        public GameObject objSkillMenuWindow;
        /// <summary>デバッグメニュー(大)起動ボタンダミー</summary>
        public GameObject objButtonDebugMenu;
        /// <summary>サバーデバッグメニュー起動ボタンダミー</summary>
        public GameObject objButtonServerDebugMenu;
        /// <summary>その他デバッグメニュー起動ボタンダミー</summary>
        public GameObject objOtherDebugMenu;
        /// <summary>スキルデバッグメニュー起動ボタンダミー</summary>
        public GameObject objButtonSkillDebugMenu;
        /// <summary>大デバッグメニュー閉じる</summary>
        public UIButton btnDebugMenu;
        /// <summary>大デバッグメニュー</summary>
        public UIButton[] btnDebugMenuItem;
        /// <summary>サーバーモード</summary>
        public UILabel labelServerMode;

        /// <summary>サーバー接続画面</summary>
        private HttpClientWindow httpClientWindow;
        /// <summary>スキルコントローラー</summary>
        [SerializeField]
        private MissionBattleDebugSkillController skillController;
        [SerializeField]
        /// <summary>表示非表示</summary>
        private List<GameObject> isDrawObjectList = new List<GameObject>();
        /// <summary>表示非表示</summary>
        private bool isDraw = true;
        
        void Awake() {
            bool checkFlag = false;
#if !(UNITY_IPHONE || UNITY_ANDROID)
            checkFlag = false;
#endif
            objButtonDebugMenu.SetActive(checkFlag);
            objButtonServerDebugMenu.SetActive(checkFlag);
            objOtherDebugMenu.SetActive(checkFlag);
            objButtonSkillDebugMenu.SetActive(checkFlag);
            gameObject.SetActive(checkFlag);
        }

        void Start() {
            ChangeColor();
        }

        /// <summary>
        /// デバッグメニュー(小)表示
        /// </summary>
        public void OnBtnOtherSetting() {
            objOtherDebugMenuWindow.SetActive(!objOtherDebugMenuWindow.activeSelf);
        }

        public void OnBtnSkip() {
            Debug.Log("OnBtnSkip");
            BaseSingleton<FollowerEnemyManager>.Instance.FollowerEnemyPoolObjectDestroy();
            BaseSingleton<MissionBattleManager>.Instance.part_changer.ChangeBoss();
            BossPart.BossEffectManager manager = BossPart.BossEffectManager.Get();
            manager.CreateExlosiveSmokeSmall();

            if (MissionBattleManager.IsTutorial) {
                FollowerTutorialScene1.Get().SelfActiveOff();
            }
        }

        public void OnRushGaugeMax() {
            Debug.Log("OnRushGaugeMax");
            RushGaugeHandler handler = new RushGaugeHandler(150);
            handler.SendEvent();
        }

        public void OnRushGauge99() {
            Debug.Log("OnRushGauge99");
            RushGaugeDebugHandler handler = new RushGaugeDebugHandler(149);
            handler.SendEvent();
        }

        public void OnBurstRushGaugeMax() {
            Debug.Log("OnRushGaugeMax");
            RushGaugeHandler handler = new RushGaugeHandler(300);
            handler.SendEvent();
        }

        public void OnBurstRushGauge99() {
            Debug.Log("OnRushGauge99");
            RushGaugeDebugHandler handler = new RushGaugeDebugHandler(299);
            handler.SendEvent();
        }

        public void OnSkillGaugeMax() {
            Debug.Log("OnSkillGaugeMax");
            BattlePartyData[] battlePartyDataArray = BaseSingleton<MissionBattleWork>.Instance.Model.battle_party_data;
            foreach (BattlePartyData battlePartyData in battlePartyDataArray) {
                if (battlePartyData == null) { continue; }
                SkillGaugeHandler handler = new SkillGaugeHandler(battlePartyData, 1000, 10);
                handler.SendEvent();
            }
        }

        public void OnChain() {
            Debug.Log("OnChain");
            Chain(1);
        }

        public void OnChain10() {
            Debug.Log("OnChain10");
            Chain(10);
        }

        public void OnChain100() {
            Debug.Log("OnChain100");
            Chain(100);
        }

        private void Chain(int count) {
            Debug.Log("OnChain");
            for (int i = 0; i < count; i++) {
                ChainNumHandler handler = new ChainNumHandler(true);
                handler.SendEvent();
            }
        }

        public void OnResult() {
            MissionPageUtil.MissionEnd(true, null, null);
        }

        /// <summary>
        /// スキップ
        /// </summary>
        public void OnBtnMaxSkip() {
            Debug.Log("OnBtnMaxSkip");
            int gold = 0;
            int cp = 0;
            Dictionary<int, Dictionary<int, FollowerStageData.FollowerMissionEnemyData>> missionEnemyDatas = BaseSingleton<MissionBattleWork>.Instance.StageModel.MissionEnemyDatas;
            foreach (Dictionary<int, FollowerStageData.FollowerMissionEnemyData> missionEnemyData in missionEnemyDatas.Values) {
                foreach (FollowerStageData.FollowerMissionEnemyData enemyData in missionEnemyData.Values) {
                    gold += enemyData.getGold;
                    cp += enemyData.getCp;
                }
            }
            BaseSingleton<MissionScoreBoard>.Instance.FollowerPointG = gold;
            BaseSingleton<MissionScoreBoard>.Instance.FollowerPointCP = cp;
            BaseSingleton<MissionBattleManager>.Instance.mission_battle_frame_view_controller.SetGFollower(gold);
            BaseSingleton<MissionBattleManager>.Instance.mission_battle_frame_view_controller.SetCPFollower(cp);
            // フォロワー関連のものを全部破棄
            BaseSingleton<FollowerEnemyManager>.Instance.FollowerEnemyPoolObjectDestroy();
            BaseSingleton<MissionBattleManager>.Instance.part_changer.ChangeBoss();
            BossPart.BossEffectManager manager = BossPart.BossEffectManager.Get();
            manager.CreateExlosiveSmokeSmall();
            if (MissionBattleManager.IsTutorial) {
                FollowerTutorialScene1.Get().SelfActiveOff();
            }
        }

        /// <summary>
        /// サーバーモード用
        /// </summary>
        public void OnBtnServerSetting() {
            objServerDebugMenuWindow.SetActive(!objServerDebugMenuWindow.activeSelf);
        }

        /// <summary>
        /// サーバーモード用
        /// </summary>
        public void OnBtnServerMode() {
            Debug.Log("OnServerBtn");
            int server = PlayerPrefs.GetInt(SERVER_KEY, SERVER_DONT_USE);
            if (server == SERVER_DONT_USE) {
                server = SERVER_USE;
            } else {
                server = SERVER_DONT_USE;
            }
            Debug.Log("SERVER:" + server);
            PlayerPrefs.SetInt(SERVER_KEY, server);
            ChangeColor();
        }

        private void ChangeColor() {
            int server = PlayerPrefs.GetInt(SERVER_KEY, SERVER_DONT_USE);
            Debug.Log("SERVER:" + server);
            if (server == SERVER_DONT_USE) {
                labelServerMode.color = Color.white;
            } else {
                labelServerMode.color = Color.red;
            }
        }

        /// <summary>
        /// スキル編集(表示非表示)
        /// </summary>
        public void OnBtnSkillSetting() {
            DebugUtils.Log("OnBtnSkillSetting..");
            bool active = objSkillMenuWindow.activeSelf;
            if (active) {
                WorldTimeManager.instance.SetDefaultTime();
            } else {
                WorldTimeManager.instance.SetStopTime();
            }
            objSkillMenuWindow.SetActive(!active);
        }

        /// <summary>
        /// デバッグメニュー(大)表示非表示起動ボタン
        /// </summary>
        public void OnDraw() {
            isDraw = !isDraw;
            foreach (GameObject obj in isDrawObjectList) {
                obj.SetActive(isDraw);
            }
        }
    }
}
