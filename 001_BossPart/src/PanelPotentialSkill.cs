/*
 * Exposes the background sprite, level sprite and description label of one upper-ability skill
 * button as read-only references set in the inspector.
 */
using UnityEngine;

/// <summary>
/// フリートデータシーンで利用する上位能力発動スキル用.
/// 現状はprefab内で3つもボタンをおいているため、ボタンの中にこのコンポートを入れてほしい
/// </summary>
public class PanelPotentialSkill : MonoBehaviour {
	// 上位能力アイコン
	[SerializeField]
	private UISprite spriteBackground;
	public UISprite SpriteBackground{
		get { return spriteBackground; }
	}
	// 上位能力lv
	[SerializeField]
	private UISprite spriteLvText;
	public UISprite SpriteLvText{
		get { return spriteLvText; }
	}
	// 上位能力詳細説明文
	[SerializeField]
	private UILabel labelDescription;
	public UILabel LabelDescription{
		get { return labelDescription; }
	}

}
