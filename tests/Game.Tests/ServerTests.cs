// The server stand-in's routes as the code's own GameApiManager (over HttpClient.CreateWWW),
// MasterDBDownloader and the mission models (with Encryptor, both ways) request and parse them.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ServerTests
{
    /// The program's global objects (GameApiManager with its state machine among them), once its
    /// start-up has run.
    static GameObject Common(TestHost host)
    {
        host.Start();
        // Start-up is finished when Initialize reports IsFinish. The global objects are then found
        // under "Initialize/common".
        Assert.True(TestHost.RunUntil(() => Initialize.Instance != null && Initialize.Instance.IsFinish(), 600));
        return GameObject.Find("Initialize/common");
    }

    /// <summary>
    /// Turns GameApiManager's success and failure callbacks into a blocking call that returns the
    /// answer's dictionary. It fails the test on an error or when no answer comes within the limit.
    /// </summary>
    static Dictionary<string, object> Call(Action<Action<object>, Action<string>> request)
    {
        JsonWrapper answer = null;
        string error = null;
        // A failure reported with a null message becomes "error". The wait still ends, and
        // Assert.Null then fails instead of timing out.
        request(r => answer = (JsonWrapper)r, e => error = e ?? "error");
        Assert.True(TestHost.RunUntil(() => answer != null || error != null, 300), "no answer from GameApiManager");
        Assert.Null(error);
        return answer.Dic;
    }

    /// <summary>
    /// Reads the list of rows of one table from the "getData" part of an answer. Integers in these
    /// rows are longs, which is why the tests cast them with (long).
    /// </summary>
    static List<Dictionary<string, object>> Rows(Dictionary<string, object> answer, string table) =>
        ((List<object>)((Dictionary<string, object>)answer["getData"])[table]).Cast<Dictionary<string, object>>().ToList();

    [Fact]
    public void PartyChangeIsSavedAndOnlyChangedTablesComeBackOnTheNextRead()
    {
        using var host = new TestHost();
        GameApiManager api = Common(host).GetComponentInChildren<GameApiManager>();

        // Empty stamps for both tables ask for every row of t_user_char and t_user_party.
        var first = Call((ok, ng) => api.GetTransactionDataApi("{\"t_user_char\":\"\",\"t_user_party\":\"\"}", ok, ng, false));
        var party = Rows(first, "t_user_party");
        // Picks the first character that sits in no party row, so the change below moves a
        // character the party did not already hold.
        long free = Rows(first, "t_user_char").Select(c => (long)c["char_id"]).First(id => !party.Any(p => (long)p["char_id"] == id));
        long partyId = (long)party[0]["party_id"];

        var changed = Call((ok, ng) => api.MissionPartyChangeApi((int)free, (int)partyId, 1, 1, ok, ng));
        Assert.Contains((List<object>)changed["t_user_party"], p => (long)((Dictionary<string, object>)p)["char_id"] == free);

        // The "updatead" stamps from the first read are sent back as they are. Only tables changed
        // since then should be returned.
        var stamps = (Dictionary<string, object>)first["updatead"];
        string since = MiniJSON.Json.Serialize(stamps);
        var next = (Dictionary<string, object>)Call((ok, ng) => api.GetTransactionDataApi(since, ok, ng, false))["getData"];
        // t_user_char was not changed, so it is left out of the answer. t_user_party was changed,
        // so it comes back with the new seat.
        Assert.False(next.ContainsKey("t_user_char"));
        var seat = ((List<object>)next["t_user_party"]).Cast<Dictionary<string, object>>()
            .Single(p => (long)p["party_id"] == partyId && (long)p["position_id"] == 1);
        Assert.Equal(free, (long)seat["char_id"]);
    }

    [Fact]
    public void MasterDbIsOfferedUntilItsUpdateTimeIsApplied()
    {
        using var host = new TestHost();
        var downloader = Common(host).AddComponent<MasterDBDownloader>();
        (bool execute, string url)? answer = null;

        // Before Apply the master database is offered: execute is true and the URL points at
        // master.db.
        downloader.CheckUpdateMasterDb((execute, url) => answer = (execute, url), isForceUpdate: false);
        Assert.True(TestHost.RunUntil(() => answer != null, 300));
        Assert.Equal((true, "app.example/master/master.db"), answer.Value);

        // Apply records the offered update time. The second check therefore answers (false, "")
        // with Progress at 1.
        downloader.Apply();
        answer = null;
        downloader.CheckUpdateMasterDb((execute, url) => answer = (execute, url), isForceUpdate: false);
        Assert.True(TestHost.RunUntil(() => answer != null, 300));
        Assert.Equal((false, ""), answer.Value);
        Assert.Equal(1f, downloader.Progress);
    }

    [Fact]
    public void MissionDataAndResultCrossTheWireEncrypted()
    {
        using var host = new TestHost();
        GameObject common = Common(host);
        var work = common.AddComponent<MissionBattleWork>();
        var http = common.AddComponent<HttpClient>();
        Engine.Frame();
        int answers = 0;
        http.HttpResponseReceived += (s, e) => answers++;
        // Each call waits for exactly one more answer than had arrived when it was made, then
        // parses that answer as plain serialized data.
        Func<Dictionary<string, object>> next = () =>
        {
            int expected = answers + 1;
            Assert.True(TestHost.RunUntil(() => answers == expected, 150));
            return DataSerializer.Deserialize(http.GetResponse().text);
        };

        var start = new WWWForm();
        start.AddField("stage_id", 10011);
        start.AddField("tutorial_type", 0);
        http.Post(EnvironmentConfig.MissionStartURL, start);
        Assert.True(TestHost.RunUntil(() => answers == 1, 150));
        // Only the start answer arrives encrypted. It is decrypted with key2 and iv2 before
        // MissionBattleWork takes it, and the end route's answers are read without decryption.
        work.Set(DataSerializer.Deserialize(Encryptor.Decrypt(Encryptor.key2, Encryptor.iv2, http.GetResponse().text)));
        Assert.Equal(10011, work.Model.stage_id);
        Assert.NotEqual(0, work.Model.play_id);

        work.EndModel.SetDefaultPlayResult();
        work.EndModel.get_follower_gold = 300;
        var end = new WWWForm();
        // Both fields of the end request are sent encrypted: the score on its own in param1 and
        // the whole end model in param2.
        end.AddField("param1", Encryptor.Encrypt(Encryptor.key2, Encryptor.iv2, work.EndModel.score.ToString()));
        end.AddField("param2", work.EndModel.ToEncryptJson());
        http.Post(EnvironmentConfig.MissionEndURL, end);
        Assert.Equal(0L, next()["status"]);

        // A GET on the same end URL returns the recorded result, which must carry the play_id from
        // the start answer and the score that was sent.
        http.Get(EnvironmentConfig.MissionEndURL);
        var result = (Dictionary<string, object>)next()["result"];
        Assert.Equal((long)work.Model.play_id, result["play_id"]);
        Assert.Equal(work.EndModel.score, result["score"]);
        // The expected baseGold is the 300 of follower gold set above plus 50.
        Assert.Equal(300L + 50, result["baseGold"]);
    }
}
