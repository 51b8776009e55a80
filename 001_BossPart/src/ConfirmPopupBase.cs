using UnityEngine;
using System;

/// <summary>
/// 確認ポップアップのベースクラス.
/// </summary>
public class ConfirmPopupBase : MonoBehaviour {

	/// <summary>
	/// OKボタンが押された時のコールバック.
	/// </summary>
	private Action onOkButtonCallback;

	/// <summary>
	/// Cancelボタンが押された時のコールバック.
	/// </summary>
	private Action onCancelButtonCallback;


	/// <summary>
	/// ポップアップを開く.
	/// </summary>
	/// <param name="onOkButton">OKボタンが押された時のコールバック.</param>
	/// <param name="onCancelButton">Cancelボタンが押された時のコールバック.</param>
	public virtual	void	Open( Action onOkButton, Action onCancelButton ) {

		// Each Open replaces both callbacks, and null is allowed for either.
		onOkButtonCallback		= onOkButton;
		onCancelButtonCallback	= onCancelButton;

        //Popup表示
        gameObject.SetActive(true);
    }

	/// <summary>
	/// ポップアップを開く.
	/// </summary>
	/// <param name="onOkButton">OKボタンが押された時のコールバック.</param>
	public virtual	void	Open( Action onOkButton ) {

		// A null cancel callback makes Cancel only play its sound and close.
		Open( onOkButton, null );
	}

	/// <summary>
	/// ポップアップを開く(コールバックなし).
	/// </summary>
	public virtual	void	Open() {

		Open( null, null );
	}

	/// <summary>
	/// ポップアップを閉じる.
	/// </summary>
	public virtual	void	Close() {

		//ポップアップ閉じる
        gameObject.SetActive( false );
    }

	/// <summary>
	/// OKボタンが押された時.
	/// </summary>
	public virtual	void	OnOkButton() {

		//コールバックがあれば実行
		if ( onOkButtonCallback != null ) {

			// The callback runs before the sound and Close, so if it reopens this popup with new
			// callbacks, the popup is hidden again right after.
			onOkButtonCallback();
		}
		//サウンド
		SoundManager.PlaySelectSound();
        //ポップアップ閉じる
        Close ();
	}

	/// <summary>
	/// Cancelボタンが押された時.
	/// </summary>
	public virtual	void	OnCancelButton() {

		//コールバックがあれば実行
		if ( onCancelButtonCallback != null ) {

			onCancelButtonCallback();
		}
		//サウンド
		SoundManager.PlayCancelSound();
        //ポップアップ閉じる
		Close ();
	}
}
