/*
 * Top menu of crew management. On enable it waits for data loading, then enables the compose
 * button only at user level 20 or above. It also resets list sort settings and opens the scene
 * named by the clicked button.
 */
using UnityEngine;
using System.Collections;

public class CrewManagementTopViewController : BaseViewController
{
	public GameObject composeGO;
	public GameObject composeImpossible;
	// タブ表示制御
	protected override void OnEnable()
	{
        StartCoroutine( SetInfo() );

		// ソート条件を戻す
		BaseCharaListEventBehavior.SetDefaultSortSetting();
		BaseCharaListEventBehavior.SetDefaultSortSetting();
		BaseCharaListEventBehavior.SetDefaultSortSetting();
		BaseCharaListEventBehavior.SetDefaultSortSetting();
		BaseCharaListEventBehavior.SetDefaultSortSetting();
		BaseCharaListEventBehavior.SetDefaultSortSetting();
		BaseCharaListEventBehavior.SetDefaultSortSetting();
		BaseCharaListEventBehavior.SetDefaultSortSetting();

		CharManager.instance.PageMoveCategory = "CrewManagementTop";
    }

    IEnumerator SetInfo()
    {
		while(!MasterDataManager.Instance.LoadComplete || UserDataManager.Instance.NowLoading){ yield return null;}
        // Lv > 19 means level 20 or higher; below that the collider is disabled and the blocking
        // overlay shown.
        bool composePossible = UserDataManager.Instance.User.Lv > 19;
        composeGO.GetComponent<Collider>().enabled = composePossible;
        composeImpossible.SetActive(!composePossible);
    }
	/// <summary>
	/// 押下時の処理
	/// </summary>
	/// <param name="target">Target.</param>
	public void OnClick(GameObject target)
	{
		// The page comes from the object name, so "Button_Compose" gives "Compose". The category
		// keeps this name even when the scene is remapped below.
		string page = target.name.Replace("Button_", string.Empty);
		CharManager.instance.TopPageSelected = page;
		CharManager.instance.PageMoveCategory = page;

        CharManager.instance.charaListViewController.initialized = true;

        // BuildUp and Potential both open the CharaList scene, told apart by PageMoveCategory.
        if( page.Equals( "BuildUp" ) || page.Equals( "Potential" ) )
            page = "CharaList";

        if( page.Equals("Compose") )
        {
            // Only Compose receives an argument, the string "reset".
            CharManager.instance.ChangeScenes(page,  "reset" );
        }
        else
        {
            CharManager.instance.ChangeScenes(page);
        }

	}

	protected override string DefaultBGM{get{return "bgm_1003";}}
}
