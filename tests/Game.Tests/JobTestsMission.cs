// The program's jobs that leave My Page for the missions: the world, map, stages and parties of the
// Mission scene and the sortie into a battle, the limit missions, the trial mission and the dock.
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class JobTestsMission
{
    static readonly string Body = Jobs.Body;
    const string Hud = "UI Root (2D)/Frame/";

    [Fact]
    public void Missions_ListThenSortieStartsTheBattleAndSpendsAp()
    {
        using var host = new TestHost();
        Jobs.SignIn(host);
        OpenWorld();
        Jobs.TapWhen(Body + "Scenes_World/grid/Button_World1");
        // The map opens the newest mission's name plate; a flag's first tap opens its own, the second
        // its stages.
        Jobs.TapWhen(Body + "Scenes_Map/Flags/Flag1");
        Jobs.TapWhen(Body + "Scenes_Map/Flags/Flag1");
        // A stage's information: its name and condition, and its ranking (a page of the web view, whose
        // link goes back to the stages); its drops: the conditions' list, then (its second tab) the
        // drops', and the header's back to the stages.
        string list = Body + "Scenes_MissionList/", stage = list + "ScrollView/Grid/Button_MissionList10011/";
        Jobs.TapWhen(stage + "informationBtn");
        Assert.Contains("Label_InfoExplain \"『Stage 1-1-1』\"", Jobs.Dump(list + "StageInformation"));
        Jobs.Tap(list + "StageInformation/Button_Close");
        Jobs.Tap(stage + "informationBtn");
        Jobs.Tap(list + "StageInformation/Button_Ranking");
        Assert.True(JobSteps.Scene(TFSceneManager.SIMPLE_WEBVIEW), "scene: " + Engine.LoadedScene);
        Assert.Contains("Weekly ranking: Stage 1-1-1", Jobs.Run("page"));
        Jobs.Link("Back to the stages");
        Assert.True(JobSteps.Scene("Mission"), "scene: " + Engine.LoadedScene);
        Jobs.TapWhen(stage + "dropBtn");
        string drops = Body + "Scenes_StageDropList/";
        Jobs.TapWhen(drops + "Tabs/Button_Luck");
        Assert.Contains("Label_PartsName \"Mega Energy Drink\"", Jobs.Dump(drops + "Luck"));
        Assert.Null(GameObject.Find(drops + "Condition"));
        Jobs.Tap(Jobs.Header + "Anchor_TopLeft/Title/Title_base/Button_back");
        int ap = Ap(host);
        Sortie("10011");
        Assert.Equal(ap - 6, Ap(host));
        // Retired from the battle, back on the stages, where a tip tells how to win (its OK closes it), with
        // too little AP (4): the stage opens the AP recovery window.
        // An item's recovery is shown and taken back; crystals are used instead: the server spends one
        // and fills the AP, and the stage goes on to its parties.
        string pause = Hud + "MessageWindow(Clone)";
        Assert.True(TestHost.RunUntil(() =>
        {
            Jobs.Run("tap " + Hud + "CharaIconPanel/AnchorBottom/ButtonPause");
            return Jobs.Dump(pause).Contains("\"リタイア\"");
        }, 600), Jobs.Dump());
        Jobs.Run("frames 15");
        Jobs.Tap(pause + "/ButtonLeft");
        Assert.True(TestHost.RunUntil(() => Jobs.Dump(pause + "/ButtonRight").Contains("\"はい\"")), Jobs.Dump());
        Jobs.Run("frames 15");
        Jobs.Tap(pause + "/ButtonRight");
        Assert.True(JobSteps.Scene("Mission", 600), "scene: " + Engine.LoadedScene);
        string alert = Body + "Scenes_MissionList/AlertPopUpWindow";
        Assert.True(TestHost.RunUntil(() => Regex.IsMatch(Jobs.Dump(alert), "Label_Title \"[^\"]+\""), 300), Jobs.Dump());
        Jobs.Tap(alert + "/Button_OK");
        Assert.Null(GameObject.Find(alert));
        string window = Body + "ApRecoveryWindow/";
        long crystals = Crystals(host);
        int low = Ap(host);
        Jobs.TapWhen(stage + "missionBtnGO");
        Assert.Contains("Label_Ap \"" + low + "/100\"", Jobs.Dump(window + "ItemSelect"));
        Jobs.Tap(window + "ItemSelect/Button_Item");
        Assert.True(TestHost.RunUntil(() => Jobs.Dump(window).Contains("Label_Ap \"[ffea37]" + (low + 50) + "[-]/100\"")), Jobs.Dump(window));
        Jobs.Tap(window + "ItemUse/Button_Cancel");
        Jobs.TapWhen(window + "ItemSelect/Button_Crystal");
        Jobs.TapWhen(window + "ItemUse/Button_OK");
        Assert.True(TestHost.RunUntil(() => Jobs.Dump(list).Contains("apGaugeLabel \"32/32\"")), Jobs.Dump(list));
        Assert.Equal(32, Ap(host));
        Assert.Equal(crystals - 1, Crystals(host));
        Jobs.Tap(stage + "missionBtnGO");
        Assert.True(TestHost.RunUntil(() => GameObject.Find(Body + "Scenes_SallySelect/grid/Button_PartyFormation00") != null), Jobs.Dump());
        // The next sortie after the retire is a battle as the first: played, it ends in its result.
        Party("00");
        JobTestsBattle.Play(3600);
        Assert.True(JobSteps.Scene("Mission", 600), "scene: " + Engine.LoadedScene + "\n" + Jobs.Dump());
        Assert.True(TestHost.RunUntil(() => Jobs.Dump(Body + "Scenes_MissionResult").Contains("area_name_lbl \"Stage 1-1-1\""), 600), Jobs.Dump());
    }

    [Fact]
    public void LimitMissions_FromTheWorldToAStageSortie()
    {
        using var host = new TestHost();
        Jobs.SignIn(host);
        OpenWorld();
        // Once the world has shown its airspaces (while they load, the loading screen covers it).
        Jobs.TapWhen(Body + "Scenes_World/Button_LimitedMission", Body + "Scenes_World/grid/Button_World1");
        Assert.True(JobSteps.Scene("LimitMission", 600), "scene: " + Engine.LoadedScene);
        Jobs.TapWhen(Body + "Scenes_LimitMissionList/grid/Button_LimitMission2001");
        int ap = Ap(host);
        // The limit mission takes a ship of Lv 9 or higher: the first party (Lv 5) can't start, and its
        // alert is cancelled; the second goes.
        string sally = Body + "Scenes_SallySelect/";
        Jobs.TapWhen(Body + "Scenes_MissionList/ScrollView/Grid/Button_MissionList20011/missionBtnGO");
        Jobs.TapWhen(sally + "grid/Button_PartyFormation00");
        Jobs.TapWhen(sally + "PopupObject/AlertLimitMission/Button_Cancel");
        Assert.True(TestHost.RunUntil(() => GameObject.Find(sally + "PopupObject") == null), Jobs.Dump(sally));
        Party("01");
        Assert.Equal(ap - 10, Ap(host));
    }

    [Fact]
    public void Dock_ShowsTheSelectedShip()
    {
        using var host = new TestHost();
        Jobs.SignIn(host);
        OpenDock();
        // The dock data came from the server: the ship in the dock is the player's selected ship.
        Assert.True(TestHost.RunUntil(() => DockManager.instance != null && DockManager.instance.partsManager != null, 300));
        Assert.Equal(FirstShip(), DockShipPartsManager.instance.currentShipData?.dbCode);
        // The ship list panel is shown under the menu title, and the ship answers touches.
        Assert.Contains("\"" + DockStrings.ShipListMenuTitle + "\"", Jobs.Dump());
        Assert.NotNull(DockManager.instance.touchManager);
        // The view mode shows the ship alone, then its panel again (its background turned back on
        // release); the ship's parts button opens the parts type list, whose dock button goes back.
        string frame = UIManager.UIFRAME_PATH, viewMode = frame + "Panel/Anchor Bottom Left/View Mode Button";
        Jobs.Tap(viewMode);
        Assert.DoesNotContain("ShipSelectPanel", Jobs.Dump());
        Jobs.Tap(viewMode);
        Assert.Equal("btn_change", GameObject.Find(viewMode + "/Background").GetComponent<UISprite>().spriteName);
        Jobs.TapWhen(frame + "ShipSelectPanel/Anchor Bottom Right/ShipDetailView(Clone)/LeftButton");
        Jobs.TapWhen(frame + "PartsTypeSelectPanel/Anchor Top Left/Dock Button");
        Assert.Contains("\"" + DockStrings.ShipListMenuTitle + "\"", Jobs.Dump());
        Assert.DoesNotContain("PartsTypeSelectPanel", Jobs.Dump());
        // Back leaves the dock for the web view's last page (My Page's); from there, the dock again,
        // whose home button opens the web My Page.
        Jobs.Tap(frame + "Panel/Anchor Top Left/Back Button");
        Assert.True(WebPage(EnvironmentConfig.BaseURL + "/mypage/index"), Jobs.Run("page"));
        Jobs.Link("My Page");
        Assert.True(TestHost.RunUntil(() => Engine.LoadedScene == "MyPage" && Jobs.Dump().Contains("\"Captain\""), 900), Jobs.Dump());
        OpenDock();
        Jobs.TapWhen(frame + "Panel/Anchor Top Right/Home Button");
        Assert.True(WebPage(EnvironmentConfig.MyPageURL), Jobs.Run("page"));
    }

    /// From My Page: the menu's dock opens My Page's dock page, whose ship list is the dock's page in
    /// the web view, which opens the dock.
    static void OpenDock()
    {
        Jobs.TapWhen(Jobs.Header + "Anchor_TopRight/Menu_Button/Button_Menu");
        Jobs.TapWhen(Jobs.MenuPanel + "Button_Dock");
        Jobs.TapWhen(Body + "Scenes_DockTop/MainPanel/Anchor_Center/Button_ShipList");
        Jobs.Link("Dock");
        Assert.True(JobSteps.Scene("DockScene", 1200), "scene: " + Engine.LoadedScene);
    }

    /// Whether the web view comes to show the page at url.
    static bool WebPage(string url) => TestHost.RunUntil(() =>
        Engine.LoadedScene == TFSceneManager.SIMPLE_WEBVIEW && Jobs.Run("page").StartsWith(url + System.Environment.NewLine), 600);

    static void OpenMissions() => Jobs.TapWhen(Jobs.MyPageMenu + "Button_Mission");

    /// From My Page, the missions' page leads to the Mission scene's world.
    static void OpenWorld()
    {
        OpenMissions();
        Jobs.Link("World map");
        Assert.True(JobSteps.Scene("Mission", 600), "scene: " + Engine.LoadedScene);
    }

    /// A stage's sortie button, then the first party (Party).
    static void Sortie(string stage)
    {
        Jobs.TapWhen(Body + "Scenes_MissionList/ScrollView/Grid/Button_MissionList" + stage + "/missionBtnGO");
        Party("00");
    }

    /// A party of the stage's parties and its OK open the stage's connect page, whose sortie goes
    /// through Communication into the battle.
    static void Party(string party)
    {
        Jobs.TapWhen(Body + "Scenes_SallySelect/grid/Button_PartyFormation" + party);
        Jobs.TapWhen(Body + "Scenes_SallySelect/PopupObject/Window/OKButton");
        Jobs.Link("Sortie");
        Assert.True(JobSteps.Scene("MissionBattle", 1200), "scene: " + Engine.LoadedScene + "\n" + Jobs.Dump());
    }

    static string FirstShip() => BaseSingleton<UserDataManager>.Instance.UserShips.Keys is var keys && keys.Count > 0
        ? System.Linq.Enumerable.First(keys).ToString() : "1";

    /// The player's crystals on the server.
    static long Crystals(TestHost host) => System.Text.Json.JsonDocument.Parse(host.Get("/nativeApi/getUserData")).RootElement
        .GetProperty("getData").GetProperty("t_user").GetProperty("crystal").GetInt64();

    /// The player's AP on the server.
    static int Ap(TestHost host)
    {
        string time = host.Get("/nativeApi/getServerTime");
        int i = time.IndexOf("\"ap\":") + 5;
        return int.Parse(time.Substring(i, time.IndexOf(',', i) - i));
    }
}
