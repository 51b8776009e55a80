/*
 * Shows the awakening-skill countdown and effect for two guilds, with index 0 for the own guild
 * and 1 for the rival. GvGAwakeSkillWindow keeps one AwakeSkillInfo, one AwakeSkillState (gauge
 * bar plus countdown cutin) and one AwakeSkillCutin per side, all created in Awake. Server results
 * go through SetAwakeSkillResult into SetInfo and GetInfo, which read master data, parse the
 * execute date and pick a starting state with GetState. Each frame Update turns remainTime into
 * seconds left against SystemTimer.NOW corrected by diffTime and advances the state machine in
 * SetAwakeDisplay. ExecAwakeSkill plays the execute cutin, and a coroutine then moves the side to
 * EFFECT_INIT or END unless a newer result has replaced it. diffTime is only meaningful once
 * SetAccessTime has been called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GvG
{
    // STATE
    public class AwakeSkillState
    {
        // GameObject
        public GameObject goStateMain = null;
        /// <summary>
        /// Its fillAmount shows the fraction of the current phase still left; SetTimeGage drains it
        /// and Init and Effect refill it to 1.
        /// </summary>
        public UISprite sprMeter = null;
        public UILabel lblState = null;

        // cutin
        public GameObject goCutinMain = null;
        /// <summary>
        /// Driven only through the three parameter names below: one bool that loops the activation
        /// cutin and two triggers.
        /// </summary>
        public Animator animCutin = null;
        public UILabel lblSkillName = null;
        public UILabel lblRestTime = null;
        public UILabel lblStatus = null;
        public UISprite sprStatusCol = null;

        // param
        int own;
        /// <summary>
        /// Skill name and level kept from Init, so Effect can show the same caption later.
        /// </summary>
        string cutinText;

        /// <summary>
        /// Animator parameter names: strCutinNormal is a bool, while the other two are fired as
        /// triggers.
        /// </summary>
        readonly string strCutinNormal = "awakeningSkillActive";
        readonly string strCutinInterval = "countdownStart";
        readonly string strCutinCountDown = "countdownEnd";

        /// <summary>
        /// _own must be 0 or 1, because it indexes ownName and picks the own or rival status
        /// subtree under Anchor Top.
        /// </summary>
        public AwakeSkillState(int _own)
        {
            own = _own;

            // The order matches the own index: 0 is the own guild and 1 is the rival.
            string[] ownName = { "OwnGuildStatus", "RivalGuildStatus" };

            GameObject anchorTop = GameObject.Find(UIManager.UIFRAME_PATH + "MainPanel/" + "Anchor Top");

            // state
            goStateMain = anchorTop.transform.FindChild(ownName[own] + "/AwakeningSkill_Time").gameObject;
            sprMeter = goStateMain.transform.FindChild("Gauge_RestTime").GetComponent<UISprite>();
            lblState = goStateMain.transform.FindChild("Label_Caption").GetComponent<UILabel>();
            // cutin
            goCutinMain = anchorTop.transform.FindChild(ownName[own] + "/AwakeningSkill_Countdown").gameObject;
            animCutin = goCutinMain.GetComponent<Animator>();
            lblSkillName = goCutinMain.transform.FindChild("Animation/Label_SkillName").GetComponent<UILabel>();
            lblRestTime = goCutinMain.transform.FindChild("Animation/Label_RestTIme").GetComponent<UILabel>();
            lblStatus = goCutinMain.transform.FindChild("Animation/Label_Status").GetComponent<UILabel>();
            sprStatusCol = goCutinMain.transform.FindChild("Animation/Label_Status/Background").GetComponent<UISprite>();

            // タイマー音
            AudioSource auFadeIn = goCutinMain.transform.Find("Animation/Sound/SE_FadeIn").GetComponent<AudioSource>();
            // Clips are loaded by sound id into the fade-in and countdown audio sources inside the
            // cutin hierarchy.
            auFadeIn.clip = SoundManager.GetSoundClip("se_2121");
            AudioSource auTimerIn = goCutinMain.transform.Find("Animation/Sound/SE_CountDown").GetComponent<AudioSource>();
            auTimerIn.clip = SoundManager.GetSoundClip("se_1039");

            // Both objects start hidden with the loop bool cleared, so nothing shows until Init or
            // Effect.
            Fin();
        }

        // 待機カットイン
        public void Init(string _skillName, int _skillLV)
        {
            // For example, a skill named X at level 3 gives "X LV3".
            cutinText = _skillName + " LV" + _skillLV;

            goStateMain.SetActive(true);
            goCutinMain.SetActive(true);

            // The own guild gets blue gauge and label sprites and the rival gets red; Effect later
            // swaps both to yellow.
            string strSpriteTime = own == 0 ? "AwakeningSkill_GaugeBlue" : "AwakeningSkill_GaugeRed";
            sprMeter.spriteName = strSpriteTime;
            Color col = own == 0 ? ColorDefine.AwakeMeterOwn : ColorDefine.AwakeMeterRival;
            lblState.color = col;
            lblState.text = "秘奥義準備中";
            lblStatus.text = "秘奥義準備中";
            string strStatusSprite = own == 0 ? "AwakeningSkill_CountdownLabel_Blue" : "AwakeningSkill_CountdownLabel_Red";
            sprStatusCol.spriteName = strStatusSprite;

            // The gauge starts full and SetTimeGage drains it as the countdown runs.
            sprMeter.fillAmount = 1.0f;
            // カットイン
            animCutin.SetBool(strCutinNormal, false);
            animCutin.SetTrigger(strCutinInterval);
            // カットイン
            lblSkillName.text = cutinText;
        }
        // クールダウンメーターの更新
        public void SetTimeGage(float val)
        {
            // Clamps the fraction to 0..1. For example, 1.3 becomes 1 and -0.2 becomes 0, since
            // time can dip below zero within a frame.
            if (val > 1.0f) val = 1.0f;
            if (val < 0.0f) val = 0.0f;
            sprMeter.fillAmount = val;
        }
        // クールダウンの残り時間を更新(小数点切り捨て)
        public void SetTimeText(float time)
        {
            // Adds one before truncating, so 4.2 s shows "5", 0.5 s shows "1", exactly 3.0 s shows
            // "4", and anything from -1 to 0 shows "0".
            lblRestTime.text = ((int)(time + 1.0f)).ToString();
        }
        // カウントダウンカットイン開始
        public void Alerm()
        {
            // Called once per countdown by SetAwakeDisplay when fewer than 5 seconds remain.
            animCutin.SetTrigger(strCutinCountDown);
        }

        // 発動カットイン
        public void Effect()
        {
            // Both objects are shown again because Fin hid them when the countdown reached zero.
            goStateMain.SetActive(true);
            goCutinMain.SetActive(true);
            // カットインループ
            animCutin.SetBool(strCutinNormal, true);
            //cooldown
            sprMeter.fillAmount = 1.0f;
            sprMeter.spriteName = "AwakeningSkill_GaugeYellow";
            lblState.color = ColorDefine.AwakeMeterNow;
            lblState.text = "秘奥義発動中";
            lblStatus.text = "秘奥義発動中";
            string strStatusSprite = "AwakeningSkill_CountdownLabel_Yellow";
            sprStatusCol.spriteName = strStatusSprite;

            // A placeholder; SetTimeText overwrites it on every frame the side is in EFFECT.
            lblRestTime.text = "00";
            // カットイン
            lblSkillName.text = cutinText;
        }
        // オブジェクト消去
        public void Fin()
        {
            // The loop bool is cleared as well as hiding the objects, so a later Init starts from
            // the non-looping cutin.
            animCutin.SetBool(strCutinNormal, false);

            goStateMain.SetActive(false);
            goCutinMain.SetActive(false);
        }

    }

    public class GvGAwakeSkillWindow : MonoBehaviour
    {
        // 状態
        public enum E_AWAKE
        {
            /// <summary>
            /// Normal flow: INIT, COUNT_DOWN, COUNT_DOWN_SP, WAIT, then (via SkillEffect)
            /// EFFECT_INIT, EFFECT, END and back to NONE. Update skips NONE entirely.
            /// </summary>
            NONE = 0,
            INIT,               // 準備中
            COUNT_DOWN,         // カウントダウン
            COUNT_DOWN_SP,      // SPカウントダウン
            /// <summary>
            /// SetAwakeDisplay has no case for WAIT; the side stays here until the SkillEffect
            /// coroutine moves it on.
            /// </summary>
            WAIT,               // 効果開始時間まで
            EFFECT_INIT,        // 効果準備
            EFFECT,             // 効果中
            END,                // 終了
        }

        // 情報
        public class AwakeSkillInfo
        {
            // 状態
            public E_AWAKE state;
            /// <summary>
            /// Taken from uniqueID in GetInfo; SkillEffect compares it to tell whether this info
            /// was replaced while the cutin played.
            /// </summary>
            public int counter;
            // 時間
            public int executeTime;
            /// <summary>
            /// Effect length in seconds for the skill level. When it is 0 or less, the effect phase
            /// is skipped and the side goes straight to END.
            /// </summary>
            public int effectedTime;
            /// <summary>
            /// Holds the parsed execute date as the countdown target. EFFECT_INIT pushes it forward
            /// by effectedTime so that the same field then marks the end of the effect.
            /// </summary>
            public DateTime remainTime;
            // スキル
            public string skillName;
            public int skillLV;
            // ボス
            public int charID;
            public Texture2D charTex;

            public AwakeSkillInfo()
            {
                // NONE keeps a freshly built info out of Update until GetInfo sets INIT.
                state = E_AWAKE.NONE;
            }
        }

        // 時間差分
        TimeSpan diffTime;

        /// <summary>
        /// Pre-incremented in GetInfo, so the first counter is 1.
        /// </summary>
        int uniqueID = 0;

        // 表示バーパーツ
        AwakeSkillInfo[] awakeSkillInfo= new AwakeSkillInfo[2];
        // バー
        AwakeSkillState[] awakeSkillState = new AwakeSkillState[2];
        // カットインパーツ
        AwakeSkillCutin[] awakeSkillCutin = new AwakeSkillCutin[2];

        /// <summary>
        /// Builds one info, one gauge and one cutin per side. AwakeSkillState looks up the UI
        /// hierarchy, so that hierarchy must already exist here.
        /// </summary>
        void Awake()
        {
            for(int ownIdx=0; ownIdx<2; ++ownIdx)
            {
                awakeSkillInfo[ownIdx] = new AwakeSkillInfo();
                awakeSkillState[ownIdx] = new AwakeSkillState(ownIdx);
                awakeSkillCutin[ownIdx] = new AwakeSkillCutin(ownIdx);
            }
        }

        void Update()
        {
            for (int ownIdx = 0; ownIdx < 2; ++ownIdx)
            {
                if (awakeSkillInfo[ownIdx].state == E_AWAKE.NONE)
                {
                    continue;
                }

                // Seconds left on the server clock. For example, with diffTime 3 s, a local NOW of
                // 12:00:13 stands for 12:00:10; against remainTime 12:00:20 that leaves 10 s.
                TimeSpan time = (awakeSkillInfo[ownIdx].remainTime - (SystemTimer.NOW - diffTime));

                float fTime = (float)time.TotalSeconds;
                SetAwakeDisplay(ownIdx, fTime);
            }
        }

        public void Reset()
        {
            for (int ownIdx = 0; ownIdx < 2; ++ownIdx)
            {
                // END, not NONE, so the next Update hides both UI parts before the side drops to
                // NONE.
                awakeSkillInfo[ownIdx].state = E_AWAKE.END;
            }
        }

        public void SetAwakeSkillResult(AwakeSkillExeResult result)
        {
            // A guild id equal to the own guild's id maps to slot 0; any other id maps to slot 1.
            int ownIdx = (result.guildID == GvGManager.instance.fieldStatus.ownGuildStatus.guildID) ? 0 : 1;

            // The state stays at INIT from GetInfo, so the next Update starts the countdown
            // without checking GetState.
            SetInfo(result.skillID, result.skillLV, result.characterID, ownIdx, result.executeDate);
        }

        public void SetAwakeSkillResult(AwakeingSkillReady result, AwakeingSkillReady effected)
        {
            // When both results are given, only the slot of result's guild is updated; effected is
            // used as the fallback for that same slot.
            if ((result != null) && (effected != null))
            {
                int lastIdx = (result.guildID == GvGManager.instance.fieldStatus.ownGuildStatus.guildID) ? 0 : 1;

                var info = GetInfo(result.skillID, result.skillLV, result.characterID, lastIdx, result.executeDate);
                // result is kept only while its countdown or effect window is still running, which
                // GetState reports as anything but END.
                if ((info != null)&&(GetState(info.remainTime, info.effectedTime) != E_AWAKE.END))
                {
                    awakeSkillInfo[lastIdx] = info;
                    awakeSkillState[lastIdx].Init(info.skillName, info.skillLV);
                    awakeSkillCutin[lastIdx].Init(info.skillName, info.charID, info.charTex);
                    // GetState gives INIT while counting down or EFFECT_INIT if the effect window
                    // is already open. That lets a late result join mid-effect.
                    awakeSkillInfo[lastIdx].state = GetState(info.remainTime, info.effectedTime);
                }
                else
                {
                    // If SetInfo bails out on a missing skill or bad date, the slot keeps its
                    // earlier info and the next line recomputes that info's state.
                    SetInfo(effected.skillID, effected.skillLV, effected.characterID, lastIdx, effected.executeDate);
                    awakeSkillInfo[lastIdx].state = GetState(awakeSkillInfo[lastIdx].remainTime, awakeSkillInfo[lastIdx].effectedTime);
                }
            }
            else
            {
                if(result != null)
                {
                    int lastIdx = (result.guildID == GvGManager.instance.fieldStatus.ownGuildStatus.guildID) ? 0 : 1;
                    SetInfo(result.skillID, result.skillLV, result.characterID, lastIdx, result.executeDate);
                    awakeSkillInfo[lastIdx].state = GetState(awakeSkillInfo[lastIdx].remainTime, awakeSkillInfo[lastIdx].effectedTime);
                }
                // With only one result present, each is applied to the slot of its own guild.
                if(effected != null)
                {
                    int effectIdx = (effected.guildID == GvGManager.instance.fieldStatus.ownGuildStatus.guildID) ? 0 : 1;
                    SetInfo(effected.skillID, effected.skillLV, effected.characterID, effectIdx, effected.executeDate);
                    awakeSkillInfo[effectIdx].state = GetState(awakeSkillInfo[effectIdx].remainTime, awakeSkillInfo[effectIdx].effectedTime);
                }
            }
        }

        // スキル実行
        public void ExecAwakeSkill(SkillExeResult result)
        {
            // Gauge is hidden and the execute cutin starts. The coroutine gets the current counter
            // so it can notice if the slot is replaced before the animation ends.
            int lastIdx = (result.ownGuildID == GvGManager.instance.fieldStatus.ownGuildStatus.guildID) ? 0 : 1;
            awakeSkillState[lastIdx].Fin();
            awakeSkillCutin[lastIdx].Execute();
            StartCoroutine(SkillEffect(lastIdx, awakeSkillInfo[lastIdx].counter));
        }

        // 取得時間設定
        public void SetAccessTime(DateTime _accessTime)
        {
            // Offset between the local clock and the server clock at access time. For example,
            // local 12:00:03 against server 12:00:00 gives +3 s, which Update and GetState
            // subtract from SystemTimer.NOW.
            diffTime = SystemTimer.NOW - _accessTime;
        }


        // クールダウン状態制御
        void SetAwakeDisplay(int own, float time)
        {
            switch (awakeSkillInfo[own].state)
            {
                case E_AWAKE.INIT:
                    // INIT only switches to COUNT_DOWN; the gauge and text start updating from the
                    // next frame.
                    awakeSkillInfo[own].state = E_AWAKE.COUNT_DOWN;
                    break;

                case E_AWAKE.COUNT_DOWN:
                case E_AWAKE.COUNT_DOWN_SP:
                    // When the countdown runs out, the gauge is hidden and the side waits in WAIT
                    // for ExecAwakeSkill.
                    if (time <= 0.0f)
                    {
                        time = 0.0f;
                        awakeSkillState[own].Fin();
                        awakeSkillInfo[own].state = E_AWAKE.WAIT;
                    }
                    // 5秒以下でカットイン
                    else if (time < 5.0f && awakeSkillInfo[own].state != E_AWAKE.COUNT_DOWN_SP)
                    {
                        // Fires the countdown cutin once. Switching to COUNT_DOWN_SP makes later
                        // frames skip this branch; for example, 4.9 s triggers it, 5.0 s does not.
                        awakeSkillState[own].Alerm();
                        awakeSkillInfo[own].state = E_AWAKE.COUNT_DOWN_SP;
                    }

                    // Fraction of the countdown left. For example, 12 s left of an executeTime of
                    // 60 gives 0.2.
                    float percent = time / (float)awakeSkillInfo[own].executeTime;

                    awakeSkillState[own].SetTimeText(time);
                    awakeSkillState[own].SetTimeGage(percent);

                    break;

                case E_AWAKE.EFFECT_INIT:
                    // Extending remainTime by effectedTime means the same Update subtraction now
                    // counts down to the effect's end. For example, 12:00:20 plus 30 s gives
                    // 12:00:50.
                    awakeSkillState[own].Effect();
                    if (awakeSkillInfo[own].effectedTime > 0)
                    {
                        awakeSkillInfo[own].remainTime = awakeSkillInfo[own].remainTime.AddSeconds((double)awakeSkillInfo[own].effectedTime);
                    }
                    awakeSkillInfo[own].state = E_AWAKE.EFFECT;
                    break;

                case E_AWAKE.EFFECT:
                    // Fraction of the effect left. For example, 15 s left of a 30 s effect gives
                    // 0.5.
                    float perend = time / (float)awakeSkillInfo[own].effectedTime;
                    awakeSkillState[own].SetTimeText(time);
                    awakeSkillState[own].SetTimeGage(perend);

                    if (time <= 0.0f)
                    {
                        // END is handled on the next frame, which hides both UI parts.
                        awakeSkillInfo[own].state = E_AWAKE.END;
                    }
                    break;

                case E_AWAKE.END:
                    awakeSkillState[own].Fin();
                    awakeSkillCutin[own].Fin();
                    // NONE stops Update from processing this side until new info arrives.
                    awakeSkillInfo[own].state = E_AWAKE.NONE;
                    break;
            }
        }


        /// <summary>
        /// Any failure in GetInfo leaves the slot untouched. Otherwise the info is replaced and
        /// both UI parts are reset, with the state left at INIT.
        /// </summary>
        void SetInfo(int _skillID, int _skillLV, int _charID, int _own, string _executeDate)
        {
            AwakeSkillInfo info = GetInfo(_skillID, _skillLV, _charID, _own, _executeDate);
            if(info == null)
            {
                return;
            }

            awakeSkillInfo[_own] = info;
            awakeSkillState[_own].Init(info.skillName, info.skillLV);
            awakeSkillCutin[_own].Init(info.skillName, info.charID, info.charTex);
        }

        /// <summary>
        /// Returns null if the skill id is missing from master data, or if parsing the date or
        /// loading the texture throws. Otherwise the info is in INIT with a fresh counter.
        /// </summary>
        AwakeSkillInfo GetInfo(int _skillID, int _skillLV, int _charID, int _own, string _executeDate)
        {
            // 皇輝スキルデータ
            MGvgAwakeningSkill awakeSkillData = MasterDataManager.Instance.MGvgAwakeningSkillList.Get(_skillID);
            if (awakeSkillData == null)
            {
                Debug.LogError("error...");
                return null;
            }
            AwakeSkillInfo info = new AwakeSkillInfo();

            info.state = E_AWAKE.INIT;
            info.skillLV = _skillLV;
            info.charID = _charID;
            try
            {
                // Parsed with DateTime.Parse, and the result is compared against the
                // server-adjusted clock in Update and GetState.
                info.remainTime = DateTime.Parse(_executeDate);
                info.skillName = awakeSkillData.Name;

                // テクスチャ
                string assetPath = AssetBundlePath.GetCharacterTexturePath(AssetBundlePath.CharacterTextureType.GvgSkill, _charID);
                info.charTex = ResourceLoader.Load<Texture2D>(assetPath, true, false);
            }
            catch (Exception e)
            {
                Debug.LogError("time parse error=(" + _executeDate + ":" + e.Message + ")");
                return null;
            }
            // Both durations come from the master data for the given level.
            info.executeTime = awakeSkillData.GetExecuteTime(_skillLV);
            info.effectedTime = awakeSkillData.GetEffectedTime(_skillLV);
            info.counter = ++uniqueID;
            return info;
        }

        /// <summary>
        /// Example: execute 12:00:20, effectedTime 30, server now 12:00:35. The countdown is -15 s,
        /// but the effect ends in 15 s, so the result is EFFECT_INIT.
        /// </summary>
        E_AWAKE GetState(DateTime time, int effectedTime)
        {
            TimeSpan visualTime = (time - (SystemTimer.NOW - diffTime));
            // Any countdown still ahead gives INIT; the effect window is not looked at until the
            // execute time has passed.
            if(visualTime.TotalSeconds > 0)
            {
                return E_AWAKE.INIT;
            }
            else if(effectedTime <= 0)
            {
                return E_AWAKE.END;
            }

            TimeSpan effectTime = (time.AddSeconds((double)effectedTime) - (SystemTimer.NOW - diffTime));
            if(effectTime.TotalSeconds <= 0)
            {
                return E_AWAKE.END;
            }
            else
            {
                return E_AWAKE.EFFECT_INIT;
            }
        }

        /// <summary>
        /// Polls once per frame until the execute cutin stops animating, then hides the cutin and
        /// picks the next state.
        /// </summary>
        IEnumerator SkillEffect(int own, int id)
        {
            while (true)
            {
                if (!awakeSkillCutin[own].IsAnim())
                {
                    // フィニッシュ
                    awakeSkillCutin[own].Fin();

                    // If SetInfo replaced this slot while the cutin played, the counter differs
                    // and the newer state is left as it is.
                    if (awakeSkillInfo[own].counter == id)
                    {
                        if (awakeSkillInfo[own].effectedTime > 0)
                        {
                            awakeSkillInfo[own].state = E_AWAKE.EFFECT_INIT;
                        }
                        else
                        {
                            awakeSkillInfo[own].state = E_AWAKE.END;
                        }
                    }

                    yield break;
                }
                else
                {
                    // Waits one frame before checking IsAnim again.
                    yield return null;
                }
            }
        }
    }
}
