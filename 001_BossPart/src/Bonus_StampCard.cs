using UnityEngine;

/// <summary>
/// Bonus stamp card.
/// </summary>
public class Bonus_StampCard : MonoBehaviour {

	// カードのテクスチャ
	public UITexture	Card;

	// カードの黒枠
	public UISprite		Black_board;

	// スタンプテクスチャ
	public UISprite		Stamp;

	/// <summary>
	/// Holds the last card that woke up; it is never reset when a card is destroyed.
	/// </summary>
	public static Bonus_StampCard Instance = null;

	void Awake () {

		Instance = this;

		// Makes sure the atlas material texture is set before the card is drawn.
		AtlasUtil.CheckAndSetTargetMaterialTexture( this.gameObject );
	}
}
