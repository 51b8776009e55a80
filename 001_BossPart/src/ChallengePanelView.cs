/*
 * Shows one challenge panel tile that has a face side and a back side. setView sets the title, a
 * numbered sprite and a face texture, then shows the face and disables the collider when isClear
 * is true; otherwise it shows the back. OnPanelButton hands the stored achievement type to
 * ChallengeManager. playAnimation activates both sides and runs the open animation.
 */
using System;
using UnityEngine;

public class ChallengePanelView : MonoBehaviour
{
	public static readonly string CHALLENGE_IMAGE_PATH = "Textures/challenge_Panel/";
	public GameObject face_obj;
	public GameObject back_obj;
	/// <summary>
	/// Set by setView and read by OnPanelButton; it stays 0 until setView runs.
	/// </summary>
	private int achievement_type;
	public UILabel title_label;
	public UISprite sprite_number;

	private void OnEnable()
	{
	}

	// Use this for initialization
	private void Start()
	{
	}

	// Update is called once per frame
	private void Update()
	{
	}

	/// <summary>
	///   表示Viewを作る
	/// </summary>
	/// <param name="title"></param>
	/// <param name="iconNumber"></param>
	/// <param name="achievement_type"></param>
	/// <param name="isClear"></param>
	public void setView(string title, int iconNumber, int achievement_type, bool isClear)
	{
		title_label.text = title;
		// iconNumber 3 gives sprite "text_3" and texture path "Textures/challenge_Panel/Panel_3".
		sprite_number.spriteName = "text_" + iconNumber;
		var sprite = BundleResource.Load(CHALLENGE_IMAGE_PATH + "Panel_" + iconNumber) as Texture2D;
		this.face_obj.GetComponent<UITexture>().mainTexture = sprite;
		if (isClear)
		{
			// A cleared panel loses its collider, so it no longer receives the taps that reach
			// OnPanelButton.
			transform.GetComponent<BoxCollider>().enabled = false;
			// Both alpha and active state are set, so the AnimatedAlpha values already match the
			// visible side before any animation runs.
			this.face_obj.GetComponent<AnimatedAlpha>().alpha = 1f;
			this.back_obj.GetComponent<AnimatedAlpha>().alpha = 0f;
			face_obj.SetActive(true);
			back_obj.SetActive(false);
		}
		else
		{
			transform.GetComponent<BoxCollider>().enabled = true;
			this.face_obj.GetComponent<AnimatedAlpha>().alpha = 0f;
			this.back_obj.GetComponent<AnimatedAlpha>().alpha = 1f;
			face_obj.SetActive(false);
			back_obj.SetActive(true);
		}
		this.achievement_type = achievement_type;
	}

	/// <summary>
	///   ContentのPanelボタン
	/// </summary>
	public void OnPanelButton()
	{
		Debug.Log("called OnPanelButton...");
		Challenge.ChallengeManager.instance.ChangeNextScene(this.achievement_type);
	}

	/// <summary>
	///  モーションアニメーション表示
	/// </summary>
	public void playAnimation(Action complete = null)
	{
		// Both sides are activated so the open animation can show them together; complete is
		// passed through to run when the animation ends.
		face_obj.SetActive (true);
		back_obj.SetActive (true);
		var delegates = gameObject.animation.PlayWithOptions("ChallengePanel_Open", complete);
		StartCoroutine (delegates);
	}
}
