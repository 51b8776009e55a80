// The scene table: the scenes of the missions, limit missions, trial missions and dock.
using System;
using System.Collections.Generic;
using BossPart;
using MissionBattle;
using HutongGames.PlayMaker;
using UnityEngine;

public static partial class SceneTable
{
    // The mission flags and the lines between them that the map page holds.
    const int MapFlags = 10;

    static void MissionScenes()
    {
        MissionPrefabs();
        Scene("Mission", Obj("SceneObj", typeof(MissionManager)), UiRoot(), Obj(Frame + "TopCamera/Top"),
            Pages(MissionPages(("World", typeof(WorldViewController)), ("Map", typeof(MapViewController)),
                ("Drop", typeof(MissionDropViewController)), ("LimitMissionList", typeof(LimitMissionListViewController)))),
            Value("SceneObj", typeof(MissionManager), "mapViewController", MissionPage("Map")),
            WorldPage(), MapPage(), LimitMissionListPage(), MissionListPage(), SallySelectPage(), MissionResultPages(), MissionHeaderAndApRecovery());
        // The limit missions' pages run on MissionManager (its instance), as the Mission scene's do;
        // LimitMissionManager shows the list first. The scene has no map.
        Scene("LimitMission", Obj("SceneObj", typeof(MissionManager), typeof(LimitMissionManager)), UiRoot(),
            Obj(Frame + "TopCamera/Top"), Pages(MissionPages(("LimitMissionList", typeof(LimitMissionListViewController)))),
            Value("SceneObj", typeof(LimitMissionManager), "limitmission_top_scene", MissionPage("LimitMissionList")),
            Value("SceneObj", typeof(MissionManager), "mapViewController", null),
            LimitMissionListPage(), MissionListPage(), SallySelectPage(), MissionResultPages(), MissionHeaderAndApRecovery());
        Scene("TrialMissionSelect", Obj("SceneObj", typeof(TrialMissionSelect)), UiRoot(), Obj(Body));
        // Loaded additively by TrialMissionSelect, under a root of its own.
        Scene("TutorialMissionSelect", TutorialMissionSelect());
        // DockManager adds its parts, UI, touch and tutorial managers itself: the scene leaves them empty.
        // Its buttons send their messages to SceneObj, where those managers stand once added: back (a
        // panel back, or out of the dock), home (the web My Page), the view mode (the ship alone, or
        // with its panel again) and the parts type panel's dock button (back to the ship list); back
        // and the view mode turn their background on their press and back on their release.
        Scene("DockScene", Obj("SceneObj", typeof(DockManager)), UiRoot(),
            Value("SceneObj", typeof(DockManager), "partsManager", null), Value("SceneObj", typeof(DockManager), "uiManager", null),
            Value("SceneObj", typeof(DockManager), "touchManager", null), Value("SceneObj", typeof(DockManager), "tutorialManager", null),
            Obj(Frame + "Panel/Anchor Top Left/MenuTitleLabel", typeof(UILabel)),
            Obj(Frame + "Panel/Anchor Top Left/Sprite (tips_bar)"), Obj(Frame + "Panel/Anchor Top Left/TipsLabel"),
            DockPanel("PartsSelectPanel", "Anchor Bottom Right"), DockPanel("ShipSelectPanel", "Anchor Bottom Right"),
            DockPanel("ShipDetailPanel", "Anchor Top Right"), DockPanel("PartsTypeSelectPanel", "Anchor Bottom Right"),
            DockButton(Frame + "Panel/Anchor Top Left/Back Button", "OnClickBackButton", "OnPressBackButton", "OnReleaseBackButton"),
            MessageButton(Frame + "Panel/Anchor Top Right/Home Button", "SceneObj", "OnTapHomeButton"),
            DockButton(Frame + "Panel/Anchor Bottom Left/View Mode Button", "OnClickChangeViewButton", "OnPressViewModeButton", "OnReleaseViewModeButton"),
            MessageButton(Frame + "PartsTypeSelectPanel/Anchor Top Left/Dock Button", "SceneObj", "OnClickGoDockButton"),
            Obj("dummy000"), MainCamera("Main Camera"));
    }

    static string MissionPage(string page) => Body + "/Scenes_" + page;

    /// The airspaces (a Button_World each) and the limit missions' button.
    static Action WorldPage()
    {
        string w = MissionPage("World");
        return Group(Obj(w, typeof(WorldListBaseUI)), Value(w, typeof(WorldViewController), "sceneManager", "SceneObj"),
            Button(w + "/Button_LimitedMission", w, typeof(WorldViewController), "OnClickLimitedMissionButton"));
    }

    /// The map: its flags (a tap sends TouchFlag to the page's state machine, whose one state has the
    /// page handle the touched flag) and the lines between them; the mission name plate opens the
    /// selected flag's mission as its second tap does.
    static Action MapPage()
    {
        string m = MissionPage("Map"), plate = m + "/MissionNamePlate";
        Type view = typeof(MapViewController);
        var flags = new string[MapFlags];
        var lines = new string[MapFlags - 1];
        var parts = new List<Action>
        {
            Graph(m, new FsmGraph("Idle").Global("TouchFlag", "Flag").State("Idle").State("Flag", FsmAction.SendMessage("OnFlag"))),
            Value(m, view, "fsm", m), Value(m, view, "sceneManager", "SceneObj"),
            Value(m, view, "flag_view_obj", m + "/Flags"), Value(m, view, "line_view_obj", m + "/Lines"),
            Obj(plate, typeof(Animation)), Value(m, view, "mission_name_map_plate_obj", plate), FsmButton(plate, m, "TouchFlag"),
        };
        for (int i = 0; i < MapFlags; i++)
        {
            string flag = flags[i] = m + "/Flags/Flag" + (i + 1);
            parts.Add(Group(Obj(flag, typeof(MapFlagUI)), Obj(flag + "/FlagSprite", typeof(UISprite)),
                Obj(flag + "/ClearSprite", typeof(UISprite)), Obj(flag + "/NumberLabel", typeof(UILabel)), FsmButton(flag, m, "TouchFlag")));
            if (i < lines.Length) parts.Add(Obj(lines[i] = m + "/Lines/Line" + (i + 1), typeof(UISprite)));
        }
        parts.Add(Objects(m, view, "flag_objs", flags));
        parts.Add(Objects(m, view, "stage_line_objs", lines));
        return Group(parts.ToArray());
    }

    /// The limit missions' banners (a Button_LimitMission each).
    static Action LimitMissionListPage() =>
        Value(MissionPage("LimitMissionList"), typeof(LimitMissionListViewController), "LimitMissionBaseSceneManager", "SceneObj");

    /// A mission's stages (a Button_StageList each), in a scroll view; the alert the page shows over them
    /// (a tip after a lost or retreated sortie, or the server's notice), whose OK closes it; a stage's information button opens
    /// the stage's information window (StageInformation, over a dark back; its close and ranking buttons),
    /// its drop button the stage's drops page (StageDropList): the conditions' and the drops' lists, one
    /// shown at a time, switched by its two tabs (DropButtonSetting, each with the list it shows).
    static Action MissionListPage()
    {
        string l = MissionPage("MissionList"), grid = l + "/ScrollView/Grid", info = l + "/StageInformation", d = MissionPage("StageDropList"),
            alert = l + "/AlertPopUpWindow";
        Type view = typeof(MissionListViewController), window = typeof(StageInformation), drops = typeof(StageDropListViewController), tab = typeof(DropButtonSetting);
        var parts = new List<Action>
        {
            Value(l, view, "basescenemanager", "SceneObj"), Value(l, view, "MissionManager", "SceneObj"),
            Obj(l + "/ScrollView", typeof(UIScrollView)), Obj(grid, typeof(UIGrid)), Value(l, view, "grid", grid),
            Hidden(alert, typeof(AlertInformation)), Obj(alert + "/Label_Title", typeof(UILabel)), Obj(alert + "/Label_Message", typeof(UILabel)),
            Value(alert, typeof(AlertInformation), "titleLabel", alert + "/Label_Title"),
            Value(alert, typeof(AlertInformation), "messageLabel", alert + "/Label_Message"),
            Value(l, view, "alertPopUpWindow", alert), Button(alert + "/Button_OK", alert, typeof(AlertInformation), "OnClickOkButton"),
            Hidden(l + "/BackGround"), Ref(l, view, "BackGround", l + "/BackGround"),
            Hidden(info, window), Clips(info, "MissionSelect_PopUpWindow_Open", "MissionSelect_PopUpWindow_Close"), Ref(l, view, "popUpWindow", info),
            Ref(info, window, "Button_Ranking", info + "/Button_Ranking"), Button(info + "/Button_Ranking", info, window, "OnClickRanking"),
            Button(info + "/Button_Close", info, window, "OnClickClose"),
            Value(d, drops, "basescenemanager", "SceneObj"),
            Obj(d + "/Condition/Label_None", typeof(UILabel)), Ref(d, drops, "NonConditionItem", d + "/Condition/Label_None"),
        };
        foreach (var (list, type) in new[] { ("Condition", StageDropListViewController.ENUM_DROP_TYPE.CONDITION), ("Luck", StageDropListViewController.ENUM_DROP_TYPE.LUCK) })
        {
            string at = d + "/" + list, button = d + "/Tabs/Button_" + list, field = list.ToLower();
            parts.Add(Group(Ref(d, drops, field + "Object", at), Obj(at + "/Grid", typeof(UIGrid), typeof(UIScrollView)), Ref(d, drops, field + "Grid", at + "/Grid"),
                Obj(at + "/ScrollBar", typeof(UIScrollBar)), Ref(d, drops, field + "Bar", at + "/ScrollBar"),
                Obj(button, tab), Value(button, tab, "selectType", type), Button(button, button, tab, "OnClickDropButton")));
        }
        return Group(parts.ToArray());
    }

    /// What the mission scenes hold beside their pages: the header's back button (MissionManager.OnBack:
    /// the page before, or the scene before the missions), and the AP recovery window
    /// (MissionManager.apRecoveryWindow) that a stage or a retry taken with too little AP opens: its choice
    /// of a recovery item or crystals (ItemSelect), then the confirmation of the one chosen (ItemUse), whose
    /// OK asks the server for the recovery; each opens and closes by its animation.
    static Action MissionHeaderAndApRecovery()
    {
        string w = Body + "/ApRecoveryWindow", select = w + "/ItemSelect", use = w + "/ItemUse";
        Type window = typeof(ApRecoveryWindow);
        var parts = new List<Action>
        {
            Button(BackButton, "SceneObj", typeof(MissionManager), "OnBack"),
            Hidden(w, window), Ref("SceneObj", typeof(MissionManager), "apRecoveryWindow", w),
            Clips(select, "window_open", "window_close"), Clips(use, "window_open", "window_close"),
            Ref(w, window, "itemSelectWindow", select), Ref(w, window, "itemUseWindow", use),
            Button(select + "/Button_Item", w, window, "OnApItemUseButton"), Button(select + "/Button_Crystal", w, window, "OnCrystalUseButton"),
            Button(select + "/Button_Cancel", w, window, "OnCancelButton"),
            Button(use + "/Button_OK", w, window, "OnRecoveryButton"), Button(use + "/Button_Cancel", w, window, "OnCancelButton"),
        };
        foreach (var (field, at, type) in new[]
        {
            ("apLabel", select + "/Label_Ap", typeof(UILabel)), ("apGaugeSprite", select + "/Gauge_Ap", typeof(UISprite)),
            ("apItemCountLabel", select + "/Label_ItemCount", typeof(UILabel)), ("crystalCountLabel", select + "/Label_CrystalCount", typeof(UILabel)),
            ("apItemUseButtonLabel", select + "/Button_Item/Label", typeof(UILabel)), ("ctystalUseButtonLabel", select + "/Button_Crystal/Label", typeof(UILabel)),
            ("apAfterLabel", use + "/Label_Ap", typeof(UILabel)), ("apAfterGaugeSprite", use + "/Gauge_Ap", typeof(UISprite)),
            ("afterItemCountLabel", use + "/Label_Count", typeof(UILabel)), ("useItemIconSprite", use + "/Icon", typeof(UISprite)),
        })
            parts.Add(Group(Obj(at, type), Ref(w, window, field, at)));
        return Group(parts.ToArray());
    }

    /// The parties for a stage (a Button_PartyFormation each): a party opens the sortie window, whose OK
    /// button starts the sortie. A party that can't start (one that fails a limit mission's condition)
    /// opens an alert instead: limit mission 2010's (to the party formation, or cancel), 2014's (to the
    /// dock, or cancel), any other mission's (cancel).
    static Action SallySelectPage()
    {
        string s = MissionPage("SallySelect"), popup = s + "/PopupObject", window = popup + "/Window";
        string alert = popup + "/Alert", dock = popup + "/AlertParts", limit = popup + "/AlertLimitMission";
        Type view = typeof(MissionSallySelectViewController), info = typeof(SallyInformation);
        var images = new string[5];
        var backs = new string[5];
        var levels = new string[5];
        var parts = new List<Action>
        {
            Hidden(alert), Clips(alert, "window_open", "window_close"), Ref(s, view, "PopupAlert", alert),
            Button(alert + "/Button_Party", s, view, "OnClickPartyChoice"), Button(alert + "/Button_Cancel", s, view, "OnClickCancel"),
            Hidden(dock), Clips(dock, "window_open", "window_close"), Ref(s, view, "PopupAlert2", dock),
            Button(dock + "/Button_Dock", s, view, "OnClickDockTop"), Button(dock + "/Button_Cancel", s, view, "OnClickCancelParts"),
            Hidden(limit), Clips(limit, "window_open", "window_close"), Ref(s, view, "PopupAlert3", limit),
            Button(limit + "/Button_Cancel", s, view, "OnClickCancelLimitMission"),
            Value(s, view, "basescenemanager", "SceneObj"), Obj(popup, info), Obj(window, typeof(Animation)), Clips(window, "window_open", "window_close"),
            Value(s, view, "PopupObject", popup), Value(s, view, "PopupWindowObject", window),
            Value(popup, info, "basesceneManager", "SceneObj"), Value(popup, info, "AnimationObj", window),
            Value(popup, info, "OKButton", window + "/OKButton"), Button(window + "/OKButton", popup, info, "OnClickOK"),
        };
        for (int i = 0; i < 5; i++)
        {
            string chara = window + "/Chara" + i;
            parts.Add(Group(Obj(images[i] = chara + "/Image", typeof(UITexture)), Obj(backs[i] = chara + "/Back", typeof(UISprite)),
                Obj(levels[i] = chara + "/Lv", typeof(UILabel))));
        }
        parts.Add(Objects(popup, info, "chara_Image", images));
        parts.Add(Objects(popup, info, "chara_Bg_Sprite", backs));
        parts.Add(Objects(popup, info, "chara_Lv_Label", levels));
        parts.Add(Hidden(popup));
        parts.Add(Hidden(window));
        return Group(parts.ToArray());
    }

    /// The mission tutorial (TutorialMissionSelectManager): its screens (guide, training list, party,
    /// map) and the buttons that move its state machine on (TouchNext), and that machine as the code's
    /// steps define it: each step's methods, then a touch (GO_NEXT from TouchNext) or the step's own
    /// GO_NEXT, GO_SKIP, GO_LOOP or GO_CLOSE. The trial skips the map's hint, and after the sortie
    /// button its guide talks (one touch a line) before it opens the mission's connect page.
    static Action[] TutorialMissionSelect()
    {
        const string root = "TutorialMissionSelect", ui = root + "/UI/";
        Type manager = typeof(TutorialMissionSelectManager);
        FsmAction Do(string method) => FsmAction.SendMessage(method);
        FsmAction Touch(bool on) => FsmAction.SendMessage("TouchEnable", null, on);
        var graph = new FsmGraph("Ready")
            .State("Ready").On("GO_NEXT", "MapOpen").On("GO_SKIP", "MapOpen")
            .State("MapOpen", Do("MapOpenMessageWindow"), Touch(true)).On("GO_SKIP", "MapWait").On("GO_NEXT", "MapTouch")
            .State("MapWait", Touch(true)).On("GO_NEXT", "MapTouch")
            .State("MapTouch", Touch(false), Do("MapCloseMessageWindow"), Do("MapTouchFlag")).On("GO_NEXT", "ListFinger")
            .State("ListFinger", Do("ListShowFinger"), Touch(true)).On("GO_NEXT", "ListTouch")
            .State("ListTouch", Touch(false), Do("ListTouchButton")).On("GO_NEXT", "SelectFinger")
            .State("SelectFinger", Do("SelectShowFinger01"), Touch(true)).On("GO_NEXT", "SelectTroop")
            .State("SelectTroop", Do("SelectTouchTroop"), Do("SelectShowFinger02")).On("GO_NEXT", "SelectMission")
            .State("SelectMission", Touch(false), Do("SelectTouchMissionButton")).On("GO_NEXT", "GuideOpen")
            .State("GuideOpen", Do("GuideOpenMessageWindow")).On("FINISHED", "GuideSet")
            .State("GuideSet", Do("GuideSetMessage"), Touch(true)).On("GO_NEXT", "GuideCount")
            .State("GuideCount", Touch(false), Do("GuideCountMessage")).On("GO_LOOP", "GuideSet").On("GO_CLOSE", "GuideClose")
            .State("GuideClose", Do("GuideCloseMessageWindow"));
        string map = ui + "Map", list = ui + "List", party = ui + "Party", touch = ui + "BackgroundTouch";
        string[] buttons = { list + "/Button_Training", party + "/Button_Troop", party + "/Button_Sortie" };
        var parts = new List<Action>
        {
            Obj(root, manager), Graph(root, graph), Value(root, manager, "fsm", root),
            Objects(root, manager, "scene", ui + "Guide", list, party, map), Objects(root, manager, "btns", buttons),
            Objects(root, manager, "listBtns", buttons[0]), Objects(root, manager, "fingers", ui + "Finger0", ui + "Finger1", ui + "Finger2"),
            Objects(root, manager, "selectPanel", list + "/Panel0", list + "/Panel1", list + "/Panel2"),
            Obj(ui + "MessageWindow", typeof(UISprite)), Obj(ui + "MessageWindow/Label", typeof(UILabel)),
            Value(root, manager, "messageWindow", ui + "MessageWindow"), Value(root, manager, "messageWindowLabel", ui + "MessageWindow/Label"),
            Value(root, manager, "backgroundTouch", touch), Value(root, manager, "backgroundBlack", ui + "BackgroundBlack"),
            Value(root, manager, "naviChara", ui + "NaviChara"), Button(map + "/Flag", root, manager, "TouchNext"),
            Button(touch, root, manager, "TouchNext"),
            // The trial's back button (shown only in the trial) goes back to My Page.
            Hidden(ui + "Button_Back"), Ref(root, manager, "btnBackObj", ui + "Button_Back"), Button(ui + "Button_Back", root, manager, "OnBackMyPage"),
        };
        foreach (string b in buttons) parts.Add(Button(b, root, manager, "TouchNext"));
        foreach (string h in new[] { ui + "Finger0", ui + "Finger1", ui + "Finger2", touch, ui + "BackgroundBlack", ui + "NaviChara" })
            parts.Add(Hidden(h));
        return parts.ToArray();
    }

    /// A dock panel under the UI frame with the two anchors its controller fills.
    static Action DockPanel(string name, string second) =>
        Group(Obj(Frame + name + "/Anchor Top Left"), Obj(Frame + name + "/" + second));

    /// A dock button with its background sprite, whose UIButtonMessages send its click, press and
    /// release (each with the button) to SceneObj.
    static Action DockButton(string path, string click, string press, string release) =>
        Group(Obj(path + "/Background", typeof(UISprite)), MessageOn(UIButtonMessage.Trigger.OnClick, path, "SceneObj", click),
            MessageOn(UIButtonMessage.Trigger.OnPress, path, "SceneObj", press), MessageOn(UIButtonMessage.Trigger.OnRelease, path, "SceneObj", release));

    static (string, Type)[] MissionPages(params (string, Type)[] own)
    {
        var pages = new List<(string, Type)>(own)
        {
            ("MissionList", typeof(MissionListViewController)),
            ("SallySelect", typeof(MissionSallySelectViewController)),
            ("StageDropList", typeof(StageDropListViewController)),
            ("RaidbossEncounter", typeof(MissionRaidBossViewController)),
            ("MissionResult", typeof(MissionResultViewController)),
            ("MissionResultItem1", typeof(MissionResultItem1ViewController)),
            ("MissionResultItem2", typeof(MissionResultItem2ViewController)),
            ("MissionResultItemBonus", typeof(MissionResultBonusItemViewController)),
            ("MissionResultItemCondition", typeof(MissionResultConditionViewController)),
            ("RetryCheck", typeof(MissionResultRetryCheck)),
        };
        return pages.ToArray();
    }

    /// The buttons the mission pages copy, as their prefab files wire them (each click calls the
    /// handler of the button's own component): an airspace, a limit mission's banner, a stage's sortie,
    /// information and drop buttons (its missionBtnGO, informationBtn, dropBtn) and a party, with its five
    /// crew slots.
    static void MissionPrefabs()
    {
        PrefabContent("Button_World", p => OnClick(p, Part<AirForceButton>(p), "OnClickButton", p));
        PrefabContent("Button_LimitMission", p => OnClick(p, Part<LimitMissionListButton>(p), "OnClickBannerButton"));
        PrefabContent("Button_StageList", p =>
        {
            StageListButton stage = Part<StageListButton>(p);
            stage.missionBtnGO = p.transform.Find("missionBtnGO").gameObject;
            OnClick(stage.missionBtnGO, stage, "OnClickStartButton", p);
            stage.informationBtn = p.transform.Find("informationBtn").gameObject;
            OnClick(stage.informationBtn, stage, "OnClickInformationButton", p);
            stage.dropBtn = p.transform.Find("dropBtn").gameObject;
            OnClick(stage.dropBtn, stage, "OnClickDropButton", p);
        });
        PrefabContent("Button_PartyFormation", p =>
        {
            PartyFormationButton party = Part<PartyFormationButton>(p);
            for (int i = 0; i < 5; i++)
            {
                party.chara_Image[i] = Part<UITexture>(p, "Chara" + i + "/Image");
                party.chara_Bg_Sprite[i] = Part<UISprite>(p, "Chara" + i + "/Back");
            }
            OnClick(p, party, "OnClickPartyButton", p);
        });
    }

    /// The component of a prefab's object (its child at path when given).
    static T Part<T>(GameObject prefab, string path = null) where T : Component =>
        (path == null ? prefab.transform : prefab.transform.Find(path)).gameObject.GetComponent<T>();

    /// A prefab's button: its UIButton's onClick calls the method with the given objects as arguments.
    static void OnClick(GameObject button, MonoBehaviour target, string method, params UnityEngine.Object[] args)
    {
        var call = new EventDelegate(target, method);
        for (int i = 0; i < args.Length; i++) call.parameters[i].obj = args[i];
        Part<UIButton>(button).onClick.Add(call);
    }
}
