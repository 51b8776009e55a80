/*
 * Plays one bulletin-board cut-in at a time. StartAnimation adds a ChatCutinAnim component to this
 * GameObject, stores it in the single array slot and switches the step to DEMO. Update then calls
 * Finish on the component and destroys it once it reports it is no longer playing. Start must run
 * before StartAnimation, because Start allocates the array that StartAnimation indexes.
 */
using UnityEngine;

/// <summary>
/// 掲示板カットインアニメーション管理
/// </summary>
public class ChatCutInAnimationManager : MonoBehaviour
{
	// ステップ
	// カットインは一つのステップしかない	
	enum STEP {
		INIT,	// 初期化
		DEMO,	// アニメーション実行
		END	    // エンド
	}
    
	// 掲示板カットイン用ダイナミックアニメーションクラス配列
	// 同時初期化は一つのみ
	private ChatCutinAnim[] cca;
	// 掲示板カットインアニメーション数
	private int chat_counter;

	// ステップ
	private STEP step;

	//-----------------------------------------------------------------------------------------
	//	初期化
	//-----------------------------------------------------------------------------------------
	public ChatCutInAnimationManager ()
	{		
	}

	//-----------------------------------------------------------------------------------------
	//	起動処理
	//-----------------------------------------------------------------------------------------
	void Awake ()
	{			
	}

	// Use this for initialization
	void Start ()
	{
		// The array has one slot and chat_counter stays 0, so only one cut-in component can be
		// held at a time.
		cca = new ChatCutinAnim[1];
		chat_counter = 0;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// step starts at INIT, the enum's default value, so nothing happens here until
		// StartAnimation sets DEMO; no code here sets it back.
		switch (step) {
			case STEP.INIT:
				break;
			case STEP.DEMO:
			{
					for (int i = 0; i < cca.Length; ++i) {

					// カットインクラスを見る
					ChatCutinAnim cutinAnim = cca [i];
					// ダイナミックアニメーションが有効な場合
					if (cutinAnim != null && cutinAnim.IsPlaying () == false) {
                        cutinAnim.Finish();
						Destroy (cutinAnim);
						cutinAnim = null;
					}
                }
                break;
			}

			case STEP.END:
				break;
		}
	}

	//-----------------------------------------------------------------------------------------
	//	掲示板カットイン開始
	//-----------------------------------------------------------------------------------------
	public void StartAnimation(string userName, string message, int charID)
	{
		// When the slot still holds a live component, no new cut-in is created and the call only
		// sets the step.
		ChatCutinAnim cutinAnim = cca [chat_counter];
		if (cutinAnim == null) {
			cutinAnim = gameObject.AddComponent<ChatCutinAnim> ();
			cca [chat_counter] = cutinAnim;
			bool isPlayer = false;

			// Cut-ins started from here always pass isPlayer as false.
			cutinAnim.Init (userName, message, isPlayer, charID);
		}
		step = STEP.DEMO;
	}
}
