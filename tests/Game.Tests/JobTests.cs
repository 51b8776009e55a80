// The program's jobs from its start, through the Player, against the server stand-in: start-up,
// title, download, My Page, the tutorial's start. Shared steps for the other job tests are at the bottom.
using System;
using System.IO;
using System.Linq;
using Object = UnityEngine.Object;
using UnityEngine;
using Xunit;

public class JobTests
{
    [Fact]
    public void StartUp_GoesFromTheFirstSceneToTheTitle()
    {
        using var host = new TestHost { AppVersion = "3.2.5" };
        Jobs.ToTitle(host);
        // CheckServer asked the server for the domain, Initialize ran, Fox moved on, and
        // MultiplatformManage got its push registration and the installed app's version.
        Assert.Equal("app.example", EnvironmentConfigBase.CheckServerDomain);
        Assert.True(Initialize.Instance.IsFinish());
        Assert.Equal("3.2.5", CurrentBundleVersion.appVersion);
        Assert.Contains("\"APP VERSION: 3.2.2\"", Jobs.Dump("SceneObj"));
        // Not a debug build: the title hides its debug button, and the config button opens the
        // Android menu instead of the environment switch.
        Assert.Null(GameObject.Find(Jobs.Title + "Anchor_TopLeft/Button_Debug"));
        Assert.Equal("OpenAndroidMenu", GameObject.Find(Jobs.Title + "Anchor_BottomRight/Button_Config").GetComponent<NGuiEventsToPlaymakerFsmEvents>().customEventsValues[0]);
    }

    [Fact]
    public void Title_StartAgreesToTermsAndGoesToDownload()
    {
        using var host = new TestHost();
        Jobs.ToTitle(host);
        // The user id is shown; the first press opens the terms (not yet agreed on the server).
        Assert.Contains("\"USER ID: 1001\"", Jobs.Dump());
        var texts = System.Text.Json.JsonDocument.Parse(host.Get("/initializeCheck")).RootElement.GetProperty("terms");
        string Text(string key) => "Label \"" + texts.GetProperty(key).GetString() + "\"";
        Jobs.Tap(Jobs.Title + "Button_Start");
        // The terms button opens the detail window on the terms of use; each tab shows its page alone,
        // with the server's text; the privacy button opens it on the privacy policy.
        string terms = UIManager.UIFRAME_PATH + "Panel_Terms/", detail = terms + "TermsWindow_Detail/";
        Jobs.Tap(terms + "TermsWindow/Button_Terms");
        Assert.Contains(Text("use_policy"), Jobs.Dump(detail + "Page_Terms"));
        foreach (var (tab, key) in new[] { ("Privacy", "privacy_policy"), ("FundSettlement", "payment_law"), ("SpecificTrade", "transaction_law"), ("Terms", "use_policy") })
        {
            Jobs.Tap(detail + "Tab_" + tab);
            Assert.Contains(Text(key), Jobs.Dump(detail + "Page_" + tab));
            Assert.Single(GameObject.Find(detail.TrimEnd('/')).transform.Cast<Transform>(), t => t.name.StartsWith("Page_") && t.gameObject.activeSelf);
        }
        Jobs.Tap(detail + "Button_Close");
        Jobs.Tap(terms + "TermsWindow/Button_Privacy");
        Assert.Contains(Text("privacy_policy"), Jobs.Dump(detail + "Page_Privacy"));
        Jobs.Tap(detail + "Button_Close");
        Assert.Null(GameObject.Find(detail + "Page_Privacy"));
        // Refused: the refusal window, whose close closes the terms; the next press shows them again.
        Jobs.Tap(terms + "TermsWindow/Button_Disagree");
        Jobs.Tap(terms + "TermsWindow_NG/Button_Close");
        Assert.Null(GameObject.Find(terms + "TermsWindow"));
        Jobs.Tap(Jobs.Title + "Button_Start");
        // Agreed on the server, the terms close.
        Jobs.Tap(Jobs.Agree);
        Assert.True(TestHost.RunUntil(() => !TopTermsManager.IsNeedTermsWindow(), 300));
        Assert.DoesNotContain("\"terms\"", host.Get("/initializeCheck"));
        Assert.Null(GameObject.Find(terms + "TermsWindow"));
        // The next press goes on to the download scene.
        Jobs.Tap(Jobs.Title + "Button_Start");
        Assert.True(JobSteps.Scene("Download", 300), "scene: " + Engine.LoadedScene);
    }

    [Fact]
    public void Download_FetchesBundlesAndMasterDbThenPlaysTheMovie()
    {
        using var host = new TestHost();
        Jobs.Download(host);
        // The bundles of the server's list are saved, the version is written, the master database
        // is loaded, and the opening movie (first launch) leads to the tutorial check.
        Assert.Equal(1, PlayerPrefs.GetInt("StartOPMovie"));
        Assert.True(MasterDataManager.Instance.LoadComplete);
        Assert.NotEmpty(MasterDataManager.Instance.MCharList.Data);
        string version = File.ReadAllText(Path.Combine(AssetBundleSetting.AssetBundleDirectory, AssetBundleSetting.BUILD_VERSION_FILE_NAME));
        Assert.Equal(host.Get("/update/BundlePackage/Android/BuildVersion.txt"), version);
        int bundles = host.Get("/update/BundlePackage/Android/BuildGroupInfo.txt").Split(':').Length;
        Assert.Equal(bundles, Directory.GetFiles(Path.Combine(Application.persistentDataPath, AssetBundleSetting.EXPORT_PATH), "*.ab", SearchOption.AllDirectories).Length);
        Assert.True(TestHost.RunUntil(() => Engine.LoadedScene == "TutorialCheck" || Engine.LoadedScene == "MyPage", 300), "scene: " + Engine.LoadedScene);
    }

    [Fact]
    public void Menus_MyPageShowsThePlayerAndOpensItsScreens()
    {
        using var host = new TestHost();
        Jobs.SignIn(host);
        // The day's login bonus went to the gift box; the status bar shows the server's player.
        Assert.Contains("Login bonus day 1", host.Get("/present"));
        Assert.Contains("label_playerLv \"12\"", Jobs.Dump(Jobs.Header + "PlayerStatus"));
        // A tap on the leader's picture plays the server's leader's voice (the code loads it into a
        // voice source named after it).
        Assert.Contains("\"leader\":101", host.Get("/mypage/getMypageInfo"));
        Jobs.Run("frames 30");
        Assert.DoesNotContain("cv_101_s", Jobs.Dump("Initialize/common/SoundManager"));
        Jobs.Tap("SceneObj/fullSizeChar/CharTexture");
        Assert.Contains("cv_101_s", Jobs.Dump("Initialize/common/SoundManager/VoiceRoot"));
        // The armory button opens the preparation page; the menu panel's present button leaves My
        // Page for the present page in the web view.
        Jobs.Tap(Jobs.MyPageMenu + "Button_Armory");
        Assert.True(TestHost.RunUntil(() => GameObject.Find(Jobs.Body + "Scenes_PreparationTop/Button_CrewManagementTop") != null, 300), Jobs.Dump());
        Jobs.Tap(Jobs.Header + "Anchor_TopRight/Menu_Button/Button_Menu");
        Jobs.Tap(Jobs.MenuPanel + "Button_Present");
        Assert.True(JobSteps.Scene(TFSceneManager.SIMPLE_WEBVIEW), "scene: " + Engine.LoadedScene);
        Assert.Equal(EnvironmentConfig.PresentPageURL, BaseSingleton<GameWork>.Instance.simple_webview_url);
    }

    [Fact]
    public void Restart_AReturningPlayerGoesFromTheTitleToMyPage()
    {
        using var host = new TestHost();
        Jobs.SignIn(host);
        Jobs.Run("quit");
        host.Quit();
        // The app launched again on the same data: the bundles and the master database are up to
        // date, so the start button leads through the download's checks to My Page (today's login
        // bonus is already in the gift box), which shows the player.
        Jobs.ToTitle(host);
        Jobs.Tap(Jobs.Title + "Button_Start");
        Assert.True(TestHost.RunUntil(() => Engine.LoadedScene == "MyPage" && Jobs.Dump().Contains("label_playerName \"Captain\""), 900),
            "scene: " + Engine.LoadedScene + "\n" + Jobs.Dump());
        Assert.Contains("label_playerLv \"12\"", Jobs.Dump());
        // Launched once more: the settings menu's data repair, confirmed, clears the master database
        // and the bundles, so the start button offers the download again.
        Jobs.Run("quit");
        host.Quit();
        Jobs.ToTitle(host);
        string db = Path.Combine(Application.persistentDataPath, AssetBundleDef.DB_FIlE_NAME);
        string version = Path.Combine(AssetBundleSetting.AssetBundleDirectory, AssetBundleSetting.BUILD_VERSION_FILE_NAME);
        Assert.True(File.Exists(db) && File.Exists(version));
        Jobs.Tap(Jobs.Title + "Anchor_BottomRight/Button_Config");
        Jobs.Tap(UIManager.UIFRAME_PATH + "Panel_Setting/AndroidMenu/Button_DataRepair");
        Assert.Null(GameObject.Find(UIManager.UIFRAME_PATH + "Panel_Setting/AndroidMenu"));
        Jobs.Run("frames 30");
        Jobs.Tap(UIManager.UIFRAME_PATH + "MessageWindow(Clone)/ButtonRight");
        Assert.True(TestHost.RunUntil(() => GameObject.Find(UIManager.UIFRAME_PATH + "MessageWindow(Clone)") == null, 300), Jobs.Dump());
        Assert.False(File.Exists(db) || File.Exists(version));
        Jobs.Tap(Jobs.Title + "Button_Start");
        Assert.True(TestHost.RunUntil(() => Engine.LoadedScene == "Download" && GameObject.Find(UIManager.UIFRAME_PATH + "RecommendWindow/Button_Download") != null, 600),
            "scene: " + Engine.LoadedScene + "\n" + Jobs.Dump());
    }

    [Fact]
    public void Tutorial_NewPlayerGoesThroughToMyPage()
    {
        using var host = new TestHost(newPlayer: true);
        Jobs.StartTutorial(host);
        // My Page's first step points at the agency: the first recruitment, by its guide's touches,
        // its button, the OK, the slot and the result.
        Guide("Button_Agency", "TutorialGacha");
        string gacha = Jobs.Body + "Tutorial/";
        TouchUntil(gacha + "BackgroundTouch", () => GameObject.Find(gacha + "Finger") != null);
        Jobs.Tap(Jobs.Body + "Gacha_Top/Button_Point");
        Jobs.Tap(gacha + "Popup/Button_OK");
        Assert.True(TestHost.RunUntil(() => GameObject.Find(Jobs.Body + "Result") != null, 900), Jobs.Dump());
        Jobs.Tap(Jobs.Body + "Result/Button_Prev");
        TouchUntil(gacha + "BackgroundTouch", () => Engine.LoadedScene == "TutorialMyPage");
        // The second points at the armory's crew button: the crew tutorial seats a crew member in the
        // first party, one mask's button after another.
        Guide("Button_Armory", null);
        Guide("Button_CrewTop", "TutorialCrewManagement");
        string crew = Jobs.Body + "Tutorial/";
        Assert.True(TestHost.RunUntil(() => GameObject.Find(Jobs.Body + "Scenes_CrewManagementTop") != null, 900), Jobs.Dump());
        foreach (string button in new[] { "MaskTop/Button_Formation", "MaskFormation/Button_Formation", "MaskParty/Button_Crew",
            "MaskChara/Button_Chara", "MaskPopup/Popup/Button_OK" })
        {
            Assert.True(TestHost.RunUntil(() => GameObject.Find(crew + button) != null, 600), button + " in " + Engine.LoadedScene + "\n" + Jobs.Dump());
            Jobs.Tap(crew + button);
        }
        Assert.True(JobSteps.Scene("TutorialMyPage"), "scene: " + Engine.LoadedScene);
        // The third points at the missions: the mission tutorial's map, training, party and sortie,
        // then the stage's page, whose party (the starter airship) is sent into the tutorial battle.
        Guide("Button_Mission", "TutorialMissionSelect");
        const string ui = "TutorialMissionSelect/UI/";
        foreach (string button in new[] { "Map/Flag", "List/Button_Training", "Party/Button_Troop", "Party/Button_Sortie" })
        {
            Assert.True(TestHost.RunUntil(() => GameObject.Find(ui + button) != null, 300), button + "\n" + Jobs.Dump());
            Jobs.Run("frames 30");
            Jobs.Tap(ui + button);
        }
        Assert.True(JobSteps.Scene(TFSceneManager.SIMPLE_WEBVIEW), "scene: " + Engine.LoadedScene);
        Assert.Contains("tutorial_type=2", BaseSingleton<GameWork>.Instance.simple_webview_url);
        Jobs.Link("Sortie");
        Assert.True(JobSteps.Scene("TutorialMissionBattle", 1200), "scene: " + Engine.LoadedScene);
        // The battle: Hal's lines, a touch each; the escorts by the crew's icons and the rush; the
        // flagship by the skill the finger shows (a swipe up on the first icon, again as it fills)
        // and the target marks.
        const string hud = "UI Root (2D)/Frame/", marks = hud + "TargetMarkPanel/TargetMarks", icons = hud + "CharaIconPanel/AnchorBottom/CharaIcon";
        for (int i = 0; i < 2400 && Engine.LoadedScene == "TutorialMissionBattle"; i++)
        {
            if (GameObject.Find(hud + "MessageWindow(Clone)/ButtonNext") != null) Jobs.Run("tap " + hud + "MessageWindow(Clone)/ButtonNext");
            else if (!Object.FindObjectOfType<MissionBattle.MissionBattleManager>().IsBoss)
                for (int c = 0; c < 5; c++) Jobs.Run("tap " + icons + c + "/Main/Button_Chara");
            else if (GameObject.Find(hud + "TutorialPanel/FingerIcon(Clone)") != null || i % 10 == 0) Jobs.Run("swipe " + icons + "0/Main/Button_Chara 60 200");
            if (GameObject.Find(hud + "MainPanel/target01(Clone)/Button") != null) Jobs.Run("tap " + hud + "MainPanel/target01(Clone)/Button");
            foreach (Transform mark in GameObject.Find(marks)?.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).ToList() ?? new())
                Jobs.Run("touch " + marks + "/" + mark.name);
            Jobs.Run("tap " + hud + "CharaIconPanel/AnchorBottom/Rush_Gauge/btnRush");
            Jobs.Run("frames 5");
        }
        Assert.True(JobSteps.Scene("TutorialMissionResult", 600), "scene: " + Engine.LoadedScene + "\n" + Jobs.Dump());
        // The result, then Hal's lines, a touch on the screen each, and the next step: My Page's
        // fourth, which points at the armory's dock and its ship list, the dock's page.
        TouchUntil(hud + "TutorialContainer/ScreenBtn", () => Engine.LoadedScene == "TutorialMyPage");
        Guide("Button_Armory", null);
        Guide("Button_Dock", null);
        Guide("Button_ShipList", TFSceneManager.SIMPLE_WEBVIEW);
        Jobs.Link("Dock");
        Assert.True(JobSteps.Scene("DockScene", 1200), "scene: " + Engine.LoadedScene);
        // The dock's lesson: its finger points at the ship's parts button (its detail view's left
        // button), the top slot, the starter part and its fit button; then its lines, a tap each.
        Pointed("ShipSelectPanel/Anchor Bottom Right/", "ShipDetailView(Clone)/LeftButton");
        Pointed("PartsTypeSelectPanel/Anchor Top Left/", "GridCommonScrollPanel(Clone)/Grid/1_TOP0");
        Pointed("PartsSelectPanel/Anchor Top Left/", "GridCommonScrollPanel(Clone)/Grid/8_211006_TOP");
        Pointed("PartsSelectPanel/Anchor Bottom Right/", "PartsDetailView(Clone)/LeftButton");
        TouchUntil(UIManager.UIFRAME_PATH + "MessageWindow(Clone)/ButtonNext", () => Engine.LoadedScene == TFSceneManager.SIMPLE_WEBVIEW);
        Assert.Contains("The dock's lesson is over.", Jobs.Run("page"));
        // The dock's lesson is over; the next step is My Page's fifth, which points at the fleet battle:
        // the guild battle's lesson.
        Jobs.Link("Next");
        Guide("Button_FleetBattle", TFSceneManager.SIMPLE_WEBVIEW);
        Jobs.Link("Join");
        Assert.True(JobSteps.Scene("GuildBattle", 1200), "scene: " + Engine.LoadedScene);
        // The guild battle's lesson: its lines, a tap each; where the finger shows, the attack button
        // and a long press on the skill window's "use", three times; then its end page, whose Next
        // ends the tutorial: My Page.
        string use = hud + "SkillWindowPanel(Clone)/status/Button_Use/ButtonLeft";
        Assert.True(TestHost.RunUntil(() =>
        {
            if (GameObject.Find(hud + "MessageWindow(Clone)/ButtonNext") != null) Jobs.Run("tap " + hud + "MessageWindow(Clone)/ButtonNext");
            else if (GameObject.Find(use) != null) Jobs.Run("hold " + use + " 18");
            else if (GameObject.Find(hud + "FingerPanel/FingerIcon(Clone)") != null) Jobs.Run("tap " + hud + "MainPanel/Anchor Bottom Left/Buttons/AttackSkillButton");
            return Engine.LoadedScene == TFSceneManager.SIMPLE_WEBVIEW;
        }, 3000), Jobs.Dump());
        Assert.Contains("The guild battle's lesson is over.", Jobs.Run("page"));
        Jobs.Link("Next");
        Assert.True(JobSteps.Scene("MyPage", 1200), "scene: " + Engine.LoadedScene);
    }

    /// The dock's lesson: the finger shown on the panel's anchor, a tap on the button it points at.
    static void Pointed(string anchor, string button)
    {
        string at = UIManager.UIFRAME_PATH + anchor;
        Assert.True(TestHost.RunUntil(() => GameObject.Find(at + "FingerIcon(Clone)") != null && GameObject.Find(at + button) != null, 600), button + "\n" + Jobs.Dump());
        Jobs.Tap(at + button);
    }

    /// The tutorial's My Page: a touch of the guide window's backdrop for each of its lines, then a
    /// tap on the button it points at (moved onto the tutorial panel), which leads to the scene given.
    static void Guide(string button, string scene)
    {
        string top = UIManager.UIFRAME_PATH + "TutorialCamera/Top/", pointed = top + "TutorialPanel/" + button;
        Assert.True(JobSteps.Scene("TutorialMyPage"), "scene: " + Engine.LoadedScene);
        Assert.True(TestHost.RunUntil(() =>
        {
            if (GameObject.Find(top + "TutorialPanel(Clone)") != null) Jobs.Run("tap " + top + "TutorialPanel(Clone)/Anchor_Center/BG_Black");
            return GameObject.Find(top + "TutorialPanel(Clone)") == null && GameObject.Find(pointed) != null;
        }, 600), button + "\n" + Jobs.Dump());
        Jobs.Tap(pointed);
        if (scene != null) Assert.True(JobSteps.Scene(scene), "scene: " + Engine.LoadedScene);
    }

    /// Touches of the screen (the object at path, while it is shown) until the condition holds.
    static void TouchUntil(string path, Func<bool> done) => Assert.True(TestHost.RunUntil(() =>
    {
        if (GameObject.Find(path) != null) Jobs.Run("tap " + path);
        return done();
    }, 900), "scene: " + Engine.LoadedScene + "\n" + Jobs.Dump());
}

/// Steps the job tests share: the user's input, and the way from the first scene to My Page.
public static class Jobs
{
    public static readonly string Title = UIManager.UIFRAME_PATH + "Panel_Title/";
    public static readonly string Agree = UIManager.UIFRAME_PATH + "Panel_Terms/TermsWindow/Button_Agree";
    public static readonly string Body = UIManager.UIFRAME_PATH + "BodyCamera/";
    public static readonly string Header = UIManager.UIFRAME_PATH + "TopCamera/Top/MainPanel/";
    /// My Page's menu buttons (Button_Mission, Button_Agency, Button_Armory, Button_Guild, ...).
    public static readonly string MyPageMenu = Body + "Scenes_MyPage/Anchor Bottom/";
    /// The menu panel's buttons (Button_Senin, Button_Dock, Button_Present, ...), once its window is open.
    public static readonly string MenuPanel = UIManager.UIFRAME_PATH + "TopCamera/Top/Panel_Menu/Window/Black_base/";
    static readonly string LoginPage = UIManager.UIFRAME_PATH + "LogInCamera/Panel/page";

    /// The output of a Player command.
    public static string Run(string command)
    {
        var output = new StringWriter();
        Program.Run(command, output);
        return output.ToString();
    }

    public static string Dump(string path = null) => Run(path == null ? "dump" : "dump " + path);

    /// A tap that must find its object and be taken.
    public static void Tap(string path)
    {
        string output = Run("tap " + path);
        Assert.True(output == "", output + "in " + Engine.LoadedScene + ":\n" + Dump());
    }

    /// A tap on the object at path once it is shown (and the object at cue, when given).
    public static void TapWhen(string path, string cue = null)
    {
        Assert.True(TestHost.RunUntil(() => GameObject.Find(path) != null && (cue == null || GameObject.Find(cue) != null), 600),
            "no " + path + " in " + Engine.LoadedScene + "\n" + Dump());
        Assert.Equal("", Run("tap " + path));
        Engine.RunFrames(5, true);
    }

    /// The link of the web view's page that holds the text, followed once the page shows it.
    public static void Link(string text, int frames = 600)
    {
        Assert.True(TestHost.RunUntil(() => Engine.LoadedScene == TFSceneManager.SIMPLE_WEBVIEW && Run("page").Contains("[" + text), frames),
            "no link " + text + " in " + Engine.LoadedScene + "\n" + Run("page"));
        Assert.Equal("", Run("link " + text));
    }

    static bool Shown(string path) => GameObject.Find(path) != null;

    /// From the first scene to the title, its user's terms fetched.
    public static void ToTitle(TestHost host)
    {
        host.Start();
        Assert.True(TestHost.RunUntil(() => Engine.LoadedScene == "Top" && Shown(Title + "Button_Start") && !TopTermsManager.IsLoading, 900),
            "scene: " + Engine.LoadedScene + "\n" + Dump());
    }

    /// From the first scene through the title (agreeing to the terms when they are shown) to the
    /// download scene's offer to download.
    public static void ToDownload(TestHost host)
    {
        ToTitle(host);
        Tap(Title + "Button_Start");
        if (Shown(Agree))
        {
            Tap(Agree);
            Assert.True(TestHost.RunUntil(() => !TopTermsManager.IsNeedTermsWindow(), 300), "terms not agreed");
            Tap(Title + "Button_Start");
        }
        string button = UIManager.UIFRAME_PATH + "RecommendWindow/Button_Download";
        Assert.True(TestHost.RunUntil(() => Engine.LoadedScene == "Download" && Shown(button), 600), "scene: " + Engine.LoadedScene + "\n" + Dump());
        Tap(button);
    }

    /// From the first scene through the download (bundles and master data) until the scene after it.
    public static void Download(TestHost host)
    {
        ToDownload(host);
        Assert.True(TestHost.RunUntil(() => Engine.LoadedScene != "Download", 1800), "stuck in Download\n" + Dump());
    }

    /// Sign-in: from the first scene through the title, the download, the movie and the tutorial
    /// check to My Page (the day's login bonus on the way: a card, then a touch of the screen),
    /// showing the player.
    public static void SignIn(TestHost host)
    {
        Download(host);
        Assert.True(TestHost.RunUntil(() => Engine.LoadedScene == "LogInBonus" && Shown(LoginPage + "/Cards/Card01")
            || Engine.LoadedScene == "MyPage" && Shown(MyPageMenu + "Button_Mission"), 900), "scene: " + Engine.LoadedScene + "\n" + Dump());
        if (Engine.LoadedScene == "LogInBonus")
        {
            Tap(LoginPage + "/Cards/Card01");
            for (int i = 0; i < 20 && Engine.LoadedScene == "LogInBonus"; i++)
            {
                Run("frames 15");
                if (Engine.LoadedScene == "LogInBonus") Run("touch " + LoginPage);
            }
        }
        Assert.True(TestHost.RunUntil(() => Engine.LoadedScene == "MyPage" && Shown(MyPageMenu + "Button_Mission") && Dump().Contains("\"Captain\""), 900),
            "scene: " + Engine.LoadedScene + "\n" + Dump());
    }

    /// A new player's start: from the first scene through the title and the download to the
    /// tutorial's first scene, which the tutorial check opens.
    public static void StartTutorial(TestHost host)
    {
        Download(host);
        Assert.True(JobSteps.Scene("TutorialMyPage", 900), "scene: " + Engine.LoadedScene + "\n" + Dump());
    }
}

public static class JobSteps
{
    /// From My Page, a tap on a menu button of its view.
    public static void MyPageButton(string name) => Jobs.Tap(Jobs.MyPageMenu + name);

    public static bool Scene(string name, int frames = 900) => TestHost.RunUntil(() => Engine.LoadedScene == name && !Engine.LoadPending, frames);
}

public static class TestHostExtensions
{
    static readonly System.Net.Http.HttpClient http = new System.Net.Http.HttpClient();

    /// A server route's answer, read as the client would (a GET).
    public static string Get(this TestHost host, string route) => http.GetStringAsync(host.ServerUrl.TrimEnd('/') + route).GetAwaiter().GetResult();
}
