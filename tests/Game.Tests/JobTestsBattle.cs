// The battles played to their end from My Page by the user's input alone: the quest battle, the raid
// boss and the tutorial battle, their results on the server and on the result screens.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using Xunit;

public class JobTestsBattle
{
    const string Hud = "UI Root (2D)/Frame/";
    const string Marks = Hud + "TargetMarkPanel/TargetMarks";
    static readonly string Body = Jobs.Body;

    [Fact]
    public void QuestBattle_WonIsSavedShownAndLeadsBackToMyPage()
    {
        using var host = new TestHost();
        Jobs.SignIn(host);
        var user = User(host);
        int ap = Ap(host), items = ItemTotal(host);

        // My Page's missions page, the mission's stage, a party and the sortie.
        Jobs.Tap(Jobs.MyPageMenu + "Button_Mission");
        foreach (string link in new[] { "Airspace 1", "Mission 1-1", "Stage 1-1-1", "Choose", "Sortie" }) Link(link);
        Assert.True(JobSteps.Scene("MissionBattle", 1200), "scene: " + Engine.LoadedScene);
        Assert.Equal(ap - 6, Ap(host));

        Play(3600);
        Assert.True(JobSteps.Scene("Mission", 600), "scene: " + Engine.LoadedScene + "\n" + Jobs.Dump());

        // The server saved the win: the stage is cleared, its experience and gold are the player's,
        // and the drops are in the items.
        var after = User(host);
        Assert.Equal(100, after.GetProperty("exp").GetInt32() - user.GetProperty("exp").GetInt32());
        long gold = after.GetProperty("gold").GetInt64() - user.GetProperty("gold").GetInt64();
        Assert.True(gold > 0);
        Assert.Contains("\"clear_flag\":1", host.Get("/mission/stage?space_id=1&mission_id=1001"));
        var result = JsonDocument.Parse(host.Get("/mission/result")).RootElement.GetProperty("result");
        var drops = result.GetProperty("regularDropList").EnumerateArray().Select(d => d.GetProperty("item_id").GetInt32()).ToList();
        Assert.Equal(items + drops.Count, ItemTotal(host));

        // The result screen shows the stage, its experience and the gold; a touch goes on to the drops.
        string page = Body + "Scenes_MissionResult";
        Assert.True(TestHost.RunUntil(() => Jobs.Dump(page).Contains("gold_total_lbl \"" + gold + "\""), 600), Jobs.Dump(page));
        Assert.Contains("area_name_lbl \"Stage 1-1-1\"", Jobs.Dump(page));
        Assert.Contains("user_gained_exp_lbl \"100\"", Jobs.Dump(page));
        Assert.True(TouchUntil(() => GameObject.Find(Body + "Scenes_MissionResultItem1") != null), Jobs.Dump());
        for (int i = 0; i < drops.Count; i++)
            Assert.Equal(drops[i].ToString(), GameObject.Find(Body + "Scenes_MissionResultItem1/Items/Item" + i).GetComponent<ResultDopItemUI>().item_img_sp.spriteName);

        // The pages go on to the mission's stages, where the stage is cleared, and My Page.
        Assert.True(TouchUntil(() => Engine.LoadedScene == TFSceneManager.SIMPLE_WEBVIEW), Jobs.Dump());
        Assert.True(TestHost.RunUntil(() => Jobs.Run("page").Contains("[Stage 1-1-1 (AP 6, cleared)]"), 600), Jobs.Run("page"));
        Link("My Page");
        Assert.True(JobSteps.Scene("MyPage", 900), "scene: " + Engine.LoadedScene);
    }

    [Fact]
    public void BattleStart_AFailureComesInTheEncryptionTheClientReads()
    {
        using var host = new TestHost();
        // A battle's start with no ids, as the client posts it when the page gave none: the client
        // decrypts the answer before it reads its status, so the failure is encrypted too.
        var form = new System.Net.Http.FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["space_id"] = "", ["mission_id"] = "", ["stage_id"] = "", ["party_id"] = "", ["tutorial_type"] = "0",
        });
        using var http = new System.Net.Http.HttpClient();
        string text = http.PostAsync(host.ServerUrl.TrimEnd('/') + "/mission/start", form)
            .Result.Content.ReadAsStringAsync().Result;
        var answer = DataSerializer.Deserialize(Encryptor.Decrypt(Encryptor.key2, Encryptor.iv2, text));
        Assert.NotEqual(0, System.Convert.ToInt32(answer["status"]));
    }

    /// The user in the battle: taps the party's icons while the escorts come in range, touches the
    /// boss part's target marks as they show, and skips its closing scenes with a tap on the screen.
    static void Play(int frames)
    {
        for (int i = 0; i < frames && Engine.LoadedScene.Contains("Battle"); i++)
        {
            var manager = Object.FindObjectOfType<MissionBattle.MissionBattleManager>();
            if (manager != null && manager.IsBoss)
            {
                GameObject marks = GameObject.Find(Marks), skip = GameObject.Find(Hud + "MainPanel/ButtonFullScreen");
                var shown = marks == null ? new List<string>() : marks.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name).ToList();
                foreach (string mark in shown) Jobs.Run("touch " + Marks + "/" + mark);
                if (shown.Count == 0 && skip != null) Jobs.Run("tap " + Hud + "MainPanel/ButtonFullScreen");
                Jobs.Run("frames 6");
            }
            else
            {
                for (int c = 0; c < 5; c++) Jobs.Run("tap " + Hud + "CharaIconPanel/AnchorBottom/CharaIcon" + c + "/Main/Button_Chara");
                Jobs.Run("frames 5");
            }
        }
    }

    /// Touches on the result pages until the condition holds.
    static bool TouchUntil(System.Func<bool> done)
    {
        for (int i = 0; i < 60 && !done(); i++)
        {
            if (GameObject.Find(Body) != null) Jobs.Run("touch " + Body);
            Jobs.Run("frames 15");
        }
        return done();
    }

    /// The link of the web view's page that holds the text, followed once the page shows it.
    static void Link(string text)
    {
        Assert.True(TestHost.RunUntil(() => Engine.LoadedScene == TFSceneManager.SIMPLE_WEBVIEW && Jobs.Run("page").Contains("[" + text), 900),
            "no link " + text + " in " + Engine.LoadedScene + "\n" + Jobs.Run("page"));
        Assert.Equal("", Jobs.Run("link " + text));
    }

    /// A table of the player's on the server.
    static JsonElement Table(TestHost host, string table) =>
        JsonDocument.Parse(host.Get("/nativeApi/getUserData")).RootElement.GetProperty("getData").GetProperty(table);

    static JsonElement User(TestHost host) => Table(host, "t_user");

    static int ItemTotal(TestHost host) => Table(host, "t_user_item").EnumerateArray().Sum(i => i.GetProperty("count").GetInt32());

    /// The player's AP on the server.
    static int Ap(TestHost host)
    {
        string time = host.Get("/nativeApi/getServerTime");
        int i = time.IndexOf("\"ap\":") + 5;
        return int.Parse(time.Substring(i, time.IndexOf(',', i) - i));
    }
}
