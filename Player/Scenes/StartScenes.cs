// The scene table: the scenes of the start-up, title, download, sign-in and My Page.
using System;
using System.Collections.Generic;
using BossPart;
using MissionBattle;
using HutongGames.PlayMaker;
using UnityEngine;

public static partial class SceneTable
{
    static void StartScenes()
    {
        Scene(FirstScene, Obj("SceneObj", typeof(CheckServer)), Obj("Splash_RennotoLogo", typeof(Animation)));
        // Initialize and its "common" child stay for the whole run (DontDestroyOnLoad): they hold
        // the code's global objects, found by type (BaseSingleton, MasterDataManager, MasterDB, the
        // GvG connection that Communication opens and GuildBattle uses) or by name ("SoundManager",
        // whose AudioListener the battle scenes switch).
        Scene("Initialize", Obj("Initialize", typeof(Initialize)),
            Obj("Initialize/common", typeof(GameWork), typeof(UserDataManager),
                typeof(MasterDBManager), typeof(MasterDataManager), typeof(MasterDB),
                typeof(MissionWork), typeof(MissionBattleWork), typeof(CheckUpdateBundle),
                typeof(ImagesPoolLoader), typeof(FullSizeImagePoolLoader), typeof(GvGNetworkManager)),
            Obj("Initialize/common/SoundManager", typeof(SoundManager), typeof(AudioListener)),
            // MenuGiftData reads the loading indicator's "Container" child: the container it shows and hides.
            Obj("Initialize/common/Loading/Container"), Obj("Initialize/common/Loading", typeof(Loading)),
            Value("Initialize/common/Loading", typeof(Loading), "container", "Initialize/common/Loading/Container"),
            // These rename or destroy their own object, so each has one of its own (the tutorial's
            // step manager goes away at the first My Page visit).
            Obj("Initialize/common/TFIAPManager", typeof(TFIAPManager)),
            Obj("Initialize/common/ApiErrorPopupManager", typeof(ApiErrorPopupManager)),
            Obj("Initialize/TutorialStepManager", typeof(TutorialStepManager)),
            // GameApiManager and its state machine have an object of their own: the machine's messages
            // (Success, Error, ...) are for GameApiManager alone.
            Obj(Api, typeof(GameApiManager)), Graph(Api, ApiGraph(Api)), Value(Api, typeof(GameApiManager), "fsm", Api));
        // Fox: no class of the code belongs to it; its state machine moves on to MultiplatformManage.
        Scene("Fox", Graph("Fox", new FsmGraph("Start").State("Start", FsmAction.LoadScene("MultiplatformManage"))));
        Scene("MultiplatformManage", Obj("SceneObj", typeof(MultiplatformManage)), UiRoot(),
            Obj(UIManager.UICAMERA_PATH + "Anchor/Panel"));
        Scene("Movie", Obj("SceneObj", typeof(MovieManager)));
        // Top: the start button (TopManager.OnStartClick: the user's terms, then the terms window, then
        // the download); the terms window (shown by TopTermsManager.OpenWindow) and its agree button, its
        // disagree button (the refusal window, whose close closes the terms), and its terms and privacy
        // buttons, which open the detail window on that page (its tabs, its close); the settings menu.
        string terms = Frame + "Panel_Terms", detail = terms + "/TermsWindow_Detail";
        Scene("Top", Obj("SceneObj", typeof(TopManager), typeof(TopTermsManager)), UiRoot(),
            Obj(Frame + "Panel_Title/Anchor_TopLeft/Button_Debug"),
            Obj(Frame + "Panel_Title/Anchor_BottomRight/Button_Config", typeof(NGuiEventsToPlaymakerFsmEvents)),
            Button(Frame + "Panel_Title/Button_Start", "SceneObj", typeof(TopManager), "OnStartClick"),
            Obj(terms, typeof(UIPanel)), Value("SceneObj", typeof(TopTermsManager), "termsPanel", terms),
            Value("SceneObj", typeof(TopTermsManager), "termsWindow", terms + "/TermsWindow"),
            Button(terms + "/TermsWindow/Button_Agree", "SceneObj", typeof(TopTermsManager), "OnAgreeYesButton"),
            Button(terms + "/TermsWindow/Button_Disagree", "SceneObj", typeof(TopTermsManager), "OnAgreeNgButton"),
            Button(terms + "/TermsWindow/Button_Terms", "SceneObj", typeof(TopTermsManager), "OnTermsButton"),
            Button(terms + "/TermsWindow/Button_Privacy", "SceneObj", typeof(TopTermsManager), "OnPrivacyButton"),
            Value("SceneObj", typeof(TopTermsManager), "termsWindow_NG", terms + "/TermsWindow_NG"),
            Button(terms + "/TermsWindow_NG/Button_Close", "SceneObj", typeof(TopTermsManager), "OnAgreeNgWindowCloseButton"),
            Value("SceneObj", typeof(TopTermsManager), "termsWindow_Detail", detail), TermsPages(detail),
            Button(detail + "/Button_Close", "SceneObj", typeof(TopTermsManager), "OnCloseDetailWindow"),
            SettingMenu(Frame + "Panel_Setting"));
        // TutorialCheck: its state machine asks for the tutorial's save point (TutorialStepManager.Check),
        // whose answer names the next scene.
        Scene("TutorialCheck", UiRoot(), Obj(Frame + "TopCamera"),
            Graph("TutorialCheck", new FsmGraph("Start").State("Start", FsmAction.SendMessage("Check", "TutorialStepManager"))));
        // Download: MasterDataManager finds AssetBundleLoadScene on "SceneObj" here (DownloadManager's
        // own download step is empty, it is not this scene's). The download button stands in the
        // recommendation window that CheckVersion shows.
        Scene("Download", Obj("SceneObj", typeof(AssetBundleLoadScene)), UiRoot(), Obj(Frame),
            Value("SceneObj", typeof(AssetBundleLoadScene), "recommendWindow", Frame + "RecommendWindow"), Hidden(Frame + "RecommendWindow"),
            Button(Frame + "RecommendWindow/Button_Download", "SceneObj", typeof(AssetBundleLoadScene), "OnRecommendButton"));
        Scene("Load", Obj("SceneObj", typeof(LoadManager)), UiRoot(), Obj(Frame + "TopCamera"));
        Scene("Communication", Obj("SceneObj", typeof(CommunicationManager)), UiRoot(), Obj(Frame + "WindowPanel"));
        // LogInBonus: LoginSceneViewController reads its cards and islands from LogInCamera's page.
        // A tapped card is turned (OnClick) and opened by LogInCamera's state machine, which then waits
        // in "touchIdle" for a touch of the screen, on which the code moves on to My Page.
        string login = Frame + "LogInCamera", page = login + "/Panel/page";
        Scene("LogInBonus", Obj("SceneObj", typeof(LoginSceneViewController)), UiRoot(), MainCamera("Main Camera"),
            Obj(login), Value("SceneObj", typeof(LoginSceneViewController), "loginCamera", login),
            Value("SceneObj", typeof(LoginSceneViewController), "loginPage", page), Hidden(page), LoginCards(page),
            Graph(login, new FsmGraph("Start").State("Start").On("OpenCard", "OpenCard")
                .State("OpenCard", FsmAction.Wait(1f)).On("FINISHED", "touchIdle").State("touchIdle").On("GO_NEXT", "End").State("End")));
        CampaignPopup();
        Scene("MyPage", Obj("SceneObj", typeof(MenuSceneManager)), UiRoot(), MyPageTop(),
            Pages(("MyPage", typeof(MenuSceneViewController)), ("PreparationTop", typeof(MenuPreparationTopViewController)),
                ("DockTop", typeof(MenuDockTopViewController)), ("Fleet", typeof(MenuFleetViewController)),
                ("Profile", typeof(MenuProfile))),
            // My Page's view hides its own panel and the one two levels above its status bar (its
            // serialized menuUserStatus, the header's) until its data is in.
            Obj(Body + "/Scenes_MyPage", typeof(UIPanel)), Obj(Body, typeof(UIPanel)), Obj(Frame + "TopCamera/Top", typeof(UIPanel)),
            Value(Body + "/Scenes_MyPage", typeof(MenuSceneViewController), "menuUserStatus", Frame + "TopCamera/Top/MainPanel/PlayerStatus"),
            Obj(Body + "/Scenes_MyPage/MenuManager"), Obj(Body + "/Scenes_MyPage/Scroll Bar"),
            // The manager's header, a UI camera: the view puts the campaign popup on its Top/MainPanel/Mypage_popup.
            Obj(Frame + "TopCamera", typeof(UICamera)), Value("SceneObj", typeof(MenuSceneManager), "header", Frame + "TopCamera"),
            MyPageButtons(), PanelMenu(), PreparationTop(), DockTop(), FleetPage(), ProfilePage(), GiftPopup(), LeaderPicture());
        Scene("TutorialMyPage", Obj("SceneObj", typeof(MenuTutorialManager)), UiRoot(), MyPageTop(),
            Pages(("MyPage", typeof(MenuTutorialViewController)), ("PreparationTop", null), ("DockTop", null)), TutorialMyPage());
    }

    /// The tutorial's My Page: the manager's Start shows its view, which takes the step from
    /// GameWork.mypage_work.tutorial_type, opens the guide's lines in a MenuWindow (a copy of the
    /// tutorial panel, whose backdrop a tap moves on) and then moves the step's button onto the
    /// tutorial panel and lets it be pressed. The armory button opens the preparation page (its crew
    /// or dock button is next), the dock button the dock page (its ship list button). The buttons
    /// send the view's OnClick, which reads the button's name; the ship list and fleet battle buttons
    /// OnClickWebView, which opens the step's page.
    static Action TutorialMyPage()
    {
        string view = Body + "/Scenes_MyPage", bottom = view + "/Anchor Bottom/", armory = Body + "/Scenes_PreparationTop/",
            dock = Body + "/Scenes_DockTop/", top = Frame + "TopCamera/Top/MainPanel/", title = top + "Anchor_TopLeft/Title/",
            panel = Frame + "TutorialCamera/Top/TutorialPanel";
        Type manager = typeof(MenuTutorialManager), tutorial = typeof(MenuTutorialViewController);
        var parts = new List<Action>
        {
            Obj(view, typeof(UIPanel), typeof(PlayMakerFSM)), Obj(bottom + "Button_Mission/Button_Eff"),
            Obj(bottom + "Button_Agency/info"), Obj(bottom + "Button_Guild/info"), Obj(bottom + "Button_FleetBattle/Effect"),
            Obj(bottom + "Button_FleetBattle/Button_Cover", typeof(UISprite)), Obj(bottom + "Button_FleetBattle/Label_Time", typeof(UILabel)),
            Obj(top + "Anchor_TopRight/Menu_Button/Button_home", typeof(UISprite)), Value(view, tutorial, "homeBtn", top + "Anchor_TopRight/Menu_Button/Button_home"),
            Value(view, tutorial, "menuUserStatus", top + "PlayerStatus"), Value(view, tutorial, "ArmoryTop", armory.TrimEnd('/')),
            Value(view, tutorial, "dockTop", dock.TrimEnd('/')), Objects(view, tutorial, "mypageTop", bottom.TrimEnd('/')),
            // The scene's sample menu data: the view writes the tutorial's level and experience over it.
            Value(view, tutorial, "mypage_info_data", new TextAsset("{}")),
            Obj(title + "Title_base/icon", typeof(UISprite)), Obj(title + "Title_base/Label_Title", typeof(UILabel)),
            Obj(title + "Message_base/Label_Message", typeof(UILabel)),
            Value("SceneObj", manager, "menuTutoView", view), Value("SceneObj", manager, "sceneTitleUI", title.TrimEnd('/')),
            Value("SceneObj", manager, "playerStatus", top + "PlayerStatus"), Value("SceneObj", manager, "titleIcon", title + "Title_base/icon"),
            // The tutorial panel: the finger and the black backdrop that point at a button, and what
            // MenuWindow's copy of it reads (skip button, guide character, message, backdrop, tips).
            Hidden(panel, typeof(UIPanel)), Obj(panel + "/Button_Skip"), Obj(panel + "/Anchor_BottomRight/NaviChara", typeof(Animation)),
            Obj(panel + "/Anchor_BottomRight/NaviChara/Face", typeof(UISprite)), Obj(panel + "/MessageWindow/Label_Message", typeof(UILabel)),
            Obj(panel + "/Anchor_Center/BG_Black", typeof(UISprite)), Obj(panel + "/Anchor_TopLeft/Tutorial_Image", typeof(UITexture)),
            Obj(panel + "/Tutorial_Finger/Finger_Rotation/Icon_Finger", typeof(UISprite)),
            Value("SceneObj", manager, "tutorialPanel", panel), Value("SceneObj", manager, "fingerIcon", panel + "/Tutorial_Finger"),
            Value("SceneObj", manager, "bg_Black", panel + "/Anchor_Center/BG_Black"),
        };
        foreach (var (name, field) in new[] { ("Agency", "button_agency"), ("Armory", "button_Armory"), ("FleetBattle", "button_FleetBattle"),
            ("Guild", "button_Guild"), ("Mission", "button_Mission") })
        {
            string path = bottom + "Button_" + name;
            parts.Add(Obj(path, typeof(UIButton), typeof(UISprite), typeof(BoxCollider)));
            parts.Add(Value(view, tutorial, field, path));
            parts.Add(MessageButton(path, view, name == "FleetBattle" ? "OnClickWebView" : "OnClick"));
        }
        foreach (string path in new[] { armory + "Button_CrewTop", armory + "Button_Dock", dock + "Button_ShipList" })
        {
            parts.Add(Obj(path, typeof(UISprite), typeof(BoxCollider)));
            parts.Add(MessageButton(path, view, path.EndsWith("ShipList") ? "OnClickWebView" : "OnClick"));
        }
        return Group(parts.ToArray());
    }

    /// The terms detail window's pages, as TopTermsManager.pageInfo holds them (in the order Terms,
    /// Privacy, FundSettlement, SpecificTrade): each page (also the manager's termsDetail_<page>) with the
    /// label that takes the server's text, and its tab, a button with its label, which shows that page.
    static Action TermsPages(string detail)
    {
        string[] pages = { "Terms", "Privacy", "FundSettlement", "SpecificTrade" };
        string[] tabs = { "OnDetailTab_Terms", "OnDetailTab_Privacy", "OnDetailTab_FundSettlement", "OnDetailTab_SpecificTrade" };
        var parts = new List<Action>();
        for (int i = 0; i < pages.Length; i++)
            parts.Add(Group(Obj(detail + "/Page_" + pages[i] + "/Label", typeof(UILabel)), Obj(detail + "/Tab_" + pages[i] + "/Label", typeof(UILabel)),
                Value("SceneObj", typeof(TopTermsManager), "termsDetail_" + pages[i], detail + "/Page_" + pages[i]),
                Button(detail + "/Tab_" + pages[i], "SceneObj", typeof(TopTermsManager), tabs[i])));
        parts.Add(() => settings.Add(() =>
        {
            var manager = At("SceneObj", typeof(TopTermsManager));
            var infos = (Array)Field(typeof(TopTermsManager), "pageInfo").GetValue(manager);
            for (int i = 0; i < pages.Length; i++)
            {
                object info = infos.GetValue(i);
                string page = detail + "/Page_" + pages[i], tab = detail + "/Tab_" + pages[i];
                foreach (var (field, value) in new (string, UnityEngine.Object)[] { ("contentRoot", Make(page)),
                    ("termsLabel", At(page + "/Label", typeof(UILabel))), ("tabSprite", At(tab, typeof(UIButton))), ("tabLabel", At(tab + "/Label", typeof(UILabel))) })
                {
                    var f = info.GetType().GetField(field);
                    // The child the engine filled in for the field while the scene was not yet set goes.
                    GameObject filled = (f.GetValue(info) as Component)?.gameObject ?? f.GetValue(info) as GameObject;
                    if (filled != null && filled.transform.parent == manager.transform && filled.name == field) UnityEngine.Object.DestroyImmediate(filled);
                    f.SetValue(info, value);
                }
            }
        }));
        return Group(parts.ToArray());
    }

    /// The title's settings menu (TopManager.settingMenu): its machine opens the Android menu on
    /// OpenAndroidMenu (the config button's event, as TopManager.Start sets it) and closes it on
    /// CloaseEnvMenu (its close button's, which OnClearCache sends too); its data repair button asks
    /// whether to clear the cache (OnClearCache).
    static Action SettingMenu(string setting)
    {
        string menu = setting + "/AndroidMenu";
        return Group(Value("SceneObj", typeof(TopManager), "settingMenu", setting), Hidden(menu),
            Graph(setting, new FsmGraph("Idle").State("Idle").On("OpenAndroidMenu", "Open")
                .State("Open", FsmAction.Activate(menu, true)).On("CloaseEnvMenu", "Close")
                .State("Close", FsmAction.Activate(menu, false)).On("FINISHED", "Idle")),
            FsmButton(Frame + "Panel_Title/Anchor_BottomRight/Button_Config", setting, "OpenEnvMenu"),
            Button(menu + "/Button_DataRepair", "SceneObj", typeof(TopManager), "OnClearCache"),
            FsmButton(menu + "/Button_Close", setting, "CloaseEnvMenu"));
    }

    /// My Page's campaign popup (the prefab Popup_BeginnersBonus, which the view copies when the server
    /// tells of a campaign): its title and caption, its closing animation, and its buttons: the single
    /// one (a campaign with no page) and the pair, whose OK opens the campaign's page and whose close
    /// closes it.
    static void CampaignPopup() => PrefabContent("Popup_BeginnersBonus", go =>
    {
        var window = go.AddComponent<CampaignLoginBonusWindow>();
        Set(window, "label_title", Child(go, "Popup/Label_Title", typeof(UILabel)).GetComponent<UILabel>());
        Set(window, "label_caption", Child(go, "Popup/Label_Caption", typeof(UILabel)).GetComponent<UILabel>());
        go.AddComponent<Animation>().AddClip(new AnimationClip { name = "Popup_Close", length = 0.3f }, "Popup_Close");
        foreach (var (path, method) in new[] { ("Popup/Button_Single", "OnClickOKBtn"), ("Popup/Button_Double/Button_OK", "OnClickOKBtn"),
            ("Popup/Button_Double/Button_Close", "OnClickClose") })
            Child(go, path, typeof(UIButton)).GetComponent<UIButton>().onClick.Add(new EventDelegate(window, method));
    });

    const string Api = "Initialize/common/GameApiManager";

    /// A button whose UIButtonMessage sends the method, with the button as its argument, to the object at target.
    static Action MessageButton(string path, string target, string method) => () =>
    {
        Make(path);
        settings.Add(() =>
        {
            GameObject go = Make(path);
            UIButtonMessage m = go.GetComponent<UIButtonMessage>() ?? go.AddComponent<UIButtonMessage>();
            m.target = Make(target);
            m.functionName = method;
        });
    };

    /// The login bonus page's four cards (each turned by OnClick and opened by LogInCamera's machine)
    /// and its seven islands.
    static Action LoginCards(string page) => () =>
    {
        for (int i = 1; i <= 4; i++)
        {
            string card = page + "/Cards/Card0" + i;
            Make(card + "/CardFace", typeof(UISprite));
            Make(card + "/CardFace/Icon_Item", typeof(UITexture));
            Make(card + "/CardFace/Label_GET", typeof(UILabel));
            Make(card + "/CardFace/Icon_Fortune", typeof(UISprite));
            MessageButton(card, "SceneObj", "OnClick")();
            FsmButton(card, Frame + "LogInCamera", "OpenCard")();
        }
        for (int i = 1; i <= 7; i++) Make(page + "/LogIn_Island/Island_" + i, typeof(UISprite));
    };

    /// My Page's menu buttons: each sends MenuSceneViewController.OnClick, which reads the button's
    /// name; the view's fields are these buttons (the battle buttons with the parts it reads).
    static Action MyPageButtons()
    {
        string view = Body + "/Scenes_MyPage", bottom = view + "/Anchor Bottom/";
        var parts = new List<Action> { Value(view, typeof(MenuSceneViewController), "baseSceneManager", "SceneObj"),
            Obj(bottom + "Button_Mission/Button_Eff"), MessageButton(Frame + "TopCamera/Top/MainPanel/Button_Alert", view, "OnClickCaution") };
        foreach (var (name, field) in new[] { ("Agency", "button_agency"), ("Armory", "button_Armory"), ("FleetBattle", "button_FleetBattle"),
            ("MugenBattle", "button_MugenBattle"), ("Guild", "button_Guild"), ("Mission", "button_Mission"), ("FlashBack", "button_FlashBack") })
        {
            string path = bottom + "Button_" + name;
            parts.Add(Obj(path, typeof(UIButton)));
            parts.Add(Value(view, typeof(MenuSceneViewController), field, path));
            parts.Add(MessageButton(path, view, "OnClick"));
            if (name.EndsWith("Battle"))
                parts.Add(Group(Obj(path + "/Effect"), Obj(path + "/Button_Cover", typeof(UISprite)), Obj(path + "/Base", typeof(UISprite)),
                    Obj(path + "/Label_Time", typeof(UILabel))));
        }
        return Group(parts.ToArray());
    }

    /// The menu panel (PanelMenuController on "Panel_Menu", found by MenuSceneManager): the header's
    /// menu button opens its window; each "Button_<key>" of the window's Black_base sends TouchIcon,
    /// on which the machine calls OnTouchIcon (the key is the touched button's name); the close button
    /// closes it.
    static Action PanelMenu()
    {
        string menu = Frame + "TopCamera/Top/Panel_Menu", window = menu + "/Window", keys = window + "/Black_base/Button_";
        var parts = new List<Action>
        {
            Obj(menu, typeof(PanelMenuController)),
            Graph(menu, new FsmGraph("Idle").State("Idle").On("OpenMenu", "Open")
                .State("Open", FsmAction.SendMessage("PlaySelect", menu), FsmAction.SendMessage("DisableBack", menu), FsmAction.Activate(window, true))
                    .On("TouchIcon", "Touch").On("CloseMenu", "Close")
                .State("Touch", FsmAction.SendMessage("PlaySelect", menu), FsmAction.SendMessage("OnTouchIcon", menu)).On("FINISHED", "Close")
                .State("Close", FsmAction.Activate(window, false), FsmAction.SendMessage("EnableBack", menu)).On("FINISHED", "Idle")),
            Value(menu, typeof(PanelMenuController), "main_fsm", menu), Value(menu, typeof(PanelMenuController), "window_obj", window),
            Value(menu, typeof(PanelMenuController), "baseSceneManager", "SceneObj"), Value("SceneObj", typeof(MenuSceneManager), "panel_menuFSM", menu),
            FsmButton(Frame + "TopCamera/Top/MainPanel/Anchor_TopRight/Menu_Button/Button_Menu", menu, "OpenMenu"),
            FsmButton(window + "/Button_Close", menu, "CloseMenu"),
        };
        foreach (string key in new[] { "Kantaisen", "Mugen", "Mission", "Senin", "Dock", "Syoukai", "Jisseki", "Sendan", "Bosyuu", "Profile",
            "Sns", "Item", "Shop", "Crystal", "Koukan", "Present", "Help", "Settei", "Tassei", "Code", "Kisyuhen", "Tanmatsu" })
            parts.Add(FsmButton(keys + key, menu, "TouchIcon"));
        return Group(parts.ToArray());
    }

    /// The armory page: its buttons send OnClick to the page's machine, which shows the loading
    /// indicator (LoadingOn) and calls the view's OnClick (both read the touched button's name).
    static Action PreparationTop()
    {
        string view = Body + "/Scenes_PreparationTop";
        return Group(Value(view, typeof(MenuPreparationTopViewController), "baseSceneManager", "SceneObj"),
            Graph(view, new FsmGraph("Idle").State("Idle").On("OnClick", "Click")
                .State("Click", FsmAction.SendMessage("LoadingOn"), FsmAction.SendMessage("OnClick")).On("FINISHED", "Idle")),
            FsmButton(view + "/Button_CrewManagementTop", view, "OnClick"), FsmButton(view + "/Button_DockTop", view, "OnClick"));
    }

    /// The dock page: its buttons send MenuDockTopViewController.OnClick, which opens the dock's web pages.
    static Action DockTop()
    {
        string view = Body + "/Scenes_DockTop", main = view + "/MainPanel", production = main + "/Anchor_Center/Button_Production";
        return Group(Obj(production, typeof(BoxCollider)), Obj(production + "/Impossible"),
            Value(view, typeof(MenuDockTopViewController), "dockPageTop", main),
            Value(view, typeof(MenuDockTopViewController), "button_Production", production),
            Value(view, typeof(MenuDockTopViewController), "impossible", production + "/Impossible"),
            Value(view, typeof(MenuDockTopViewController), "basescenemanager", "SceneObj"),
            MessageButton(production, view, "OnClick"), MessageButton(main + "/Anchor_Center/Button_ShipList", view, "OnClick"),
            MessageButton(main + "/Anchor_Center/Button_PartList", view, "OnClick"));
    }

    /// The fleet (guild) page: its page and bottom buttons as the view reads them; each button sends
    /// OnClick to the page's machine, which calls the view's OnClick (it reads the touched button's
    /// name: the notice board opens the Board scene, the others the guild's web pages). The page's top
    /// button opens the fleet's window of choices, whose icons go on as the view's OnClickWindowIcon
    /// (by the icon's name, a web page of the fleet); its rank point button calls OnClickGuildRankRewardBtn.
    static Action FleetPage()
    {
        string view = Body + "/Scenes_Fleet", page = view + "/page", bottom = page + "/Anchor Bottom/Positioner/", mine = bottom + "NormalButton";
        string move = Frame + "TopCamera/Top/MainPanel/MoveWindow", notMove = Frame + "TopCamera/Top/MainPanel/NotMoveWindow";
        string icons = Frame + "TopCamera/Top/MainPanel/FleetMenuWindow", rankPoint = page + "/Anchor Top Left/Button_RankPoint";
        var parts = new List<Action>
        {
            Obj(page + "/Anchor Top Left/MemberList/Label_MemberNum", typeof(UILabel)), Obj(bottom + "DetailButton"), Obj(bottom + "OtherDetailButton"),
            Obj(bottom + "OtherButton/Button_Move/Label", typeof(UILabel)), Obj(mine + "/requestInfo"), Obj(mine + "/Button_NoticeBoard/info"),
            Obj(Frame + "TopCamera/Top/MainPanel/NotMoveWindow/Label_Message", typeof(UILabel)),
            Value(view, typeof(MenuFleetViewController), "page", page), Value(view, typeof(MenuFleetViewController), "button_myGuild", mine),
            Value(view, typeof(MenuFleetViewController), "button_otherGuild", bottom + "OtherButton"),
            Value(view, typeof(MenuFleetViewController), "basescenemanager", "SceneObj"),
            Graph(view, new FsmGraph("Idle").State("Idle").On("OnClick", "Click").On("GoMoveWindowEvent", "Move").On("OpenIconWindow", "IconWindow")
                .State("Click", FsmAction.SendMessage("OnClick")).On("FINISHED", "Idle")
                // The move (join) window, unless the fleet's state forbids it (isCancel): its message and
                // button (body_text, button_text, by fleet, auto-join and request); the button goes on as
                // the view's OnClick ("RightButton"), the cancel closes it.
                .State("Move", FsmAction.BoolTest("isCancel", "Open", "Refuse")).On("Open", "MoveWindow").On("Refuse", "NotMoveWindow")
                .State("MoveWindow", FsmAction.SetProperty(move + "/Label_Message", typeof(UILabel), "text", "body_text"),
                    FsmAction.SetProperty(move + "/Button_RightButton/Label", typeof(UILabel), "text", "button_text"), FsmAction.Activate(move, true))
                    .On("OnClick", "MoveClick").On("CloseWindow", "Close")
                .State("MoveClick", FsmAction.Activate(move, false), FsmAction.SendMessage("OnClick")).On("FINISHED", "Idle")
                .State("NotMoveWindow", FsmAction.Activate(notMove, true)).On("CloseWindow", "Close")
                .State("IconWindow", FsmAction.Activate(icons, true)).On("OnClickWindowIcon", "IconClick").On("CloseWindow", "Close")
                .State("IconClick", FsmAction.Activate(icons, false), FsmAction.SendMessage("OnClickWindowIcon")).On("FINISHED", "Idle")
                .State("Close", FsmAction.Activate(move, false), FsmAction.Activate(notMove, false), FsmAction.Activate(icons, false)).On("FINISHED", "Idle")),
            Obj(move + "/Label_Message", typeof(UILabel)), Obj(move + "/Button_RightButton/Label", typeof(UILabel)), Hidden(move), Hidden(notMove),
            FsmButton(move + "/Button_RightButton", view, "OnClick"), FsmButton(move + "/Button_Cancel", view, "CloseWindow"),
            FsmButton(notMove + "/Button_Close", view, "CloseWindow"), FsmButton(bottom + "OtherButton/Button_Move", view, "GoMoveWindowEvent"),
            Hidden(icons), FsmButton(page + "/Anchor Top Right/Button_FleetMenu", view, "OpenIconWindow"), FsmButton(icons + "/Button_Close", view, "CloseWindow"),
            Ref(view, typeof(MenuFleetViewController), "rankPointButton", rankPoint),
            Button(rankPoint, view, typeof(MenuFleetViewController), "OnClickGuildRankRewardBtn"),
        };
        foreach (string name in new[] { "Shop", "Search", "Request", "Setting", "PostChange", "InformationEdit", "Expulsion", "Secession" })
            parts.Add(FsmButton(icons + "/Button_" + name, view, "OnClickWindowIcon"));
        foreach (string name in new[] { "Master", "SubMaster", "Secession" })
            parts.Add(Value(view, typeof(MenuFleetViewController), "button_" + char.ToLower(name[0]) + name.Substring(1), mine + "/Button_" + name));
        foreach (string name in new[] { "NoticeBoard", "Member", "Role", "Title", "gvgRecord", "Secession" })
            parts.Add(FsmButton(mine + "/Button_" + name, view, "OnClick"));
        return Group(parts.ToArray());
    }

    /// The leader's full-size picture (MenuSceneManager.fullSizeChar), which My Page and the fleet page
    /// share (the fleet view's own imageChara stays empty, so it takes the manager's): the view shown
    /// puts itself in the machine of the picture's texture as voiceTarget, and a tap on the picture
    /// has the machine send that view OnClickCharaSe (the leader's voice).
    static Action LeaderPicture()
    {
        string picture = "SceneObj/fullSizeChar/CharTexture";
        return Group(Value(Body + "/Scenes_Fleet", typeof(MenuFleetViewController), "imageChara", null),
            Graph(picture, new FsmGraph("Idle").State("Idle").On("TapChara", "Voice")
                .State("Voice", FsmAction.SendMessageToVariable("OnClickCharaSe", "voiceTarget")).On("FINISHED", "Idle")),
            FsmButton(picture, picture, "TapChara"));
    }

    static Action MyPageTop()
    {
        string top = Frame + "TopCamera/Top/MainPanel/";
        return Group(Obj(Body), Obj(top + "Anchor_TopRight/Menu_Button/Button_home", typeof(UIButton)),
            Obj(top + "Anchor_TopRight/Menu_Button/Button_event", typeof(UIButton)), Obj(top + "Anchor_TopLeft/Title"),
            Obj(top + "NotMoveWindow"), Obj(top + "PlayerStatus", typeof(MenuUserStatus)), Obj(top + "Button_Alert"));
    }

    /// GameApiManager's state machine, as its code and comments describe it: one request at a time,
    /// Ready -GO_NEXT-> Send (SendRequest) -POSITIVE-> Success (Success()) -GO_NEXT-> Ready;
    /// Send -NEGATIVE-> Error (Error()) -NEGATIVE-> Ready; Send -TimeOut-> TimeOut (TimeOut());
    /// Send -Ready-> Ready (a timed-out request with no retry); Error/TimeOut -POSITIVE-> Send (a retry).
    static FsmGraph ApiGraph(string api) => new FsmGraph("Ready")
        .State("Ready").On("GO_NEXT", "Send")
        .State("Send", FsmAction.SendMessage("SendRequest", api))
            .On("POSITIVE", "Success").On("NEGATIVE", "Error").On("TimeOut", "TimeOut").On("Ready", "Ready")
        .State("Success", FsmAction.SendMessage("Success", api)).On("GO_NEXT", "Ready")
        .State("Error", FsmAction.SendMessage("Error", api)).On("NEGATIVE", "Ready").On("POSITIVE", "Send")
        .State("TimeOut", FsmAction.SendMessage("TimeOut", api)).On("POSITIVE", "Send");
}
