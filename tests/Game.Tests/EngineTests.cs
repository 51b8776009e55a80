// The engine stand-in's loop, lifecycle, coroutines, WWW and scene loads, through the
// code's own HttpClient and the first scene's CheckServer.
using UnityEngine;
using Xunit;

public class EngineTests
{
    [Fact]
    public void HttpClientReportsTheAnswerInALaterFrameAndNothingAfterACancel()
    {
        using var host = new TestHost();
        host.Bare();
        var common = new GameObject("common");
        common.AddComponent<GameWork>();
        var client = common.AddComponent<HttpClient>();
        Engine.Frame();
        int answered = 0;
        string cancelled = "not cancelled";
        client.HttpResponseReceived += (s, e) => answered++;
        client.CancelReceivedCallback = message => cancelled = message;

        client.Get(EnvironmentConfig.ServerCheckURL);
        Assert.Equal(0, answered);
        Assert.True(TestHost.RunUntil(() => answered > 0, 150));
        Assert.Equal("app.example", client.GetResponse().text);
        Assert.Contains("200", client.GetResponse().responseHeaders["STATUS"]);

        client.Get(EnvironmentConfig.ServerCheckURL);
        client.Cancel();
        Assert.Null(cancelled);
        Engine.RunFrames(30, true);
        Assert.Equal(1, answered);
        Assert.Null(client.GetResponse());
    }

    [Fact]
    public void AnUnreachableCheckServerLeavesTheDomainUnsetAndStillStarts()
    {
        using var host = new TestHost();
        host.Start();
        Assert.NotNull(Object.FindObjectOfType<CheckServer>());
        HostRedirect.Clear();
        HostRedirect.Add("app.example", "http://127.0.0.1:9");

        Assert.True(TestHost.RunUntil(() => Engine.LoadedScene == "Initialize"));
        Assert.Null(EnvironmentConfigBase.CheckServerDomain);
        // The logo is held 2 s of frame time, then its fade-out is waited for 1 s.
        Assert.True(Time.time >= 3f, "Initialize loaded at " + Time.time + " s");
    }
}
