/*
 * Base for sprite cut-in animations. A subclass hands its object to SetAnimObj, Start plays the
 * object's animations and its character's skill voice, and each Update rescales animation speed
 * and marks the animation finished once every clip is done. SetSpeed both sets the speeds and
 * clears is_playing, so IsPlaying turns false only while Update keeps running with an object set.
 * Finish hides the object and drops it, which stops that per-frame work.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// スプライトアニメの管理
/// </summary>
public class SpriteAnimBase : MonoBehaviour {
	// アニメーション速度
	protected const float frame_limit = 20f;
	protected const float base_frame_rate = 30f;

	// パネル
	protected GameObject panel;

	// は介入アニメ中か
	protected bool is_playing;

	// アニメオブジェクト
	protected GameObject anim_obj;

	/// <summary>
	/// 開始
	/// EXでとりあえず　初期化
	/// </summary>
	public virtual void Awake(){
		panel = GameObject.Find (UIManager.UIFRAME_PATH + "FrontPanel");
		is_playing = false;
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public virtual void Start(){
		StartAnim ();
	}

	/// <summary>
	/// 更新
	/// </summary>
	public virtual void Update(){

		// スプライトアニメ中
		if (anim_obj != null) {

			// アニメーションの速度を調整
			SetSpeed (anim_obj);
		}
	}

	/// <summary>
	/// 表示するオブジェクトをセット
	/// </summary>
	/// <returns>The animation object.</returns>
	/// <param name="anim_obj">Animation object.</param>
	/// <param name="parent">Parent.</param>
	protected GameObject SetAnimObj(GameObject anim_obj, GameObject parent = null ){

		// With no parent given, the object goes under the FrontPanel found in Awake; local
		// position and scale are reset, and callers adjust them afterwards.
		this.anim_obj = anim_obj;

		if (parent == null) {
			anim_obj.transform.parent = this.panel.transform;
		}else{
			anim_obj.transform.parent = parent.transform;
		}
		anim_obj.transform.localPosition = Vector3.zero;

		anim_obj.transform.localScale = Vector3.one;
		return this.anim_obj;

	}

	/// <summary>
	/// アニメーションを始める
	/// </summary>
	protected void StartAnim(){
		// スプライトアニメーション
		Animation anim = anim_obj.GetComponent<Animation>(); //アニメーションを取得する
		// The voice lookup parses GetCharaId as an int, so the base value "00000" gives 0. Any
		// exception from parsing or playback is ignored, so the child animations still start and
		// is_playing is still set.
		if (anim != null) {
			anim.Play();
            try
            {
                SoundManager.PlayVoice(int.Parse(this.GetCharaId()),
                    SoundManager.VoiceType.Skill, true, false);
            }
            catch (System.Exception)
            {
                //音声処理でExceptionしたら、Exceptionを”握りつぶす”
            }
        }
		Animation[] child_anims = anim_obj.GetComponentsInChildren<Animation> (true);
		for (int n = 0; n < child_anims.Length; n++) {
			child_anims [n].Play ();
		}

			
		anim_obj.SetActive (true);

		// 　アニメーションスピードをセットする
		this.SetSpeed (this.anim_obj);

		is_playing = true; // 　再生中
	}

	/// <summary>
	/// アニメーションスピードをセットする
	/// </summary>
	/// <param name="anim_obj">Anim object.</param>
	protected void SetSpeed(GameObject anim_obj){
		List<Animation> animations = new List<Animation> ();

		Animation anim = anim_obj.GetComponent<Animation>(); //アニメーションを取得する
		if (anim != null) {
			animations.Add (anim);
		}

		// 　子供のアニメーションも含み
		Animation[] child_anims = anim_obj.GetComponentsInChildren<Animation> (true);

		for (int n = 0; n < child_anims.Length; n++) {
			animations.Add (child_anims [n]);
		}

		// Dividing by timeScale gives the real frame time. Example: timeScale 2 and deltaTime
		// 0.0333 give 60 fps, which is above 30, so speed is 0.5 and the clip runs at real-time
		// pace; at timeScale 1 and 20 fps, speed is 20/30, about 0.67.
		float cur_tick = Time.deltaTime / Time.timeScale;
		float cur_frame_rate = 1f / cur_tick;
		int cnt = 0;
		foreach (Animation anim_data in animations) {
			AnimationState state = anim_data [anim_data.clip.name];
			if (Time.timeScale > 0.0f) {
				if (cur_frame_rate > base_frame_rate) {
					// グローバルタイムスケールを考慮
					state.speed = 1.0f / Time.timeScale;
				} else {
					// グローバルタイムスケールを考慮
					state.speed = (cur_frame_rate / base_frame_rate) / Time.timeScale;
				}
			} else {
				// While time is stopped the clips freeze instead of being compensated.
				state.speed = 0.0f;
			}

			// 再生完了したか判定
			if (state.time >= state.length || anim_data.isPlaying == false) {
				cnt++;
			}
		}

		// アニメーション完了
		if (cnt >= animations.Count) {
			is_playing = false;
		}
	}

	/// <summary>
	/// スプライトアニメーションが再生中か
	/// </summary>
	/// <returns>The playing.</returns>
	public virtual bool IsPlaying(){
		return is_playing;
	}

	/// <summary>
	/// アニメーションを終了
	/// </summary>
	public void Finish(){
		anim_obj.SetActive(false);
		anim_obj = null;
	}

	/// <summary>
	/// 操作キャラのIDを返す
	/// </summary>
	/// <returns>The chara identifier.</returns>
	public virtual string GetCharaId(){
		return "00000";
	}
}
