// The guild battle: from My Page through its page to the battle over socket.io, its rounds and its end.
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class JobTestsGuildBattle
{
    const string Hud = "UI Root (2D)/Frame/";
    const string Attack = Hud + "MainPanel/Anchor Bottom Left/Buttons/AttackSkillButton";
    const string Use = Hud + "SkillWindowPanel(Clone)/status/Button_Use/ButtonLeft";

    [Fact]
    public void GuildBattle_PlaysItsRoundsToTheEnd()
    {
        // Rounds of 12 s (truces of 3 s): the whole battle takes 42 s.
        using var host = new TestHost(serverOptions: new[] { "--gvg-round-seconds", "12" });
        Jobs.SignIn(host);
        // The fleet-battle button opens the guild battle page; its link sends the app to the battle.
        JobSteps.MyPageButton("Button_FleetBattle");
        Assert.True(JobSteps.Scene(TFSceneManager.SIMPLE_WEBVIEW), "scene: " + Engine.LoadedScene);
        Assert.Contains("Iron Lancers: 7 wins, 3 losses", Jobs.Run("page"));
        Assert.Equal("", Jobs.Run("link Join the battle"));
        Assert.True(JobSteps.Scene("GuildBattle", 1800), "scene: " + Engine.LoadedScene);
        // The join answer fills the HUD: both guilds and the player's TP.
        Assert.True(TestHost.RunUntil(() => Jobs.Dump(Hud + "MainPanel").Contains("TPLabel \"50 / 100\""), 900), Jobs.Dump());
        Assert.Contains("GuildName \"Storm Raiders\"", Jobs.Dump(Hud + "MainPanel"));

        // Round 1: the attack button opens the skill window once the fleets are shown; a long press
        // on "use" fires the first skill at the rival flagship, which loses hit points on the server.
        for (int i = 0; i < 2; i++)
        {
            Assert.True(TestHost.RunUntil(() => Jobs.Run("tap " + Attack) == "" && GameObject.Find(Use) != null, 300), Jobs.Dump());
            Jobs.Run("hold " + Use + " 18");
            Assert.True(TestHost.RunUntil(() => Standing(host).Contains("Captain: offense " + 432 * (i + 1)), 150), Standing(host));
        }
        Assert.Contains("Storm Raiders: flagship 5136 / 6000", Standing(host));
        Assert.Contains("Captain hit the Storm Raiders flagship for 432", Jobs.Dump(Hud + "LogsPanel"));
        // The chat posts what is typed.
        Jobs.Run("type " + Hud + "LogsPanel/Anchor Bottom Right/Logs/Buttons/CommentInputButton Hold the line");
        Assert.True(TestHost.RunUntil(() => Jobs.Dump(Hud + "LogsPanel").Contains("MessageLabel \"Hold the line\""), 150), Jobs.Dump(Hud + "LogsPanel"));

        // The round ends in a truce, shown with its countdown, and the next round repairs both flagships.
        // The truce loads the rival flagship anew, facing the way it did.
        GameObject rival = GuildShipManager.instance.rival_capital;
        string facing = rival.transform.rotation.eulerAngles.ToString();
        Assert.True(TestHost.RunUntil(() => Jobs.Dump(Hud + "BackPanel").Contains("TruceTimeWindow"), 600), Standing(host));
        Assert.Contains("Round 1: Iron Lancers won.", Standing(host));
        Assert.True(TestHost.RunUntil(() => Standing(host).Contains("Round 2 of 3."), 300), Standing(host));
        Assert.Contains("Storm Raiders: flagship 6000 / 6000", Standing(host));
        Assert.True(TestHost.RunUntil(() => GuildShipManager.instance.rival_capital != rival, 300));
        Assert.Equal(facing, GuildShipManager.instance.rival_capital.transform.rotation.eulerAngles.ToString());
        // Each guild's status button shows its members in the field status window, which its close
        // button shuts. The menu's close button shuts the menu; its home button asks whether to go
        // back to My Page, and "No" stays in the battle.
        string window = Hud + "FieldStatusWindowPanel(Clone)", menu = Hud + "MainPanel/Anchor Bottom/GvGMenuButton/Panel_Background/";
        foreach (var (side, member) in new[] { ("Own", "Captain"), ("Rival", "Raider 1") })
        {
            Jobs.Tap(Hud + "MainPanel/Anchor Top/" + side + "GuildStatus/StatusButton");
            Assert.Contains("NameLabel \"" + member + "\"", Jobs.Dump(window));
            Jobs.Tap(window + "/FrontObject/Close Button");
        }
        Jobs.Tap(Hud + "MainPanel/Anchor Bottom Right/MenuButton");
        Jobs.Tap(menu + "CloseButton");
        Assert.Null(GameObject.Find(menu));
        Jobs.Tap(Hud + "MainPanel/Anchor Bottom Right/MenuButton");
        Jobs.Tap(menu + "Home Button");
        Jobs.Run("frames 15");
        Jobs.Tap(Hud + "MessageWindow(Clone)/ButtonLeft");
        Assert.True(TestHost.RunUntil(() => GameObject.Find(Hud + "MessageWindow(Clone)") == null, 60), Jobs.Dump());

        // Time up: the battle's end is shown, and a touch leads back to the guild battle page with the result.
        Assert.True(TestHost.RunUntil(() => GameObject.Find(Hud + "FrontPanel/touch_next(Clone)/Button_next") != null, 1500), Standing(host));
        Assert.Equal("00:00", Regex.Match(Jobs.Dump(Hud + "MainPanel/Anchor Top/TimeLabel"), "\"(.*)\"").Groups[1].Value);
        // The app's clock may reach the end a moment before the server's (a busy machine): the user
        // looks at the end a little while before going on.
        Assert.True(TestHost.RunUntil(() => Standing(host).Contains("Battle over"), 300), Standing(host));
        Jobs.Run("tap " + Hud + "FrontPanel/touch_next(Clone)/Button_next");
        Assert.True(JobSteps.Scene(TFSceneManager.SIMPLE_WEBVIEW), "scene: " + Engine.LoadedScene);
        // Rounds 2 and 3, with no attack of the player's, went to the raiders: the battle is lost,
        // and the guild's record counts it.
        string page = Jobs.Run("page");
        Assert.Contains("Round 1: Iron Lancers won.", page);
        Assert.Contains("Round 3: Storm Raiders won.", page);
        Assert.Contains("Battle over: Iron Lancers lost.", page);
        Assert.Contains("Iron Lancers: 7 wins, 4 losses", page);
    }

    /// The guild battle page's account of the battle.
    static string Standing(TestHost host) => host.Get("/gvgready");
}
