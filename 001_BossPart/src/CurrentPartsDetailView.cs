/*
 * Fills a detail panel for one part slot with the part's name, rarity star, mission skill, GvG
 * skill and skill conditions, and selects its open and close animation clips. Awake takes the
 * first Animation found in the children and looks up every label and sprite under that object's
 * transform by name, so later calls rely on those children existing. SetPartsData is the public
 * entry for content; it routes to private setters that set text and toggle visibility, and empty
 * data gives a grey blank name with hidden skill rows.
 */
using System.Collections.Generic;
using UnityEngine;

public class CurrentPartsDetailView : MonoBehaviour
{
	private UILabel partsNameLabel;

	private UISprite starSprite;

	private UISprite missionSkillTitleSprite;
	private UILabel missionSkillLabel;

	private UISprite gvgSkillTitleSprite;
	private UILabel gvgSkillLabel;

	private UISprite skillConditionTitleSprite;
	private UISprite skillConditionColon;
	private UILabel skillConditionLabel;

	private Animation detailAnim;

	public DockPartsSelectButtonMessage decisionButtonMessage;
	public DockPartsSelectButtonMessage cancelButtonMessage;


	private void Awake()
	{
		// GetComponentInChildren also checks this object itself, and each later FindChild searches
		// only the direct children of that Animation's transform.
		var anim = base.gameObject.GetComponentInChildren<Animation>().transform;
		detailAnim = anim.GetComponent<Animation>();

		partsNameLabel = anim.FindChild( "PartsNameLabel" ).GetComponent<UILabel>();

		starSprite = anim.FindChild( "Rank" ).GetComponent<UISprite>();

		missionSkillTitleSprite = anim.FindChild( "MissionSkillTitleSprite" ).GetComponent<UISprite>();
		missionSkillLabel = anim.FindChild( "MissionSkillLabel" ).GetComponent<UILabel>();

		gvgSkillLabel = anim.FindChild( "GvGSkillLabel" ).GetComponent<UILabel>();
		gvgSkillTitleSprite = anim.FindChild( "GvGSkillTitleSprite" ).GetComponent<UISprite>();

		skillConditionTitleSprite = anim.FindChild( "SkillConditionTitle" ).GetComponent<UISprite>();
		skillConditionColon = anim.FindChild( "Text_Colon" ).GetComponent<UISprite>();
		skillConditionLabel = anim.FindChild( "SkillConditionLabel" ).GetComponent<UILabel>();
	}

	private void Update()
	{
	}

	public void SetPartsData( DockPartsData.PartsLocation location, int index, DockPartsData partsData )
	{
		// A null part or a part with a null name counts as an empty slot: the name is cleared and
		// greyed, the star hidden, and both skill rows hidden; otherwise the name is white and
		// both skill rows are shown.
		if( partsData == null || partsData.name == null ) {
			SetPartsName( DockStrings.Empty );
			// RGB 180/255 in each channel, a mid grey, marks the empty slot.
			partsNameLabel.color = new Color( 180.0f / 255.0f, 180.0f / 255.0f, 180.0f / 255.0f );
			SetRarity( 0 );

			SetMissionSkill( null );
			SetVisibilityMissionSkill( false );
			SetGvGSkill( null );
			SetVisibilityGvGSkill( false );
			SetSkillCondition( null );
		}
		else {
			partsNameLabel.color = Color.white;
			SetPartsName( partsData.name );
			SetRarity( partsData.rarity );

			SetMissionSkill( partsData.missionSkill );
			SetVisibilityMissionSkill( true );
			SetGvGSkill( partsData.gvgSkill );
			SetVisibilityGvGSkill( true );
			SetSkillCondition( partsData.skillCondition );
		}
	}

	private void SetPartsName( string partsName )
	{
		partsNameLabel.text = partsName;
	}

	private void SetVisibilityMissionSkill( bool visibility )
	{
		NGUITools.SetActive( missionSkillTitleSprite.gameObject, visibility );
		NGUITools.SetActive( missionSkillLabel.gameObject, visibility );
	}

	private void SetMissionSkill( DockPartsData.MissionSkillData skillData )
	{
		// A null skill, or one whose name is null or empty, shows the DockStrings.NoEquipment text
		// instead of a blank label.
		if( skillData == null || skillData.name == null || skillData.name == string.Empty ) {
			missionSkillLabel.text = DockStrings.NoEquipment;
		}
		else {
			missionSkillLabel.text = skillData.name;
		}
	}

	private void SetVisibilityGvGSkill( bool visibility )
	{
		NGUITools.SetActive( gvgSkillTitleSprite.gameObject, visibility );
		NGUITools.SetActive( gvgSkillLabel.gameObject, visibility );
	}

	private void SetGvGSkill( DockPartsData.GvGSkillData skillData )
	{
		// Same fallback as the mission skill: a missing or empty name shows
		// DockStrings.NoEquipment.
		if( skillData == null || skillData.name == null || skillData.name == string.Empty ) {
			gvgSkillLabel.text = DockStrings.NoEquipment;
		}
		else {
			gvgSkillLabel.text = skillData.name;
		}
	}

	private void SetVisibilitySkillCondition( bool visibility )
	{
		NGUITools.SetActive( skillConditionTitleSprite.gameObject, visibility );
		NGUITools.SetActive( skillConditionLabel.gameObject, visibility );
		NGUITools.SetActive( skillConditionColon.gameObject, visibility );

	}

	private void SetSkillCondition( List<string> conditon )
	{
		// Only a null list hides the row; an empty list keeps it visible with empty text. Items
		// are joined with commas, so ["A", "B"] shows as "A,B".
		if( conditon == null ) {
			SetVisibilitySkillCondition( false );
		}
		else {
			SetVisibilitySkillCondition( true );
			skillConditionLabel.text = string.Join( ",", conditon.ToArray() );
		}
	}

	private void SetRarity( int rarity )
	{
		// Rarity 3 selects sprite "star_3"; zero or a negative value hides the star.
		if( 0 < rarity ) {
			NGUITools.SetActive( starSprite.gameObject, true );
			starSprite.spriteName = "star_" + rarity + "";
		}
		else {
			NGUITools.SetActive( starSprite.gameObject, false );
		}
	}

	public void SetOpenAnim()
	{
		// Only assigns the clip; unlike SetCloseAnim it does not call Play.
		detailAnim.clip = detailAnim.GetClip( "CurrentParts_Open" );
	}

	public void SetCloseAnim()
	{
		detailAnim.clip = detailAnim.GetClip( "CurrentParts_Close" );
		detailAnim.Play();
	}
}
