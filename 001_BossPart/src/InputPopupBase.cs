using UnityEngine;
using System;

/// <summary>
/// 入力ポップアップベース.
/// </summary>
public class InputPopupBase : MonoBehaviour {

	/// <summary>
	/// 改行最大数.
	/// </summary>
	[ SerializeField ]
	private		int 		maxNewLineCode = 10;

	/// <summary>
	/// タイトルラベル.
	/// </summary>
	[ SerializeField ]
	private		UILabel		titleLabel;

	/// <summary>
	/// 入力ラベル.
	/// </summary>
	[ SerializeField ]
	private		UILabel		inputLabel;

	/// <summary>
	/// 入力欄.
	/// </summary>
	[ SerializeField ]
	private		UIInput		inputField;

	/// <summary>
	/// 入力制限文字数ラベル.
	/// </summary>
	[ SerializeField ]
	private		UILabel		inputLimitCharLabel;

	/// <summary>
	/// 変更ボタン.
	/// </summary>
	[ SerializeField ]
	private		UIButton	okButton;

	/// <summary>
	/// 名前が変更されたとき.
	/// </summary>
	private Action<string> 		onChangeInfo;

	/// <summary>
	/// キャンセルしたとき.
	/// </summary>
	private Action 				onCancel;

	/// <summary>
	/// 最大文字数.
	/// </summary>
	private int maxLength;

	/// <summary>
	/// 改行最大数.
	/// </summary>
	public int MaxNewLineCode {

		get { return maxNewLineCode; }
	}

	/// <summary>
	/// タイトルラベル.
	/// </summary>
	public UILabel TitleLabel {

		get { return titleLabel; }
	}

	/// <summary>
	/// 入力ラベル.
	/// </summary>
	public UILabel InputLabel {

		get { return inputLabel; }
	}

	/// <summary>
	/// 入力欄.
	/// </summary>
	public UIInput InputField {

		get { return inputField; }
	}

	/// <summary>
	/// 入力制限文字数ラベル.
	/// </summary>
	public UILabel InputLimitCharLabel {

		get { return inputLimitCharLabel; }
	}

	/// <summary>
	/// 変更ボタン.
	/// </summary>
	public UIButton OkButton {

		get { return okButton; }
	}

	/// <summary>
	/// 入力終了時のコールバックオブジェクト.
	/// </summary>
	protected Action<string> OnChangeInfo {

		get { return onChangeInfo; }
	}

	/// <summary>
	/// キャンセルボタン押した時のコールバック.
	/// </summary>
	protected Action OnCancel {

		get { return onCancel; }
	}

	/// <summary>
	/// 最大文字数.
	/// </summary>
	public int MaxLength {

		get { return maxLength; }
	}

	/// <summary>
	/// プレートの表示.
	/// </summary>
	public virtual void Open ( string title, Action<string> callback, Action cancel, string startText, int maxTextLength ) {

		gameObject.SetActive( true );

		maxLength = maxTextLength;

		// The field does not cut input itself; length is enforced only by disabling OK in Update.
		InputField.characterLimit = -1;

		TitleLabel.text		= title;
		onChangeInfo		= callback;
		onCancel			= cancel;

		InputLabel.text		= String.Empty;

        InputField.value = startText;
        // Refreshes the field's label at once so startText shows on opening.
        InputField.UpdateLabel();

        // With maxLength 20 this reads ※1文字以上20文字以内で入力してください.
        InputLimitCharLabel.text = "※1文字以上" + maxLength + "文字以内で入力してください";
    }

	/// <summary>
	/// 文字数が変更されたとき.
	/// </summary>
	public virtual void OnChangeChar () {}

	/// <summary>
	/// 名前の変更を終了.
	/// </summary>
	public virtual void Close () {

		//ポップアップ閉じる
		gameObject.SetActive( false );
	}

	/// <summary>
	/// 完了ボタンを押した時.
	/// </summary>
	public virtual void OnChangeButton () {

		// コールバック実行
		OnChangeInfo (InputLabel.text);

		Close();
	}

	/// <summary>
	/// キャンセルボタンを押した時.
	/// </summary>
	public virtual void OnCancelButton () {

		// コールバック実行
		if ( OnCancel != null ) {

			OnCancel();
		}
		Close ();
	}

	protected virtual void Update () {

		int		newLine		= 0;

		// Runs every frame, so typed and pasted breaks are both trimmed before the length check.
		for ( int i = 0; i < InputField.value.Length; i++ ) {

			if ( InputField.value[ i ] == '\n' ) {

				newLine++;

				if ( newLine >= MaxNewLineCode ) {

					// At the MaxNewLineCode-th break, text before it is kept and every later break
					// is dropped, leaving at most MaxNewLineCode - 1; with 10, the tenth and any
					// later ones go.
					InputField.value = InputField.value.Substring( 0, i ) + InputField.value.Substring( i ).Replace ( "\n", String.Empty );

					break;
				}
			}
		}

		// OK is enabled only for 1 to maxLength characters, line breaks included; with maxLength
		// 20, lengths 1 to 20 pass.
		OkButton.isEnabled = InputField.value.Length > 0 && InputField.value.Length <= maxLength ? true : false;
	}
}
