/*
 * Plays the turn-count animation and watches its x scale each frame, recording the scale while it
 * does not shrink. Once the scale drops below the recorded value, UpdateTurnLabel sets isUpdate,
 * which stops further recording until Play resets it.
 */
using UnityEngine;

public class TurnTimerGauge : MonoBehaviour
{
    // タイマーゲージ用スライダー取得
    public UISprite timerSlider;

    // タイマー数値表示用ラベル取得
    public UILabel timerCount;

    // bgリンク用
    public UISprite timerBgSp;

    // bg点滅用TweenCOlor
    public TweenColor timerBgTweenBlink;

    // ターン数表示用オブジェクト
    public GameObject turnCount;

    // ターン数表示用オブジェクトのAnimation
    public Animation anim;

    // Turn表示用Label
    public UILabel turnLabel;

    private float beforeScale;

    private bool isUpdate;

    void Start() {
    }

    // Update is called once per frame
    void Update()
    {
        if (anim.isPlaying) {
            // A shrinking x scale signals the animation passing its peak.
            if (beforeScale > turnCount.transform.localScale.x) {
                UpdateTurnLabel();
            } else if(isUpdate == false) {
                beforeScale = turnCount.transform.localScale.x;
            }
        } 
    }

    public void UpdateTurnLabel() {
        isUpdate = true;
    }

    public void Play()
    {
        isUpdate = false;
        beforeScale = turnCount.transform.localScale.x;
        anim.Play();
    }
}
