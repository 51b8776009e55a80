// The socket.io client under the code's own GvG network manager, through the balancer
// (the code's HttpClient) to the GvG server stand-in.
using GvG;
using UnityEngine;
using Xunit;

public class NetworkTests
{
    /// <summary>
    /// Every network test starts here: a bare host, the "common" object carrying GameWork and the
    /// network manager, and a connection through the balancer.
    /// </summary>
    static GvGNetworkManager Connect(TestHost host)
    {
        host.Bare();
        var common = new GameObject("common");
        common.AddComponent<GameWork>();
        var network = common.AddComponent<GvGNetworkManager>();
        network.ConnectToSocketIOBalancer();
        // The wait ends on either flag, so a failed connection stops it early. The next assert
        // then reports the failure itself rather than a timeout.
        Assert.True(TestHost.RunUntil(() => network.IsConnectedToSocketIO || network.IsConnectionFailed, 300));
        Assert.True(network.IsConnectedToSocketIO);
        return network;
    }

    [Fact]
    public void BattleJoinIsAnsweredWithTheFeedOfTheJoinedPlayer()
    {
        using var host = new TestHost();
        GvGNetworkManager network = Connect(host);
        BattleJoinFeed feed = null;
        // The handler is attached before the emit so it is already in place when the answer
        // arrives while RunUntil runs.
        network.BattleJoinFeedReceived += (s, e) => feed = e.result;

        network.EmitBattleJoin();

        Assert.True(TestHost.RunUntil(() => feed != null, 150));
        // The feed must hold exactly one status entry, the joining player's own, and that entry
        // has entry and online both equal to 1.
        UserStatusJson own = Assert.Single(feed.userStatus).Value;
        Assert.Equal(1, own.entry);
        Assert.Equal(1, own.online);
    }

    [Fact]
    public void BoardPostIsAnsweredAndThenListed()
    {
        using var host = new TestHost();
        GvGNetworkManager network = Connect(host);
        BBSPostResult posted = null;
        BBSGetResult board = null;
        network.BBSPostResultReceived += (s, e) => posted = e.result;
        network.BBSGetResultReceived += (s, e) => board = e.result;

        network.EmitBBSPost("Hold the line");
        Assert.True(TestHost.RunUntil(() => posted != null, 150));
        // A successful post answers with result 0 and echoes the posted text back unchanged.
        Assert.Equal((0, "Hold the line"), (posted.result, posted.message));
        Assert.NotEqual(default, posted.postedDate);

        network.EmitBBSGet();
        Assert.True(TestHost.RunUntil(() => board != null, 150));
        // The later board read must list the same text under the chatID that the post answer gave.
        Assert.Contains(board.messageList, m => m.message == "Hold the line" && m.id == posted.chatID);
    }
}
