/*
 * Holds Inspector-assigned references to the widgets of one awakening-skill panel: icon,
 * background, element and potential sprites, skill labels and two GameObjects. Each is exposed
 * through a read-only property, beside a settable CharaInfo. No code here fills the widgets, so
 * callers read the properties and set their contents.
 */
using UnityEngine;

public class PanelAwakeningSkill : MonoBehaviour 
{
	private TUserChar charaInfo;
	/// <summary>
	/// This is the only member that outside code can set, and nothing in this class reads it.
	/// </summary>
	public TUserChar CharaInfo{get{return charaInfo;}set{charaInfo = value;}}
	[SerializeField]	UITexture		textureCharaIcon;
	public UITexture TextureCharaIcon{get{return textureCharaIcon;}}

	[SerializeField]	UISprite	spriteBackground;
	public UISprite SpriteBackground{get{return spriteBackground;}}
	[SerializeField]	UISprite	spriteElement;
	public UISprite SpriteElement{get{return spriteElement;}}

	[SerializeField]	UISprite	spritePotential;
	public UISprite SpritePotential{get{return spritePotential;}}

	[SerializeField]	UILabel		labelSkillName;
	public UILabel LabelSkillName{get{return labelSkillName;}}

	[SerializeField]	UILabel		labelSkillLv;
	public UILabel LabelSkillLv{get{return labelSkillLv;}}

	[SerializeField]	UILabel			labelExecuteTime;
	public UILabel LabelExecuteTime{get{return labelExecuteTime;}}

	[SerializeField]	UILabel			labelEffectedTime;
	public UILabel LabelEffectedTime{get{return labelEffectedTime;}}

	[SerializeField]	UILabel			labelDescription;
	public UILabel LabelDescription{get{return labelDescription;}}
	[SerializeField]	GameObject		empty;
	public GameObject Empty{get{return empty;}}

	[SerializeField]	GameObject		charaMain;
	public GameObject CharaMain{get{return charaMain;}}
}
