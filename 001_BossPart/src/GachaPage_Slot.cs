/*
 * Plays a slot-machine animation for a gacha result on a row of reels (three by default), then
 * fades the screen out and switches the result view to its detailed page. OnEnable calls Init,
 * which builds one icon per rarity on each reel, picks an animation config from the result,
 * minimum and maximum rarity, and starts its first phase. For each phase, InitReelEffect turns the
 * phase's times into pixel travel budgets for every reel. Update then runs a state machine:
 * UpdateReel moves each reel through its own move states and fires the phase's light triggers, and
 * FinishWait pauses. After that, either a lens flicker leads into the next phase or, after the
 * last phase, the fade runs. The lamps are animated by GachaPage_SlotLight, which this class only
 * starts and stops.
 */
using UnityEngine;

using System.Collections.Generic;

public class GachaPage_Slot : MonoBehaviour
{
    /// <summary>
    /// Per-reel state: the inspector supplies only the parent object and lens sprite, and every
    /// other field is runtime-only and rebuilt by Init and InitReelEffect.
    /// </summary>
    [System.Serializable]
    class ReelData
    {
        public GameObject parentObject;
        public UISprite lensSprite;

        /// <summary>
        /// Zero means no rarity has landed on this reel yet, and InitReelEffect then applies no
        /// rarity shift.
        /// </summary>
        [System.NonSerialized]
        public int targetRare = 0;                              //ターゲット時のレア

        [System.NonSerialized]
        public List<UISprite> iconList = new List<UISprite>();  //リールのアイコン参照

        /// <summary>
        /// Remaining downward travel in pixels for the constant-speed Move state; start bounds add
        /// to it so their upward kick is paid back during Move.
        /// </summary>
        [System.NonSerialized]
        public float spinMoveValue = 0;                         //リールの移動量
        /// <summary>
        /// Remaining travel of the slowing stop motion; when the reel has no end bounds it also
        /// includes the overshoot that StopBackMove later undoes.
        /// </summary>
        [System.NonSerialized]
        public float spinStopMoveValue = 0;                     //停止モーションの移動量

        /// <summary>
        /// Overshoot distance pulled back upward in StopBackMove; it stays 0 when the reel has end
        /// bounds.
        /// </summary>
        [System.NonSerialized]
        public float spinStopBackMoveValue = 0;                 //一番下のストップ状態に戻る時の移動量

        [System.NonSerialized]
        public GachaSlotEasing moveEasing;                      //停止モーション用のイージング

        /// <summary>
        /// Speed multiplier whose use depends on moveState: 1 is full speed in Move, it ramps from
        /// 0 to 1 after each bounce and shrinks during the stop states.
        /// </summary>
        [System.NonSerialized]
        public float spinSpeed = 1f;                      //回転速度
        /// <summary>
        /// Start bounces, consumed front to back; InitReelEffect adds at most one.
        /// </summary>
        [System.NonSerialized]
        public List<BoundInfo> boundList = new List<BoundInfo>();     //バウンドのリストただしバウンドは大抵０個
        /// <summary>
        /// End bounces, each half the height of the one before, consumed front to back after the
        /// stop motion.
        /// </summary>
        [System.NonSerialized]
        public List<BoundInfo> endBoundList = new List<BoundInfo>();  //終了時のバウンド

        [System.NonSerialized]
        public bool isLensEffect = false;                       //目のエフェクト実行中かどうか
        [System.NonSerialized]
        public float lensEffectTime = 0;                        //目のエフェクトの経過時間

        [System.NonSerialized]
        public ReelMoveState moveState;                        //リールの状態
    }

    /// <summary>
    /// Per-reel phases in the order a reel passes through them: the optional Bound/BoundBack kick,
    /// then Move and StopMove, then either StopBackMove or the EndBound/EndBoundBack pairs, and
    /// finally Finish.
    /// </summary>
    enum ReelMoveState
    {
        Bound,          //バウンド中
        BoundBack,      //バウンドから戻ってきた時
        Move,           //移動中
        StopMove,       //移動終了モーション中
        StopBackMove,   //移動終了後の値が小さな移動
        EndBound,       //終了後のバウンド
        EndBoundBack,   //終了後のバウンドから戻ってきたとき
        Finish          //終了
    }

    /// <summary>
    /// Whole-slot phases driven by Update; Finish has no case there, so once it is reached Update
    /// no longer changes anything.
    /// </summary>
    enum UpdateStateType
    {
        UpdateReel,             //リール更新
        UpdateLensEffect,       //レンズ更新
        LensEffectFinishWait,   //レンズ演出終了待ち
        FinishWait,             //終了まち
        Finish,                    //フィニッシュ
        Fadeout,   //演出終了のフェードアウト
    }
    UpdateStateType _updateState;
    UpdateStateType UpdateState
    {
        get { return _updateState; }
        // Every state change restarts stateTime, so each stateTime check measures the time since
        // the current state began.
        set { stateTime = 0; _updateState = value; }
    }

    //スロットの情報
    [SerializeField]
    ReelData[] reelData = new ReelData[3];

    [SerializeField]
    UISprite reelIconPrefab;

    [SerializeField]
    GachaSlotAnimationList animationConfigList;

    [SerializeField]
    GachaPage_SlotLight slotLight;
    [SerializeField]
    UISprite screenFadeoutSprite;

    /// <summary>
    /// The rarity bounds and the drawn rarity are read from GachaManager on every access; they are
    /// protected virtual, so a subclass may override them.
    /// </summary>
    protected virtual int MaxRarity { get { return GachaManager.Instance.GachaResult.GachaResultModel.GachaMaxRarity; } }
    protected virtual int MinRarity { get { return GachaManager.Instance.GachaResult.GachaResultModel.GachaMinRarity; } }
    protected virtual int ResultRarity { get { return GachaManager.Instance.GachaResult.GachaResultModel.ResultRarity; } }
    public int IconHeight { get { return reelIconPrefab.height; } }
    /// <summary>
    /// One full cycle of a reel, one icon per rarity: with IconHeight 100 and MaxRarity 5 it is 500
    /// pixels.
    /// </summary>
    public int ReelHeight { get { return IconHeight * MaxRarity; } }

    /// <summary>
    /// True only when every reel has reached Finish.
    /// </summary>
    bool IsFnishReelSpin
    {
        get
        {
            for (int loop = 0; loop < reelData.Length; loop++)
            {
                if (reelData[loop].moveState != ReelMoveState.Finish)
                {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// True once no reel is still playing its lens flicker.
    /// </summary>
    bool IsFnishLensEffect
    {
        get
        {
            for (int loop = 0; loop < reelData.Length; loop++)
            {
                if (reelData[loop].isLensEffect)
                {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Returns the shared target rarity when at least all but one reel have finished and all the
    /// finished reels agree; otherwise it returns -1. With reels finished on 4 and 4 and a third
    /// still spinning, it gives 4, while reels finished on 4 and 2 give -1.
    /// </summary>
    int ReachRare
    {
        get
        {
            int passedCount = 0;
            int reachRare = -1;
            //レアが同値ならリーチしている。
            for (int loop = 0; loop < reelData.Length; loop++)
            {
                if (reelData[loop].moveState == ReelMoveState.Finish)
                {
                    if (reachRare == -1)
                    {
                        reachRare = reelData[loop].targetRare;
                        passedCount++;
                    }
                    else if (reachRare != reelData[loop].targetRare)
                    {
                        return -1;
                    }
                    else
                    {
                        passedCount++;
                    }
                }
            }
            //リーチリールが全部揃ってない
            if (passedCount < reelData.Length - 1)
            {
                return -1;
            }

            Debug.LogError("ReachRare: " + reachRare);

            return reachRare;
        }

    }

    /// <summary>
    /// Time spent in FinishWait, compared with the phase's nextSpinWait.
    /// </summary>
    private float reelFnishWaitTime;
    private float stateTime;
    /// <summary>
    /// Config chosen in Init; slotAnimationIndex walks its SlotEffectList one phase at a time.
    /// </summary>
    private GachaSlotAnimationConfig slotAnimation;
    private int slotAnimationIndex;
    /// <summary>
    /// Copied from the phase and cleared once the default reach effect fires, so that effect plays
    /// at most once per phase.
    /// </summary>
    private bool useDefaultReachEffect = false;
    /// <summary>
    /// Prepares every reel for one phase: it converts the phase's times into pixel travel, builds
    /// the bound lists and resets the lens and easing state. Setting UpdateState to UpdateReel
    /// restarts stateTime, and clearing the started light effects lets the new phase's lights fire.
    /// With isReposition, the icons are also laid out with the phase's target rarity at the centre.
    /// </summary>
    private void InitReelEffect(GachaSlotAnimationConfig.SlotEffect slot,bool isReposition)
    {
        UpdateState = UpdateStateType.UpdateReel;
        reelFnishWaitTime = 0;

        isStartUpLightEffectList.Clear();

        //レアリーチエフェクトを再生するかどうか
        useDefaultReachEffect = slot.useDefaultReachEffect;

        for (int loop = 0; loop < reelData.Length; loop++)
        {
            //回る時間を０以下にしてくれたら止まる
            if(slot.reelEffect[loop].spinTime <= 0)
            {
                // A reel with no spin time is marked finished at once and keeps its current
                // position.
                reelData[loop].spinMoveValue = 0;
                reelData[loop].spinStopMoveValue = 0;
                reelData[loop].moveState = ReelMoveState.Finish;
            }
            else
            {
                int moveRare = 0;
                // Shifts by the rarity difference from the icon that landed last time; in the
                // first phase targetRare is 0, so no shift applies.
                if (reelData[loop].targetRare != 0)
                {
                    moveRare = (slot.reelEffect[loop].rare - reelData[loop].targetRare);
                }

                // Move runs at ReelSpinSpeed, 3 reel heights per second at speed 1, so spinTime
                // seconds cover spinTime × 3 reel heights; the stop motion covers stopTime reel
                // heights.
                reelData[loop].spinMoveValue = slot.reelEffect[loop].spinTime * ((float)ReelHeight) * 3.0f;
                reelData[loop].spinStopMoveValue = slot.reelEffect[loop].stopTime * ((float)ReelHeight) * 1.0f;
                //ストップ後の移動量を丁度いいとこで止まるように調整
                int odd = ((int)reelData[loop].spinMoveValue + (int)reelData[loop].spinStopMoveValue) % ReelHeight;
                reelData[loop].spinStopMoveValue -= odd;

                // Removing moveRare icons of downward travel moves the reel's final position up by
                // that many icons. Going from rarity 2 to 4 with IconHeight 100, the spin shrinks
                // by 200 and the rarity-4 icon ends at the centre.
                reelData[loop].spinMoveValue -= (int)(moveRare * (float)IconHeight);

                //EndBoundをここで計算
                reelData[loop].endBoundList.Clear();
                float nowMoveValue = 1f;
                // Each end bound is half the height of the previous one and 0.1 s shorter: with
                // spinEndBound 0.1 and ReelHeight 500, three bounds give 50, 25 and 12.5 pixels
                // over 0.5, 0.4 and 0.3 s.
                for (int boundLoop = 0; boundLoop < slot.reelEffect[loop].spinEndBoundCount; boundLoop++)
                {
                    reelData[loop].endBoundList.Add(new BoundInfo(slot.reelEffect[loop].spinEndBound * ReelHeight * nowMoveValue, 0.5f - (boundLoop * 0.1f)));
                    nowMoveValue *= 0.5f;
                }

                reelData[loop].boundList.Clear();
                // A non-zero spinStartBound adds one upward kick of that fraction of a reel height
                // before the reel starts moving.
                if (slot.reelEffect[loop].spinStartBound != 0)
                {
                    reelData[loop].boundList.Add(new BoundInfo(slot.reelEffect[loop].spinStartBound * ReelHeight, 0.5f));
                    reelData[loop].moveState = ReelMoveState.Bound;
                }
                else
                {
                    reelData[loop].moveState = ReelMoveState.Move;
                }
            }

            // Set only after moveRare above, because moveRare needs the previous target.
            reelData[loop].targetRare = slot.reelEffect[loop].rare;
            reelData[loop].isLensEffect = false;
            reelData[loop].lensEffectTime = 0;
            reelData[loop].lensSprite.spriteName = LensEffectSpriteNames[0];
            reelData[loop].lensSprite.gameObject.SetActive(false);
            reelData[loop].spinSpeed = 1;

            reelData[loop].moveEasing = new GachaSlotEasing(GachaSlotEasingType.Reduce);
            reelData[loop].moveEasing.IsEasingTimeEnd = true;
            reelData[loop].moveEasing.IsLoop = false;

            //リールを再配置
            if (isReposition)
            {
                for (int loopIcon = 0; loopIcon < reelData[loop].iconList.Count; loopIcon++)
                {
                    // C# % keeps the sign, so offsets run from -(count-1) to count-1, and the icon
                    // at index rare-1 gets 0 at the centre. With 5 icons and rare 3 the offsets
                    // are -2, -1, 0, 1, 2, and index 0 sits highest.
                    var icon = reelData[loop].iconList[loopIcon];
                    //-3~+2の数値スタートのごり押し計算
                    int moveValue = (int)((loopIcon - (slot.reelEffect[loop].rare - 1)) % reelData[loop].iconList.Count);

                    //少しずれた位置にいる時があるので大丈夫なはず。
                    int odd = (int)(reelData[loop].spinMoveValue + reelData[loop].spinStopMoveValue) % ReelHeight;
                    // The remainder of the total travel is added so the target icon still lands at
                    // the centre once that travel is done. It is taken before the overshoot below
                    // is added.
                    icon.transform.localPosition = new Vector3(0f, -IconHeight * moveValue + odd, 0f);
                }
            }

            // Without end bounds, the reel overshoots by stopBackTime × (one reel plus one icon)
            // and StopBackMove pulls it back up by the same amount, so the landing point does not
            // change.
            if (reelData[loop].endBoundList.Count == 0)
            {
                reelData[loop].spinStopBackMoveValue = (ReelHeight + IconHeight) * slot.reelEffect[loop].stopBackTime;
                reelData[loop].spinStopMoveValue += reelData[loop].spinStopBackMoveValue;
            }

            // The stop easing runs from 0 to the full stop travel over stopTime, and StopMove uses
            // its output as a minimum per-frame step.
            reelData[loop].moveEasing.From = 0f;
            reelData[loop].moveEasing.To = reelData[loop].spinStopMoveValue;
            reelData[loop].moveEasing.EasingTime = slot.reelEffect[loop].stopTime;
            reelData[loop].moveEasing.ReStart();
        }
    }

    /// <summary>
    /// Resets the lights, fade and phase index, selects the animation config and makes sure each
    /// reel has exactly MaxRarity icons. It then starts phase 0 with repositioning.
    /// </summary>
    void Init()
    {
        slotLight.StopFlashLightEffect();
        slotLight.StopMoveLightEffect();
        slotLight.InitMoveLightPosition();

        slotAnimationIndex = 0;

        UpdateState = UpdateStateType.UpdateReel;

        slotAnimation = animationConfigList.GetAnimationConfig(ResultRarity, MinRarity, MaxRarity);

        screenFadeoutSprite.alpha = 0;

        // Icons are kept across plays and destroyed only when their count no longer matches
        // MaxRarity.
        for (int loopReel = 0; loopReel < reelData.Length; loopReel++)
        {
            //レア数が変わった時はリールを再生成
            if (MaxRarity != reelData[loopReel].iconList.Count)
            {
                for (int loop = 0; loop < reelData[loopReel].iconList.Count; loop++)
                {
                    Destroy(reelData[loopReel].iconList[loop].gameObject);
                }
                reelData[loopReel].iconList.Clear();
            }
        }

        for (int loopReel = 0; loopReel < reelData.Length; loopReel++)
        {
            reelData[loopReel].targetRare = 0;
            // Creates only the missing icons, so nothing is added when the count already matches.
            // Icon i shows sprite "rare" + (i+1), so a list index is the rarity minus 1.
            for (int loop = reelData[loopReel].iconList.Count; loop < MaxRarity; loop++)
            {
                var icon = Instantiate(reelIconPrefab);
                icon.transform.SetParent(reelData[loopReel].parentObject.transform);
                icon.transform.localPosition = Vector3.zero;
                icon.transform.localScale = Vector3.one;
                //アイコンの背景を変更

                icon.spriteName = "rare" + (loop + 1);
                reelData[loopReel].iconList.Add(icon);
                reelData[loopReel].targetRare = 0;
            }
        }

        InitReelEffect(slotAnimation.SlotEffectList[0],true);
    }

    /// <summary>
    /// Length of the lens flicker in seconds; StopBackMove also uses this value, 0.2, as its speed
    /// cap.
    /// </summary>
    readonly float LensEffectTime = 0.2f;
    readonly float FlashLightTime = 0.08f;
    readonly float MoveLightTime = 0.05f;
    /// <summary>
    /// Frames of the lens flicker, each shown for a third of LensEffectTime.
    /// </summary>
    readonly string[] LensEffectSpriteNames = new string[] { "gacha_slot_window_effect_01", "icon_light_base", "gacha_slot_window_effect_02" };

    /// <summary>
    /// ReelSpinSpeed is the full-speed travel in reel heights per second for Move and the bounce
    /// ramps; ReelSpinEndSpeed is the multiplier the stop states start from.
    /// </summary>
    readonly float ReelSpinSpeed = 3f;
    readonly float ReelSpinEndSpeed = 1f;
    /// <summary>
    /// Advances one reel's lens flicker by a frame and hides the lens when it ends. The frame index
    /// is elapsed time divided by a third of 0.2 s, so 0.1 s elapsed gives index 1.
    /// </summary>
    void UpdateLensEffect(ReelData reel, GachaSlotAnimationConfig.ReelEffect effect)
    {
        if (!reel.isLensEffect)
        {
            return;
        }
        if (reel.lensEffectTime >= LensEffectTime)
        {
            return;
        }

        //リールの見た目更新はここから
        int index = (int)(reel.lensEffectTime / (LensEffectTime / LensEffectSpriteNames.Length));
        // Keeps the index within the sprite list near the end of the effect.
        if (index >= LensEffectSpriteNames.Length)
        {
            index = LensEffectSpriteNames.Length - 1;
        }
        reel.lensSprite.spriteName = LensEffectSpriteNames[index];

        reel.lensEffectTime += Time.deltaTime;
        //演出終了
        if (reel.lensEffectTime >= LensEffectTime)
        {
            reel.isLensEffect = false;
            reel.lensSprite.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// One bounce: moveValue is its height in pixels, and moveEasing plays it over the given time,
    /// starting at construction.
    /// </summary>
    class BoundInfo
    {
        public BoundInfo(float moveValue, float time)
        {
            this.moveValue = moveValue;
            moveEasing = new GachaSlotEasing(GachaSlotEasingType.Reduce);
            moveEasing.From = 0f;
            moveEasing.To = moveValue;
            moveEasing.IsEasingTimeEnd = true;
            moveEasing.IsLoop = false;
            moveEasing.EasingTime = time;
            moveEasing.ReStart();
        }


        public float moveValue;
        public GachaSlotEasing moveEasing;
    }

    /// <summary>
    /// Advances one reel by a frame. The move state picks a signed distance (positive moves icons
    /// down, negative moves them up) and takes it from the matching budget. The loop at the end
    /// then moves every icon by that distance, with wrap-around.
    /// </summary>
    void UpdateReel(ReelData reel, GachaSlotAnimationConfig.ReelEffect effect)
    {
        //移動状態に応じてぐるぐるして止まる
        float moveValue = 0;
        switch (reel.moveState)
        {
            case ReelMoveState.Bound:
                {
                    // The bounce moves icons up, and the same amount is added back to
                    // spinMoveValue so that Move covers it later.
                    moveValue = -reel.boundList[0].moveEasing.AddTime(Time.deltaTime);
                    if (!reel.boundList[0].moveEasing.IsPlaying)
                    {
                        reel.spinSpeed = 0;
                        reel.moveState = ReelMoveState.BoundBack;
                    }
                    reel.spinMoveValue -= moveValue;
                    break;
                }
            case ReelMoveState.BoundBack:
                {
                    // Speed ramps from 0 to 1 over the bounce's easing time while moving down and
                    // spending the spin budget.
                    reel.spinSpeed += Time.deltaTime / reel.boundList[0].moveEasing.EasingTime;
                    if (reel.spinSpeed >= 1f)
                    {
                        reel.spinSpeed = 1f;
                        reel.boundList.RemoveAt(0);

                        if (reel.boundList.Count <= 0)
                        {
                            reel.moveState = ReelMoveState.Move;
                        }
                        else
                        {
                            reel.moveState = ReelMoveState.Bound;
                        }
                    }
                    moveValue = ReelHeight * ReelSpinSpeed * reel.spinSpeed * Time.deltaTime;
                    reel.spinMoveValue -= moveValue;
                    break;
                }
            case ReelMoveState.EndBound:
                {
                    // End bounces move up without touching any budget; EndBoundBack then brings
                    // the reel back down.
                    moveValue = -reel.endBoundList[0].moveEasing.AddTime(Time.deltaTime);
                    //終了
                    if (!reel.endBoundList[0].moveEasing.IsPlaying)
                    {
                        reel.spinSpeed = 0;
                        reel.moveState = ReelMoveState.EndBoundBack;
                    }
                    break;
                }
            case ReelMoveState.EndBoundBack:
                {
                    reel.spinSpeed += Time.deltaTime / reel.endBoundList[0].moveEasing.EasingTime;
                    if (reel.spinSpeed > 1f)
                    {
                        reel.spinSpeed = 1f;
                    }
                    moveValue = ReelHeight * ReelSpinSpeed * reel.spinSpeed * Time.deltaTime;
                    // The return stops after exactly the bound's moveValue pixels, and the next
                    // end bound or Finish follows.
                    if (moveValue > reel.endBoundList[0].moveValue)
                    {
                        moveValue = reel.endBoundList[0].moveValue;
                        reel.endBoundList[0].moveValue = 0;
                        reel.spinSpeed = ReelSpinEndSpeed;
                        //もう値がない = 終了させないと止まりくそになる。
                        reel.endBoundList.RemoveAt(0);
                        if (reel.endBoundList.Count <= 0)
                        {
                            reel.moveState = ReelMoveState.Finish;
                        }
                        else
                        {
                            reel.moveState = ReelMoveState.EndBound;
                        }
                    }
                    else
                    {
                        reel.endBoundList[0].moveValue -= moveValue;
                    }
                    break;
                }

            case ReelMoveState.Move:
                {
                    // At speed 1 and 60 fps with ReelHeight 500, this is 500 × 3 / 60 = 25 pixels
                    // per frame; the last step is clamped to the budget left.
                    moveValue = ReelHeight * ReelSpinSpeed * reel.spinSpeed * Time.deltaTime;
                    if (moveValue >= reel.spinMoveValue)
                    {
                        reel.spinSpeed = ReelSpinEndSpeed;
                        moveValue = reel.spinMoveValue;
                        reel.spinMoveValue = 0;
                        reel.moveState = ReelMoveState.StopMove;
                    }
                    else
                    {
                        reel.spinMoveValue -= moveValue;
                    }
                    break;
                }
            case ReelMoveState.StopMove:
                {
                    // The step is the larger of a speed that shrinks 5% per frame and the easing
                    // output. The final step is clamped to the travel left, also when the easing
                    // ends first.
                    moveValue = ReelHeight * ReelSpinEndSpeed * reel.spinSpeed * Time.deltaTime;
                    //徐々に遅くなっていく
                    reel.spinSpeed *= 0.95f;
                    //徐々に進む速度が遅くなるイージング進行度。
                    float endMoveValue = reel.moveEasing.AddTime(Time.deltaTime);
                    if (moveValue < endMoveValue)
                    {
                        moveValue = endMoveValue;
                    }
                    if (moveValue >= reel.spinStopMoveValue
                        || !reel.moveEasing.IsPlaying)
                    {
                        moveValue = reel.spinStopMoveValue;
                        reel.spinStopMoveValue = 0;

                        // End bounds take priority; the overshoot pull-back only exists when there
                        // are none.
                        if(reel.endBoundList.Count > 0)
                        {
                            SoundManager.PlaySound("se_0006", true);
                            reel.moveState = ReelMoveState.EndBound;
                        }
                        else
                        {
                            if (reel.spinStopBackMoveValue != 0)
                            {
                                reel.moveState = ReelMoveState.StopBackMove;
                            }
                            else
                            {
                                SoundManager.PlaySound("se_0007", true);
                                reel.moveState = ReelMoveState.Finish;
                            }
                        }

                    }
                    else
                    {
                        reel.spinStopMoveValue -= moveValue;
                    }
                    break;
                }
            case ReelMoveState.StopBackMove:
                {
                    // While more than one icon of pull-back remains, the speed grows by 0.005, or
                    // by 1% once above 0.1, up to 0.2. Within the last icon height it shrinks 1%
                    // per frame, but not below 0.1.
                    if (reel.spinStopBackMoveValue > IconHeight)
                    {
                        if (reel.spinSpeed < 0.1f)
                        {
                            reel.spinSpeed += 0.005f;
                        }
                        else
                        {
                            reel.spinSpeed *= 1.01f;
                        }
                        //戻し速度上限
                        if (reel.spinSpeed > LensEffectTime)
                        {
                            reel.spinSpeed = LensEffectTime;
                        }
                    }
                    else
                    {
                        reel.spinSpeed *= 0.99f;
                        //戻し速度下限
                        if (reel.spinSpeed < 0.1f)
                        {
                            reel.spinSpeed = 0.1f;
                        }
                    }

                    // This state moves at ReelHeight × spinSpeed per second without ReelSpinSpeed,
                    // and the distance is negated so icons move up.
                    moveValue = ReelHeight * reel.spinSpeed * Time.deltaTime;
                    if (moveValue >= reel.spinStopBackMoveValue)
                    {
                        moveValue = reel.spinStopBackMoveValue;
                        reel.spinStopBackMoveValue = 0;
                        reel.moveState = ReelMoveState.Finish;
                    }
                    else
                    {
                        reel.spinStopBackMoveValue -= moveValue;
                    }
                    moveValue = -moveValue;
                    break;
                }
        }

        // Icons wrap to stay within half a reel height of the centre, at most one wrap per frame,
        // so a step must stay under one ReelHeight. With IconHeight 100 and MaxRarity 5, an icon
        // moving down past -250 jumps up by 500.
        for (int loop = 0; loop < reel.iconList.Count; loop++)
        {
            var icon = reel.iconList[loop];
            var pos = icon.transform.localPosition;
            pos.y -= moveValue;
            if (moveValue > 0)
            {
                if (pos.y <= -IconHeight * (MaxRarity / 2f))
                {
                    pos.y += ReelHeight;
                }
            }
            else if (moveValue < 0)
            {
                if (pos.y >= IconHeight * (MaxRarity / 2f))
                {
                    pos.y -= ReelHeight;
                }
            }

            icon.transform.localPosition = pos;
        }
    }

    /// <summary>
    /// Plays the reach sound and lights groups 0 and 1 of both flash and move lights. With
    /// isLightYellow it uses yellow/white flashes and yellow moving lights; otherwise it uses
    /// blue/green flashes and red moving lights.
    /// </summary>
    void PlayDefaultReachEffect()
    {
        SoundManager.PlaySound("se_0016", true);

        GachaSlotLightColorType colorType = GachaSlotLightColorType.light_red;
        if (slotAnimation.SlotEffectList[slotAnimationIndex].isLightYellow)
        {
            colorType = GachaSlotLightColorType.light_yellow;
            slotLight.PlayFlashLightEffect(0, FlashLightTime, new GachaSlotLightColorType[] { GachaSlotLightColorType.light_yellow, GachaSlotLightColorType.light_white });
            slotLight.PlayFlashLightEffect(1, FlashLightTime, new GachaSlotLightColorType[] { GachaSlotLightColorType.light_white, GachaSlotLightColorType.light_yellow });
            slotLight.PlayMoveLightEffect(0, MoveLightTime, new GachaSlotLightColorType[] { colorType });
            slotLight.PlayMoveLightEffect(1, MoveLightTime, new GachaSlotLightColorType[] { colorType });
        }
        else
        {
            slotLight.PlayFlashLightEffect(0, FlashLightTime, new GachaSlotLightColorType[] { GachaSlotLightColorType.light_blue, GachaSlotLightColorType.light_green });
            slotLight.PlayFlashLightEffect(1, FlashLightTime, new GachaSlotLightColorType[] { GachaSlotLightColorType.light_green, GachaSlotLightColorType.light_blue });
            slotLight.PlayMoveLightEffect(0, MoveLightTime, new GachaSlotLightColorType[] { colorType });
            slotLight.PlayMoveLightEffect(1, MoveLightTime, new GachaSlotLightColorType[] { colorType });
        }
    }

    //エフェクトが始まった時はtrueが返ってくる
    bool UpdateLightEffect(GachaSlotAnimationConfig.LightEffect effect)
    {
        // Each light effect of a phase starts at most once; the started list is cleared by
        // InitReelEffect.
        if (isStartUpLightEffectList.Contains(effect))
        {
            return false;
        }
        bool isPlayNow = false;
        // Time compares stateTime, the time since this UpdateReel phase began, and ReelStop waits
        // for the given reel to finish. An inactive effect stops all lights instead of starting
        // any.
        switch (effect.trigger)
        {
            case GachaSlotAnimationTrigger.Time:
                {
                    isPlayNow = stateTime >= effect.startUpTime;
                    break;
                }
            case GachaSlotAnimationTrigger.ReelStop:
                {
                    isPlayNow = reelData[effect.triggerReelIndex].moveState == ReelMoveState.Finish;
                    break;
                }
            default:
                {
                    break;
                }
        }
        if (isPlayNow)
        {
            isStartUpLightEffectList.Add(effect);
            if (!effect.active)
            {
                slotLight.StopMoveLightEffect();
                slotLight.StopFlashLightEffect();
            }
            else
            {
                switch (effect.lightType)
                {
                    case GachaSlotLightType.Flash:
                        {
                            slotLight.PlayFlashLightEffect(effect.groupIndex, effect.interval, effect.lightColorList.ToArray());
                            break;
                        }
                    case GachaSlotLightType.Move:
                        {
                            slotLight.PlayMoveLightEffect(effect.groupIndex, effect.interval, effect.lightColorList.ToArray());
                            break;
                        }
                }
            }
            return true;
        }
        return false;
    }
    /// <summary>
    /// Light effects already started in the current phase.
    /// </summary>
    List<GachaSlotAnimationConfig.LightEffect> isStartUpLightEffectList = new List<GachaSlotAnimationConfig.LightEffect>();
    
    /// <summary>
    /// Every enable restarts the slot from phase 0.
    /// </summary>
    void OnEnable()
    {
        SoundManager.PlaySound("se_0016", true);
        Init();
    }

    void Update()
    {
        stateTime += Time.deltaTime;

        // Null only once the index passes the last phase, which only happens on the way into
        // Fadeout, and Fadeout does not read it.
        GachaSlotAnimationConfig.SlotEffect slotAnimationInfo = null;
        if(slotAnimation.SlotEffectList.Count > slotAnimationIndex)
        {
            slotAnimationInfo = slotAnimation.SlotEffectList[slotAnimationIndex];
        }
        switch (UpdateState)
        {
            case UpdateStateType.UpdateReel:
                {
                    for (int loop = 0; loop < reelData.Length; loop++)
                    {
                        UpdateReel(reelData[loop], slotAnimationInfo.reelEffect[loop]);
                    }

                    for (int loop = 0; loop < slotAnimationInfo.lightEffectList.Count; loop++)
                    {
                        UpdateLightEffect(slotAnimationInfo.lightEffectList[loop]);
                    }

                    // The default reach effect fires once, when the phase's trigger reel finishes.
                    if (useDefaultReachEffect
                        && reelData[slotAnimationInfo.useDefaultReachEffectTriggerReelIndex].moveState == ReelMoveState.Finish)
                    {
                        useDefaultReachEffect = false;
                        PlayDefaultReachEffect();
                    }

                    // Checked after this frame's reel and light updates, so a light triggered by
                    // the last reel stopping still fires. Time-triggered lights that have not
                    // fired by then are skipped.
                    if (IsFnishReelSpin)
                    {
                        UpdateState = UpdateStateType.FinishWait;
                    }
                    break;
                }
            case UpdateStateType.UpdateLensEffect:
                {
                    for (int loop = 0; loop < reelData.Length; loop++)
                    {
                        UpdateLensEffect(reelData[loop], slotAnimationInfo.reelEffect[loop]);
                    }
                    if (IsFnishLensEffect)
                    {
                        UpdateState = UpdateStateType.LensEffectFinishWait;
                    }
                    break;
                }

            // After a 0.5 s pause following the flicker, the next phase starts from where the
            // reels stopped, without repositioning.
            case UpdateStateType.LensEffectFinishWait:
                {
                    //演出の少し間をあける。
                    if (stateTime >= 0.5f)
                    {
                        InitReelEffect(slotAnimation.SlotEffectList[slotAnimationIndex], false);
                    }
                    break;
                }
            case UpdateStateType.FinishWait:
                {
                    reelFnishWaitTime += Time.deltaTime;
                    // After nextSpinWait seconds the index moves to the next phase.
                    // slotAnimationInfo still holds the phase that just ended, so its
                    // useLensEffect flags choose which reels flicker.
                    if (slotAnimationInfo.nextSpinWait <= reelFnishWaitTime)
                    {
                        slotAnimationIndex++;
                        //終了
                        if (slotAnimation.SlotEffectList.Count <= slotAnimationIndex)
                        {
                            SoundManager.PlaySound("se_0017", true);
                            UpdateState = UpdateStateType.Fadeout;
                        }
                        else
                        {
                            for (int loop = 0; loop < reelData.Length; loop++)
                            {
                                reelData[loop].isLensEffect = slotAnimationInfo.reelEffect[loop].useLensEffect;
                                reelData[loop].lensSprite.gameObject.SetActive(reelData[loop].isLensEffect);
                            }
                            UpdateState = UpdateStateType.UpdateLensEffect;
                        }
                    }
                    break;
                }
            case UpdateStateType.Fadeout:
                {
                    // Alpha rises linearly to 1 during the first second. At 2 s the state becomes
                    // Finish and OnFinished runs, once, since Finish has no case.
                    var fadeOut = stateTime;
                    if (fadeOut > 1f)
                    {
                        fadeOut = 1f;
                    }
                    screenFadeoutSprite.alpha = fadeOut;
                    if (stateTime >= 2f)
                    {
                        UpdateState = UpdateStateType.Finish;
                        OnFinished();
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// End action, overridable; by default it switches the gacha result to its detailed page.
    /// </summary>
    protected virtual void OnFinished()
    {
        GachaManager.Instance.GachaResult.ChangePage(GachaResultPageType.Detailed);
    }

    /// <summary>
    /// Calls the end action directly without changing the slot's state.
    /// </summary>
    public void OnSkip()
    {
        OnFinished();
    }
}
