// The scene table: the scenes of the crew and parties.
using System;
using System.Collections.Generic;
using System.Linq;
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
            Pages(CrewPages()), CrewPageParts(), CrewTutorial());
    }

    static (string, Type)[] CrewPages() => new (string, Type)[]
    {
        ("CrewManagementTop", typeof(CrewManagementTopViewController)), ("CharaList", typeof(CharaListViewController)),
        ("CharaView", typeof(CharaViewViewController)), ("Compose", typeof(ComposeViewController)),
        ("BuildUp", typeof(BuildUpController)),
        ("Potential", typeof(PotentialController)), ("AwakeningSkillSelect", typeof(AwakeningSkillSelectController)),
        ("SkillList", typeof(SkillListController)), ("PartyQuest", typeof(PartyQuestViewController)),
        ("Formation", typeof(FormationViewController)), ("PartyGvG", typeof(GuildBattlePartyUI)),
        ("ShipListGvG", typeof(ShipListGvGViewController)),
    };

    static string CrewPage(string page) => Body + "/Scenes_" + page;

    /// CharManager, its header (the title bar the pages' titles and animations use) and its state
    /// machine: the scene waits for the crew list's parts ("DisableTouch" until "Activate"), is then
    /// "Idle" (CharManager.cs waits for that state before it shows the first page), and "GoBack" (the
    /// back key, or the title bar's back button) goes back one page.
    static Action CrewManager() => Group(Obj(Crew, typeof(CharManager)), UiRoot(),
        Obj(CrewTop + "Anchor_TopLeft/Title", typeof(Animation)), Clips(CrewTop + "Anchor_TopLeft/Title", 0.3f, "Title_Close", "Title_Open"),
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

    static Action CrewPageParts() => Group(CrewTopPage(), CharaListPage(), CharaViewPage(), BuildUpPage(), FormationPage(), PartyQuestPage(), PartyGvgPage(), ComposePage(),
        PotentialPage(), AwakeningSkillSelectPage(), ShipListGvgPage(), SkillListPage());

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
    /// "Button_Sort" opens the sort popup, whose "Sort_<category>_<order>" buttons sort the list. The
    /// arrows turn the pages (shown when there is more than one). Where a seat's member is being
    /// changed, the first icon of the first page is the unset button (the prefab's event "TapUnset"),
    /// which empties the seat.
    static Action CharaListPage()
    {
        string page = CrewPage("CharaList"), main = page + "/MainPanel/", scroll = main + "Anchor_Center/ScrollPanel";
        string popup = main + "Popup_MemberChange", gvgPopup = main + "Popup_MemberChangeGvG", sort = main + "Popup_Sort";
        return Group(Obj(scroll, typeof(UIPanel), typeof(UIScrollView), typeof(UIGrid)), Obj(scroll + "/WrapContent", typeof(UIWidget)),
            PrefabEvent("Prefabs/Crew/Prepare/Button_CharaList00", "TapChara"), PrefabEvent("Prefabs/Crew/Prepare/Button_CharaClear", "TapUnset"),
            Value(page, typeof(CharaListViewController), "move_next_page_obj", main + "Anchor_Center/Button_Next"),
            Value(page, typeof(CharaListViewController), "move_prev_page_obj", main + "Anchor_Center/Button_Prev"),
            MessageButton(main + "Anchor_Center/Button_Next", page, "OnNextPage"), MessageButton(main + "Anchor_Center/Button_Prev", page, "OnPrevPage"),
            Value(page, typeof(CharaListViewController), "scroll_panel_obj", scroll),
            Value(page, typeof(CharaListViewController), "scroll_panel_uipanel", scroll),
            Value(page, typeof(CharaListViewController), "scroll_panel_uiscrollview", scroll),
            Value(page, typeof(CharaListViewController), "wrap_content", scroll + "/WrapContent"),
            Obj(popup, typeof(CharaSwitchingUI)), Obj(gvgPopup, typeof(CharaSwitchingGvGUI)), Hidden(popup), Hidden(gvgPopup),
            Obj(sort, typeof(StatusSortPopupUI)), Hidden(sort), Value(page, typeof(CharaListViewController), "status_sort_popup_ui", sort),
            Value(page, typeof(CharaListViewController), "chara_switching_ui_obj", popup),
            Value(page, typeof(CharaListViewController), "chara_switching_ui", popup),
            Value(page, typeof(CharaListViewController), "chara_switching_gvg_ui_obj", gvgPopup),
            Value(page, typeof(CharaListViewController), "chara_switching_gvg_ui", gvgPopup),
            Value(popup, typeof(CharaSwitchingUI), "view_con", page), Value(gvgPopup, typeof(CharaSwitchingGvGUI), "view_con", page),
            // The member change popup (a party's list): its OK sends the change, its cancel closes it.
            Graph(page, new FsmGraph("Idle")
                .State("Idle").On("TapChara", "Select").On("OkButton", "Ok").On("OpenSort", "SortPopup").On("TapUnset", "Unset")
                .State("Unset", FsmAction.SendMessage("OnUnsetContent", page)).On("TransitionClose", "Idle")
                .State("SortPopup", FsmAction.Activate(sort, true)).On("Sort", "Sort").On("ClosePopup", "ClosePopup")
                .State("Sort", FsmAction.SendMessage("SortContents", page), FsmAction.Activate(sort, false)).On("FINISHED", "Idle")
                .State("Ok", FsmAction.SendMessage("OnOkButton", page)).On("FINISHED", "Idle")
                .State("Select", FsmAction.SendMessage("OnCharaPress", page), FsmAction.SendMessage("OnCharaPressUp", page),
                    FsmAction.SendMessage("OnCharaContent", page))
                    .On("FINISHED", "Idle").On("SelectedChara", "Idle").On("ShowMemberChangePopup", "Popup")
                .State("Popup").On("MemberChange", "MemberChange").On("ClosePopup", "ClosePopup")
                .State("MemberChange", FsmAction.SendMessage("MemberChange", page)).On("TransitionClose", "Idle")
                .State("ClosePopup", FsmAction.Activate(popup, false), FsmAction.Activate(gvgPopup, false), FsmAction.Activate(sort, false),
                    FsmAction.SendMessage("SetBackButton", page)).On("FINISHED", "Idle")),
            Value(page, typeof(CharaListViewController), "fsm", page),
            FsmButton(popup + "/Button_OK", page, "MemberChange"), FsmButton(popup + "/Button_Cancel", page, "ClosePopup"),
            SortButtons(page, sort), FsmButton(main + "Button_Sort", page, "OpenSort"), FsmButton(sort + "/Button_Close", page, "ClosePopup"),
            // The list's OK (shown when materials are picked for a compose) returns the choice.
            Value(page, typeof(CharaListViewController), "list_ok_btn_obj", main + "Button_OK"), FsmButton(main + "Button_OK", page, "OkButton"),
            FsmButton(gvgPopup + "/Button_OK", page, "MemberChange"), FsmButton(gvgPopup + "/Button_Cancel", page, "ClosePopup"));
    }

    /// A character's details; its build-up and compose buttons lead to those pages with the character.
    /// Its four detail pages scroll by the arrows (the view opens on the second; the page lamps and
    /// arrows follow). The favourite button marks the character (or clears it) on the server and tells
    /// so in a popup, whose close button closes it; the potential button opens the potential page. The
    /// retire button (enabled for a character in no party, from the crew list) opens the retire popup,
    /// whose OK retires the character ("TransitionClose" then goes back to the list, "ClosePopup" on an
    /// error) and whose cancel closes it.
    static Action CharaViewPage()
    {
        string page = CrewPage("CharaView"), buttons = page + "/MainPanel/Anchor_BottomRight/Buttons";
        string status = page + "/MainPanel/CharaStatus", detail = page + "/MainPanel/Detail";
        string favorite = page + "/MainPanel/Popup_Favorite", retire = page + "/MainPanel/Popup_Retire";
        Type view = typeof(CharaViewViewController);
        return Group(Obj(buttons + "/Button_BuildUp", typeof(UIButton), typeof(BoxCollider)),
            Obj(buttons + "/Button_Favorite/Icon", typeof(UISprite)), Obj(buttons + "/Button_Retire", typeof(BoxCollider)),
            Obj(page + "/MainPanel/CharaStatus", typeof(CharaViewUI)),
            Value(page, typeof(CharaViewViewController), "chara_view_ui", page + "/MainPanel/CharaStatus"),
            Value(page + "/MainPanel/CharaStatus", typeof(CharaViewUI), "buildupBtn", buttons + "/Button_BuildUp"),
            Value(page, typeof(CharaViewViewController), "m_objButton", buttons),
            Obj(detail + "/ScrollView", typeof(UIPanel), typeof(UIGrid)),
            Value(page, view, "detail_scroll_obj", detail + "/ScrollView"), Value(page, view, "scroll_panel_uipanel", detail + "/ScrollView"),
            Group(Enumerable.Range(1, 4).Select(i => Obj(detail + "/PageLamps/Lamp0" + i, typeof(UISprite))).ToArray()),
            Values(page, view, "scroll_page_lamps", 4, i => detail + "/PageLamps/Lamp0" + (i + 1)),
            Value(page, view, "move_next_page_obj", detail + "/Button_Next"), Value(page, view, "move_prev_page_obj", detail + "/Button_Prev"),
            MessageButton(detail + "/Button_Next", page, "OnNextPage"), MessageButton(detail + "/Button_Prev", page, "OnPrevPage"),
            Button(buttons + "/Button_Favorite", page, view, "OnFavorite"),
            Obj(favorite + "/Black_base/Label_BookMark", typeof(UILabel)), Clips(favorite, 0.1f, "window_open", "window_close"), Hidden(favorite),
            Value(status, typeof(CharaViewUI), "favoritePopup", favorite),
            Button(favorite + "/Black_base/Button_Close", page, view, "OnCloseFavoritePopup"),
            Value(page, view, "goPotentialButton", buttons + "/Button_Potential"),
            Button(buttons + "/Button_Potential", page, view, "OnPotential"),
            Obj(buttons + "/Button_Retire", typeof(UIButton)), Value(status, typeof(CharaViewUI), "retireBtn", buttons + "/Button_Retire"),
            Obj(retire + "/Label_Message", typeof(UILabel)), Obj(retire + "/Label_CP", typeof(UILabel)), Hidden(retire),
            Value(status, typeof(CharaViewUI), "retiringPopup", retire),
            Value(status, typeof(CharaViewUI), "retiring_desc_lbl", retire + "/Label_Message"),
            Value(status, typeof(CharaViewUI), "retiring_ct_lbl", retire + "/Label_CP"),
            Graph(page, new FsmGraph("Idle")
                .State("Idle").On("BuildUp", "BuildUp").On("Compose", "Compose").On("Retire", "RetirePopup")
                .State("BuildUp", FsmAction.SendMessage("OnBuildUp", page)).On("FINISHED", "Idle")
                .State("Compose", FsmAction.SendMessage("OnCompose", page)).On("FINISHED", "Idle")
                .State("RetirePopup", FsmAction.SendMessage("OnActiveRetirePopup", page)).On("RetireOK", "Retire").On("ClosePopup", "ClosePopup")
                .State("Retire", FsmAction.SendMessage("OnRetire", page)).On("TransitionClose", "Idle").On("ClosePopup", "ClosePopup")
                .State("ClosePopup", FsmAction.Activate(retire, false)).On("FINISHED", "Idle")),
            Value(page, typeof(CharaViewViewController), "fsm", page),
            FsmButton(buttons + "/Button_BuildUp", page, "BuildUp"), FsmButton(buttons + "/Button_Compose", page, "Compose"),
            FsmButton(buttons + "/Button_Retire", page, "Retire"),
            FsmButton(retire + "/Button_OK", page, "RetireOK"), FsmButton(retire + "/Button_Cancel", page, "ClosePopup"));
    }

    /// The build-up page: "+"/"-" buttons queue levels (the code wires them to OnClickIncreaseButton,
    /// which sends "IncreaseButtonClick" from "Idle"; the total is then worked out again); the build-up
    /// button sends them (HttpConnect), "POSITIVE" plays the level-up effect until its end or a press
    /// of the screen (one that hits no widget reaches the page, UICamera.fallThrough: a tap on the
    /// page sends "TouchScreen"), then the panel shows the new values. A tap on a skill's level
    /// ("FloatEffect"'s boxes, each sending "SkillGuide") shows that skill's guide; while it shows, the
    /// levels wait, and the next press on the page closes it.
    static Action BuildUpPage()
    {
        string page = CrewPage("BuildUp"), main = page + "/MainPanel/", window = main + "Anchor_BottomRight/BuildUp_BRight_Window";
        string guide = main + "Popup_SkillGuide", skills = window + "/FloatEffect/";
        return Group(Obj(main + "Anchor_BottomLeft/BrildUp_Detailed01"), Obj(main + "LvUP_Effect"),
            Obj(guide, typeof(SkillGuidePopup)), Obj(guide + "/Label_Name", typeof(UILabel)), Obj(guide + "/Label_Guide", typeof(UILabel)),
            Value(guide, typeof(SkillGuidePopup), "m_labelName", guide + "/Label_Name"),
            Value(guide, typeof(SkillGuidePopup), "m_labelGuide", guide + "/Label_Guide"),
            Value(page, typeof(BuildUpController), "m_objMesWindow", guide),
            FsmButton(skills + "MissionSkillLv", page, "SkillGuide"), FsmButton(skills + "GvRegularSkillLv", page, "SkillGuide"),
            FsmButton(skills + "GvSupportSkillLv", page, "SkillGuide"),
            Obj(window, typeof(BuildUpUI)), Obj(window + "/Lv/Button_Up", typeof(UIButton), typeof(BoxCollider)),
            Obj(window + "/Button_BuildUp", typeof(UIButton), typeof(BoxCollider)),
            Value(window, typeof(BuildUpUI), "upLvBtn", window + "/Lv/Button_Up"),
            Value(window, typeof(BuildUpUI), "execBtn", window + "/Button_BuildUp"),
            Value(page, typeof(BuildUpController), "build_up_ui", window),
            Graph(page, new FsmGraph("Idle")
                .State("Idle").On("IncreaseButtonClick", "Increase").On("BuildUp", "Connect").On("SkillGuide", "SkillGuide")
                .State("SkillGuide", FsmAction.SendMessage("OnDispSkillGuidePopup", page)).On("SkillGuide", "SkillGuide").On("TouchScreen", "GuideClose")
                .State("GuideClose", FsmAction.Activate(guide, false)).On("FINISHED", "Idle")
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

    /// The sort popup's buttons: each keeps itself as the clicked object and sends "Sort" (SortContents
    /// reads the category and order from the button's name).
    static Action SortButtons(string page, string sort)
    {
        var parts = new List<Action>();
        foreach (string category in new[] { "ATK", "COST", "HP", "Lv", "Rank", "Plus", "LimitBreak", "Potential" })
            foreach (string order in new[] { "high", "low" })
            {
                string button = sort + "/Sort_" + category + "_" + order;
                parts.Add(Button(button, page, typeof(CharaListViewController), "StoreClickedObject"));
                parts.Add(FsmButton(button, page, "Sort"));
            }
        return Group(parts.ToArray());
    }

    /// The mission parties, one a ship (items copied from the scroll list's prefab); a tap on one
    /// opens its party, or, when the party page asked for a swap, swaps the two ships' crews.
    static Action FormationPage()
    {
        string page = CrewPage("Formation"), list = page + "/MainPanel/Anchor_Center/Scroll_FormationList", item = "Prefabs/Crew/Prepare/Button_Formation00";
        return Group(Obj(list, typeof(NguiScrollViewExtention), typeof(UIPanel)), Obj(list + "/Items", typeof(UIWidget), typeof(BoxCollider)),
            PrefabEvent(item, "SelectFormation"), Prefab(item, typeof(BoxCollider), typeof(PartyFormationView)),
            PrefabValues(item, typeof(PartyFormationView), "chara_image", 5, i => "Chara0" + i),
            PrefabValues(item, typeof(PartyFormationView), "chara_bg_sp", 5, i => "Chara0" + i + "/Back"),
            Value(list, typeof(NguiScrollViewExtention), "itemRoot", list + "/Items"),
            PrefabValue(list, typeof(NguiScrollViewExtention), "itemPrefab", item),
            Value(list, typeof(NguiScrollViewExtention), "scrollDirection", NguiScrollViewExtention.ScrollDirectionType.Vertical),
            Value(list, typeof(NguiScrollViewExtention), "itemCountVertical", 3),
            Graph(page, new FsmGraph("Idle")
                .State("Idle").On("SelectFormation", "Select")
                .State("Select", FsmAction.SendMessage("SelectFormation", page)).On("FINISHED", "Idle")),
            Value(page, typeof(FormationViewController), "fsm", page));
    }

    /// One ship's party: a tap on a seat ("Button_Crew00".."04", the seat taken from the name) opens
    /// the crew list for it; "Button_Formation" swaps this party with another ship's.
    static Action PartyQuestPage()
    {
        string page = CrewPage("PartyQuest"), main = page + "/MainPanel/", seats = main + "Anchor_Center/PartyChara/";
        var parts = new List<Action>
        {
            Obj(seats + "Chara_base"), Obj(main + "Anchor_Bottom/PartyShipWindow/Button"),
            Graph(page, new FsmGraph("Idle")
                .State("Idle").On("TapCrew", "TapCrew").On("Formation", "Formation").On("SkillList", "SkillList")
                .State("TapCrew", FsmAction.SendMessage("OnCharaPress", page), FsmAction.SendMessage("OnCharaPressUp", page))
                    .On("FINISHED", "Idle").On("TransitionClose", "Idle")
                .State("Formation", FsmAction.SendMessage("GoFormation", page)).On("FINISHED", "Idle")
                .State("SkillList", FsmAction.SendMessage("GoSkillList", page)).On("FINISHED", "Idle")),
            Value(page, typeof(PartyQuestViewController), "main_fsm", page),
            FsmButton(main + "Anchor_Bottom/PartyShipWindow/Button_SkillList", page, "SkillList"),
            Values(page, typeof(PartyQuestViewController), "m_winCrewMember", 5, i => seats + "Button_Crew0" + i),
            FsmButton(main + "Anchor_Bottom/Button_Formation", page, "Formation"),
        };
        for (int i = 0; i < 5; i++)
            parts.Add(Group(Obj(seats + "Button_Crew0" + i, typeof(ButtonCrewView)), FsmButton(seats + "Button_Crew0" + i, page, "TapCrew")));
        return Group(parts.ToArray());
    }

    /// The guild battle parties (GuildBattlePartyUI: the crew list's GvG mode and the awakening
    /// select read it): the member page ("SelectMember") shows the chosen party's seats, copies of
    /// its seat prefab whose button picks a member in the crew list (a long tap shows the seat's
    /// character's view, on its guild battle skill page); "Button_PartyList" opens the party page
    /// ("SelectParty"), where a tap on a party (copies of its prefab) chooses it and a second tap
    /// opens its members. The title bar's GvG back button goes back a page.
    static Action PartyGvgPage()
    {
        string page = CrewPage("PartyGvG"), pages = page + "/MainPanel/Pages/", member = pages + "SelectMember", party = pages + "SelectParty";
        string seat = member + "/Seat", partyItem = party + "/PartyItem";
        return Group(Obj(page + "/MainPanel/Footer_base"),
            Group(Enumerable.Range(1, AwakeningSeats).Select(i => Obj(member + "/Awakening/Awakening0" + i, typeof(GuildBattlePartySelectMemberAwakeningChar))).ToArray()),
            Obj(member, typeof(GuildBattlePartySelectMemberUI)), Obj(party, typeof(GuildBattlePartySelectPartyUI)),
            Value(page, typeof(GuildBattlePartyUI), "pageParent", page + "/MainPanel/Pages"),
            Value(page, typeof(GuildBattlePartyUI), "selectMemberUI", member),
            Value(page, typeof(GuildBattlePartyUI), "selectPartyUI", party),
            Obj(CrewTop + "Anchor_TopLeft/Button_Back", typeof(UIWidget)),
            Value(page, typeof(GuildBattlePartyUI), "backButtonWidget", CrewTop + "Anchor_TopLeft/Button_Back"),
            Hidden(CrewTop + "Anchor_TopLeft/Button_BackGvG"),
            Value(page, typeof(GuildBattlePartyUI), "partyGvgBackButton", CrewTop + "Anchor_TopLeft/Button_BackGvG"),
            Button(CrewTop + "Anchor_TopLeft/Button_BackGvG", page, typeof(GuildBattlePartyUI), "OnBackButton"),
            // The member page and its seat prefab.
            Obj(member + "/Scroll", typeof(UIScrollView), typeof(UIPanel)), Obj(member + "/Scroll/Table", typeof(UITable)),
            Value(member, typeof(GuildBattlePartySelectMemberUI), "scrollView", member + "/Scroll"),
            Value(member, typeof(GuildBattlePartySelectMemberUI), "charListTable", member + "/Scroll/Table"),
            Obj(seat, typeof(GuildBattlePartySelectMemberChar), typeof(BoxCollider)), Obj(seat + "/Status"),
            Obj(seat + "/Button", typeof(BoxCollider)),
            Value(member, typeof(GuildBattlePartySelectMemberUI), "charPrefab", seat),
            Value(seat, typeof(GuildBattlePartySelectMemberChar), "charButtonCollider", seat + "/Button"),
            Values(seat, typeof(GuildBattlePartySelectMemberChar), "statusChangeList", 3, i => seat + "/" + GvgStatusPages[i]),
            Button(seat + "/Button", seat, typeof(GuildBattlePartySelectMemberChar), "OnSelected"), LongTapButton(seat + "/Button", seat, "OnLongTouch"),
            Button(member + "/Button_PartyList", member, typeof(GuildBattlePartySelectMemberUI), "OnPartyListButton"),
            // The party's ship (a tap opens the ship list) and its awakening seats (the edit button
            // opens the awakening skill select).
            Obj(member + "/Ship", typeof(GuildBattlePartySelectMemberShip)), Value(member, typeof(GuildBattlePartySelectMemberUI), "ship", member + "/Ship"),
            Button(member + "/Ship", member, typeof(GuildBattlePartySelectMemberUI), "OnSelectedShip"),
            Values(member, typeof(GuildBattlePartySelectMemberUI), "awakeningCharList", AwakeningSeats, i => member + "/Awakening/Awakening0" + (i + 1)),
            Button(member + "/Awakening/Button_Edit", member, typeof(GuildBattlePartySelectMemberUI), "OnAwakeningEditButton"),
            // The party page and its party prefab.
            Obj(party + "/Scroll", typeof(UIScrollView), typeof(UIPanel)), Obj(party + "/Scroll/Table", typeof(UITable)),
            Value(party, typeof(GuildBattlePartySelectPartyUI), "scrollView", party + "/Scroll"),
            Value(party, typeof(GuildBattlePartySelectPartyUI), "listTable", party + "/Scroll/Table"),
            Obj(partyItem, typeof(GuildBattlePartySelectPartyObject)),
            Value(party, typeof(GuildBattlePartySelectPartyUI), "partyObjectPrefab", partyItem),
            Button(partyItem, partyItem, typeof(GuildBattlePartySelectPartyObject), "OnSelectedParty"), PartyGvgButtons(page, member, party));
    }

    /// The seat's status pages, in the order the member page's status button cycles them (its ShowStatusType).
    static readonly string[] GvgStatusPages = { "Status", "RegularSkill", "SupportSkill" };

    /// The guild battle party pages' other buttons and the popups they open (the page's PopUpPanel).
    /// The party page: "Button_AutoParty" shows the auto formation's totals, whose OK forms the party;
    /// "Button_AllRemove" (confirmed) empties it but for its leader; "Button_Copy" (confirmed) makes
    /// the next party tapped the copy's target (the copy confirmed in its own popup; a second press of
    /// "Button_Copy" leaves copy mode, and the party's other buttons are off meanwhile);
    /// "Button_SetGvGParty" makes the chosen party the one that fights; "Button_SelectMember" opens its
    /// members. The member page: "Button_PartyName" opens the name popup; "Button_ShipSkill" and
    /// "Button_AwakeningSkill" show the ship's and the crew's skills; "Button_MemberChange" turns the
    /// drag mode on and off (its touch block then covers the page, with the status button on top);
    /// "Button_Status" shows each seat's next status page (the button's icon follows); an awakening
    /// seat shows its skill while pressed. The recommended party (1) cannot be changed: its buttons
    /// show the change error popup.
    static Action PartyGvgButtons(string page, string member, string party)
    {
        string popups = page + "/PopUpPanel/", drag = member + "/DragModeTouchBlock", awake = member + "/Awakening/Popup_AwakeningSkill";
        Type partyUi = typeof(GuildBattlePartySelectPartyUI), memberUi = typeof(GuildBattlePartySelectMemberUI);
        string[] off = { party + "/Button_AllRemove", party + "/Button_AutoParty", party + "/Button_SelectMember", party + "/Button_SetGvGParty" };
        var parts = new List<Action>
        {
            Button(off[0], party, partyUi, "OnAllRemoveButton"), Button(off[1], party, partyUi, "OnAutoPartyButton"),
            Button(off[2], party, partyUi, "OnSelectMemberButton"), Button(off[3], party, partyUi, "OnSetGvGParty"),
            Button(party + "/Button_Copy", party, partyUi, "OnCopyPartyButton"), Objects(party, partyUi, "copyModeDisableButton", off),
            ConfirmPopup(popups + "Popup_AutoParty", typeof(GuildBattlePartyAutoPartyConfirmPopup), party, partyUi, "autoPartyConfirmPopup"),
            ConfirmPopup(popups + "Popup_AllRemove", typeof(GuildBattlePartyAllRemoveConfirmPopup), party, partyUi, "allRemoveConfirmPopup"),
            ConfirmPopup(popups + "Popup_CopyTo", typeof(GuildBattlePartyCopyToConfirmPopup), party, partyUi, "copyToConfirmPopup"),
            ConfirmPopup(popups + "Popup_Copy", typeof(GuildBattlePartyCopyConfirmPopup), party, partyUi, "copyConfirmPopup"),
            ConfirmPopup(popups + "Popup_ChangeError", typeof(GuildBattlePartyChangeErrorPopup), page, typeof(GuildBattlePartyUI), "partyChangeErrorPopup"),
            Hidden(popups + "Popup_PartyName", typeof(InputPopupBase)), InputPopup(popups + "Popup_PartyName", typeof(InputPopupBase)),
            Value(page, typeof(GuildBattlePartyUI), "inputPopup", popups + "Popup_PartyName"),
            Button(member + "/Button_PartyName", member, memberUi, "OnPartyNameChangeButton"),
            // The name's error (the server's message) in the page's message window, closed by its one button.
            Hidden(popups + "Popup_Error", typeof(PopupWindow)), Obj(popups + "Popup_Error/PopupWindow/Label_Message", typeof(UILabel)),
            Obj(popups + "Popup_Error/PopupWindow/Button_Yes/Label", typeof(UILabel)), Obj(popups + "Popup_Error/PopupWindow/Button_No", typeof(UIButton)),
            Obj(popups + "Popup_Error/PopupWindow/Button_No/Label", typeof(UILabel)),
            Value(popups + "Popup_Error/PopupWindow/Button_Yes/Label", typeof(UILabel), "mText", "OK"),
            Button(popups + "Popup_Error/PopupWindow/Button_Yes", popups + "Popup_Error", typeof(PopupWindow), "OnYesButton"),
            Value(member, memberUi, "errorPopupWindow", popups + "Popup_Error"),
            Button(member + "/Button_ShipSkill", member, memberUi, "OnShipInfoButton"),
            ConfirmPopup(popups + "Popup_ShipSkill", typeof(GuildBattlePartyShipSkillPopup), member, memberUi, "shipSkillPopup"),
            SkillList(popups + "Popup_ShipSkill", typeof(GuildBattlePartyShipSkillPopup), "partsSkillPrefab", typeof(GuildBattlePartyShipSkillInfo)),
            Button(member + "/Button_AwakeningSkill", member, memberUi, "OnAwakeningSkillButton"),
            ConfirmPopup(popups + "Popup_PotentialSkill", typeof(GuildBattlePartyPotentialSkillPopup), member, memberUi, "potentialSkillPopup"),
            SkillList(popups + "Popup_PotentialSkill", typeof(GuildBattlePartyPotentialSkillPopup), "potentialSkillPrefab", typeof(GuildBattlePartyPotentialInfoObject)),
            Button(member + "/Button_MemberChange", member, memberUi, "OnMemberChangeModeButton"),
            Hidden(drag), Value(member, memberUi, "dragModeTouchBlock", drag),
            StatusButton(member + "/Button_Status", member, "bodyStatusChangeButton"), StatusButton(drag + "/Button_Status", member, "topStatusChangeButton"),
            Hidden(awake, typeof(GuildBattlePartyAwakeningSkillPopup)), Value(member, memberUi, "awakeningSkillPopup", awake),
        };
        for (int i = 1; i <= AwakeningSeats; i++)
            parts.Add(PressButton(member + "/Awakening/Awakening0" + i, typeof(GuildBattlePartySelectMemberAwakeningChar), "OnCharPress", "OnCharPressRelease"));
        return Group(parts.ToArray());
    }

    /// A confirmation popup (ConfirmPopupBase), hidden until opened, on the owner's field: its OK and
    /// cancel buttons.
    static Action ConfirmPopup(string path, Type type, string owner, Type ownerType, string field) => Group(Hidden(path, type),
        Value(owner, ownerType, field, path), Button(path + "/Button_OK", path, type, "OnOkButton"), Button(path + "/Button_Cancel", path, type, "OnCancelButton"));

    /// A skill popup's list: its scroll view and table, and the row it copies for each skill.
    static Action SkillList(string path, Type type, string field, Type row) => Group(Obj(path + "/Scroll", typeof(UIScrollView), typeof(UIPanel)),
        Obj(path + "/Scroll/Table", typeof(UITable)), Value(path, type, "scrollView", path + "/Scroll"), Value(path, type, "table", path + "/Scroll/Table"),
        Obj(path + "/Row", row), Value(path, type, field, path + "/Row"));

    /// The member page's status button: a click shows the seats' next status page (the page's
    /// handler) and its next icon (NguiButtonSpriteChanger's own OnClick), the first shown.
    static Action StatusButton(string path, string member, string field) => Group(
        Button(path, member, typeof(GuildBattlePartySelectMemberUI), "OnStatusChangeButton"),
        Obj(path + "/" + GvgStatusPages[0]), Hidden(path + "/" + GvgStatusPages[1]), Hidden(path + "/" + GvgStatusPages[2]),
        Obj(path, typeof(NguiButtonSpriteChanger)), Objects(path, typeof(NguiButtonSpriteChanger), "objects", GvgStatusPages.Select(p => path + "/" + p).ToArray()),
        Value(member, typeof(GuildBattlePartySelectMemberUI), field, path));

    /// A long tap (cfButton's LongTap: held for half a second) sending the method to the object at target.
    static Action LongTapButton(string path, string target, string method) => () =>
    {
        Make(path);
        settings.Add(() =>
        {
            GameObject go = Make(path);
            (go.GetComponent<cfButton>() ?? go.AddComponent<cfButton>()).AddEvent(Make(target), method, cfButton.ButtonTrigger.LongTap);
        });
    };

    /// A press and its release (UIEventTrigger onPress/onRelease) calling the object's own methods.
    static Action PressButton(string path, Type type, string press, string release) => () =>
    {
        Make(path);
        settings.Add(() =>
        {
            GameObject go = Make(path);
            UIEventTrigger trigger = go.GetComponent<UIEventTrigger>() ?? go.AddComponent<UIEventTrigger>();
            trigger.onPress.Add(new EventDelegate((MonoBehaviour)At(path, type), press));
            trigger.onRelease.Add(new EventDelegate((MonoBehaviour)At(path, type), release));
        });
    };

    /// The compose page: the base, five material slots (a tap opens the crew list to pick
    /// materials), the compose button with its confirmation, and the result popups. The clear button
    /// (enabled once a base is set) asks in the reset popup, whose OK empties the base and materials.
    static Action ComposePage()
    {
        string page = CrewPage("Compose"), main = page + "/MainPanel/", ready = main + "Popup_ComposeReady";
        string success = main + "Popup_Success", miss = main + "Popup_Miss", reset = main + "Popup_ComposeReset";
        var parts = new List<Action>
        {
            Obj(Crew + "/FeatherCamera", typeof(FeatherUI)), Value(Crew, typeof(CharManager), "feather_camera_obj", Crew + "/FeatherCamera"),
            Group(Obj(Crew + "/FeatherCamera/Feather00", typeof(UISprite)), Obj(Crew + "/FeatherCamera/Feather01", typeof(UISprite)),
                Obj(Crew + "/FeatherCamera/Feather02", typeof(UISprite)), Obj(Crew + "/FeatherCamera/Feather03", typeof(UISprite)),
                Obj(Crew + "/FeatherCamera/Feather04", typeof(UISprite))),
            Values(Crew + "/FeatherCamera", typeof(FeatherUI), "m_sprMaterialFeather", 5, i => Crew + "/FeatherCamera/Feather0" + i),
            // The page finds the feather camera's FeatherUI itself (its own field is hidden in the inspector).
            Value(page, typeof(ComposeViewController), "m_clsFeatherUI", null),
            Obj(main + "Base", typeof(ComposeBaseCharaUI)), Value(page, typeof(ComposeViewController), "base_chara_ui", main + "Base"),
            Values(page, typeof(ComposeViewController), "material_chara_uis", 5, i => main + "Materials/Material0" + i),
            Obj(main + "Button_Compose", typeof(UIButton), typeof(BoxCollider)),
            Value(page, typeof(ComposeViewController), "compose_run_uibtn", main + "Button_Compose"),
            Obj(ready, typeof(ComposeReadyUI)), Hidden(ready), Value(page, typeof(ComposeViewController), "m_uiComposeReady", ready),
            Obj(success, typeof(Animation)), Hidden(success), Value(page, typeof(ComposeViewController), "m_objComposeAlert", success),
            Obj(miss, typeof(Animation)), Hidden(miss), Value(page, typeof(ComposeViewController), "m_objComposeMiss", miss),
            Obj(main + "Button_ClearAll", typeof(UIButton), typeof(BoxCollider)),
            Value(page, typeof(ComposeViewController), "clear_all_uibtn", main + "Button_ClearAll"),
            Hidden(reset), Value(page, typeof(ComposeViewController), "m_objComposeResetAlert", reset),
            Graph(page, new FsmGraph("Idle")
                .State("Idle").On("TapChara", "TapChara").On("Compose", "Confirm").On("ClearAll", "ResetConfirm")
                .State("ResetConfirm", FsmAction.Activate(reset, true)).On("ResetOK", "Reset").On("ClosePopup", "CloseReset")
                .State("Reset", FsmAction.SendMessage("OnResetMaterialCrew", page)).On("ClosePopup", "CloseReset")
                .State("CloseReset", FsmAction.Activate(reset, false)).On("FINISHED", "Idle")
                .State("TapChara", FsmAction.SendMessage("OnCharaPress", page), FsmAction.SendMessage("OnCharaPressUp", page))
                    .On("FINISHED", "Idle").On("TransitionClose", "Idle")
                .State("Confirm", FsmAction.SendMessage("OnComposeAlartPopup", page), FsmAction.Activate(ready, true))
                    .On("ComposeOK", "Compose").On("ClosePopup", "CloseConfirm")
                .State("CloseConfirm", FsmAction.Activate(ready, false)).On("FINISHED", "Idle")
                .State("Compose", FsmAction.Activate(ready, false), FsmAction.SendMessage("OnComposeCrew", page))
                    .On("ClosePopup", "Result").On("ErrorReturn", "Idle")
                .State("Result", FsmAction.SendMessage("ShowComposeResult", page)).On("CloseResult", "CloseResult")
                .State("CloseResult", FsmAction.SendMessage("CloseComposeResult", page)).On("FINISHED", "Idle")),
            Value(page, typeof(ComposeViewController), "main_fsm", page),
            FsmButton(main + "Button_Compose", page, "Compose"),
            FsmButton(ready + "/Button_OK", page, "ComposeOK"), FsmButton(ready + "/Button_Cancel", page, "ClosePopup"),
            FsmButton(main + "Button_ClearAll", page, "ClearAll"),
            FsmButton(reset + "/Button_OK", page, "ResetOK"), FsmButton(reset + "/Button_Cancel", page, "ClosePopup"),
            FsmButton(success + "/Button_Close", page, "CloseResult"), FsmButton(miss + "/Button_Close", page, "CloseResult"),
        };
        for (int i = 0; i < 5; i++)
            parts.Add(Group(Obj(main + "Materials/Material0" + i, typeof(ComposeMaterialCharaUI)), FsmButton(main + "Materials/Material0" + i, page, "TapChara")));
        return Group(parts.ToArray());
    }

    /// The potential page (reached from the crew list in its "Potential" use): the main panel with
    /// its four ability rows and the button that opens the item popup; the popup's item slots
    /// ("Item_0N", one a potential-up item of the master data; the code wires their "+"/"-"), its use
    /// button to the confirmation, whose OK sends the items; the level-up effect (a tap skips it)
    /// and the result, whose close goes back to the main panel. The awakening skill's info button (shown
    /// for a character with one) opens its levels' popup, the help button the help popup; each one's
    /// close goes back to the main panel.
    static Action PotentialPage()
    {
        string page = CrewPage("Potential"), main = page + "/MainPanel", popups = page + "/PopUpPanel/";
        string up = popups + "Popup_PotentialUp", confirm = popups + "Popup_Confirm", result = popups + "Popup_Result", effect = page + "/LvUP_Effect";
        string awaken = popups + "Popup_AwakeningSkill", help = popups + "Popup_Help";
        var parts = new List<Action>
        {
            Obj(main, typeof(Animation), typeof(PotentialUI), typeof(PotentialMain)), Clips(main, 0.3f, "Myself_FadeOut"),
            Value(page, typeof(PotentialController), "potentialUI", main), Value(main, typeof(PotentialUI), "potentialMain", main),
            Obj(main + "/Button_PotentialUp", typeof(UIButton)), Value(main, typeof(PotentialMain), "buildUpButton", main + "/Button_PotentialUp"),
            Button(main + "/Button_PotentialUp", page, typeof(PotentialController), "OnPressButtonToPotentialUp"),
            Obj(up, typeof(Animation), typeof(PotentialUp)), Clips(up, 0.3f, "Myself_PopupWindow_Close"), Value(main, typeof(PotentialUI), "potentialUp", up),
            Member(page, typeof(PotentialController), "popupList", "potentialUp", up),
            Obj(up + "/Item/Item_01", typeof(PotentialUpItem)),
            Obj(up + "/Item/Item_01/Button/Button_Plus", typeof(UIButton)), Obj(up + "/Item/Item_01/Button/Button_Minus", typeof(UIButton)),
            Obj(up + "/Button_Use", typeof(UIButton)), Value(up, typeof(PotentialUp), "useButton", up + "/Button_Use"),
            Button(up + "/Button_Use", page, typeof(PotentialController), "OnPressButtonToConfirm"),
            Button(up + "/Button_Close", page, typeof(PotentialController), "OnPressButtonToMain"),
            Obj(confirm, typeof(Animation), typeof(PotentialConfirm)), Clips(confirm, 0.3f, "Myself_PopupWindow_Close"), Hidden(confirm), Value(main, typeof(PotentialUI), "potentialConfirm", confirm),
            Member(page, typeof(PotentialController), "popupList", "confirm", confirm),
            Button(confirm + "/Button_OK", page, typeof(PotentialController), "OnPressButtonToResult"),
            Button(confirm + "/Button_Cancel", page, typeof(PotentialController), "OnPressButtonToPotentialUp"),
            Obj(result, typeof(PotentialResult)), Hidden(result), Value(main, typeof(PotentialUI), "potentialResult", result),
            Member(page, typeof(PotentialController), "popupList", "result", result),
            Button(result + "/Button_Close", page, typeof(PotentialController), "OnPressButtonToMain"),
            Obj(effect + "/MainPanel/Character_Back", typeof(UITexture)), Obj(effect + "/MainPanel/Character_Silhouette", typeof(UITexture)),
            Obj(effect, typeof(cfFullSizeCharacter)), Value(page, typeof(PotentialController), "lvUpEffect", effect),
            Button(effect, page, typeof(PotentialController), "OnSkipLvupEffect"),
            Obj(main + "/Button_AwakeningSkill", typeof(UIButton)), Value(main, typeof(PotentialMain), "awakeningInfoButton", main + "/Button_AwakeningSkill"),
            Button(main + "/Button_AwakeningSkill", page, typeof(PotentialController), "OnPressButtonToAwakenSkill"),
            Obj(awaken, typeof(AwakeningSkill)), Clips(awaken, 0.3f, "Myself_PopupWindow_Close"), Value(main, typeof(PotentialUI), "awakeningSkill", awaken),
            Member(page, typeof(PotentialController), "popupList", "awakeningSkill", awaken),
            Button(awaken + "/Button_Close", page, typeof(PotentialController), "OnPressButtonToMain"),
            Button(main + "/Button_Help", page, typeof(PotentialController), "OnPressButtonToHelp"),
            Obj(help + "/About_AwakeningSkill/ScrollView", typeof(UIScrollView)), Clips(help, 0.3f, "Climb_PopupWindow_Close"),
            Member(page, typeof(PotentialController), "popupList", "help", help),
            Button(help + "/Button_Close", page, typeof(PotentialController), "OnPressButtonToMain"),
        };
        for (int i = 1; i <= 4; i++) parts.Add(Obj(main + "/PotentialList/ScrollView/ScrollArea/Potential_LV0" + i, typeof(PotentialAbility)));
        return Group(parts.ToArray());
    }

    /// The awakening seats of a guild battle party (the server lists as many).
    const int AwakeningSeats = 3;

    /// The awakening skill select (from the GvG party's member page): a slot's button
    /// ("AwakingSkill_0N", its empty mark or its panel) opens the list of characters with an
    /// awakening skill (copies of the list's item, a tap picks one), the shift popup's OK sends the
    /// party's awakening seats, its cancel goes back to the list; the list's close closes it. The list's
    /// sort and filter buttons open their windows, whose buttons re-order the list (by rarity or skill
    /// level, high or low) or keep one colour (or all); each window's close closes it. The help button
    /// opens the help popup, its close closes it.
    static Action AwakeningSkillSelectPage()
    {
        string page = CrewPage("AwakeningSkillSelect"), main = page + "/MainPanel", popups = page + "/PopUpPanel/";
        string list = popups + "Popup_AwakingSkillList", scroll = list + "/AwakingSkillList/ScrollView", shift = popups + "Popup_AwakingSkillShift";
        string item = "Prefabs/Crew/Potential/Panel_AwakeningSkill";
        var parts = new List<Action>
        {
            Obj(page, typeof(Animator)), Obj(main, typeof(Animation)), Clips(main, 0.3f, "Myself_FadeOut"), Obj(main + "/Popup_Warning"),
            Obj(scroll, typeof(NguiScrollViewExtention), typeof(UIScrollView), typeof(UIPanel)), Obj(scroll + "/Grid", typeof(UIWidget), typeof(BoxCollider)),
            Value(scroll, typeof(NguiScrollViewExtention), "itemRoot", scroll + "/Grid"), PrefabValue(scroll, typeof(NguiScrollViewExtention), "itemPrefab", item),
            Prefab(item, typeof(BoxCollider), typeof(UIButton), typeof(PanelAwakeningSkill)),
            Value(scroll, typeof(NguiScrollViewExtention), "scrollDirection", NguiScrollViewExtention.ScrollDirectionType.Vertical),
            Value(scroll, typeof(NguiScrollViewExtention), "itemCountVertical", 3),
            Button(list + "/Button_Close", page, typeof(AwakeningSkillSelectController), "OnClosePopupAwakingSkillList"),
            Hidden(popups + "Popup_Help"), Obj(shift, typeof(Animation)), Clips(shift, 0.3f, "Myself_GvGShift_Close"), Hidden(shift),
            Group(Enumerable.Range(0, 2).Select(i => Group(Obj(shift + "/Panel0" + i, typeof(PanelAwakeningSkill)), Obj(shift + "/Panel0" + i + "/Empty/Text_Number", typeof(UISprite)),
                Value(shift + "/Panel0" + i, typeof(PanelAwakeningSkill), "empty", shift + "/Panel0" + i + "/Empty"))).ToArray()),
            Values(page, typeof(AwakeningSkillSelectController), "shiftPanel", 2, i => shift + "/Panel0" + i),
            Button(shift + "/Button_OK", page, typeof(AwakeningSkillSelectController), "OnConnect"),
            Button(shift + "/Button_Cancel", page, typeof(AwakeningSkillSelectController), "OnCloseShiftPopup"),
            Obj(popups + "Window_Sort/Black_base/Button_Rank_high/Background", typeof(UISprite)), Hidden(popups + "Window_Sort", typeof(Animation)),
            Obj(popups + "Window_Filter/Black_base/Button_All_Sort/Background", typeof(UISprite)), Hidden(popups + "Window_Filter", typeof(Animation)),
            Clips(popups + "Window_Sort", 0.3f, "window_close"), Clips(popups + "Window_Filter", 0.3f, "window_close"),
            Button(list + "/Button_Sort", page, typeof(AwakeningSkillSelectController), "OnOpenSort"),
            Button(popups + "Window_Sort/Button_Close", page, typeof(AwakeningSkillSelectController), "OnCloseSort"),
            Button(list + "/Button_Filter", page, typeof(AwakeningSkillSelectController), "OnOpenFilter"),
            Button(popups + "Window_Filter/Button_Close", page, typeof(AwakeningSkillSelectController), "OnCloseFilter"),
            Obj(popups + "Popup_Help/About_AwakeningSkill/ScrollView", typeof(UIScrollView)), Clips(popups + "Popup_Help", 0.3f, "Climb_PopupWindow_Close"),
            Button(main + "/Button_Help", page, typeof(AwakeningSkillSelectController), "OnOpenHelp"),
            Button(popups + "Popup_Help/Button_Close", page, typeof(AwakeningSkillSelectController), "OnCloseHelp"),
        };
        foreach (var (button, method) in new[] { ("Rank_high", "OnSortTypeRarityHigh"), ("Rank_low", "OnSortTypeRarityLow"),
            ("SkillLv_high", "OnSortTypeSkillLvHigh"), ("SkillLv_low", "OnSortTypeSkillLvLow") })
            parts.Add(Group(Obj(popups + "Window_Sort/Black_base/Button_" + button + "/Background", typeof(UISprite)),
                Button(popups + "Window_Sort/Black_base/Button_" + button, page, typeof(AwakeningSkillSelectController), method)));
        foreach (var (colour, method) in new[] { ("All", "OnFilterAll"), ("Red", "OnFilterRed"), ("Green", "OnFilterGreen"), ("Blue", "OnFilterBlue") })
            parts.Add(Group(Obj(popups + "Window_Filter/Black_base/Button_" + colour + "_Sort/Background", typeof(UISprite)),
                Button(popups + "Window_Filter/Black_base/Button_" + colour + "_Sort", page, typeof(AwakeningSkillSelectController), method)));
        for (int i = 1; i <= AwakeningSeats; i++)
        {
            string slot = main + "/AwakingSkillSelect/AwakingSkill_0" + i;
            parts.Add(Group(Obj(slot + "/Panel_AwakeningSkill", typeof(PanelAwakeningSkill)),
                Button(slot + "/Empty", page, typeof(AwakeningSkillSelectController), "OnOpenPopup"),
                Button(slot + "/Panel_AwakeningSkill", page, typeof(AwakeningSkillSelectController), "OnOpenPopup")));
        }
        return Group(parts.ToArray());
    }

    /// The ships for a guild battle party (from its member page): pages of ship cards, nine a page (the
    /// code copies its board and card prefabs; a card sends "SelectShip" to the page's machine, which
    /// saves the ship for the party and goes back); "Button_Next" and "Button_Prev" turn the page,
    /// shown only where there is one to turn to.
    static Action ShipListGvgPage()
    {
        string page = CrewPage("ShipListGvG"), main = page + "/MainPanel/", scroll = main + "ScrollPanel";
        return Group(Obj(scroll, typeof(ShipListGvGBaseUI), typeof(UIPanel), typeof(UIGrid)),
            MessageButton(main + "Button_Next", page, "OnNextPage"), MessageButton(main + "Button_Prev", page, "OnPrevPage"),
            Value(page, typeof(ShipListGvGViewController), "move_next_page_obj", main + "Button_Next"),
            Value(page, typeof(ShipListGvGViewController), "move_prev_page_obj", main + "Button_Prev"),
            Obj(main + "Label_Page", typeof(UILabel)), Value(page, typeof(ShipListGvGViewController), "page_num_label", main + "Label_Page"),
            Value(page, typeof(ShipListGvGViewController), "m_uiShipListBase", scroll),
            Value(page, typeof(ShipListGvGViewController), "scroll_panel_obj", scroll),
            Value(page, typeof(ShipListGvGViewController), "scroll_panel_uipanel", scroll),
            Value(scroll, typeof(ShipListGvGBaseUI), "m_objParent", page),
            PrefabEvent("Prefabs/Crew/Prepare/ButtonGvGShip00", "SelectShip"),
            Graph(page, new FsmGraph("Idle")
                .State("Idle").On("SelectShip", "Select")
                .State("Select", FsmAction.SendMessage("OnSelectedShip", page)).On("FINISHED", "Idle")),
            Value(page, typeof(ShipListGvGViewController), "main_fsm", page));
    }

    /// A ship's passive skills (from the party page's skill list button): one window a skill.
    static Action SkillListPage()
    {
        string page = CrewPage("SkillList"), scroll = page + "/MainPanel/ScrollView";
        return Group(Obj(scroll, typeof(SkillWindowBaseUI), typeof(UIGrid), typeof(UIScrollView)),
            Value(page, typeof(SkillListController), "m_clsSkillWindowBaseUI", scroll));
    }

    /// The clips of an object's Animation, each playing for the given time (the page and popup
    /// transitions the code waits for).
    static Action Clips(string path, float length, params string[] clips) => () =>
    {
        Animation anim = Make(path, typeof(Animation)).GetComponent<Animation>();
        foreach (string clip in clips) anim.AddClip(new AnimationClip { name = clip, length = length }, clip);
    };

    /// A reference inside a serializable class instance that a component's field holds (a
    /// PopupList, say), as the scene file sets it; the child the engine made for it goes.
    static Action Member(string path, Type type, string field, string member, string target) => () =>
    {
        Make(target);
        settings.Add(() =>
        {
            Component c = At(path, type);
            object holder = Field(type, field).GetValue(c);
            System.Reflection.FieldInfo f = Field(holder.GetType(), member);
            object old = f.GetValue(holder);
            GameObject made = old is Component oc ? oc.gameObject : old as GameObject;
            f.SetValue(holder, f.FieldType == typeof(GameObject) ? Make(target) : (object)At(target, f.FieldType));
            if (made != null && made.name == member && made.transform.parent == c.transform) UnityEngine.Object.DestroyImmediate(made);
        });
    };

    /// The event that a prefab's NGuiEventsToPlaymakerFsmEvents sends on a click (the code sets its
    /// FSM on each copy).
    static Action PrefabEvent(string prefab, string eventName) => () =>
        Resources.Load<GameObject>(prefab).GetComponent<NGuiEventsToPlaymakerFsmEvents>().customEventsValues = new[] { eventName };

    /// A prefab as the code loads it (Resources), holding the given components.
    static Action Prefab(string prefab, params Type[] components) => () =>
    {
        GameObject p = Resources.Load<GameObject>(prefab);
        foreach (Type type in components)
            if (p.GetComponent(type) == null) p.AddComponent(type);
    };

    /// A serialized reference to a prefab (as the code loads it) on a field of the component at path.
    static Action PrefabValue(string path, Type type, string field, string prefab) => () =>
    {
        Make(path);
        settings.Add(() => Engine.SceneValue(At(path, type), Field(type, field), Resources.Load<GameObject>(prefab)));
    };

    /// A serialized array or list of n objects (the component of the element type at each path); the
    /// children the engine made for the field's empty elements go.
    static Action Values(string path, Type type, string field, int n, Func<int, string> paths) => () =>
    {
        Make(path);
        settings.Add(() =>
        {
            System.Reflection.FieldInfo f = Field(type, field);
            bool list = f.FieldType.IsGenericType;
            Type element = list ? f.FieldType.GetGenericArguments()[0] : f.FieldType.GetElementType();
            Array array = Array.CreateInstance(element, n);
            for (int i = 0; i < n; i++) array.SetValue(element == typeof(GameObject) ? Make(paths(i)) : (object)At(paths(i), element), i);
            Component c = At(path, type);
            var old = f.GetValue(c) as System.Collections.IEnumerable;
            f.SetValue(c, list ? Activator.CreateInstance(f.FieldType, array) : array);
            foreach (object o in old ?? Array.Empty<object>())
            {
                GameObject made = o is Component oc ? oc.gameObject : o as GameObject;
                if (made != null && made.name == field && made.transform.parent == c.transform && Array.IndexOf(array, o) < 0) UnityEngine.Object.DestroyImmediate(made);
            }
        });
    };

    /// A serialized array of n components (of the array's element type) on children of a prefab.
    static Action PrefabValues(string prefab, Type type, string field, int n, Func<int, string> children) => () =>
    {
        GameObject p = Resources.Load<GameObject>(prefab);
        System.Reflection.FieldInfo f = Field(type, field);
        Type element = f.FieldType.GetElementType();
        Array array = Array.CreateInstance(element, n);
        for (int i = 0; i < n; i++)
        {
            Transform child = p.transform.Find(children(i));
            array.SetValue(child.GetComponent(element) ?? child.gameObject.AddComponent(element), i);
        }
        f.SetValue(p.GetComponent(type), array);
    };

    /// The crew tutorial (CrewTutorialController on the scene's machine, which it shares with
    /// CharManager): over each page a mask with the one thing to press, whose press moves the machine
    /// on: the top's mask to the formation page (OnNextFormationScene, OnDispFormationObject), its first
    /// party to the party page (OnNextPartyScene), its empty seat to the crew list in the tutorial's mode
    /// (OnNextCharaScene, OnDispChangeChar), the crew shown to the change popup (OnNextCharaPopup), its OK
    /// back to the party with that crew seated (OnNextPartyLastScene), and then the tutorial's next step
    /// (OnNextTutorial).
    static Action CrewTutorial()
    {
        string ui = Body + "/Tutorial/";
        Type tutorial = typeof(CrewTutorialController);
        FsmAction Do(string method) => FsmAction.SendMessage(method, Crew);
        var parts = new List<Action>
        {
            Graph(Crew, new FsmGraph("Loading")
                .State("Loading").On("DisableTouch", "Loading").On("Activate", "Idle")
                .State("Idle").On("DisableTouch", "Loading").On("Formation", "Formation")
                .State("Formation", Do("OnNextFormationScene"), FsmAction.Activate(ui + "MaskFormation", true), Do("OnDispFormationObject")).On("Party", "Party")
                .State("Party", Do("OnNextPartyScene"), FsmAction.Activate(ui + "MaskParty", true)).On("Chara", "Chara")
                .State("Chara", Do("OnNextCharaScene"), FsmAction.Activate(ui + "MaskChara", true), Do("OnDispChangeChar")).On("Popup", "Popup")
                .State("Popup", Do("OnNextCharaPopup"), FsmAction.Activate(ui + "MaskPopup", true)).On("Decide", "PartyLast")
                .State("PartyLast", Do("OnNextPartyLastScene"), FsmAction.Wait(1f)).On("FINISHED", "End")
                .State("End", Do("OnNextTutorial"))),
            Obj(ui + "MessageWindow/Label", typeof(UILabel)), Value(Crew, tutorial, "m_labelWindowMes", ui + "MessageWindow/Label"),
            Value(Crew, tutorial, "m_objButtonTutorialFormation", ui + "MaskFormation/Button_Formation"),
            Value(Crew, tutorial, "m_objButtonTutorialParty", ui + "MaskParty/Button_Crew"),
            Value(Crew, tutorial, "m_objButtonTutorialChara", ui + "MaskChara/Button_Chara"),
            Value(Crew, tutorial, "m_objBasePopup", ui + "MaskPopup/Popup"),
            Obj(ui + "MaskFormation/Button_Formation", typeof(PartyFormationView)), Obj(ui + "MaskParty/Button_Crew", typeof(ButtonCrewView)),
            Obj(ui + "MaskChara/Button_Chara", typeof(CharaContentUI)), Obj(ui + "MaskPopup/Popup", typeof(CharaSwitchingUI)),
            Value(ui + "MaskPopup/Popup", typeof(CharaSwitchingUI), "view_con", CrewPage("CharaList")),
            FsmButton(ui + "MaskTop/Button_Formation", Crew, "Formation"), FsmButton(ui + "MaskFormation/Button_Formation", Crew, "Party"),
            FsmButton(ui + "MaskParty/Button_Crew", Crew, "Chara"), FsmButton(ui + "MaskChara/Button_Chara", Crew, "Popup"),
            FsmButton(ui + "MaskPopup/Popup/Button_OK", Crew, "Decide"),
        };
        foreach (string mask in new[] { "Top", "Formation", "Party", "Chara", "Popup" })
            parts.Add(Group(Value(Crew, tutorial, "m_objMask" + mask, ui + "Mask" + mask), Hidden(ui + "Mask" + mask)));
        return Group(parts.ToArray());
    }
}
