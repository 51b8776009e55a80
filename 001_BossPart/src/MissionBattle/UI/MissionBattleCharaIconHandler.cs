/*
 * Runs one party member's icon in a mission battle: it binds a BattlePartyData and routes the
 * icon's button events to attacks and skills. Init subscribes to the completion events of the
 * cooldown gauge and the skill gauge. When a gauge fills, the matching handler is registered on
 * the button, and it is removed again when the gauge is reset. In boss battles a full skill gauge
 * arms a two-step swipe. OnFlickSkill records the press, and Update finishes the swipe after
 * release. The shared BossHudManager.ExclusiveSkill state moves from NONE to CHECK, then to WAIT
 * or back to NONE, so that only one icon's swipe is in progress at a time.
 */
using UnityEngine;
using BossPart;
using MissionBattle.Follower.Player;

namespace MissionBattle.UI
{
    public class MissionBattleCharaIconHandler : MonoBehaviour
    {
        [SerializeField] Animator swipeGuideEffect;
        [SerializeField] UISprite spriteElementIcon;
        [SerializeField] GameObject charaIconEffect;
        [SerializeField] UIButton charaButton;
        [SerializeField] FollowerCooldownGaugeHandler followerCooldownGaugeHandler;
        [SerializeField] BossSkillGaugeHandler bossSkillGaugeHandler;
        [SerializeField] MissionBattleButtonCharaHandler missionBattleButtonCharaHandler;
        /// <summary>
        /// Stays -1 until Init gives the icon its slot index; that index is passed to every attack
        /// object.
        /// </summary>
        private int iconNo = -1;
        private BattlePartyData bpd;
        /// <summary>
        /// Screen position of the press that started a swipe; Vector2.zero means no press is
        /// pending, and OnFlickSkill only starts a new swipe in that state.
        /// </summary>
        private Vector2 m_vTouchPos = new Vector2();
        /// <summary>
        /// Set by OnFlickSkill when a swipe starts; Update acts on it once no touch or mouse button
        /// is held.
        /// </summary>
        private bool isReleaseWait = false;
        private Vector3 startPos;
        /// <summary>
        /// Most recent touch position, rewritten on every OnFlickSkill call (both press and
        /// release), so after release it holds the end point of the swipe.
        /// </summary>
        private Vector2 vPos;
        /// <summary>
        /// Brighter per-element colors, passed to the skill gauge only.
        /// </summary>
        private static readonly Color colorRed = new Color(255f / 255f, 13f / 255f, 110f / 255f);
        private static readonly Color colorGreen = new Color(19f / 255f, 253f / 255f, 52f / 255f);
        private static readonly Color colorBlue = new Color(14f / 255f, 159f / 255f, 255f / 255f);
        /// <summary>
        /// Per-element colors shared by the cooldown gauge and the skill gauge.
        /// </summary>
        private static readonly Color coolcolorRed = new Color(250f / 255f, 15f / 255f, 65f / 255f);
        private static readonly Color coolcolorGreen = new Color(0f / 255f, 180f / 255f, 70f / 255f);
        private static readonly Color coolcolorBlue = new Color(0f / 255f, 170f / 255f, 235f / 255f);

        public UIButton CharaButton { get { return charaButton; } }

        public BattlePartyData Bpd { get { return bpd; } }

        /// <summary>
        /// Reports false while ButtonEnable(false) has disabled the button's collider, even if the
        /// cooldown gauge is full.
        /// </summary>
        public bool IsShotGaugeComplete
        {
            get
            {
                if (!CharaButton.GetComponent<BoxCollider>().enabled)
                {
                    return false;
                }

                return followerCooldownGaugeHandler.isComplete;
            }
        }

        /// <summary>
        /// Subscribes before the gauges are initialised, and both gauges start with their button
        /// handlers removed and the effect hidden.
        /// </summary>
        public void Init(int iconNumber = 0)
        {
            iconNo = iconNumber;
            spriteElementIcon.gameObject.SetActive(false);

            followerCooldownGaugeHandler.Complete += OnCoolDownGaugeComplete;
            bossSkillGaugeHandler.Complete += OnSkillGaugeComplete;

            InitCooldownGauge();
            InitSkillGauge();
        }

        /// <summary>
        /// Besides the texture and colors, the character's SkillPoint becomes the skill gauge's
        /// maximum.
        /// </summary>
        public void SetChara(BattlePartyData bpd)
        {
            this.bpd = bpd;

            SetCharaTexture(bpd.CharaId);
            SetCharaColor(bpd.Element);


            bossSkillGaugeHandler.maxValueSkillGauge = bpd.SkillPoint;
        }

        public void SetCharaEmpty()
        {
            missionBattleButtonCharaHandler.SetCharaEmpty();
            followerCooldownGaugeHandler.SetEmpty();
        }

        void SetCharaTexture(int charaId)
        {
            missionBattleButtonCharaHandler.SetCharaTexture(charaId);
        }

        /// <summary>
        /// Element.GetElement maps the number to RED, GREEN or BLUE and picks both palettes plus
        /// the name passed to the skill gauge; any other element leaves both colors black with the
        /// name "red".
        /// </summary>
        public void SetCharaColor(int element)
        {
            Element.ELEMENT ele = Element.GetElement(element);
            Color color = Color.black;
            Color coolcolor = Color.black;
            string ColorName = "red";

            switch (ele)
            {
                case Element.ELEMENT.RED:
                    color = colorRed;
                    coolcolor = coolcolorRed;
                    ColorName = "red";
                    break;
                case Element.ELEMENT.GREEN:
                    color = colorGreen;
                    coolcolor = coolcolorGreen;
                    ColorName = "green";
                    break;
                case Element.ELEMENT.BLUE:
                    color = colorBlue;
                    coolcolor = coolcolorBlue;
                    ColorName = "blue";
                    break;
            }

            followerCooldownGaugeHandler.SetColor(coolcolor);
            bossSkillGaugeHandler.SetColor(coolcolor, color, ColorName);
        }

        /// <summary>
        /// flg shows or hides the cooldown visual and adds or removes callback as the button's tap
        /// handler; charaIconEffect follows isComplete separately, so callers can hide it even when
        /// activating.
        /// </summary>
        void SetCharaIconActive(bool flg, EventDelegate.Callback callback, bool isComplete = true)
        {
            missionBattleButtonCharaHandler.SetCoolDownGaugeActive(flg);
            charaIconEffect.SetActive(isComplete);

            if (flg)
            {
                missionBattleButtonCharaHandler.RegisterEvent(callback);
            }
            else
            {
                missionBattleButtonCharaHandler.RemoveEvent(callback);
            }
        }

        /// <summary>
        /// The same callback is registered for both press and release, so OnFlickSkill runs at the
        /// start and at the end of a touch.
        /// </summary>
        void SetCharaIconSkillActive(bool flg, EventDelegate.Callback callback, bool isChange = true)
        {
            missionBattleButtonCharaHandler.SetSkillGaugeActive(flg, isChange);

            if (flg)
            {
                missionBattleButtonCharaHandler.RegisterPressEvent(callback);
                missionBattleButtonCharaHandler.RegisterReleaseEvent(callback);
            }
            else
            {
                missionBattleButtonCharaHandler.RemoveOnPressEvent(callback);
                missionBattleButtonCharaHandler.RemoveOnReleaseEvent(callback);
            }
        }

        /// <summary>
        /// Tap handler; ignored during auto play, where ExecutePlayerAttack can be called directly
        /// instead.
        /// </summary>
        public void OnPlayerAttack()
        {
            if (MissionAutoManager.IsAutoPlay)
            {
                return;
            }

            ExecutePlayerAttack();
        }

        public void ExecutePlayerAttack()
        {
            if (bpd == null)
            {
                return;
            }

            // Constructing the attack object is the whole action; the instance is not kept.
            var pa = new PlayerAttack(bpd, this, iconNo);
        }

        void OnRushAttack()
        {
            if (bpd == null)
            {
                return;
            }

            var pa = new PlayerRushAttack(bpd, this, iconNo);
        }

        void OnBurstRushAttack()
        {
            if (bpd == null)
            {
                return;
            }

            var pa = new PlayerBurstRushAttack(bpd, this, iconNo);
        }

        /// <summary>
        /// Replaces the tap attack with a drag-over rush attack; RemoveRushEvent undoes exactly
        /// this swap, so the calls should be paired.
        /// </summary>
        public void RegisterRushEvent()
        {
            missionBattleButtonCharaHandler.RegisterDragOverEvent(OnRushAttack);
            missionBattleButtonCharaHandler.RemoveEvent(OnPlayerAttack);
        }

        public void RemoveRushEvent()
        {
            missionBattleButtonCharaHandler.RemoveOnDragOverEvent(OnRushAttack);
            missionBattleButtonCharaHandler.RegisterEvent(OnPlayerAttack);
        }

        /// <summary>
        /// Same swap as RegisterRushEvent but with the burst rush attack; pair with
        /// RemoveBurstRushEvent.
        /// </summary>
        public void RegisterBurstRushEvent()
        {
            missionBattleButtonCharaHandler.RegisterDragOverEvent(OnBurstRushAttack);
            missionBattleButtonCharaHandler.RemoveEvent(OnPlayerAttack);
        }

        public void RemoveBurstRushEvent()
        {
            missionBattleButtonCharaHandler.RemoveOnDragOverEvent(OnBurstRushAttack);
            missionBattleButtonCharaHandler.RegisterEvent(OnPlayerAttack);
        }

        /// <summary>
        /// The tap attack is armed only if the enemy manager exists and allows attacks; otherwise
        /// the full gauge stays unarmed until SwitchCooldownGaugeCharaIconActive is called.
        /// </summary>
        void OnCoolDownGaugeComplete()
        {
            if (BaseSingleton<MissionBattle.Follower.FollowerEnemyManager>.Instance &&
            BaseSingleton<MissionBattle.Follower.FollowerEnemyManager>.Instance.IsEnableAttack)
            {
                SetCharaIconActive(true, OnPlayerAttack);
            }
        }

        /// <summary>
        /// Removes the tap handler and hides the effect before the gauge itself is initialised, so
        /// a full gauge from earlier leaves no live button.
        /// </summary>
        public void InitCooldownGauge()
        {
            SetCharaIconActive(false, OnPlayerAttack, false);
            followerCooldownGaugeHandler.Init();
        }

        public void ResetCooldownGauge()
        {
            SetCharaIconActive(false, OnPlayerAttack, false);
            followerCooldownGaugeHandler.Reset();
        }

        public void BeginCooldownGauge()
        {
            followerCooldownGaugeHandler.Begin();
        }

        /// <summary>
        /// Disarms the tap first; the gauge's own Complete event is what re-arms it through
        /// OnCoolDownGaugeComplete.
        /// </summary>
        public void SetFullCooldownGauge()
        {
            SetCharaIconActive(false, OnPlayerAttack, false);
            followerCooldownGaugeHandler.SetFull();
        }

        /// <summary>
        /// Does nothing until the cooldown gauge is complete; after that it arms or disarms the
        /// tap, and the effect stays shown in both cases.
        /// </summary>
        public void SwitchCooldownGaugeCharaIconActive(bool active)
        {
            if (!followerCooldownGaugeHandler.isComplete)
            {
                return;
            }

            SetCharaIconActive(active, OnPlayerAttack, followerCooldownGaugeHandler.isComplete);
        }

        public void SetCompatible(Element.ELEMENT targetElement)
        {
            if (bpd == null)
            {
                return;
            }

            Element.ELEMENT playerElement = Element.GetElement(bpd.Element);
            // GetCoef returns one of the three given labels, so the sprite becomes e.g.
            // "icon_element_good", while "none" hides the icon.
            var substance = (Element.GetCoef(playerElement, targetElement, "bad", "good", "none"));
            spriteElementIcon.gameObject.SetActive(!substance.ToString().Equals("none"));
            spriteElementIcon.spriteName = "icon_element_" + substance.ToString();
        }

        // スキル
        void OnPressSkill()
        {
            if (bpd == null)
            {
                return;
            }

            //スキル選択中はマーカーを停止
            BossTouchManager.Instance.IsMarkerPause = true;

            BossPart.Player.PlayerSkillDesc psd = new BossPart.Player.PlayerSkillDesc();
            psd.execute(bpd);
        }

        // リリースの存在で、ダブルタップ・スワイプ・フリックのように判定
        void Update()
        {
            // ボス戦以外は何もしない
            if (!BaseSingleton<MissionBattleManager>.Instance.IsBoss)
            {
                return;
            }

            if (bpd == null)
            {
                return;
            }

            if ((Input.touchCount <= 0) && (!Input.GetMouseButton(0)) && (isReleaseWait == true))
            {
                // While another state holds the shared flag, isReleaseWait stays true, and the
                // check repeats on later frames.
                if (BossHudManager.Instance.ExclusiveSkill != BossHudManager.EXCLUSIVE_TYPE.CHECK)
                {
                    return;
                }

                isReleaseWait = false;
                swipeGuideEffect.SetTrigger("Finish");

                // Markers stay paused while the skill confirm window is open.
                if (!BossHudManager.Instance.IsOpenSkillConfirmWindow())
                {
                    BossTouchManager.Instance.IsMarkerPause = false;
                }

                // Deltas are the press point minus the last point, so both are negative only when
                // the finger ended up and to the right. For example, a press at (100,100) and an
                // end at (160,130) give (-60,-30), and the skill fires. An end at (160,90) gives
                // fY = 10, and the swipe is cancelled.
                float fX = m_vTouchPos.x - vPos.x;
                float fY = m_vTouchPos.y - vPos.y;
                // Cleared before deciding, so the next press can start a new swipe whatever the
                // outcome.
                m_vTouchPos = Vector2.zero;

                //　タッチされた座標の差を求める
                if (!WorldTimeManager.Instance.IsStop && (fX < 0) && (fY < 0) && !BossHudManager.Instance.IsOpenSkillConfirmWindow() && BossHudManager.Instance.CheckSkillReset(bpd))
                {
                    // WAIT keeps other icons from starting a swipe while the skill runs.
                    BossHudManager.Instance.ExclusiveSkill = BossHudManager.EXCLUSIVE_TYPE.WAIT;
                    ExecuteSkill();
                }
                else
                {
                    // A failed swipe frees the shared state and sends the guide animation back to
                    // its initial state.
                    BossHudManager.Instance.ExclusiveSkill = BossHudManager.EXCLUSIVE_TYPE.NONE;

                    swipeGuideEffect.ResetTrigger("Start");
                    swipeGuideEffect.SetTrigger("Init");
                }
            }
        }

        /// <summary>
        /// Press and release handler in boss battles; only the first call with no pending press
        /// starts a swipe, and later calls just refresh vPos.
        /// </summary>
        void OnFlickSkill()
        {
            if (MissionAutoManager.IsAutoPlay)
            {
                return;
            }

            if (bpd == null)
            {
                return;
            }

            vPos = UICamera.lastTouchPosition;

            if (Input.touchCount > 0 || Input.GetMouseButtonDown(0))
            {
                if (m_vTouchPos == Vector2.zero)
                {
                    // A new swipe needs the shared state to be NONE, so no other icon is
                    // mid-swipe, and needs CheckSkillReset to accept this member.
                    if ((BossHudManager.Instance.ExclusiveSkill != BossHudManager.EXCLUSIVE_TYPE.NONE) || (!BossHudManager.Instance.CheckSkillReset(bpd)))
                    {
                        return;
                    }

                    //スキル選択中はマーカーを停止
                    BossHudManager.Instance.ExclusiveSkill = BossHudManager.EXCLUSIVE_TYPE.CHECK;

                    isReleaseWait = true;
                    BossTouchManager.Instance.IsMarkerPause = true;
                    m_vTouchPos = vPos;

                    swipeGuideEffect.gameObject.SetActive(true);
                    swipeGuideEffect.SetTrigger("Start");
                    swipeGuideEffect.SetTrigger("Idle");

                    SoundManager.PlaySelectSound();
                }
            }
        }

        /// <summary>
        /// Uses the skill only while the player's ship is alive. A dead ship just resets the guide
        /// animation, and the skill gauge is left unchanged.
        /// </summary>
        void ExecuteSkill()
        {
            if (MissionAutoManager.IsAutoPlay)
            {
                return;
            }


            bool is_dead = BossQuestBattleManager.Instance.player_ship.GetComponent<BossShipControl>().IsDead();

            if (false == is_dead)
            {
                //スキルゲージ消費
                var ps = new BossPart.Player.PlayerSkill();
                ps.execute(bpd);
                swipeGuideEffect.ResetTrigger("Start");
                swipeGuideEffect.SetTrigger("Init");
                // The frame view controller finds this member's icon through its dictionary and
                // calls ResetSkillGauge on it, which disarms the skill handlers.
                var view_controller = BaseSingleton<MissionBattleManager>.Instance.mission_battle_frame_view_controller;
                view_controller.ResetSkillGauge(bpd);
            }
            else
            {
                swipeGuideEffect.ResetTrigger("Start");
                swipeGuideEffect.SetTrigger("Init");
            }
        }

        /// <summary>
        /// Cancels any swipe in progress and sets the shared state to NONE, whichever icon set it.
        /// </summary>
        public void ResetSwipeGuideEffect()
        {
            if (swipeGuideEffect != null)
            {
                swipeGuideEffect.ResetTrigger("Start");
                swipeGuideEffect.SetTrigger("Init");
            }

            isReleaseWait = false;
            m_vTouchPos = Vector2.zero;
            BossHudManager.Instance.ExclusiveSkill = BossHudManager.EXCLUSIVE_TYPE.NONE;
        }

        /// <summary>
        /// A full skill gauge arms the tap-to-describe handler without the effect; in boss battles
        /// the swipe handlers are added too.
        /// </summary>
        void OnSkillGaugeComplete()
        {
            SetCharaIconActive(true, OnPressSkill, false);

            if (BaseSingleton<MissionBattleManager>.Instance.IsBoss)
            {
                SetCharaIconSkillActive(true, OnFlickSkill, true);
            }
        }

        /// <summary>
        /// Undoes the registrations from OnSkillGaugeComplete before initialising the gauge; the
        /// boss check mirrors the one used there.
        /// </summary>
        public void InitSkillGauge()
        {
            SetCharaIconActive(false, OnPressSkill, false);

            if (BaseSingleton<MissionBattleManager>.Instance.IsBoss)
            {
                SetCharaIconSkillActive(false, OnFlickSkill, true);
            }

            bossSkillGaugeHandler.Init();
        }

        public void ResetSkillGauge()
        {
            SetCharaIconActive(false, OnPressSkill, false);

            if (BaseSingleton<MissionBattleManager>.Instance.IsBoss)
            {
                SetCharaIconSkillActive(false, OnFlickSkill, true);
            }

            bossSkillGaugeHandler.Reset();

        }

        /// <summary>
        /// Disarms the skill handlers but leaves the gauge value alone. Outside boss battles it
        /// removes the tap handler. In boss battles it removes the swipe handlers and passes
        /// isChange as false.
        /// </summary>
        public void ResetSkillUIGauge()
        {
            if (!BaseSingleton<MissionBattleManager>.Instance.IsBoss)
            {
                SetCharaIconActive(false, OnPressSkill, false);
            }

            if (BaseSingleton<MissionBattleManager>.Instance.IsBoss)
            {
                SetCharaIconSkillActive(false, OnFlickSkill, !BaseSingleton<MissionBattleManager>.Instance.IsBoss);
            }
        }

        /// <summary>
        /// Ignored for an empty slot; the same holds for AddSkillPoint and SetSkillEnable, so bulk
        /// calls are harmless on unused icons.
        /// </summary>
        public void SetSkillPoint(long point)
        {
            if (bpd == null)
            {
                return;
            }

            bossSkillGaugeHandler.SetSkillPoint(point);
        }

        public void SetSkillDecreaseTime(float time, long basePoint = 0)
        {
            bossSkillGaugeHandler.SetSkillDecreaseTime(time, basePoint);
        }

        public void CancelSkillDecreaseTime()
        {
            bossSkillGaugeHandler.CancelSkillDecreaseTime();
        }

        public void AddSkillPoint(int point)
        {
            if (bpd == null)
            {
                return;
            }

            bossSkillGaugeHandler.AddSkillPoint(point);
        }

        public void SetSkillEnable(bool flg)
        {
            if (bpd == null)
            {
                return;
            }

            bossSkillGaugeHandler.SetSkillEnable(flg);
        }

        public bool IsSkillGaugeComplete()
        {
            return bossSkillGaugeHandler.isComplete;
        }

        /// <summary>
        /// Disabling the collider also makes IsShotGaugeComplete report false.
        /// </summary>
        public void ButtonEnable(bool enableStatus)
        {
            charaButton.enabled = enableStatus;
            charaButton.GetComponent<Collider>().enabled = enableStatus;
        }

        /// <summary>
        /// Tutorial attack: restores the default time, attacks without the auto-play or
        /// bound-member checks, and queues the follow-up task; in the tutorial scene it also resets
        /// the cool gauge.
        /// </summary>
        public void OnPlayerAttackTutorial()
        {
            WorldTimeManager.Instance.SetDefaultTime();
            new PlayerAttack(bpd, this, iconNo);

            new MissionBattle.Follower.PlayerAttackAfter().AddTask();

            if(MissionBattleManager.IsTutorial)
            {
                MissionBattle.Follower.FollowerTutorialScene1.Instance.ResetCoolGauge();
            }
        }
    }
}
