// The scene table: the scenes of the crew and parties.
using System;
using System.Collections.Generic;
using BossPart;
using HutongGames.PlayMaker;
using MissionBattle;
using UnityEngine;

public static partial class SceneTable
{
    const string Crew = "SceneObj";
    static string CrewTop => Frame + "TopCamera/Top/MainPanel/";

    static void CrewScenes()
    {
        Scene("CrewManagementTop", CrewManager(), Pages(CrewPages()), CrewPageParts());
        // The crew tutorial drives CharManager's pages (Formation, PartyQuest).
        Scene("TutorialCrewManagement", Obj(Crew, typeof(CharManager), typeof(CrewTutorialController)), CrewManager(),
            Pages(CrewPages()), CrewPageParts());
    }

    static (string, Type)[] CrewPages() => new (string, Type)[]
    {
        ("CrewManagementTop", typeof(CrewManagementTopViewController)), ("CharaList", typeof(CharaListViewController)),
        ("CharaView", typeof(CharaViewViewController)), ("Compose", typeof(ComposeViewController)),
        ("BuildUp", typeof(BuildUpController)),
        ("Potential", typeof(PotentialController)), ("AwakeningSkillSelect", typeof(AwakeningSkillSelectController)),
        ("SkillList", typeof(SkillListController)), ("PartyQuest", typeof(PartyQuestViewController)),
        ("Formation", typeof(FormationViewController)), ("PartyGvG", typeof(PartyGvGViewController)),
        ("ShipListGvG", typeof(ShipListGvGViewController)),
    };

    static string CrewPage(string page) => Body + "/Scenes_" + page;

    /// CharManager, its header (the title bar the pages' titles and animations use) and its state
    /// machine: the scene waits for the crew list's parts ("DisableTouch" until "Activate"), is then
    /// "Idle" (CharManager.cs waits for that state before it shows the first page), and "GoBack" (the
    /// back key, or the title bar's back button) goes back one page.
    static Action CrewManager() => Group(Obj(Crew, typeof(CharManager)), UiRoot(),
        Obj(CrewTop + "Anchor_TopLeft/Title", typeof(Animation)),
        Obj(CrewTop + "Anchor_TopLeft/Title/Label_Title", typeof(UILabel)),
        Obj(CrewTop + "Anchor_TopLeft/Title/Label_Message", typeof(UILabel)),
        Graph(Crew, new FsmGraph("Loading")
            .State("Loading").On("DisableTouch", "Loading").On("Activate", "Idle")
            .State("Idle").On("GoBack", "Back").On("DisableTouch", "Loading")
            .State("Back", FsmAction.SendMessage("OnBack", Crew)).On("FINISHED", "Idle")),
        Value(Crew, typeof(CharManager), "fsm", Crew),
        Value(Crew, typeof(BaseSceneManager), "header", Frame + "TopCamera"),
        Value(Crew, typeof(BaseSceneManager), "body", Body),
        Value(Crew, typeof(BaseSceneManager), "titleLabel", CrewTop + "Anchor_TopLeft/Title/Label_Title"),
        Value(Crew, typeof(BaseSceneManager), "messageLabel", CrewTop + "Anchor_TopLeft/Title/Label_Message"),
        FsmButton(CrewTop + "Anchor_TopLeft/Button_Back", Crew, "GoBack"),
        Value(Crew, typeof(CharManager), "charaListViewController", CrewPage("CharaList")),
        Value(Crew, typeof(CharManager), "charaViewViewController", CrewPage("CharaView")),
        Value(Crew, typeof(CharManager), "potentialController", CrewPage("Potential")));

    static Action CrewPageParts() => Group(CrewTopPage(), CharaListPage(), CharaViewPage(), BuildUpPage());

    /// The management menu: each "Button_<page>" sends itself to CrewManagementTopViewController.OnClick.
    static Action CrewTopPage()
    {
        string page = CrewPage("CrewManagementTop"), menu = page + "/MainPanel/Anchor_Center/";
        var parts = new List<Action>
        {
            Obj(menu + "Button_Compose", typeof(BoxCollider)), Obj(menu + "Button_Compose/Impossible"),
            Value(page, typeof(CrewManagementTopViewController), "composeGO", menu + "Button_Compose"),
            Value(page, typeof(CrewManagementTopViewController), "composeImpossible", menu + "Button_Compose/Impossible"),
        };
        foreach (string b in new[] { "CharaList", "BuildUp", "Compose", "Formation", "PartyGvG", "Potential" })
            parts.Add(MessageButton(menu + "Button_" + b, page, "OnClick"));
        return Group(parts.ToArray());
    }

    /// The crew list: nine icons a page on three page objects copied from prefabs; a tap on an icon
    /// (the icon prefab's event "TapChara") selects it, and what follows depends on the list's use.
    static Action CharaListPage()
    {
        string page = CrewPage("CharaList"), main = page + "/MainPanel/", scroll = main + "Anchor_Center/ScrollPanel";
        return Group(Obj(scroll, typeof(UIPanel), typeof(UIScrollView), typeof(UIGrid)), Obj(scroll + "/WrapContent", typeof(UIWidget)),
            PrefabEvent("Prefabs/Crew/Prepare/Button_CharaList00", "TapChara"),
            Value(page, typeof(CharaListViewController), "scroll_panel_obj", scroll),
            Value(page, typeof(CharaListViewController), "scroll_panel_uipanel", scroll),
            Value(page, typeof(CharaListViewController), "scroll_panel_uiscrollview", scroll),
            Value(page, typeof(CharaListViewController), "wrap_content", scroll + "/WrapContent"),
            Graph(page, new FsmGraph("Idle")
                .State("Idle").On("TapChara", "Select")
                .State("Select", FsmAction.SendMessage("OnCharaPress", page), FsmAction.SendMessage("OnCharaPressUp", page),
                    FsmAction.SendMessage("OnCharaContent", page))
                    .On("FINISHED", "Idle").On("SelectedChara", "Idle")),
            Value(page, typeof(CharaListViewController), "fsm", page));
    }

    /// A character's details; its build-up button leads to the build-up page.
    static Action CharaViewPage()
    {
        string page = CrewPage("CharaView"), buttons = page + "/MainPanel/Anchor_BottomRight/Buttons";
        return Group(Obj(buttons + "/Button_BuildUp", typeof(UIButton), typeof(BoxCollider)),
            Value(page, typeof(CharaViewViewController), "m_objButton", buttons),
            Graph(page, new FsmGraph("Idle")
                .State("Idle").On("BuildUp", "BuildUp")
                .State("BuildUp", FsmAction.SendMessage("OnBuildUp", page)).On("FINISHED", "Idle")),
            Value(page, typeof(CharaViewViewController), "fsm", page),
            FsmButton(buttons + "/Button_BuildUp", page, "BuildUp"));
    }

    /// The build-up page: "+"/"-" buttons queue levels (the code wires them to OnClickIncreaseButton,
    /// which sends "IncreaseButtonClick" from "Idle"; the total is then worked out again); the build-up
    /// button sends them (HttpConnect), "POSITIVE" plays the level-up effect until a touch or its end,
    /// then the panel shows the new values.
    static Action BuildUpPage()
    {
        string page = CrewPage("BuildUp"), main = page + "/MainPanel/", window = main + "Anchor_BottomRight/BuildUp_BRight_Window";
        return Group(Obj(main + "Anchor_BottomLeft/BrildUp_Detailed01"), Obj(main + "LvUP_Effect"),
            Obj(window, typeof(BuildUpUI)), Obj(window + "/Lv/Button_Up", typeof(UIButton), typeof(BoxCollider)),
            Obj(window + "/Button_BuildUp", typeof(UIButton), typeof(BoxCollider)),
            Value(window, typeof(BuildUpUI), "upLvBtn", window + "/Lv/Button_Up"),
            Value(window, typeof(BuildUpUI), "execBtn", window + "/Button_BuildUp"),
            Value(page, typeof(BuildUpController), "build_up_ui", window),
            Graph(page, new FsmGraph("Idle")
                .State("Idle").On("IncreaseButtonClick", "Increase").On("BuildUp", "Connect")
                .State("Increase", FsmAction.SendMessage("UpdateTotalCP", window)).On("FINISHED", "Idle")
                .State("Connect", FsmAction.SendMessage("PlayDecide", page), FsmAction.SendMessage("HttpConnect", page))
                    .On("POSITIVE", "Effect").On("NEGATIVE", "Idle")
                .State("Effect", FsmAction.SendMessage("TitleClose", page), FsmAction.SendMessage("SetBuildUpAnimation", page, true),
                    FsmAction.SendMessage("PlayVoice", page), FsmAction.Wait(2f))
                    .On("TouchScreen", "EffectEnd").On("FINISHED", "EffectEnd")
                .State("EffectEnd", FsmAction.SendMessage("SetBuildUpAnimation", page, false)).On("EndAnimation", "Result")
                .State("Result", FsmAction.SendMessage("BuildUp", window), FsmAction.SendMessage("TitleOpen", page)).On("FINISHED", "Idle")),
            Value(page, typeof(BuildUpController), "main_fsm", page),
            FsmButton(window + "/Button_BuildUp", page, "BuildUp"));
    }

    /// A button that sends itself to the method of the target (a UIButtonMessage, as NGUI scenes wire
    /// handlers that take the pressed object).
    static Action MessageButton(string path, string target, string method) => () =>
    {
        Make(path);
        settings.Add(() =>
        {
            UIButtonMessage m = Make(path).AddComponent<UIButtonMessage>();
            m.target = Make(target);
            m.functionName = method;
        });
    };

    /// The event that a prefab's NGuiEventsToPlaymakerFsmEvents sends on a click (the code sets its
    /// FSM on each copy).
    static Action PrefabEvent(string prefab, string eventName) => () =>
        Resources.Load<GameObject>(prefab).GetComponent<NGuiEventsToPlaymakerFsmEvents>().customEventsValues = new[] { eventName };
}
