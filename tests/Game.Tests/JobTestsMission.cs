// The program's jobs that leave My Page for the missions: the world, map, stages and parties of the
// Mission scene and the sortie into a battle, the limit missions, the trial mission and the dock.
using UnityEngine;
using Xunit;

public class JobTestsMission
{
    static readonly string Body = Jobs.Body;

    [Fact]
    public void Missions_ListThenSortieStartsTheBattleAndSpendsAp()
    {
        using var host = new TestHost();
        Jobs.SignIn(host);
        OpenWorld();
        Tap(Body + "Scenes_World/grid/Button_World1");
        // The map opens the newest mission's name plate; a flag's first tap opens its own, the second
        // its stages.
        Tap(Body + "Scenes_Map/Flags/Flag1");
        Tap(Body + "Scenes_Map/Flags/Flag1");
        int ap = Ap(host);
        Sortie("10011");
        Assert.Equal(ap - 6, Ap(host));
    }

    [Fact]
    public void LimitMissions_FromTheWorldToAStageSortie()
    {
        using var host = new TestHost();
        Jobs.SignIn(host);
        OpenWorld();
        // Once the world has shown its airspaces (while they load, the loading screen covers it).
        Tap(Body + "Scenes_World/Button_LimitedMission", Body + "Scenes_World/grid/Button_World1");
        Assert.True(JobSteps.Scene("LimitMission", 600), "scene: " + Engine.LoadedScene);
        Tap(Body + "Scenes_LimitMissionList/grid/Button_LimitMission2001");
        int ap = Ap(host);
        Sortie("20011");
        Assert.Equal(ap - 10, Ap(host));
    }

    [Fact]
    public void Dock_ShowsTheSelectedShip()
    {
        using var host = new TestHost();
        Jobs.SignIn(host);
        // The menu's dock opens My Page's dock page, whose ship list is the dock's page in the web view.
        Tap(Jobs.Header + "Anchor_TopRight/Menu_Button/Button_Menu");
        Tap(Jobs.MenuPanel + "Button_Dock");
        Tap(Body + "Scenes_DockTop/MainPanel/Anchor_Center/Button_ShipList");
        Link("Dock");
        Assert.True(JobSteps.Scene("DockScene", 1200), "scene: " + Engine.LoadedScene);
        // The dock data came from the server: the ship in the dock is the player's selected ship.
        Assert.True(TestHost.RunUntil(() => DockManager.instance != null && DockManager.instance.partsManager != null, 300));
        Assert.Equal(FirstShip(), DockShipPartsManager.instance.currentShipData?.dbCode);
        // The ship list panel is shown under the menu title, and the ship answers touches.
        Assert.Contains("\"" + DockStrings.ShipListMenuTitle + "\"", Jobs.Dump());
        Assert.NotNull(DockManager.instance.touchManager);
    }

    [Fact]
    public void Tutorials_TrialMissionGoesToTheTutorialBattle()
    {
        using var host = new TestHost();
        Jobs.SignIn(host);
        OpenMissions();
        Link("Special lesson");
        Assert.True(JobSteps.Scene("TrialMissionSelect"), "scene: " + Engine.LoadedScene);
        // The trial's guide: the map's flag, then the training, the troop and the sortie button as its
        // finger points at each, then one touch for each of its lines, after which it opens the trial's
        // connect page.
        const string ui = "TutorialMissionSelect/UI/";
        Tap(ui + "Map/Flag");
        string[] buttons = { "List/Button_Training", "Party/Button_Troop", "Party/Button_Sortie" };
        for (int i = 0; i < buttons.Length; i++) Tap(ui + buttons[i], ui + "Finger" + i);
        Assert.True(TestHost.RunUntil(() =>
        {
            if (GameObject.Find(ui + "BackgroundTouch") != null) Jobs.Run("tap " + ui + "BackgroundTouch");
            return Engine.LoadedScene == TFSceneManager.SIMPLE_WEBVIEW;
        }, 900), "scene: " + Engine.LoadedScene);
        Assert.Contains("tutorial_type=3", BaseSingleton<GameWork>.Instance.simple_webview_url);
        // The trial's party is none of the player's: the page has one of the player's chosen.
        Link("Choose");
        Link("Sortie");
        Assert.True(JobSteps.Scene("TutorialMissionBattle", 1200), "scene: " + Engine.LoadedScene);
    }

    /// From My Page, the mission button opens the missions' page in the web view.
    static void OpenMissions() => Tap(Jobs.MyPageMenu + "Button_Mission");

    /// From My Page, the missions' page leads to the Mission scene's world.
    static void OpenWorld()
    {
        OpenMissions();
        Link("World map");
        Assert.True(JobSteps.Scene("Mission", 600), "scene: " + Engine.LoadedScene);
    }

    /// A stage's sortie button, the first party and its OK open the stage's connect page, whose sortie
    /// goes through Communication into the battle.
    static void Sortie(string stage)
    {
        Tap(Body + "Scenes_MissionList/ScrollView/Grid/Button_MissionList" + stage + "/missionBtnGO");
        Tap(Body + "Scenes_SallySelect/grid/Button_PartyFormation00");
        Tap(Body + "Scenes_SallySelect/PopupObject/Window/OKButton");
        Link("Sortie");
        Assert.True(JobSteps.Scene("MissionBattle", 1200), "scene: " + Engine.LoadedScene + "\n" + Jobs.Dump());
    }

    /// A tap on the object at path once it is shown (and the object at cue, when given).
    static void Tap(string path, string cue = null)
    {
        Assert.True(TestHost.RunUntil(() => GameObject.Find(path) != null && (cue == null || GameObject.Find(cue) != null), 600),
            "no " + path + " in " + Engine.LoadedScene + "\n" + Jobs.Dump());
        Assert.Equal("", Jobs.Run("tap " + path));
        Engine.RunFrames(5, true);
    }

    /// The link of the web view's page that holds the text, followed once the page shows it.
    static void Link(string text)
    {
        Assert.True(TestHost.RunUntil(() => Engine.LoadedScene == TFSceneManager.SIMPLE_WEBVIEW && Jobs.Run("page").Contains("[" + text), 600),
            "no link " + text + " in " + Engine.LoadedScene + "\n" + Jobs.Run("page"));
        Assert.Equal("", Jobs.Run("link " + text));
    }

    static string FirstShip() => BaseSingleton<UserDataManager>.Instance.UserShips.Keys is var keys && keys.Count > 0
        ? System.Linq.Enumerable.First(keys).ToString() : "1";

    /// The player's AP on the server.
    static int Ap(TestHost host)
    {
        string time = host.Get("/nativeApi/getServerTime");
        int i = time.IndexOf("\"ap\":") + 5;
        return int.Parse(time.Substring(i, time.IndexOf(',', i) - i));
    }
}
