/*
 * Drives the quest battle HUD: phase counter, attack timer gauge, tap-to-start prompt, pause
 * button, debug menu, and five skill icons, one per party slot. Awake registers the static
 * instance and finds scene objects, but only when an object named Initialize exists. Start then
 * builds the icons from prefab copies placed at the CharaIcon anchors and fills the skill_data
 * table, which every later method indexes by slot. Points arrive through AddSkillPoint, Update
 * turns them into gauge fill, button state and ready effects each frame, OnPressSkill opens a
 * confirm window, and StartSkill fires the chosen slot. The timer display eases toward the values
 * passed to SetTimerCount.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ゲーム内のプレイアブルキャラクターのポートレート・スキルポイント表示を行う。
/// </summary>
public class HudManager : UIManager
{
    /// <summary>
    /// タイマーゲージがふりきれた状態になる時間[秒]
    /// </summary>
    const float timer_full_time = 0.4f;

    /// <summary>
    /// UI プレハブ
    /// </summary>
    public static readonly string panel_path = UIFRAME_PATH + "MainPanel";

    /// <summary>
    /// 自身のインスタンス
    /// </summary>
    private static HudManager instance;
    /// <summary>
    /// Stays null until Awake runs with an Initialize object present.
    /// </summary>
    public static HudManager Instance { get { return instance; } }
    public static HudManager Get() { return Instance; }

    public GameObject panel;
    public GameObject debug_panel_window;
    public GameObject panel_window_00;		// UI
    public GameObject panel_window_01;		// UI
    public GameObject anchor_top;
    public GameObject anchor_top_left;
    public GameObject anchor_bottom_left;

    // 右下
    public GameObject timer_gauge;
    public UISprite timer_slider;
    public UILabel timer_count;
    public UISprite timer_bg_sp;
    /// <summary>
    /// Its enabled flag doubles as the blink state that UpdateDispAttackTimer checks.
    /// </summary>
    public TweenColor timer_bg_tween_blink;
    public UILabel label_phase;

    // タップスタート
    public GameObject touch_next;
    public UIButton label_tap_start;
    /// <summary>
    /// Set only by the tap-start button and cleared when the prompt is disabled; other code polls
    /// it through IsTapStart.
    /// </summary>
    private bool is_tap_start = false;

    // HP
    public GameObject hp_gauge;
    public GameObject damage_board;

    // スキル

    /// <summary>
    /// 属性ID[プレイアブルキャラの数分]
    /// </summary>
    private int[] skill_color;

    /// <summary>
    /// スキルパーティクルの親
    /// </summary>
    private GameObject skill_parent;

    /// <summary>
    /// SkillDataのテーブル
    /// </summary>
    public SkillData[] skill_data;

    /// <summary>
    /// 1試行で使用したスキルの回数。
    /// スキルを構成するスクリプトからカウントアップされる。
    /// </summary>
    public int skill_use_num { get; private set; }

    /// <summary>
    /// メッセージウィンドウ
    /// </summary>
    private MessageWindow mw;

    /// <summary>
    /// 一時停止ボタン
    /// </summary>
    private UIButton btn_pause;
    /// <summary>
    /// btn_pause is assigned in Start, so reading this before Start throws.
    /// </summary>
    public bool IsPauseEnable
    {
        get { return btn_pause.enabled; }
    }

    /// <summary>
    /// ターン制タイマー用のゲージ
    /// </summary>
    public TurnTimerGauge turnTimerGauge;

    /// <summary>
    /// 一時停止ボタンのGameObject
    /// </summary>
    private GameObject m_pPauseBtnObj;

    /// <summary>
    /// デバッグ用のメニューオブジェクト
    /// </summary>
    private GameObject m_pDebugMenuObj;

    /// <summary>
    /// スキルアイコンのプレハブ
    /// </summary>
    private GameObject m_pPrf_skill_icon;

    /// <summary>
    /// バトルフェイズ管理
    /// </summary>
    private BattlePhaseManager m_pBattlePhaseMng;

    /// <summary>
    /// クエストバトルのワーク
    /// </summary>
    private QuestBattleWork m_pBattleWork;

    /// <summary>
    /// クエストバトルの管理
    /// </summary>
    private QuestBattleManager m_pBattleMng;

    /// <summary>
    /// エネミーShipの管理
    /// </summary>
    private EnemyShipManager2 m_pEnemyShipMng2;

    /// <summary>
    /// スキルのステップ管理
    /// </summary>
    private SkillStepManager m_pSkillStepMng;

    /// <summary>
    /// 発動確認中のスキル番号
    /// </summary>
    private int skill_no;

    /// <summary>
    /// スキルアイコンの開閉状態
    /// </summary>
    public enum IconStatus
    {
        OPEN,
        CLOSE,
    }

    #region スキルアイコンのデータクラス
    /// <summary>
    /// スキルアイコンのデータクラス
    /// </summary>
    public class SkillData
    {
        /// <summary>
        /// スキルを配置する場所
        /// </summary>
        public GameObject icon_posision;
        public GameObject ring_eff;
        public GameObject skill_call_text;
        public GameObject over_eff;
        public GameObject no_skill_text;
        public GameObject gauge;
        public GameObject skill_ok;
        public UIButton btn_skill = null;
        /// <summary>
        /// スキル溜まる
        /// </summary>
        public UISlider skill_point_bar = null;
        /// <summary>
        /// Update enables the skill button only while this is OPEN, and DispSkillBoad decides
        /// whether to play the open or close clip from it.
        /// </summary>
        public IconStatus icon_status;
        /// <summary>
        /// スキルのId
        /// </summary>
        public int skill_id;
        /// <summary>
        /// スキルのポイント
        /// </summary>
        public int now_skill_point = 0;

        /// <summary>
        /// バーを満タンにしてゲージをMAXの状態
        /// </summary>
        public bool gauge_max_played = false;
    }
    #endregion

    protected override void Awake()
    {
        // Returning here leaves instance null and the damage board and icon prefab unloaded, and
        // Start depends on both.
        if (GameObject.Find("Initialize") == null)
        {
            return;
        }
        base.Awake();
        instance = this;

        // ダメージボードの生成
        var preObj = ResourceLoader.Load<GameObject>("Prefabs/Quest/DamageBoard", false, false);
        damage_board = GameObject.Instantiate(preObj) as GameObject;
        preObj = null;

        m_pPauseBtnObj = GameObject.Find(HudManager.panel_path + "/AnchorBottomRight/ButtonPause");
        // The debug menu button is hidden outside development builds; in debug builds
        // m_pDebugMenuObj stays null.
        if (!Debug.isDebugBuild) {
            m_pDebugMenuObj = GameObject.Find(HudManager.panel_path + "/AnchorTopRight/ButtonDebugMenu");
            m_pDebugMenuObj.SetActive(false);
        }

        // キャラアイコンの生成
        skill_parent = GameObject.Find(HudManager.UIFRAME_PATH + "SkillIconPanel/AnchorBottomLeft/Skill");

        // Copied once per slot in Start and then released.
        m_pPrf_skill_icon = ResourceLoader.Load<GameObject>("Prefabs/SpriteAnimation/charaicon02", false, false);

    }

    void Start()
    {
        GameWork gameWork = GameWork.Instance;
        m_pBattleWork = gameWork.quest_battle_work;
        m_pBattleMng = QuestBattleManager.Instance;
        m_pEnemyShipMng2 = BaseSingleton<EnemyShipManager2>.Instance;
        m_pSkillStepMng = BaseSingleton<SkillStepManager>.Instance;
        m_pBattlePhaseMng = BaseSingleton<BattlePhaseManager>.Instance;

        // タップして次のフェイズへ
        UIButtonMessage bm = label_tap_start.gameObject.GetComponent<UIButtonMessage>();
        // Clicks on the tap-start label are routed to OnTapStart by message name.
        bm.target = this.gameObject;
        bm.functionName = "OnTapStart";

        // The prompt starts hidden with the tap flag cleared.
        SetTapStartEnable(false);

        /* 破壊砲関連処理 */
        damage_board.transform.parent = panel.transform;
        damage_board.transform.localPosition = new Vector3(0, 0, 40.0f);
        damage_board.transform.localScale = Vector3.one;
        damage_board.SetActive(false);

        // 一時停止ボタン
        btn_pause = m_pPauseBtnObj.GetComponent<UIButton>();

        /* スキル関連処理 */
        IsAddSkillPoint = true;
        // Five slots are fixed here and in Update, so battle_party_data needs at least five
        // entries, with null for empty slots.
        skill_color = new int[5];
        skill_data = new SkillData[5];
        for (int i = 0; i < 5; ++i)
        {
            // パーティデータ取得
            BattlePartyData party_member = m_pBattleWork.battle_party_data[i];

            skill_data[i] = new SkillData();

            // Every slot starts at the debug-configured point count; slots without a character or
            // skill are zeroed just below.
            skill_data[i].now_skill_point = DebugConfig.QuestBattleSetting.init_skill_point;

            // skill_color is 0 for empty or skill-less slots; the colour overload of AddSkillPoint
            // compares it with 1, 2 or 3 for red, green or blue targets.
            if (party_member == null || party_member.SkillId == 0)
            {
                skill_data[i].now_skill_point = 0;
                skill_color[i] = 0;
            }
            else
            {
                skill_color[i] = party_member.Element;
            }

            // アンカー取得
            GameObject anchor = GameObject.Find("CharaIcon" + i.ToString());

            // アンカー対応の場所取得
            Vector3 anchor_pos = anchor.transform.localPosition;

            // コピー先を生成
            GameObject new_chara_icon = UnityEngine.Object.Instantiate(m_pPrf_skill_icon) as GameObject;
            // The copy takes the anchor's name, and the anchor is destroyed at the end of the
            // iteration, so afterwards CharaIcon0 to CharaIcon4 refer to the copies; OnPressSkill
            // reads this name to find the slot.
            new_chara_icon.name = "CharaIcon" + i.ToString();
            new_chara_icon.transform.parent = skill_parent.transform;
            new_chara_icon.transform.localPosition = anchor_pos;
            new_chara_icon.transform.localScale = Vector3.one;

            /* スキルの中身を取得 */
            GameObject iconPosition = new_chara_icon.transform.Find("position").gameObject;
            skill_data[i].icon_posision = iconPosition;
            // ボタン
            GameObject btn_skill_obj = iconPosition.transform.FindChild("Button").gameObject;
            UIButton btn_skill = btn_skill_obj.GetComponent<UIButton>();
            skill_data[i].btn_skill = btn_skill;
            // Buttons start disabled and become pressable once the gauge is full. Default and
            // disabled colours are both white, so disabling does not tint the icon.
            btn_skill.isEnabled = false;
            btn_skill.defaultColor = Color.white;
            btn_skill.disabledColor = Color.white;

            // アイコン他
            GameObject skill_background = iconPosition.transform.FindChild("Button/Background").gameObject;
            UITexture skill_background_sp = skill_background.GetComponent<UITexture>();

            string resName = null;
            if (party_member == null)
            {
                resName = "Textures/CharaIcon/btn_q_empty";
            }
            else
            {
                resName = "Textures/quest_btn/btn_q_" + party_member.CharaId.ToString();
            }

            // Falls back to the dummy texture when the character's texture cannot be loaded.
            Texture tex = ResourceLoader.Load<Texture>(resName, true, false);
            if (tex == null)
            {
                // ダミーがないとまずい
                resName = "Textures/CharaIcon/btn_q_dummy";
                tex = ResourceLoader.Load<Texture>(resName, true, false);
            }

            skill_background_sp.mainTexture = tex;

            // Empty slots get no click handler.
            if (party_member != null)
            {
                // ボタンイベント
                bm = btn_skill_obj.GetComponent<UIButtonMessage>();
                bm.target = this.gameObject;
                bm.functionName = "OnPressSkill";
            }

            // ゲージ
            GameObject skill_gauge = iconPosition.transform.FindChild("gauge/skill_gauge").gameObject;
            skill_data[i].skill_point_bar = skill_gauge.GetComponent<UISlider>();
            skill_data[i].gauge = iconPosition.transform.FindChild("gauge").gameObject;

            // スキルOKエフェクト
            skill_data[i].skill_ok = iconPosition.transform.FindChild("skill_ok").gameObject;

            // アイコン
            GameObject icon_type = iconPosition.transform.FindChild("gauge/icon_type").gameObject;
            UISprite icon_type_sp = icon_type.GetComponent<UISprite>();

            // ゲージスプライト
            GameObject gauge_back = iconPosition.transform.FindChild("gauge/skill_gauge/Fore_gauge").gameObject;
            UISprite gauge_back_sp = gauge_back.GetComponent<UISprite>();

            // エフェクト     
            GameObject ring_eff = iconPosition.transform.FindChild("skill_ok/ring_eff").gameObject;
            GameObject skill_call_text = iconPosition.transform.FindChild("skill_ok/skill_call_text").gameObject;
            GameObject over_eff = iconPosition.transform.FindChild("skill_ok/over_eff").gameObject;

            skill_data[i].no_skill_text = iconPosition.transform.FindChild("gauge/no_skill_text").gameObject;

            skill_data[i].ring_eff = ring_eff;
            skill_data[i].skill_call_text = skill_call_text;
            skill_data[i].over_eff = over_eff;

            if (party_member == null)
            {
                skill_data[i].skill_id = 0;
            }
            else
            {
                skill_data[i].skill_id = party_member.SkillId;
            }

            // The no-skill label is shown only for a character without a skill; empty slots hide
            // it again below.
            if (skill_data[i].skill_id == 0)
            {
                skill_data[i].no_skill_text.SetActive(true);
            }
            else
            {
                skill_data[i].no_skill_text.SetActive(false);
            }

            // エフェクトを非表示にしておく
            SetSkillEffect(i, false);

            // レベルではなく、属性をアイコンにする処理
            if (party_member == null)
            {
                // Empty slots use the empty icon and bar sprites.
                icon_type_sp.spriteName = "icon_zoku_empty";
                gauge_back_sp.spriteName = "bar_zoku_empty";

                skill_data[i].no_skill_text.SetActive(false);
            }
            else
            {
                // 属性ごとにスプライトを入れ替える
                switch (party_member.Element)
                {
                    // Elements other than Red, Green and Blue keep the prefab's sprites.
                    case TUserChar.Elements.Red:
                        icon_type_sp.spriteName = "icon_hi";
                        gauge_back_sp.spriteName = "bar_hi";
                        break;
                    case TUserChar.Elements.Green:
                        icon_type_sp.spriteName = "icon_kaze";
                        gauge_back_sp.spriteName = "bar_kaze";
                        break;
                    case TUserChar.Elements.Blue:
                        icon_type_sp.spriteName = "icon_mizu";
                        gauge_back_sp.spriteName = "bar_mizu";
                        break;
                }
            }

            // アンカーの破壊
            Destroy(anchor);
        }
        // The prefab reference is dropped once all five copies exist.
        m_pPrf_skill_icon = null;

        // icon_status defaults to OPEN, so this starts every close clip and disables every button;
        // the loop below then jumps each close clip to its last frame, so the icons appear closed
        // at once.
        DispSkillBoad(false);

        foreach (SkillData icon in skill_data)
        {
            Animation anim = icon.icon_posision.gameObject.GetComponent<Animation>();
            AnimationState anim_state = anim["chara_icon_close03"];
            // Setting the time to the clip length and sampling shows the final frame without
            // waiting.
            anim_state.time = anim_state.length;
            anim.Sample();
            icon.icon_status = IconStatus.CLOSE;
        }
    }

    void Update()
    {
        // フェーズ表示
        int now_phase = m_pBattlePhaseMng.CurrentPhaseNumber + 1;
        int max_phase = m_pBattlePhaseMng.Length;
        if (now_phase > max_phase)
        {
            now_phase = max_phase;
        }
        label_phase.text = now_phase.ToString() + "/" + max_phase.ToString();

        bool is_alival_enemy_exist = m_pEnemyShipMng2.IsExistAlivalEnemy;

        // スキルアイコン
        for (int i = 0; i < 5; ++i)
        {
            // スキルポイントの更新
            SkillData icon = skill_data[i];
            BattlePartyData party_member = m_pBattleWork.battle_party_data[i];

            // Slots without a character or skill keep an empty bar, a disabled button and no
            // effects.
            if (party_member == null || party_member.SkillId == 0)
            {
                // キャラがいない場合は0
                icon.skill_point_bar.value = 0.0f;
                icon.btn_skill.isEnabled = false;
                SetSkillEffect(i, false);

                continue;
            }

            // SkillPoint is the point count for a full bar; for example 30 of 50 points fills the
            // bar to 0.6.
            int point_bar_max = party_member.SkillPoint;

            // バーの処理
            if (party_member.SkillId == 0)
            {
                // スキルなしの場合は0
                icon.skill_point_bar.value = 0.0f;
            }
            else
            {
                // バーのセット
                icon.skill_point_bar.value = (float)icon.now_skill_point / (float)point_bar_max;
            }

            // スキルポイントがリミットを超えていたら補正 + ボタン有効化
            if (icon.now_skill_point >= point_bar_max && party_member.SkillId > 0)
            {
                // Clamps the overflow so the bar never goes past 1.
                icon.now_skill_point = point_bar_max;

                // A full gauge only enables the button while the icon is open.
                if (icon.icon_status == IconStatus.OPEN)
                {
                    icon.btn_skill.isEnabled = true;
                }
                // エフェクトON
                bool show_effect = false;
                // For any tutorial type other than NORMAL, the ready effect shows only in the
                // touch-start step while no skill runs; otherwise it shows whenever no skill runs.
                if (m_pBattleWork.tutorial_type != QuestBattleWork.TUTORIAL_TYPE.NORMAL)
                {
                    // タッチスタートのフェイズでは、スキル演出フラグをオンにしない
                    if (m_pSkillStepMng.IsTouchStartPhase() && m_pBattleMng.quest_skill_base == null)
                    {
                        show_effect = true;
                    }
                }
                else
                {
                    // スキルを実行中は、スキル演出フラグをオンにしない
                    if (m_pBattleMng.quest_skill_base == null)
                    {
                        show_effect = true;
                    }
                }
                SetSkillEffect(i, show_effect);

                // 敵がいないなら、即解除
                if (is_alival_enemy_exist == false)
                {
                    icon.btn_skill.isEnabled = false;
                    SetSkillEffect(i, false);
                    continue;
                }
            }
            else
            {
                icon.btn_skill.isEnabled = false;
                SetSkillEffect(i, false);
            }
        }

        // タイマーの更新
        UpdateDispAttackTimer();
    }

    #region スキルアイコン
    /// <summary>
    /// タッチしたらゲーム開始
    /// </summary>
    public void SetTapStartEnable(bool enable)
    {
        // Only disabling touches the flag; it becomes true solely through OnTapStart.
        if (!enable)
        {
            is_tap_start = false;
        }

        touch_next.SetActive(enable);
    }

    public bool IsTapStart()
    {
        return is_tap_start;
    }

    /// <summary>
    /// ボタン：タッチしたらゲーム開始
    /// </summary>
    private void OnTapStart(GameObject go)
    {
        // Taps are ignored while a confirm window is open or the battle is paused.
        if (mw || m_pBattleMng.IsPause)
        {
            return;
        }

        is_tap_start = true;
    }

    /// <summary>
    /// スキルが使用可能になるとエフェクトが出る処理
    /// </summary>
    private void SetSkillEffect(int index, bool enable)
    {
        SkillData data = skill_data[index];
        // All three ready effects are switched together.
        data.ring_eff.SetActive(enable);
        data.skill_call_text.SetActive(enable);
        data.over_eff.SetActive(enable);
    }

    /// <summary>
    /// スキルを加算
    /// </summary>
    /// <param name='index'>加算するスキルアイコンの配列番号</param>
    /// <param name="point">加算する値</param>
    public void AddSkillPoint(int index, int point)
    {
        // キャラの有無をチェック
        BattlePartyData party_member = m_pBattleWork.battle_party_data[index];
        // Empty or skill-less slots gain nothing. This overload does not check IsAddSkillPoint and
        // plays no gauge animation.
        if (party_member == null || party_member.SkillId == 0)
        {
            return;
        }

        // スキルデータを取得
        SkillData data = skill_data[index];
        int point_bar_max = party_member.SkillPoint;

        data.now_skill_point += point;

        // ゲージのリミットを超えてたら補正
        if (data.now_skill_point >= point_bar_max)
        {
            // For example, 45 of 50 plus 10 stops at 50.
            data.now_skill_point = point_bar_max;
        }
    }

    /// <summary>
    /// 同属性のキャラにスキルを加算
    /// </summary>
    /// <param name="tc">ターゲットの色</param>
    /// <param name="point">加算する値</param>
    public void AddSkillPoint(TargetMark.COLOR tc, int point)
    {
        // While IsAddSkillPoint is false, no slot gains points from target colours.
        if (!IsAddSkillPoint)
        {
            return;
        }

        for (int i = 0, max = skill_color.Length; i < max; ++i)
        {
            BattlePartyData party_member = m_pBattleWork.battle_party_data[i];
            if (party_member == null || party_member.SkillId == 0)
            {
                // いないキャラやスキルなしはスキップ
                continue;
            }

            // 属性を判定して加算
            int attribute_index = 0;
            // RED, GREEN and BLUE map to 1, 2 and 3; any other colour leaves 0.
            switch (tc)
            {
                case (TargetMark.COLOR.RED):
                    attribute_index = 1;
                    break;
                case (TargetMark.COLOR.GREEN):
                    attribute_index = 2;
                    break;
                case (TargetMark.COLOR.BLUE):
                    attribute_index = 3;
                    break;
            }

            if (skill_color[i] == attribute_index)
            {
                SkillData data = skill_data[i];
                int point_bar_max = party_member.SkillPoint;

                Animation skillAnime = data.gauge.GetComponent<Animation>();
                const string animeMax = "chara_gauge_max";
                // The fill animation plays only for a positive gain while the gauge is below max
                // and its max animation has not yet played.
                if ((data.now_skill_point < point_bar_max) && (point > 0) && (!data.gauge_max_played))
                {
                    skillAnime.Play("chara_gauge");
                }

                data.now_skill_point += point;

                // Reaching the cap plays the max animation once per fill and enables the button at
                // once. gauge_max_played stays set until StartSkill clears it under the debug
                // reset setting.
                if (data.now_skill_point >= point_bar_max)
                {
                    if (!data.gauge_max_played)
                    {
                        skillAnime.Play(animeMax);
                        data.gauge_max_played = true;
                    }
                    data.now_skill_point = point_bar_max;
                    data.btn_skill.isEnabled = true;
                }
            }
        }
    }

    /// <summary>
    /// 押した対象のスキルの発動確認ウィンドウを出す
    /// </summary>
    private void OnPressSkill(GameObject go)
    {
        // Nothing happens while skills are not usable or a window is already open, so at most one
        // confirm window exists at a time.
        if (!m_pBattleMng.IsSkillUsable())
        {
            return;
        }

        // 画面にメッセージウィンドウがある場合は何もしない
        if (mw != null)
        {
            return;
        }

        int skill_no = 0;
        // The button sits two levels under the icon copy, so the grandparent's name CharaIcon0 to
        // CharaIcon4 gives the slot; an unmatched name falls back to slot 0.
        string go_name = go.transform.parent.gameObject.transform.parent.gameObject.name;
        switch (go_name)
        {
            case ("CharaIcon" + "0"):
                skill_no = 0;
                break;
            case ("CharaIcon" + "1"):
                skill_no = 1;
                break;
            case ("CharaIcon" + "2"):
                skill_no = 2;
                break;
            case ("CharaIcon" + "3"):
                skill_no = 3;
                break;
            case ("CharaIcon" + "4"):
                skill_no = 4;
                break;
        }

        SoundManager.PlaySound("se_skill_window", true);

        if (DebugUtils.IsDebug)
        {
            DebugUtils.Log("OnSkill" + skill_no);
        }

        // Stored so that StartSkill fires this slot.
        this.skill_no = skill_no;
        BattlePartyData.QuestSkillData qsd = m_pBattleWork.battle_party_data[skill_no].quest_skill_data;
        // Until the window object is destroyed, mw stays non-null, which blocks further taps and
        // skill presses and makes IsOpenSkillConfirmWindow return true.
        mw = SkillConfirmWindow.CreateWindow(gameObject, qsd.skill_name, qsd.description);
    }

    /// <summary>
    /// スキル実行
    /// </summary>
    public void StartSkill()
    {
        // Uses the slot recorded by the most recent OnPressSkill.
        int skill_no = this.skill_no;
        m_pBattleMng.StartSkill(m_pBattleWork.battle_party_data[skill_no]);

        SkillData skill_data = this.skill_data[skill_no];
        // Points are reset only when the debug setting asks for it; otherwise the gauge stays full
        // and only the button is switched off.
        if (DebugConfig.QuestBattleSetting.reset_skill_point)
        {
            skill_data.now_skill_point = 0;
            skill_data.gauge_max_played = false;
            StopMaxAnim(skill_data);
            // The component stays enabled, while the isEnabled flag cleared below leaves the
            // button inactive until Update or AddSkillPoint enables it again.
            this.skill_data[skill_no].btn_skill.enabled = true;
        }
        skill_data.btn_skill.isEnabled = false;

        // Counts every call, whether or not points were reset.
        skill_use_num++;
    }

    /// <summary>
    /// スキルゲージを0に戻す時に実行
    /// </summary>
    private void StopMaxAnim(SkillData sd)
    {
        GameObject gauge = sd.gauge;
        Animation anim = gauge.gameObject.GetComponent<Animation>();

        // Rewinds the max clip to frame 0 and samples it, then hides the max icon and overflow
        // sprites directly; the gauge needs children named icon_max and gauge_over.
        AnimationState anim_state = anim["chara_gauge_max"];
        anim_state.enabled = true;
        anim_state.time = 0.0f;

        anim.Stop();
        anim.Sample();

        GameObject sp_gameObject = gauge.transform.Find("icon_max").gameObject;
        UISprite sp = sp_gameObject.GetComponent<UISprite>();
        sp.enabled = false;

        sp_gameObject = gauge.transform.Find("gauge_over").gameObject;
        sp = sp_gameObject.GetComponent<UISprite>();
        sp.enabled = false;
    }

    /// <summary>
    /// スキルアイコンを出したり消したりする処理
    /// </summary>
    public void DispSkillBoad(bool is_disp)
    {
        int max = skill_data.Length;

        if (is_disp)
        {
            // スキルパネルを出す
            for (int i = 0; i < max; ++i)
            {
                SkillData icon = skill_data[i];
                Animation anim = icon.icon_posision.GetComponent<Animation>();
                // Icons whose animation is still playing skip the open step this call, and their
                // status stays unchanged.
                if (!anim.isPlaying)
                {
                    if (icon.icon_status != IconStatus.OPEN)
                    {
                        anim.Play("chara_icon_open03");
                        icon.icon_status = IconStatus.OPEN;
                        icon.btn_skill.enabled = true;
                    }
                }

                // ここはループすると始めからアニメしちゃう
                Animation anim2 = icon.skill_ok.gameObject.GetComponent<Animation>();
                anim2.Play("skill_call");

                //　ゲージMAX
                StopMaxAnim(icon);
            }
        }
        else
        {
            // スキルパネルを消す
            for (int i = 0; i < max; ++i)
            {
                SkillData icon = skill_data[i];
                Animation anim = icon.icon_posision.GetComponent<Animation>();

                if (!anim.isPlaying)
                {
                    if (icon.icon_status != IconStatus.CLOSE)
                    {
                        anim.Play("chara_icon_close03");
                        icon.btn_skill.enabled = false;
                    }
                }

                // これだけで止められる
                Animation anim2 = icon.skill_ok.gameObject.GetComponent<Animation>();
                anim2.Stop("skill_call");

                // Only icons that were not already closed replay the max animation, so repeated
                // close calls do not restart it.
                if (icon.gauge_max_played && icon.icon_status != IconStatus.CLOSE)
                {
                    Animation anim3 = icon.gauge.gameObject.GetComponent<Animation>();
                    anim3.Play("chara_gauge_max");
                }
                // Status becomes CLOSE even when the close clip was skipped because another clip
                // was playing.
                icon.icon_status = IconStatus.CLOSE;
            }
        }
    }
    #endregion スキルアイコン

    /// <summary>
    /// 現在のタイマーのカウント
    /// </summary>
    public float now_attack_timer { get; private set; }

    /// <summary>
    /// タイマーのMAX
    /// </summary>
    public float max_attack_timer { get; private set; }

    /// <summary>
    /// タイマーの値のセット関数
    /// </summary>
    /// <param name="now_count"></param>
    /// <param name="max_count"></param>
    public void SetTimerCount(float now_count, float max_count)
    {
        now_attack_timer = now_count;
        max_attack_timer = max_count;

        // The display moves max_count / 0.4 units per second, so a full sweep takes 0.4 seconds;
        // for example, a max of 30 gives 75 per second.
        delta_disp_attack_timer = max_count / timer_full_time;
    }

    /// <summary>
    /// タイマーの表示の値がmaxかを返す 
    /// </summary>
    public bool IsFullTimerCount()
    {
        // Compares the eased display value, so this turns true only once the animation has caught
        // up to the max.
        if (disp_attack_timer >= max_attack_timer)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 表示上のタイマー値
    /// </summary>
    private float disp_attack_timer = 0;

    /// <summary>
    /// 表示上のタイマー1秒の増減量
    /// </summary>
    private float delta_disp_attack_timer;

    /// <summary>
    /// タイマーの値の更新
    /// </summary>
    private void UpdateDispAttackTimer()
    {
        // 表示上のタイマー値の調整
        if (now_attack_timer > disp_attack_timer)
        {
            // Eases the display toward the real value and snaps it when it would overshoot; at 75
            // per second and 1/60-second frames it moves 1.25 per frame. Until SetTimerCount runs,
            // the rate is 0 and the display stays at 0.
            disp_attack_timer += Time.deltaTime * delta_disp_attack_timer;
            if (disp_attack_timer > now_attack_timer)
            {
                disp_attack_timer = now_attack_timer;
            }
        }
        if (now_attack_timer < disp_attack_timer)
        {
            disp_attack_timer -= Time.deltaTime * delta_disp_attack_timer;
            if (disp_attack_timer < now_attack_timer)
            {
                disp_attack_timer = now_attack_timer;
            }
        }

        // タイマーの更新
        if (max_attack_timer > 0)
        {
            // A max of 0 or less leaves the gauge empty instead of dividing by it.
            timer_slider.fillAmount = disp_attack_timer / max_attack_timer;
            Mathf.Clamp01(timer_slider.fillAmount);
        }
        else
        {
            timer_slider.fillAmount = 0;
        }

        // The number uses the real value rounded up, so 4.1 seconds shows 5, and 0 appears only
        // once time is fully out.
        int disp_int_timer = (int)Mathf.Ceil(now_attack_timer);		// 切り上げて表示

        timer_count.text = disp_int_timer.ToString();

        bool enable_blink = timer_bg_tween_blink.enabled;

        // The blink runs while the shown count is 1 to 5. Above 5 it stops, and the background
        // turns white when a turn timer gauge is set and black when it is not.
        if (disp_int_timer > 5 && enable_blink)
        {
            if (turnTimerGauge != null)
            {
                timer_bg_sp.color = Color.white;
            }
            else
            {
                timer_bg_sp.color = Color.black;
            }
            timer_bg_tween_blink.enabled = false;
        }
        else if (disp_int_timer <= 5 && disp_int_timer > 0 && enable_blink == false)
        {
            timer_bg_tween_blink.enabled = true;
        }
        else if (disp_int_timer == 0 && enable_blink)
        {
            // At 0 the background reset waits one second, so the blink continues until then.
            this.WaitThenCallbackRoutine(1f, () =>
            {
                if (turnTimerGauge != null)
                {
                    timer_bg_sp.color = Color.white;
                }
                else
                {
                    timer_bg_sp.color = Color.black;
                }
                timer_bg_tween_blink.enabled = false;
            });
        }
    }

    /// <summary>
    /// 一時停止ボタンの半透明部分を扱うスプライト
    /// </summary>
    private UISprite m_pPauseBtnBgSprite;

    public void SetPauseEnable(bool enable)
    {
        // Does nothing before Start has assigned btn_pause.
        if (btn_pause == null)
        {
            return;
        }

        // The Background sprite is looked up on the first call and cached.
        if (m_pPauseBtnBgSprite == null)
        {
            GameObject bg_object = btn_pause.gameObject.transform.Find("Background").gameObject;
            m_pPauseBtnBgSprite = bg_object.GetComponent<UISprite>();
        }

        if (enable)
        {
            m_pPauseBtnBgSprite.spriteName = "btn_pause_on";
        }
        else
        {
            m_pPauseBtnBgSprite.spriteName = "btn_pause_off";
        }
        btn_pause.isEnabled = enable;

    }

    /// <summary>
    /// スキルが使用可能なキャラが1人でもいるか
    /// </summary> 
    public bool IsExistSkillUsableChara()
    {
        bool result = false;

        BattlePartyData[] pd_list = m_pBattleWork.battle_party_data;
        for (int i = 0, max = pd_list.Length; i < max; ++i)
        {
            // Empty slots are skipped; the first slot whose points reach its SkillPoint ends the
            // search with true.
            BattlePartyData pd = pd_list[i];
            if (pd == null)
            {
                continue;
            }
            int point_bar_max = pd.SkillPoint;
            SkillData skill_data = this.skill_data[i];
            if (skill_data.now_skill_point >= point_bar_max)
            {
                result = true;
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// デバッグ用のメニューウィンドウを出す
    /// </summary>
    private void OnDebugMenu()
    {
        // Each call toggles the window: the first call builds it and points every button in it at
        // OnDebugMenuButton, and the next destroys it.
        if (debug_menu_window == null)
        {
            GameObject preObj = ResourceLoader.Load<GameObject>("Prefabs/Quest/UI/DebugMenuWindow", false, false);
            debug_menu_window = GameObject.Instantiate(preObj) as GameObject;
            debug_menu_window.transform.parent = debug_panel_window.transform;
            debug_menu_window.transform.localPosition = Vector3.zero;
            debug_menu_window.transform.localScale = Vector3.one;

            UIButtonMessage[] buttons = debug_menu_window.GetComponentsInChildren<UIButtonMessage>();
            foreach (UIButtonMessage button in buttons)
            {
                button.target = gameObject;
                button.functionName = "OnDebugMenuButton";
            }
        }
        else
        {
            Destroy(debug_menu_window);
        }
    }

    public void SetDebugMenuInvincible(bool is_invincible)
    {
        // Does nothing while the debug window is closed; the label changes only when this is
        // called.
        if (debug_menu_window == null)
        {
            return;
        }
        GameObject label_obj = debug_menu_window.transform.Find("PlayerInvincible/Label").gameObject;
        UILabel label = label_obj.GetComponent<UILabel>();
        if (is_invincible)
        {
            label.text = "player invincible(on)";
        }
        else
        {
            label.text = "player invincible(off)";
        }
    }

    /// <summary>
    /// デバッグ用のメニューウィンドウ
    /// </summary>
    private GameObject debug_menu_window = null;

    private static Dictionary<string, int> arn;

    /// <summary>
    /// 現在、スキル発動確認ウィンドウを開いているかどうか
    /// 普段は、mwをnull確認してるが、別スクリプトからはできないため追加
    /// </summary>
    /// <returns></returns>
    public bool IsOpenSkillConfirmWindow()
    {
        return mw != null;
    }

    /// <summary>
    /// Start sets this to true; turning it off blocks only the colour overload of AddSkillPoint.
    /// </summary>
    public bool IsAddSkillPoint { get; set; }
}
