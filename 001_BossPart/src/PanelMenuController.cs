/*
 * Drives the World scene's menu window. Each button named Button_<key> maps through btn_urls to
 * either a scene/page setting or a web page URL. OnTouchIcon routes a tap to the matching scene
 * change or in-app web view, then sends FINISHED to the main FSM. Start finds the Kantaisen and
 * Mugen buttons, syncs the total-war flag, and hides the window and debug button. Update watches
 * UserDataManager's isTotalWar and swaps which of those two buttons shows.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Worldシーン用のメニュー処理
/// </summary>
public class PanelMenuController : MonoBehaviour
{
	public PlayMakerFSM		main_fsm;		//メインのfsm
	public GameObject		window_obj;		//メニューオブジェクト
	public BaseSceneManager baseSceneManager;

    public GameObject debug_button_obj;

	/// <summary>
	/// DisableBack saves the scene manager's back setting here before turning it off, and
	/// EnableBack writes it back.
	/// </summary>
	private bool memBackEnabled;

	/// <summary>
	/// Values are either MyPageSceneManager.ScenePageName entries, handled as scene changes, or URL
	/// strings, opened in the web view. Mugen and Kantaisen share one page URL. A key not in this
	/// table makes the lookup in OnTouchIcon throw KeyNotFoundException.
	/// </summary>
	private Dictionary<string, object> btn_urls = new Dictionary<string, object>() {
		{ "Mugen",		EnvironmentConfig.KantaisenPageURL },
		{ "Kantaisen",	EnvironmentConfig.KantaisenPageURL },
		{ "Mission",	MyPageSceneManager.WorldSceneNames },
		{ "Senin",		MyPageSceneManager.CrewTopSceneNames },
		{ "Dock",		MyPageSceneManager.DockTopSceneNames },
		{ "Syoukai",	MyPageSceneManager.GachaSceneNames },
		{ "Jisseki",	EnvironmentConfig.JissekiPageURL },
		{ "Sendan",		MyPageSceneManager.GuildTopSceneNames },
		{ "Bosyuu",		EnvironmentConfig.BosyuuPageURL },
		{ "Profile",	EnvironmentConfig.ProfilePageURL },
		{ "Sns",		EnvironmentConfig.SnsPageURL },
		{ "Item",		EnvironmentConfig.ItemPageURL },
		{ "Shop",		EnvironmentConfig.ShopPageURL },
		{ "Crystal",	EnvironmentConfig.CrystalPageURL },
		{ "Koukan",		EnvironmentConfig.KoukanPageURL },
		{ "Present",	EnvironmentConfig.PresentPageURL },
		{ "Help",		EnvironmentConfig.HelpPageURL },
		{ "Settei",		EnvironmentConfig.SetteiPageURL },
		{ "Tassei",		EnvironmentConfig.TasseiPageURL },
		{ "Code",		EnvironmentConfig.InviteCodePageURL },
		{ "Kisyuhen",	EnvironmentConfig.KisyuhenPageURL },
		{ "Tanmatsu",	EnvironmentConfig.TanmatsuPageURL }
	};

	/// <summary>
	/// Set in Start; UpdateTotalWarUI uses them, so SetTotalWarFlag must not be called before Start
	/// has run.
	/// </summary>
	private GameObject btn_kantaisen = null;
	private GameObject btn_mugen = null;

	private bool m_isTotalWar = false;

	void Start () {

		// These lookups depend on the window keeping the Black_base/Button_Kantaisen and
		// Black_base/Button_Mugen hierarchy.
		Transform blackBase = window_obj.transform.FindChild ("Black_base");
		this.btn_kantaisen = blackBase.FindChild ("Button_Kantaisen").gameObject;
		this.btn_mugen = blackBase.FindChild ("Button_Mugen").gameObject;

		// Without a UserDataManager instance the flag keeps its false default, so the Kantaisen
		// button is shown.
		if ( BaseSingleton<UserDataManager>.Instance != null )
		{
			SetTotalWarFlag( BaseSingleton<UserDataManager>.Instance.isTotalWar != 0 );
		}
			
		this.UpdateTotalWarUI ();

		this.window_obj.SetActive (false);
        this.debug_button_obj.SetActive(false);
	}
	
	void Update () {

		if ( BaseSingleton<UserDataManager>.Instance != null )
		{
			// The cached flag is compared with the manager's value every frame, and the buttons
			// are refreshed only when total-war status changes.
			if (m_isTotalWar != (BaseSingleton<UserDataManager>.Instance.isTotalWar != 0))
			{
				SetTotalWarFlag(BaseSingleton<UserDataManager>.Instance.isTotalWar != 0);
				UpdateTotalWarUI ();
			}
		}
	}

	void EnableBack()
	{
		this.baseSceneManager.IsBackEnabled = this.memBackEnabled;
	}

	void DisableBack()
	{
		this.memBackEnabled = this.baseSceneManager.IsBackEnabled;
		this.baseSceneManager.IsBackEnabled = false;
	}

	/// <summary>
	/// ボタンが押されているかどうかを監視する関数
	/// SendEventのアタッチが面倒なので、ボタンが押されたことを検知して飛ばす
	/// </summary>
	void OnTouchIcon()
	{
		// Restores the value saved by DisableBack; if DisableBack never ran, memBackEnabled is
		// still false and back handling gets turned off.
		this.EnableBack();
        // The tapped object's name without its Button_ prefix becomes the key, so Button_Shop
        // gives Shop.
        string selecTarget = NGuiEventsToPlaymakerFsmEvents.currentTouch.current.name.Replace("Button_", string.Empty);
        switch (selecTarget)
        {
            case "Profile":
                // Profile does not use btn_urls and passes the current user's id as the page
                // argument.
                MyPageSceneManager.ChangeSceneAsync("MyPage", "Profile", new List<object> { BaseSingleton<UserDataManager>.Instance.User.UserId });
                this.main_fsm.SendEvent("FINISHED");
                break;
            default:
                object selectedScene = this.btn_urls[selecTarget];
                if (selectedScene is MyPageSceneManager.ScenePageName)
                {
                    var sceneSetting = selectedScene as MyPageSceneManager.ScenePageName;

                    // Tapping the entry for the scene and page already shown does nothing, except
                    // on the MyPage Fleet page.
                    if (TFSceneManager.loadedLevelName == sceneSetting.SceneName && baseSceneManager.PageMoveCategory == sceneSetting.PageName)
                    {
                        //同じシーンの場合は艦隊画面以外なにもしない
                        if (TFSceneManager.loadedLevelName.CompareTo("MyPage") != 0 || baseSceneManager.PageMoveCategory.CompareTo("Fleet") != 0)
                        {
                            return;
                        }

                        // On the Fleet page without page arguments nothing happens either.
                        if (MyPageSceneManager.currentScene.pageArgs == null || MyPageSceneManager.currentScene.pageArgs.Count == 0)
                        {
                            DebugUtils.Log("guild is not args");
                            return;
                        }

                        // The first loaded menu scene with a fleet view decides what happens. If
                        // it shows the player's own guild nothing happens; otherwise the same
                        // scene and page are loaded again without arguments. If no fleet view is
                        // found, control falls through to the general handling below.
                        List<GameObject> scene_list = MenuSceneManager.instance.scenes_obj_list;
                        for (int i = 0; i < scene_list.Count; i++)
                        {
                            MenuFleetViewController scene = scene_list[i].GetComponent<MenuFleetViewController>();
                            if (scene != null)
                            {
                                if (scene.guildData.IsMyGuild)
                                {
                                    DebugUtils.Log("my guild");
                                    return;
                                }
                                else
                                {
                                    MyPageSceneManager.ChangeScene(sceneSetting.SceneName, sceneSetting.PageName);
                                    this.main_fsm.SendEvent("FINISHED");
                                    DebugUtils.Log("not my guild");
                                    return;
                                }
                            }
                        }
                    }

                    MissionDataEscape();

                    // Inside the loaded scene, except CrewManagementTop, only the page is
                    // switched; Mission goes to the mission list; anything else loads its scene
                    // and page asynchronously.
                    if (sceneSetting.SceneName == TFSceneManager.loadedLevelName && sceneSetting.SceneName != "CrewManagementTop")
                    {
                        baseSceneManager.ChangeScenes(sceneSetting.PageName, new object[] { });
                    }
                    else if( sceneSetting.SceneName == "Mission" )
                    {
                        MyPageSceneManager.ChangeSceneToMissionList();
                    }
                    else
                    {
                        MyPageSceneManager.ChangeSceneAsync(sceneSetting.SceneName, sceneSetting.PageName, string.Empty);
                    }
                }
                else if (selectedScene is string)
                {
                    MissionDataEscape();

                    string uri = selectedScene as string;
                    // The flag is joined with ? or &, depending on whether the URL already has a
                    // query, so a URL ending in ?a=1 gets &mission_flg=1 when leaving the Mission
                    // scene.
                    string separator = "?";
                    if (uri.IndexOf("?") >= 0)
                    {
                        separator = "&";
                    }

                    // Mission adds mission_flg=1 and LimitMission adds mission_flg=3. From any
                    // other scene, the current scene and page go to
                    // MyPageSceneManager.PushSceneCheck only when
                    // IgnorePageSceneManager.PushSceneCheck returns true for them.
                    if (TFSceneManager.loadedLevelName == "Mission")
                    {
                        uri += separator + "mission_flg=1";
                    }
                    else if (TFSceneManager.loadedLevelName == "LimitMission")
                    {
                        uri += separator + "mission_flg=3";
                    }
                    else if (this.baseSceneManager != null && IgnorePageSceneManager.PushSceneCheck(TFSceneManager.loadedLevelName, this.baseSceneManager.PageMoveCategory, string.Empty))
                    {
                        MyPageSceneManager.PushSceneCheck(TFSceneManager.loadedLevelName, this.baseSceneManager.PageMoveCategory, string.Empty);
                    }

                    // The URL is stored on GameWork and is also passed as the page name of the web
                    // view scene.
                    BaseSingleton<GameWork>.Instance.simple_webview_url = uri;
                    MyPageSceneManager.ChangeSceneAsync(TFSceneManager.SIMPLE_WEBVIEW, uri, string.Empty);
                }

                // FINISHED is sent for both scene and URL entries, but not on any of the early
                // returns above.
                this.main_fsm.SendEvent("FINISHED");
                break;
        }
    }

    private void MissionDataEscape()
    {
        //ミッションシーンからの遷移では古い画像を読み込みに遅延させないために外部URLより先に不要になる可能性の高いデータをスタックに入れておく
        if (TFSceneManager.loadedLevelName == MyPageSceneManager.SCENE_NAMES.Mission.ToString() || TFSceneManager.loadedLevelName == MyPageSceneManager.SCENE_NAMES.LimitMission.ToString())
        {
            // Pushes the current mission scenes onto the stack and then copies the whole stack
            // into MissionWork, so the buffer includes what was just pushed.
            MissionManager.instance.stackScenesStack.Push(MissionManager.instance.currentScenes);
            BaseSingleton<MissionWork>.Instance.MissionScenesBuf = MissionManager.instance.stackScenesStack.ToArray();
        }
    }

    void OnDebugButton()
    {
        // Opens the debug page through the same web view path as URL entries, but without mission
        // flags, scene stacking or FINISHED.
        string uri = EnvironmentConfig.BaseURL + "/debug/index";
        BaseSingleton<GameWork>.Instance.simple_webview_url = uri;
        MyPageSceneManager.ChangeSceneAsync(TFSceneManager.SIMPLE_WEBVIEW, uri, string.Empty);
    }

	
	void PlaySelect()
	{
		SoundManager.PlaySelectSound ();
	}
	void PlayCancel()
	{
		SoundManager.PlayCancelSound ();
	}

	public void SetTotalWarFlag(bool isTotalWar)
	{
		m_isTotalWar = isTotalWar;

		UpdateTotalWarUI ();
	}

	public void UpdateTotalWarUI()
	{
		// Exactly one of the two buttons is active: Mugen during total war, Kantaisen otherwise.
		if (m_isTotalWar)
		{
			this.btn_kantaisen.SetActive (false);
			this.btn_mugen.SetActive (true);
		}
		else
		{
			this.btn_kantaisen.SetActive (true);
			this.btn_mugen.SetActive (false);
		}
	}
}
