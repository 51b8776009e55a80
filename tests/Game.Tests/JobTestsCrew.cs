// The crew and preparation jobs from My Page: characters, parties, build-up, compose, formation, the
// potential, the guild battle party with its awakening seats and ship, and the fleet page, driven
// only by the Player's tap, frames and dump.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class JobTestsCrew
{
    const string Body = "UI Root (2D)/Frame/BodyCamera/";
    const string Back = "UI Root (2D)/Frame/TopCamera/Top/MainPanel/Anchor_TopLeft/Button_Back";
    const string Crew = Body + "Scenes_CrewManagementTop/MainPanel/Anchor_Center/";
    const string List = Body + "Scenes_CharaList/MainPanel/";
    const string Party = Body + "Scenes_PartyQuest/MainPanel/";
    const string Formation = Body + "Scenes_Formation/MainPanel/Anchor_Center/Scroll_FormationList/Items/";
    const string Compose = Body + "Scenes_Compose/MainPanel/";
    const string Gvg = Body + "Scenes_PartyGvG/MainPanel/Pages/";
    const string GvgPopup = Body + "Scenes_PartyGvG/PopUpPanel/";
    const string Potential = Body + "Scenes_Potential/";
    const string Awake = Body + "Scenes_AwakeningSkillSelect/";
    const string View = Body + "Scenes_CharaView/MainPanel/";

    [Fact]
    public void Characters_BuildUpRaisesTheLevelOnTheServer()
    {
        using var host = new TestHost();
        OpenCrew(host);
        // The crew list; the character's view, on its second detail page: the left arrow turns to
        // the first, where it hides.
        Tap(Crew + "Button_CharaList");
        Tap(Icon("Pilot 5"));
        Until(() => Jobs.Dump(View + "CharaStatus").Contains("\"17/50(+0)\""));
        Tap(View + "Detail/Button_Prev");
        Until(() => Jobs.Dump(View + "Detail/Button_Prev").StartsWith("no active object"));
        // The favourite button marks the character on the server; its popup tells so and closes.
        Tap(View + "Anchor_BottomRight/Buttons/Button_Favorite");
        Until(() => Jobs.Dump(View + "Popup_Favorite").Contains("Label_BookMark \"お気に入りに設定しました\""));
        Assert.Matches("\"char_id\":105,[^}]*\"favorite\":1,", host.Get("/char/getUserCharList"));
        Tap(View + "Popup_Favorite/Black_base/Button_Close");
        Assert.StartsWith("no active object", Jobs.Dump(View + "Popup_Favorite"));
        // The build-up page: a skill's level shows its guide until the page is pressed; one level
        // up, then build up.
        Tap(View + "Anchor_BottomRight/Buttons/Button_BuildUp");
        string window = Body + "Scenes_BuildUp/MainPanel/Anchor_BottomRight/BuildUp_BRight_Window/";
        Tap(window + "FloatEffect/MissionSkillLv");
        Assert.Contains("Label_Name \"Quest Skill 5\"", Jobs.Dump(Body + "Scenes_BuildUp/MainPanel/Popup_SkillGuide"));
        Tap(Body + "Scenes_BuildUp");
        Assert.StartsWith("no active object", Jobs.Dump(Body + "Scenes_BuildUp/MainPanel/Popup_SkillGuide"));
        Tap(window + "Lv/Button_Up");
        Assert.Contains("toLv \"18[FFFFFF](+1)[-]\"", Jobs.Dump(window));
        Tap(window + "Button_BuildUp");
        Until(() => Jobs.Dump(window).Contains("fromLv \"18\""));
        Assert.Matches("\"char_id\":105,[^}]*\"lv\":18,", host.Get("/char/getUserCharList"));
        Assert.Contains("\"cp\":4699", host.Get("/nativeApi/getUserData?table={\"t_user\":\"\"}"));
        // Back on the character's view, the new level shows; its potential button opens the
        // character's potential page.
        Tap(Back);
        Until(() => Jobs.Dump(View + "CharaStatus").Contains("lv_succession_num_lbl \"18/50(+0)\""));
        Tap(View + "Anchor_BottomRight/Buttons/Button_Potential");
        Until(() => Jobs.Dump(Potential + "MainPanel").Contains("labelName \"Pilot 5\""));
        // Back to the list: Pilot 8, in no party, is retired from its view (the popup tells the CP
        // it brings); the list goes on without it.
        Tap(Back);
        Tap(Back);
        Tap(Icon("Pilot 8"));
        Tap(View + "Anchor_BottomRight/Buttons/Button_Retire");
        Assert.Contains("Label_CP \"獲得: 1002CP\"", Jobs.Dump(View + "Popup_Retire"));
        Tap(View + "Popup_Retire/Button_OK");
        Until(() => FindIcon("Pilot 7") != null && FindIcon("Pilot 8") == null);
        Assert.DoesNotContain("\"char_id\":108,", host.Get("/char/getUserCharList"));
        Assert.Contains("\"cp\":5701", host.Get("/nativeApi/getUserData?table={\"t_user\":\"\"}"));
    }

    [Fact]
    public void Parties_MemberChangeIsSavedOnTheServer()
    {
        using var host = new TestHost();
        OpenCrew(host);
        // Ship 1's party: its third seat is empty; the crew list offers a free character for it.
        Tap(Crew + "Button_Formation");
        Tap(Formation + "item_0_0");
        Tap(Party + "Anchor_Center/PartyChara/Button_Crew02");
        Tap(Icon("Pilot 8"));
        Assert.Contains("chara_name_lbl \"Pilot 8\"", Jobs.Dump(List + "Popup_MemberChange"));
        Tap(List + "Popup_MemberChange/Button_OK");
        Until(() => Jobs.Dump(Party + "Anchor_Center/PartyChara/Button_Crew02").Contains("\"Pilot 8\""));
        Assert.Contains("{\"party_id\":1,\"char_id\":108,\"section_id\":2,\"position_id\":3}", host.Get("/nativeApi/getUserData?table={\"t_user_party\":\"\"}"));
        // Back to the menu and into the party again: the seat holds the new member.
        Tap(Back);
        Tap(Back);
        Tap(Crew + "Button_Formation");
        Tap(Formation + "item_0_0");
        Until(() => Jobs.Dump(Party + "Anchor_Center/PartyChara/Button_Crew02").Contains("\"Pilot 8\""));
        // The seat again: the list's unset button (first on its first page) empties it.
        Tap(Party + "Anchor_Center/PartyChara/Button_Crew02");
        Tap(List + "Anchor_Center/ScrollPanel/WrapContent/Chara_page00(Clone)0/Grid/Button_CharaClear(Clone)");
        Until(() => !Jobs.Dump(Party + "Anchor_Center/PartyChara/Button_Crew02").Contains("\"Pilot 8\""));
        Assert.DoesNotContain("\"char_id\":108,", host.Get("/nativeApi/getUserData?table={\"t_user_party\":\"\"}"));
        // Ship 2's Pilot 3 into Pilot 1's seat: the two swap seats, and ship 2's party shows Pilot 1
        // where Pilot 3 sat, not Pilot 3 on both ships.
        Tap(Party + "Anchor_Center/PartyChara/Button_Crew00");
        Tap(Icon("Pilot 3"));
        Tap(List + "Popup_MemberChange/Button_OK");
        Until(() => Jobs.Dump(Party + "Anchor_Center/PartyChara/Button_Crew00").Contains("\"Pilot 3\""));
        Assert.Contains("{\"party_id\":2,\"char_id\":101,\"section_id\":1,\"position_id\":1}", host.Get("/nativeApi/getUserData?table={\"t_user_party\":\"\"}"));
        Tap(Back);
        Tap(Back);
        Tap(Crew + "Button_Formation");
        Tap(Formation + "item_0_1");
        Until(() => Jobs.Dump(Party + "Anchor_Center/PartyChara/Button_Crew00").Contains("\"Pilot 1\""));
    }

    [Fact]
    public void Formation_SwapIsSavedOnTheServer()
    {
        using var host = new TestHost();
        OpenCrew(host);
        // From ship 1's party, the formation page swaps its crew with ship 2's.
        Tap(Crew + "Button_Formation");
        Tap(Formation + "item_0_0");
        Assert.Contains("\"Pilot 1\"", Jobs.Dump(Party + "Anchor_Center/PartyChara/Button_Crew00"));
        Tap(Party + "Anchor_Bottom/Button_Formation");
        Tap(Formation + "item_0_1");
        Until(() => host.Get("/nativeApi/getUserData?table={\"t_user_party\":\"\"}").Contains("{\"party_id\":2,\"char_id\":101,"));
        Assert.Contains("{\"party_id\":1,\"char_id\":103,", host.Get("/nativeApi/getUserData?table={\"t_user_party\":\"\"}"));
        // Opened again, ship 1's party holds ship 2's former crew.
        Tap(Back);
        Tap(Back);
        Tap(Crew + "Button_Formation");
        Tap(Formation + "item_0_0");
        Until(() => Jobs.Dump(Party + "Anchor_Center/PartyChara/Button_Crew00").Contains("\"Pilot 3\""));
    }

    [Fact]
    public void Compose_UsesUpTheMaterialAndRaisesTheBase()
    {
        using var host = new TestHost();
        OpenCrew(host);
        // Pilot 7 is the base (from its view); Pilot 8, picked in the list, the material.
        Tap(Crew + "Button_CharaList");
        Tap(Icon("Pilot 7"));
        Tap(Body + "Scenes_CharaView/MainPanel/Anchor_BottomRight/Buttons/Button_Compose");
        Assert.Contains("chara_name_lbl \"Pilot 7\"", Jobs.Dump(Compose + "Base"));
        Tap(Compose + "Materials/Material00");
        Tap(Icon("Pilot 8"));
        Tap(List + "Button_OK");
        Until(() => Jobs.Dump(Compose + "Materials/Material00").Contains("lv_succession_num_lbl \"26(+0)\""));
        Tap(Compose + "Button_Compose");
        Tap(Compose + "Popup_ComposeReady/Button_OK");
        Until(() => Jobs.Dump(Compose + "Popup_Success") != "no active object at " + Compose + "Popup_Success" + Environment.NewLine);
        string chars = host.Get("/char/getUserCharList");
        Assert.DoesNotContain("\"char_id\":108,", chars);
        Assert.Matches("\"char_id\":107,\"rank\":0,\"plus\":1,", chars);
        Assert.Contains("lv_succession_num_lbl \"20/20 (+1)\"", Jobs.Dump(Compose + "Base"));
        Tap(Compose + "Popup_Success/Button_Close");
        // The clear button asks first; its OK empties the base.
        Tap(Compose + "Button_ClearAll");
        Tap(Compose + "Popup_ComposeReset/Button_OK");
        Until(() => !Jobs.Dump(Compose + "Base").Contains("\"Pilot 7\""));
    }

    [Fact]
    public void GvgParty_MemberChangeIsSavedOnTheServer()
    {
        using var host = new TestHost();
        OpenCrew(host);
        // The guild battle parties: party 1 is the recommended one. In the party list, party 3 (a tap
        // selects it) is formed by auto formation (all eight fit the cost), emptied but for its leader,
        // then made a copy of party 2.
        string party = Gvg + "SelectParty/", info = "/charGvg/getPartyGvgInfo?party_id=";
        Tap(Crew + "Button_PartyGvG");
        Tap(Gvg + "SelectMember/Button_PartyList");
        Tap(party + "Scroll/Table/_03");
        Tap(party + "Button_AutoParty");
        Assert.Contains("costLabel \"40\"", Jobs.Dump(GvgPopup + "Popup_AutoParty"));
        Tap(GvgPopup + "Popup_AutoParty/Button_OK");
        Until(() => host.Get(info + 3).Contains("{\"position_id\":8,\"char_id\":101}"));
        Tap(party + "Button_AllRemove");
        Tap(GvgPopup + "Popup_AllRemove/Button_OK");
        Until(() => Jobs.Dump(party + "Scroll/Table/_03").Contains("costLabel \"6/54\""));
        Tap(party + "Scroll/Table/_02");
        Tap(party + "Button_Copy");
        Tap(GvgPopup + "Popup_CopyTo/Button_OK");
        Tap(party + "Scroll/Table/_03");
        Tap(GvgPopup + "Popup_Copy/Button_OK");
        Until(() => host.Get(info + 3).Contains("{\"position_id\":2,\"char_id\":104},{\"position_id\":3}"));
        // Party 2 (still chosen) is made the one that fights, its members opened and it is renamed.
        Tap(party + "Button_SetGvGParty");
        Until(() => host.Get(info + 2).Contains("\"selected_party_id\":2"));
        Tap(party + "Button_SelectMember");
        Assert.Contains("charNameLabel \"Pilot 4\"", Jobs.Dump(Gvg + "SelectMember/Scroll/Table/_position001"));
        // A long press on an empty seat does nothing; on Pilot 4's, it shows its view; back returns.
        Assert.Equal("", Jobs.Run("hold " + Gvg + "SelectMember/Scroll/Table/_position002/Button 30"));
        Jobs.Run("frames 30");
        Assert.StartsWith("no active object", Jobs.Dump(View));
        Assert.Equal("", Jobs.Run("hold " + Gvg + "SelectMember/Scroll/Table/_position001/Button 30"));
        Until(() => Jobs.Dump(View + "CharaStatus").Contains("chara_name_lbl \"Pilot 4\""));
        Tap(Back);
        Until(() => Jobs.Dump(Gvg + "SelectMember/Scroll/Table/_position001").Contains("charNameLabel \"Pilot 4\""));
        Tap(Gvg + "SelectMember/Button_PartyName");
        Assert.Equal("", Jobs.Run("type " + GvgPopup + "Popup_PartyName/Input Vanguard"));
        Tap(GvgPopup + "Popup_PartyName/Button_OK");
        Until(() => host.Get(info + 2).Contains("\"party_name\":\"Vanguard\""));
        // The drag mode on (its touch block shown) and off; the status button shows the skills.
        Tap(Gvg + "SelectMember/Button_MemberChange");
        Assert.Contains("Button_Status", Jobs.Dump(Gvg + "SelectMember/DragModeTouchBlock"));
        Tap(Gvg + "SelectMember/Button_MemberChange");
        Tap(Gvg + "SelectMember/Button_Status");
        Assert.Contains("RegularSkill", Jobs.Dump(Gvg + "SelectMember/Scroll/Table/_position000"));
        // Its third seat filled.
        Tap(Gvg + "SelectMember/Scroll/Table/_position002/Button");
        Tap(Icon("Pilot 8"));
        Tap(List + "Popup_MemberChangeGvG/Button_OK");
        Until(() => Jobs.Dump(Gvg + "SelectMember/Scroll/Table/_position002").Contains("charNameLabel \"Pilot 8\""));
        Assert.Contains("{\"position_id\":3,\"char_id\":108}", host.Get("/charGvg/getPartyGvgInfo?party_id=2"));
        // Back to the menu and into the GvG party again: the seat holds the new member.
        Tap(Back);
        Tap(Crew + "Button_PartyGvG");
        Until(() => Jobs.Dump(Gvg + "SelectMember/Scroll/Table/_position002").Contains("charNameLabel \"Pilot 8\""));
    }

    [Fact]
    public void Potential_ItemsRaiseThePotentialLevelOnTheServer()
    {
        using var host = new TestHost();
        OpenCrew(host);
        // The potential list; Pilot 6, limit-broken once, can reach potential level 1.
        Tap(Crew + "Button_Potential");
        Tap(Icon("Pilot 6"));
        Until(() => Jobs.Dump(Potential + "MainPanel").Contains("labelPotentialLv \"0/4\""));
        // Its awakening skill's levels, then the help, each opened and closed.
        Tap(Potential + "MainPanel/Button_AwakeningSkill");
        Assert.Contains("labelSkillName \"Awakening 1\"", Jobs.Dump(Potential + "PopUpPanel/Popup_AwakeningSkill"));
        Tap(Potential + "PopUpPanel/Popup_AwakeningSkill/Button_Close");
        Tap(Potential + "MainPanel/Button_Help");
        Tap(Potential + "PopUpPanel/Popup_Help/Button_Close");
        Assert.StartsWith("no active object", Jobs.Dump(Potential + "PopUpPanel/Popup_Help"));
        // Ten crystals of 10 are the level's 100; used, confirmed, the level-up effect skipped.
        string up = Potential + "PopUpPanel/Popup_PotentialUp/";
        Tap(Potential + "MainPanel/Button_PotentialUp");
        for (int i = 0; i < 10; i++) Assert.Equal("", Jobs.Run("tap " + up + "Item/Item_01/Button/Button_Plus"));
        Assert.Contains("labelSelected \"10\"", Jobs.Dump(up + "Item"));
        Tap(up + "Button_Use");
        // Left by the header's back while the confirmation is open, the page opens again without it.
        Tap(Back);
        Tap(Icon("Pilot 6"));
        Until(() => Jobs.Dump(Potential + "MainPanel").Contains("labelPotentialLv \"0/4\""));
        Assert.StartsWith("no active object", Jobs.Dump(Potential + "PopUpPanel/Popup_Confirm"));
        Tap(Potential + "MainPanel/Button_PotentialUp");
        for (int i = 0; i < 10; i++) Jobs.Run("tap " + up + "Item/Item_01/Button/Button_Plus");
        Tap(up + "Button_Use");
        Tap(Potential + "PopUpPanel/Popup_Confirm/Button_OK");
        Tap(Potential + "LvUP_Effect");
        Tap(Potential + "PopUpPanel/Popup_Result/Button_Close");
        Assert.Matches("\"char_id\":106,[^}]*\"potential_lv\":1,\"potential_exp\":0,", host.Get("/char/getUserCharList"));
        Assert.Contains("{\"item_id\":6,\"count\":5}", host.Get("/nativeApi/getUserData?table={\"t_user_item\":\"\"}"));
        // Back to the list and in again: the new level shows.
        Tap(Back);
        Tap(Icon("Pilot 6"));
        Until(() => Jobs.Dump(Potential + "MainPanel").Contains("labelPotentialLv \"1/4\""));
    }

    [Fact]
    public void AwakeningSkill_SeatIsSavedOnTheServer()
    {
        using var host = new TestHost();
        OpenCrew(host);
        // The guild battle party's awakening seats; the first seat's list (by rarity, after the row
        // that empties a seat) offers Pilot 5's skill, confirmed in the shift popup.
        Tap(Crew + "Button_PartyGvG");
        Tap(Gvg + "SelectMember/Awakening/Button_Edit");
        string seat = Awake + "MainPanel/AwakingSkillSelect/AwakingSkill_01", shift = Awake + "PopUpPanel/Popup_AwakingSkillShift/";
        Tap(Awake + "MainPanel/Button_Help");
        Tap(Awake + "PopUpPanel/Popup_Help/Button_Close");
        Assert.StartsWith("no active object", Jobs.Dump(Awake + "PopUpPanel/Popup_Help"));
        Tap(seat + "/Empty");
        // The list re-sorted (rarity, low first) and filtered (blue only), then back to all by rarity.
        string list = Awake + "PopUpPanel/Popup_AwakingSkillList/", sort = Awake + "PopUpPanel/Window_Sort/", filter = Awake + "PopUpPanel/Window_Filter/";
        Tap(list + "Button_Sort");
        Tap(sort + "Black_base/Button_Rank_low");
        Assert.Equal("Awakening 1,Awakening 2,Awakening 2", SkillNames(list));
        Tap(sort + "Black_base/Button_Rank_high");
        Tap(sort + "Button_Close");
        Tap(list + "Button_Filter");
        Tap(filter + "Black_base/Button_Blue_Sort");
        Assert.Equal("Awakening 1,Awakening 1", SkillNames(list));
        Tap(filter + "Black_base/Button_All_Sort");
        Tap(filter + "Button_Close");
        Assert.Equal("Awakening 3,Awakening 2,Awakening 3", SkillNames(list));
        Tap(Awake + "PopUpPanel/Popup_AwakingSkillList/AwakingSkillList/ScrollView/Grid/item_0_1");
        Assert.Contains("labelSkillName \"Awakening 3\"", Jobs.Dump(shift + "Panel01"));
        Tap(shift + "Button_OK");
        Until(() => host.Get("/charGvg/getPartyGvgInfo?party_id=1").Contains("{\"position_id\":1,\"char_id\":105}"));
        // Back to the party: the seat shows its skill while pressed; the party's crew have no potential.
        Tap(Back);
        Assert.Equal("", Jobs.Run("hold " + Gvg + "SelectMember/Awakening/Awakening01 10"));
        Assert.StartsWith("no active object", Jobs.Dump(Gvg + "SelectMember/Awakening/Popup_AwakeningSkill"));
        Tap(Gvg + "SelectMember/Button_AwakeningSkill");
        Assert.Contains("nonSkillLabel", Jobs.Dump(GvgPopup + "Popup_PotentialSkill"));
        Tap(GvgPopup + "Popup_PotentialSkill/Button_OK");
        // Into the awakening seats again: the seat holds the skill.
        Tap(Gvg + "SelectMember/Awakening/Button_Edit");
        Until(() => Jobs.Dump(seat).Contains("labelSkillName \"Awakening 3\""));
    }

    [Fact]
    public void GvgShip_ChangeIsSavedOnTheServer()
    {
        using var host = new TestHost();
        OpenCrew(host);
        // The guild battle party's ship opens the ship list; a tap on the second ship picks it.
        // The recommended party cannot be changed: its drag mode button gives the error popup. The
        // ship skill popup lists its ship's skill.
        Tap(Crew + "Button_PartyGvG");
        Assert.Contains("shipNameLabel \"Airship 1\"", Jobs.Dump(Gvg + "SelectMember/Ship"));
        Tap(Gvg + "SelectMember/Button_MemberChange");
        Tap(GvgPopup + "Popup_ChangeError/Button_OK");
        Tap(Gvg + "SelectMember/Button_ShipSkill");
        Assert.Matches("_1_1\\s+dataNameLabel[^\\n]*\\s+descriptionLabel \"Raises allied attack by 5%.\"", Jobs.Dump(GvgPopup + "Popup_ShipSkill"));
        Tap(GvgPopup + "Popup_ShipSkill/Button_OK");
        // The ship list: its three ships on one page, so its page buttons are hidden.
        Tap(Gvg + "SelectMember/Ship");
        Assert.Contains("Label_Page \"Page 1 / 1\"", Jobs.Dump(Body + "Scenes_ShipListGvG/MainPanel"));
        Tap(Body + "Scenes_ShipListGvG/MainPanel/ScrollPanel/GvGShipPage00(Clone)00/obj_uiGrid/ButtonGvGShip00(Clone)01");
        Until(() => Jobs.Dump(Gvg + "SelectMember/Ship").Contains("shipNameLabel \"Airship 2\""));
        Assert.Contains("\"ship_info\":{\"ship_id\":2,", host.Get("/charGvg/getPartyGvgInfo?party_id=1"));
        // Back to the menu and into the GvG party again: it keeps the ship.
        Tap(Back);
        Tap(Crew + "Button_PartyGvG");
        Until(() => Jobs.Dump(Gvg + "SelectMember/Ship").Contains("shipNameLabel \"Airship 2\""));
    }

    [Fact]
    public void Fleet_ShowsThePlayersGuild()
    {
        using var host = new TestHost();
        Jobs.SignIn(host);
        Tap(Jobs.MyPageMenu + "Button_Guild");
        Assert.Contains("\"name\":\"Iron Lancers\"", host.Get("/guild/getGuildData"));
        Until(() => Jobs.Dump(Body + "Scenes_Fleet").Contains("labelTitle \"Iron Lancers\""));
        Assert.Contains("guildMasterName \"[8ff3ff]船団長 [-]Captain\"", Jobs.Dump(Body + "Scenes_Fleet"));
        // A tap on the leader's picture plays the guild's leader's voice (a voice source named after it).
        Assert.Contains("\"leader_char_id\":101", host.Get("/guild/getGuildData"));
        Assert.DoesNotContain("cv_101_s", Jobs.Dump("Initialize/common/SoundManager"));
        Tap("SceneObj/fullSizeChar/CharTexture");
        Assert.Contains("cv_101_s", Jobs.Dump("Initialize/common/SoundManager/VoiceRoot"));
        // The rank point button answers (its handler does nothing); the top button opens the fleet's
        // window of choices, its close button closes it, and its shop icon opens the fleet's shop page.
        string page = Body + "Scenes_Fleet/page/", window = Jobs.Header + "FleetMenuWindow";
        Tap(page + "Anchor Top Left/Button_RankPoint");
        Tap(page + "Anchor Top Right/Button_FleetMenu");
        Tap(window + "/Button_Close");
        Assert.StartsWith("no active object", Jobs.Dump(window));
        Tap(page + "Anchor Top Right/Button_FleetMenu");
        Tap(window + "/Button_Shop");
        Until(() => Jobs.Run("page").StartsWith(EnvironmentConfig.SendanPageURL + "/shop" + Environment.NewLine));
    }

    /// From My Page: the armory button, then the preparation page's crew management button.
    static void OpenCrew(TestHost host)
    {
        Jobs.SignIn(host);
        Tap(Jobs.MyPageMenu + "Button_Armory");
        Tap(Body + "Scenes_PreparationTop/Button_CrewManagementTop");
        Until(() => Jobs.Run("scene") == "CrewManagementTop" + Environment.NewLine && Jobs.Dump(Crew) != "no active object at " + Crew + Environment.NewLine);
    }

    /// A tap on the object at path, once it is there; the program has a few frames to answer.
    static void Tap(string path)
    {
        Until(() => !Jobs.Dump(path).StartsWith("no active object"));
        Assert.Equal("", Jobs.Run("tap " + path));
        Jobs.Run("frames 40");
    }

    static void Until(Func<bool> condition, int frames = 600)
    {
        for (int i = 0; i < frames && !condition(); i++) Jobs.Run("frames 1");
        Assert.True(condition(), Jobs.Dump());
    }

    /// The awakening skills the list's rows show, in order (the row that empties a seat shows none).
    static string SkillNames(string list) =>
        string.Join(",", Regex.Matches(Jobs.Dump(list + "AwakingSkillList/ScrollView/Grid"), "labelSkillName \"([^\"]+)\"").Select(m => m.Groups[1].Value));

    /// The crew list's icon that shows the named character (read from the list's labels).
    static string Icon(string name)
    {
        string found = null;
        Until(() => (found = FindIcon(name)) != null);
        return found;
    }

    static string FindIcon(string name)
    {
        string page = null, icon = null;
        foreach (string line in Jobs.Dump(List + "Anchor_Center/ScrollPanel/WrapContent").Split('\n'))
        {
            Match m = Regex.Match(line, @"^\s*(Chara_page00\(Clone\)\d+|Button_CharaList00\(Clone\)\d+)\s*$");
            if (m.Success && m.Groups[1].Value.StartsWith("Chara_page")) page = m.Groups[1].Value;
            else if (m.Success) icon = m.Groups[1].Value;
            else if (line.Trim() == "chara_name_lbl \"" + name + "\"" && line.StartsWith(new string(' ', 8)) && !line.StartsWith(new string(' ', 9)))
                return List + "Anchor_Center/ScrollPanel/WrapContent/" + page + "/Grid/" + icon;
        }
        return null;
    }
}
