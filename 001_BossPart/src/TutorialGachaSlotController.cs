/*
 * Runs a fixed tutorial slot sequence: Start sets rarity 3 and a slot type in the shared
 * GachaResult data, then after 10 s spins three reels to a pattern for that rarity. Pattern
 * elements 0 to 2 are reel stops, 3 picks a reach effect and 4 is the value reels are moved to by
 * it. Reel finish events chain Effect and Finish; Finish fades to white and sends GO_NEXT to the
 * state machine.
 */
using System.Collections;
using UnityEngine;
using portwebview;

public class TutorialGachaSlotController : MonoBehaviour {
    
    ReelWidget[] Reels;
    int[] result;
    int Rarity = 1;
    bool isFever = false;

    LightEffects lightEffects;
    public PlayMakerFSM fsm;
    public UIPanel panel;


    void Start() {
        Rarity = 3;

        GachaResult.Instance.Data.slotType = 6;

        StartCoroutine(StartGachaSlot(10f));
    }
    void Update() { }

    /// <summary>ガチャのアニメーションを行います。</summary>
    public void GachaAnimation() {
        var length = SlotUtil.Patterns[Rarity - 1].Length;
        var index = length - 1;
        if (index >= length) { index = length - 1; }

        // The index is set to 0 here, so the first pattern of the rarity is always used.
        index = 0;
        result = SlotUtil.Patterns[Rarity - 1][index];

        // Fever starts when the first two reels match on 4 or more, e.g. a pattern starting 5, 5.
        if (result[0] == result[1] && result[0]>=4) {
            isFever = true;
        }

        var container1 = transform.Find("MainPanel/Anchor_Center/Container1").gameObject;
        var reelWidget1 = container1.GetComponent<ReelWidget>();
        var container2 = transform.Find("MainPanel/Anchor_Center/Container2").gameObject;
        var reelWidget2 = container2.GetComponent<ReelWidget>();
        var container3 = transform.Find("MainPanel/Anchor_Center/Container3").gameObject;
        var reelWidget3 = container3.GetComponent<ReelWidget>();

        Reels = new[] { reelWidget1, reelWidget2, reelWidget3 };
        for (var i = 0; i < Reels.Length; i++) {
            // Reels spin 2, 4 and 6 s with 20 loops; in fever the third gets 12 s and 40 loops.
            float duration = ((float)i * 2f) + 2f;
            int loop = 20;
            duration = (isFever && i == 2) ? duration * 2f : duration;
            loop = (isFever && i == 2) ? loop * 2 : loop;

            var res = result[i];
            Reels[i].delayTime = 0;
            Reels[i].Move(duration, loop, 1, res, portwebview.Easing.Type.EaseOutCirc);
            if (isFever && i == 1) {
                // The true argument makes the handler one-shot, so Fever runs once when the second
                // reel stops.
                EventDelegate.Add(Reels[i].onFinished, Fever, true);
            }
            if (i == (Reels.Length - 1)) {
                EventDelegate.Add(Reels[i].onFinished, Effect, true);
            }
        }
    }

    public IEnumerator StartGachaSlot(float wait = 0f) {
        SoundManager.instance.PlaySE(SoundManager.SELabel.SE_0007);

        yield return new WaitForSeconds(wait);

        GachaAnimation();
    }

    /// <summary>演出を行う</summary>
    public void Effect() {
        var reachType = result[3];
        var isPlayFinished = false;
        if (reachType != 0) {
            for (int i = 0, iMax = Reels.Length; i < iMax; i++) {
                if (Reels[i].Result != this.result[4]) {

                    // Example: target 5 and reel result 3 give a step of 2; a reel above the
                    // target gets a negative step.
                    var step = this.result[4] - Reels[i].Result;

                    Debug.Log(SlotUtil.Effects[reachType].easing);
                    var beforeResult = Reels[i].Result;
                    Reels[i].Move(SlotUtil.Effects[reachType], step);

                    // A reel moving down onto a target of 4 or more turns fever on here if it was
                    // off.
                    if (beforeResult > result[4]) {
                        if (!isFever && result[4] >= 4) {
                            isFever = true;
                            Fever();
                        }
                    }
                    // Only the first moved reel gets the Finish handler, so Finish runs once.
                    if (!isPlayFinished) {
                        EventDelegate.Add(Reels[i].onFinished, Finish, true);
                        isPlayFinished = true;
                    }
                }
            }
        }
        else {
            Finish();
        }
    }
    /// <summary>フィーバーを行う</summary>
    public void Fever() {
        var parent = transform.Find("MainPanel/Anchor_Center").gameObject;
        lightEffects = parent.GetComponent<LightEffects>();
        lightEffects.Initialize();
    }
    /// <summary>演出完了後の動き</summary>
    public void Finish() {
        StartCoroutine(CoroutineCommon.DoCallWaitForSeconds(0.5f, () => {

            if (isFever && lightEffects != null) {
                lightEffects.Stop();
                Debug.Log("fever finished");
            }
            var whitePanel = transform.Find("MainPanel/Anchor_Center/FadeWhite").gameObject;
            var fadeWhite = whitePanel.GetComponent<TweenAlpha>();
            fadeWhite.duration = 1f;
            fadeWhite.from = 0f;
            fadeWhite.to = 1f;
            // The tween is set to fade alpha 0 to 1 over 1 s before the panel is shown and played
            // forward.
            fadeWhite.enabled = false;
            whitePanel.SetActive(true);
            fadeWhite.PlayForward();

            StartCoroutine(SendEventToFsm());
        }));
    }

    IEnumerator SendEventToFsm() {
        SoundManager.instance.PlaySE(SoundManager.SELabel.SE_0017);

        yield return new WaitForSeconds(1f);
        // GO_NEXT goes out 1 s after the fade starts, the fade's own duration.
        fsm.SendEvent("GO_NEXT");
    }

    void OnApplicationPause(bool pauseStatus) {
        // A timeScale of 0 also freezes this class's WaitForSeconds waits until the app returns.
        if (pauseStatus) {
            // バックグラウンド移行時の処理
            Time.timeScale = 0f;
        }
        else {
            // フォアグラウンド移行時の処理
            Time.timeScale = 1f;
        }
    }
}
