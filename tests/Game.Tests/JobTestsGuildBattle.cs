// The guild battle: from My Page through its page to the battle over socket.io.
using UnityEngine;
using Xunit;

public class JobTestsGuildBattle
{
        [Fact]
    public void GuildBattle_JoinsOverSocketIo()
    {
        using var host = new TestHost();
        Jobs.SignIn(host);
        // The fleet-battle button opens the guild battle page, which sends the app to the battle.
        JobSteps.MyPageButton("Button_FleetBattle");
        Assert.True(JobSteps.Scene(TFSceneManager.SIMPLE_WEBVIEW), "scene: " + Engine.LoadedScene);
        JobSteps.WebMessage("{\"next_scene\":\"Communication\",\"next_next_scene\":\"GuildBattle\",\"tutorial_type\":\"0\"}");
        Assert.True(JobSteps.Scene("GuildBattle", 1800), "scene: " + Engine.LoadedScene);
        Assert.True(TestHost.RunUntil(() => Object.FindObjectOfType<GvGManager>() != null, 300));
        // The balancer's address took the socket.io client to the server stand-in's GvG endpoint.
        Assert.True(TestHost.RunUntil(() => GvGNetworkManager.instance != null && GvGNetworkManager.instance.IsConnectedToSocketIO, 900));
        // The join answer from the socket.io server gives the player's own status in the battle.
        Assert.True(TestHost.RunUntil(() => GvGManager.instance.ownStatus != null, 900), Jobs.Dump());
    }
}
