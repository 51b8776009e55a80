/*
 * Shows the current character count against MaxLength in the title every frame, for example 3/50
 * after typing "abc", and covers the OK button with a fade sprite while it is disabled.
 */
using UnityEngine;

public class BoardPage_InputPopup : InputPopupBase
{
	static readonly string InputCountTitle = "現在の入力文字数";

	[SerializeField] private UISprite okButtonFade;

	protected override void Update()
	{
		base.Update();

		// テキスト入力数が表示されるように.
		TitleLabel.text = InputCountTitle + string.Format(" {0}/{1}", InputLabel.text.Length, MaxLength);

		//決定ボタンがグレーアウトされるように.
		okButtonFade.gameObject.SetActive(!OkButton.isEnabled);
	}

	public override void Open(string title, System.Action<string> callback, System.Action cancel, string startText, int maxTextLength)
	{
		base.Open(title, callback, cancel, startText, maxTextLength);
	}

	public override void OnChangeButton()
	{
		base.OnChangeButton();

		// キーボード入力を解除.
		InputLabel.text = string.Empty;
	}
}
