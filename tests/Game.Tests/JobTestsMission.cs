// The program's jobs that leave My Page for the missions: the mission pages, the sortie into a
// battle, the limit missions, the trial mission and the dock.
using UnityEngine;
using Xunit;

public class JobTestsMission
{
    // What the server's /mission/connect page passes to the app when the sortie is confirmed.
    const string MissionConnect = "{\"next_scene\":\"Communication\",\"next_next_scene\":\"MissionBattle\",\"space_id\":\"1\",\"mission_id\":\"1\","
        + "\"stage_id\":\"10011\",\"party_id\":\"{0}\",\"tutorial_type\":{1}}";

    [Fact]
    public void Missions_ListThenSortieStartsTheBattleAndSpendsAp()
    {
        using var host = new TestHost();
        Jobs.SignIn(host);
        // The mission button opens the mission list, a page of the server in the web view.
        JobSteps.MyPageButton("Button_Mission");
        Assert.True(JobSteps.Scene(TFSceneManager.SIMPLE_WEBVIEW), "scene: " + Engine.LoadedScene);
        Assert.True(TestHost.RunUntil(() => Object.FindObjectOfType<WebViewObject>()?.Url?.Contains("/mission/index") == true, 300));
        string apBefore = Ap(host);
        // The sortie is confirmed on the pages, which send the app on to the battle.
        JobSteps.WebMessage(MissionConnect.Replace("{0}", FirstShip()).Replace("{1}", "0"));
        Assert.True(JobSteps.Scene("MissionBattle", 1200), "scene: " + Engine.LoadedScene + "\n" + Jobs.Dump());
        Assert.NotEqual(apBefore, Ap(host));
        Assert.NotNull(Object.FindObjectOfType<MissionBattle.MissionBattleManager>());
    }

        [Fact]
    public void Dock_ShowsTheSelectedShip()
    {
        using var host = new TestHost();
        Jobs.SignIn(host);
        BaseSingleton<GameWork>.Instance.simple_webview_url = EnvironmentConfig.BaseURL + "/dock";
        TFSceneManager.ChangeScene(TFSceneManager.SIMPLE_WEBVIEW, false);
        Assert.True(JobSteps.Scene(TFSceneManager.SIMPLE_WEBVIEW), "scene: " + Engine.LoadedScene);
        JobSteps.WebMessage("{\"next_scene\":\"Communication\",\"next_next_scene\":\"DockScene\",\"tutorial_type\":\"0\"}");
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
        TFSceneManager.ChangeScene("TrialMissionSelect", false);
        Assert.True(JobSteps.Scene("TrialMissionSelect"), "scene: " + Engine.LoadedScene);
        // The tutorial's guide (its steps are run by the scene's state machine) ends by opening the
        // tutorial mission's connect page; the page sends the app to the tutorial battle.
        TutorialGachaTopManager guide = null;
        Assert.True(TestHost.RunUntil(() => (guide = Object.FindObjectOfType<TutorialGachaTopManager>()) != null, 300), Jobs.Dump());
        guide.SendMessage("SelectTouchMissionButon");
        Assert.True(JobSteps.Scene(TFSceneManager.SIMPLE_WEBVIEW), "scene: " + Engine.LoadedScene);
        Assert.Contains("tutorial_type=2", BaseSingleton<GameWork>.Instance.simple_webview_url);
        JobSteps.WebMessage(MissionConnect.Replace("{0}", FirstShip()).Replace("{1}", "2"));
        Assert.True(JobSteps.Scene("TutorialMissionBattle", 1200), "scene: " + Engine.LoadedScene);
    }

    static string FirstShip() => BaseSingleton<UserDataManager>.Instance.UserShips.Keys is var keys && keys.Count > 0
        ? System.Linq.Enumerable.First(keys).ToString() : "1";

    static string Ap(TestHost host)
    {
        string time = host.Get("/nativeApi/getServerTime");
        int i = time.IndexOf("\"ap\":");
        return time.Substring(i, time.IndexOf(',', i) - i);
    }
}
