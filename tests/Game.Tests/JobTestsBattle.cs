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
    public void QuestBattle_WonIsSavedShownThenFlownAgainOnAuto()
    {
        using var host = new TestHost();
        Jobs.SignIn(host);
        var user = User(host);
        int ap = Ap(host), items = ItemTotal(host);

        // My Page's missions page, the mission's stage, a party and the sortie.
        Jobs.Tap(Jobs.MyPageMenu + "Button_Mission");
        foreach (string link in new[] { "Airspace 1", "Mission 1-1", "Stage 1-1-1", "Choose", "Sortie" }) Jobs.Link(link, 900);
        Assert.True(JobSteps.Scene("MissionBattle", 1200), "scene: " + Engine.LoadedScene);
        Assert.Equal(ap - 6, Ap(host));

        // In the boss part, one mark touched outside the fever fires one bullet, not a missile volley.
        List<string> shown = null;
        for (int i = 0; i < 1800 && (shown = Shown()).Count == 0; i++) Play(1);
        Jobs.Run("touch " + Marks + "/" + shown[0]);
        Assert.True(TestHost.RunUntil(() => Object.FindObjectOfType<BossPart.BossShotPlayerTargetBullet>() != null, 30));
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

        // The pages end on the retry page, which goes on to the mission's stages, where the stage is
        // cleared. With too little AP left (4), the stage opens the AP recovery window: a drink recovers
        // 50 on the server.
        string list = Body + "Scenes_MissionList/", stage = list + "ScrollView/Grid/Button_MissionList10011/", window = Body + "ApRecoveryWindow/";
        Assert.True(TouchUntil(() => GameObject.Find(Body + "Scenes_RetryCheck/Button_MissionSelect") != null), Jobs.Dump());
        int low = Ap(host), drinks = Item(host, 1);
        Jobs.Tap(Body + "Scenes_RetryCheck/Button_MissionSelect");
        Jobs.TapWhen(stage + "missionBtnGO", stage + "clearSprite");
        Jobs.TapWhen(window + "ItemSelect/Button_Item");
        Jobs.TapWhen(window + "ItemUse/Button_OK");
        Assert.True(TestHost.RunUntil(() => Jobs.Dump(list).Contains("apGaugeLabel \"" + (low + 50) + "/32\"")), Jobs.Dump(list));
        Assert.Equal(low + 50, Ap(host));
        Assert.Equal(drinks - 1, Item(host, 1));

        // The stage again, now cleared: the battle allows auto. The switch's up button turns it on and
        // the party's icons attack by themselves; its down button turns it off.
        Jobs.Tap(stage + "missionBtnGO");
        Jobs.TapWhen(Body + "Scenes_SallySelect/grid/Button_PartyFormation00");
        Jobs.TapWhen(Body + "Scenes_SallySelect/PopupObject/Window/OKButton");
        Jobs.Link("Sortie");
        Assert.True(JobSteps.Scene("MissionBattle", 1200), "scene: " + Engine.LoadedScene);
        string auto = Hud + "MainPanel/AnchorRight/AutoMode/";
        Assert.True(TestHost.RunUntil(() => MissionAutoManager.CanAutoPlay, 300));
        Jobs.TapWhen(auto + "ButtonUp");
        Assert.True(TestHost.RunUntil(() => MissionAutoManager.AutoMode == MissionAutoMode.Auto, 300));
        Assert.NotNull(GameObject.Find(auto + "Blink"));
        Assert.True(TestHost.RunUntil(() => Object.FindObjectOfType<MissionBattle.MissionBattleManager>().IsBoss, 1800), "the escorts stand");
        Jobs.Tap(auto + "ButtonDown");
        Assert.True(TestHost.RunUntil(() => MissionAutoManager.AutoMode == MissionAutoMode.Manual, 300));
        Assert.Null(GameObject.Find(auto + "Blink"));
    }

    [Fact]
    public void RaidBoss_BeatenIsSavedShownAndItsStageCleared()
    {
        using var host = new TestHost();
        Jobs.SignIn(host);
        var user = User(host);
        int ap = Ap(host);
        Assert.StartsWith("HP 600/600", RaidBoss(host, "Stage 1-1-3"));

        // My Page's missions page, the raid bosses, a party and the sortie: the boss comes alone.
        Jobs.Tap(Jobs.MyPageMenu + "Button_Mission");
        foreach (string link in new[] { "Raid bosses", "Raid boss of Stage 1-1-3", "Choose", "Sortie" }) Jobs.Link(link, 900);
        Assert.True(JobSteps.Scene("MissionBattle", 1200), "scene: " + Engine.LoadedScene);
        Assert.Equal(ap - 8, Ap(host));
        Assert.True(TestHost.RunUntil(() => Object.FindObjectOfType<MissionBattle.MissionBattleManager>()?.IsBoss == true, 300));

        Play(3600);
        Assert.True(JobSteps.Scene("Mission", 600), "scene: " + Engine.LoadedScene + "\n" + Jobs.Dump());

        // The server saved the boss's damage, all of its HP, and the stage's experience and gold.
        Assert.StartsWith("HP 0/600", RaidBoss(host, "Stage 1-1-3"));
        var after = User(host);
        Assert.Equal(300, after.GetProperty("exp").GetInt32() - user.GetProperty("exp").GetInt32());
        long gold = after.GetProperty("gold").GetInt64() - user.GetProperty("gold").GetInt64();
        Assert.True(gold > 0);

        // The result screen shows it; touches go through its pages to the retry page, which goes on to
        // the mission's stages, where the boss's stage is cleared.
        string page = Body + "Scenes_MissionResult";
        Assert.True(TestHost.RunUntil(() => Jobs.Dump(page).Contains("gold_total_lbl \"" + gold + "\""), 600), Jobs.Dump(page));
        Assert.Contains("area_name_lbl \"Stage 1-1-3\"", Jobs.Dump(page));
        Assert.Contains("user_gained_exp_lbl \"300\"", Jobs.Dump(page));
        Assert.True(TouchUntil(() => GameObject.Find(Body + "Scenes_RetryCheck/Button_MissionSelect") != null), Jobs.Dump());
        Jobs.Tap(Body + "Scenes_RetryCheck/Button_MissionSelect");
        Assert.True(TestHost.RunUntil(() => GameObject.Find(Body + "Scenes_MissionList/ScrollView/Grid/Button_MissionList10013/clearSprite") != null, 600), Jobs.Dump());
    }

    [Fact]
    public void TutorialBattle_TheSpecialLessonPlayedToItsResultAndMyPage()
    {
        using var host = new TestHost();
        Jobs.SignIn(host);
        Assert.Contains(">Special lesson</a>", WebPage(host, "/mission/index"));

        // The missions page's special lesson: the trial's guide (the map's flag, the buttons its
        // finger points at, a touch for each of its lines), a party and the sortie.
        Jobs.Tap(Jobs.MyPageMenu + "Button_Mission");
        Jobs.Link("Special lesson", 900);
        Assert.True(JobSteps.Scene("TrialMissionSelect"), "scene: " + Engine.LoadedScene);
        const string guide = "TutorialMissionSelect/UI/";
        // The trial's back button goes back to My Page; the lesson is taken from the missions page again.
        Jobs.TapWhen(guide + "Button_Back");
        Assert.True(TestHost.RunUntil(() => Engine.LoadedScene == "MyPage" && Jobs.Dump().Contains("\"Captain\"")), "scene: " + Engine.LoadedScene);
        Jobs.Tap(Jobs.MyPageMenu + "Button_Mission");
        Jobs.Link("Special lesson", 900);
        Assert.True(JobSteps.Scene("TrialMissionSelect"), "scene: " + Engine.LoadedScene);
        Jobs.TapWhen(guide + "Map/Flag");
        string[] buttons = { "List/Button_Training", "Party/Button_Troop", "Party/Button_Sortie" };
        for (int i = 0; i < buttons.Length; i++) Jobs.TapWhen(guide + buttons[i], guide + "Finger" + i);
        Assert.True(TestHost.RunUntil(() =>
        {
            if (GameObject.Find(guide + "BackgroundTouch") != null) Jobs.Run("tap " + guide + "BackgroundTouch");
            return Engine.LoadedScene == TFSceneManager.SIMPLE_WEBVIEW;
        }, 900), "scene: " + Engine.LoadedScene);
        Assert.Contains("tutorial_type=3", BaseSingleton<GameWork>.Instance.simple_webview_url);
        // The trial's party is none of the player's: the page has one of the player's chosen.
        Jobs.Link("Choose", 900);
        Jobs.Link("Sortie", 900);
        Assert.True(JobSteps.Scene("TutorialMissionBattle", 1200), "scene: " + Engine.LoadedScene);

        // The lesson: Hal's lines, a touch each; the escorts by the crew's icons (the copy the
        // lesson shows first); the flagship by the skill the finger shows (a swipe up on the first
        // icon, then its target), the target marks and the rush button. A missile's hit (its flash)
        // darkens the sky, which then brightens back to its resting grey.
        var lines = new List<string>();
        bool hit = false, darkened = false;
        string sky = null;
        // The frames the user waits; the boss part's sky is looked at after each.
        void Frames(int n)
        {
            for (int f = 0; f < n; f++)
            {
                Jobs.Run("frames 1");
                GameObject skyBox = GameObject.Find("Stage/SKY_BLUE000(Clone)");
                if (skyBox == null || Object.FindObjectOfType<MissionBattle.MissionBattleManager>()?.IsBoss != true) continue;
                Color tint = skyBox.GetComponent<MeshRenderer>().material.GetColor("_TintColor");
                hit |= GameObject.Find("HitLight(Clone)") != null;
                darkened |= tint.r < 0.5f;
                sky = tint.ToString();
            }
        }
        for (int i = 0; i < 2400 && Engine.LoadedScene == "TutorialMissionBattle"; i++)
        {
            var caption = GameObject.Find(Caption + "/CaptionMessage(Clone)");
            if (caption != null && GameObject.Find(Caption + "/ButtonNext") != null)
            {
                string line = caption.GetComponent<UILabel>().text;
                if (lines.Count == 0 || lines[lines.Count - 1] != line) lines.Add(line);
                Jobs.Run("tap " + Caption + "/ButtonNext");
                Frames(10);
                continue;
            }
            var manager = Object.FindObjectOfType<MissionBattle.MissionBattleManager>();
            if (manager != null && manager.IsBoss)
            {
                if (GameObject.Find(Hud + "MainPanel/target01(Clone)/Button") != null) Jobs.Run("tap " + Hud + "MainPanel/target01(Clone)/Button");
                if (GameObject.Find(Hud + "TutorialPanel/FingerIcon(Clone)") != null) Jobs.Run("swipe " + Icon0 + " 60 200");
                GameObject marks = GameObject.Find(Marks);
                if (marks != null)
                    foreach (string mark in marks.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name).ToList())
                        Jobs.Run("touch " + Marks + "/" + mark);
                Jobs.Run("tap " + Hud + "CharaIconPanel/AnchorBottom/Rush_Gauge/btnRush");
            }
            else
            {
                Jobs.Run("tap " + Hud + "FollowerTutorialPanel/chara_icon_copy/Main/Button_Chara");
                for (int c = 0; c < 5; c++) Jobs.Run("tap " + Hud + "CharaIconPanel/AnchorBottom/CharaIcon" + c + "/Main/Button_Chara");
            }
            Frames(5);
        }
        Assert.True(darkened || !hit, "the sky: " + sky);
        if (darkened) Assert.Equal("RGBA(0.500, 0.500, 0.500, 1.000)", sky);
        Assert.True(JobSteps.Scene("TutorialMissionResult", 600), "scene: " + Engine.LoadedScene + "\n" + string.Join("\n", lines));
        Assert.Contains("Welcome to the special lesson, Captain!", lines);
        Assert.Contains("The escorts are down!", lines);
        Assert.Contains("The enemy flagship is here.", lines);

        // The result shows the lesson, then Hal's closing lines, a touch on the screen each; the
        // last goes back to My Page once the server has the lesson's end.
        string page = Body + "Scenes_MissionResult_Tutorial";
        Assert.True(TestHost.RunUntil(() => Jobs.Dump(page).Contains("area_name_lbl \"ハルの特別レッスン\""), 600), Jobs.Dump(page));
        Assert.Contains("score_lbl \"0\"", Jobs.Dump(page));
        string screen = Hud + "TutorialContainer/ScreenBtn", said = "";
        for (int i = 0; i < 60 && Engine.LoadedScene == "TutorialMissionResult"; i++)
        {
            if (GameObject.Find(screen) != null) Jobs.Run("tap " + screen);
            said += GameObject.Find(Hud + "TutorialTop/Message")?.GetComponent<UILabel>().text + "\n";
            Jobs.Run("frames 15");
        }
        Assert.Contains("新しい空の世界", said);
        Assert.True(JobSteps.Scene("MyPage", 900), "scene: " + Engine.LoadedScene);
        Assert.Contains(">Special lesson (taken)</a>", WebPage(host, "/mission/index"));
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

    const string Caption = Hud + "MessageWindow(Clone)", Icon0 = Hud + "CharaIconPanel/AnchorBottom/CharaIcon0/Main/Button_Chara";

    /// The user in the battle: taps the party's icons while the escorts come in range, touches the
    /// boss part's target marks as they show, and skips its closing scenes with a tap on the screen.
    internal static void Play(int frames)
    {
        for (int i = 0; i < frames && Engine.LoadedScene.Contains("Battle"); i++)
        {
            var manager = Object.FindObjectOfType<MissionBattle.MissionBattleManager>();
            if (manager != null && manager.IsBoss)
            {
                GameObject skip = GameObject.Find(Hud + "MainPanel/ButtonFullScreen");
                var shown = Shown();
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

    /// The boss part's target marks that are shown.
    static List<string> Shown()
    {
        GameObject marks = GameObject.Find(Marks);
        return marks == null ? new List<string>() : marks.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name).ToList();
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

    /// The raid boss page's lines from the boss's HP to its link (of the stage).
    static string RaidBoss(TestHost host, string stage)
    {
        string html = host.Get("/mission/raidboss");
        int link = html.IndexOf("Raid boss of " + stage);
        return html.Substring(html.LastIndexOf("HP ", link), link - html.LastIndexOf("HP ", link));
    }

    /// A page of the server's as the web view asks for it (a browser's Accept).
    static string WebPage(TestHost host, string path)
    {
        using var http = new System.Net.Http.HttpClient();
        var request = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Get, host.ServerUrl.TrimEnd('/') + path);
        request.Headers.Accept.ParseAdd("text/html");
        return http.Send(request).Content.ReadAsStringAsync().Result;
    }

    /// A table of the player's on the server.
    static JsonElement Table(TestHost host, string table) =>
        JsonDocument.Parse(host.Get("/nativeApi/getUserData")).RootElement.GetProperty("getData").GetProperty(table);

    static JsonElement User(TestHost host) => Table(host, "t_user");

    static int Item(TestHost host, int id) => Table(host, "t_user_item").EnumerateArray().First(i => i.GetProperty("item_id").GetInt32() == id).GetProperty("count").GetInt32();

    static int ItemTotal(TestHost host) => Table(host, "t_user_item").EnumerateArray().Sum(i => i.GetProperty("count").GetInt32());

    /// The player's AP on the server.
    static int Ap(TestHost host)
    {
        string time = host.Get("/nativeApi/getServerTime");
        int i = time.IndexOf("\"ap\":") + 5;
        return int.Parse(time.Substring(i, time.IndexOf(',', i) - i));
    }
}
