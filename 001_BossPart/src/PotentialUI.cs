/*
 * Holds the potential screen's page components and hands the current character to each.
 * InitPotentialPage stores the character and sets up all four pages with the icon path, plus the
 * awakening skill page only when the character has one. UpdatePotentialPage refreshes the main, up
 * and confirm pages, leaving the result page to the controller.
 */
using UnityEngine;

public class PotentialUI : MonoBehaviour 
{
	private TUserChar charaInfo;

	[SerializeField]
	private PotentialMain potentialMain;
	[SerializeField]
	private PotentialUp potentialUp;
	[SerializeField]
	private PotentialConfirm potentialConfirm;
	[SerializeField]
	private PotentialResult potentialResult; 

	[SerializeField]
	private AwakeningSkill awakeningSkill;

	public PotentialUp PotentialUp
	{
		get{return potentialUp;}
	}

	public PotentialConfirm PotentialConfirm
	{
		get { return potentialConfirm; }
	}

	public PotentialResult PotentialResult
	{
		get { return potentialResult; }
	}

	public void InitPotentialPage(TUserChar data)
	{
		charaInfo = data;
		potentialMain.InitPage(charaInfo, SetCharaIconPath());
		potentialUp.InitPage(charaInfo, SetCharaIconPath());
		potentialConfirm.InitPage(charaInfo, SetCharaIconPath());
		potentialResult.InitPage(charaInfo, SetCharaIconPath());

		if (charaInfo.HasGvgAwakeningSkill)
		{
			awakeningSkill.InitPage(charaInfo);
		}
	}

	public void UpdatePotentialPage(TUserChar data)
	{
		charaInfo = data;
		potentialMain.UpdatePage(charaInfo);
		potentialUp.UpdatePage(charaInfo);
		potentialConfirm.UpdatePage(charaInfo);

		if (charaInfo.HasGvgAwakeningSkill)
		{
			awakeningSkill.UpdatePage(charaInfo);
		}
	}

	public string SetCharaIconPath()
	{
		// Builds the icon texture path from the stored charaInfo, so it must be called only after
		// charaInfo is set.
		return AssetBundlePath.GetCharacterTexturePath(AssetBundlePath.CharacterTextureType.Icon,charaInfo.CharId);
	}
}
