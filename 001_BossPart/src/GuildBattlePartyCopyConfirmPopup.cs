/*
 * Confirms copying one party onto another. Open fills the source and target name labels and puts
 * the target name into the warning text. It then opens through the base class with the OK and
 * cancel callbacks.
 */
using UnityEngine;

public class GuildBattlePartyCopyConfirmPopup : ConfirmPopupBase
{
	[SerializeField]
	private UILabel copyFromPartyNameLabel;		
	[SerializeField]
	private UILabel copyToPartyNameLabel;		
	[SerializeField]
	private UILabel commentsLabel;

	private string _baseCommentsLabelText;

	/// <summary>
	/// ベースの警告文.
	/// </summary>
	/// <value>The base comments label text.</value>
	private string BaseCommentsLabelText
	{
		// Caches the label's initial text on first read. Each later Open then replaces {NAME} in
		// that original template and not in text an earlier call already filled; if the template
		// has no {NAME}, the text is left as it is.
		get
		{
			if ( _baseCommentsLabelText == null )
			{
				_baseCommentsLabelText = commentsLabel.text;
			}
			return _baseCommentsLabelText;
		}
	}

	/// <summary>
	/// 開く.
	/// </summary>
	/// <param name="from">From.</param>
	/// <param name="to">To.</param>
	public void Open( string from, string to, System.Action onOkButton, System.Action onCancelButton )
	{
		copyFromPartyNameLabel.text = from;
		copyToPartyNameLabel.text = to;
		commentsLabel.text = BaseCommentsLabelText.Replace ("{NAME}", to);
		base.Open (onOkButton, onCancelButton);
	}
}
