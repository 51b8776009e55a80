/*
 * Highlights the selected filter buttons in the status filter popup. SetSortParam takes a
 * comma-separated list of filter names and turns the buttons from the previous call back to white.
 * It then tints the buttons in the new list and keeps that list for the next call.
 */
using UnityEngine;

public class StatusFilterPopupUI : MonoBehaviour {
	public  UISprite m_sprButtonAll;
	public  UISprite m_sprButtonBlue;
	public  UISprite m_sprButtonGreen;
	public  UISprite m_sprButtonRed;
	[SerializeField]
	private  UISprite m_sprButtonRarity1;
	[SerializeField]
	private  UISprite m_sprButtonRarity2;
	[SerializeField]
	private  UISprite m_sprButtonRarity3;
	[SerializeField]
	private  UISprite m_sprButtonRarity4;
	[SerializeField]
	private  UISprite m_sprButtonRarity5;
	[SerializeField]
	private  UISprite m_sprButtonRarity6;
	[SerializeField]
	private  UISprite m_sprButtonAwakening;
	[SerializeField]
	private  UISprite m_sprButtonFavorite;
	/// <summary>
	/// Filter names from the last call; null until the first call, when no reset happens.
	/// </summary>
	private string[] beforeFilter = null;



	/// <summary>
	/// 初期化
	/// </summary>
	void Start() {
	
	}

	/// <summary>
	/// 毎フレーム呼び出し
	/// </summary>
	void Update() {
	
	}

	// 選択中のボタンの背景を変更する
	public void SetSortParam(string type) {
		// Split does not trim, so "Red,Rarity3" selects two buttons, but in "Red, Rarity3" the
		// second name has a leading space and matches nothing.
		string[] filters = type.Split(',');

		// どのパターンにせよ一旦リセットが必要
		if( this.beforeFilter != null ) {
			foreach( string filter in this.beforeFilter ) {
				this.changeButtonColor( filter, new Color( 1.0f, 1.0f, 1.0f ) );
			}
		}

		// 選択中の色にする
		foreach( string filter in filters ) {
			// Keeps green and blue at full strength and lowers red to 0.2.
			this.changeButtonColor( filter, new Color( 0.2f, 1.0f, 1.0f ) );
		}

		this.beforeFilter = filters;
	}

	// フィルターの色を変える
	private void changeButtonColor(string type, Color color ) {
		// Names must match exactly, case included; unknown names fall through the switch and
		// change nothing.
		switch( type ) {
			case "All":
				this.m_sprButtonAll.color		= color;
				break;

			case "Red":
				this.m_sprButtonRed.color		= color;
				break;

			case "Green":
				this.m_sprButtonGreen.color		= color;
				break;

			case "Blue":
				this.m_sprButtonBlue.color		= color;
				break;

			case "Rarity1":
				this.m_sprButtonRarity1.color		= color;
				break;

			case "Rarity2":
				this.m_sprButtonRarity2.color		= color;
				break;

			case "Rarity3":
				this.m_sprButtonRarity3.color		= color;
				break;

			case "Rarity4":
				this.m_sprButtonRarity4.color		= color;
				break;

			case "Rarity5":
				this.m_sprButtonRarity5.color		= color;
				break;

			case "Rarity6":
				this.m_sprButtonRarity6.color		= color;
				break;

			case "Awakening":
				this.m_sprButtonAwakening.color		= color;
				break;

			case "Favorite":
				this.m_sprButtonFavorite.color		= color;
				break;
		}
	}
}
