/*
 * Popup deriving from InputPopupBase whose Open override passes every argument unchanged to the
 * base Open.
 */
using UnityEngine;


public class ProfileInfoChangePopup : InputPopupBase
{
	/// <summary>
	/// 一応継承なので、なくてもいいかも
	/// </summary>
	public ProfileInfoChangePopup()
	{

	}
	
	public override void Open(string title, System.Action<string> callback, System.Action cancel, string startText, int maxTextLength)
	{
		base.Open(title, callback, cancel, startText, maxTextLength);
	}
}
