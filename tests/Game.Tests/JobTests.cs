// The program's jobs from its start, through the Player, against the server stand-in: start-up,
// title, download. Shared steps for the other job tests are at the bottom.
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class JobTests
{
    [Fact]
    public void StartUp_ChecksServerAndRunsInitialize()
    {
        using var host = new TestHost();
        host.Start();
        // CheckServer asks the server for the domain, then Initialize runs its steps and moves on to
        // the first scene of the code ("Fox"; nothing in the code leaves it: see the report).
        Assert.True(TestHost.RunUntil(() => Engine.LoadedScene == "Fox", 600), "scene: " + Engine.LoadedScene);
        Assert.Equal("app.example", EnvironmentConfigBase.CheckServerDomain);
        Assert.True(Initialize.Instance.IsFinish());
        Assert.True(GameObject.Find("Initialize/common").activeSelf);
    }

    [Fact]
    public void Title_StartAgreesToTermsAndGoesToDownload()
    {
        using var host = new TestHost();
        host.Start("Top");
        Assert.True(TestHost.RunUntil(() => Engine.LoadedScene == "Top" && Initialize.Instance != null && Initialize.Instance.IsFinish(), 300));
        var top = UnityEngine.Object.FindObjectOfType<TopManager>();
        Assert.Contains("APP VERSION: ", Jobs.Dump("SceneObj"));

        // First press: the terms are fetched and the user id shown.
        Jobs.Press("Button_Start", top, "OnStartClick");
        Assert.True(TestHost.RunUntil(() => !TopTermsManager.IsLoading, 300));
        Assert.Contains("\"USER ID: 1001\"", Jobs.Dump());
        // Second press: the terms window (not yet agreed on the server); agreeing is saved there.
        Jobs.Press("Button_Start", top, "OnStartClick");
        Jobs.Press("Button_Agree", TopTermsManager.Instance, "OnAgreeYesButton");
        Assert.True(TestHost.RunUntil(() => !TopTermsManager.IsNeedTermsWindow(), 300));
        Assert.DoesNotContain("\"terms\"", host.Get("/initializeCheck"));
        // Third press: on to the download scene.
        Jobs.Press("Button_Start", top, "OnStartClick");
        Assert.True(TestHost.RunUntil(() => Engine.LoadedScene == "Download", 300), "scene: " + Engine.LoadedScene);
    }

    [Fact]
    public void Download_FetchesBundlesAndMasterDb()
    {
        using var host = new TestHost();
        Jobs.Download(host);
        // The bundles of the server's list are saved, the version is written, the master database
        // is loaded, and the opening movie is next (first launch).
        Assert.Equal("1", PlayerPrefs.GetInt("StartOPMovie").ToString());
        Assert.True(MasterDataManager.Instance.LoadComplete);
        Assert.NotEmpty(MasterDataManager.Instance.MCharList.Data);
        string version = File.ReadAllText(Path.Combine(AssetBundleSetting.AssetBundleDirectory, AssetBundleSetting.BUILD_VERSION_FILE_NAME));
        Assert.Equal(host.Get("/update/BundlePackage/Android/BuildVersion.txt"), version);
        int bundles = host.Get("/update/BundlePackage/Android/BuildGroupInfo.txt").Split(':').Length;
        Assert.Equal(bundles, Directory.GetFiles(Path.Combine(Application.persistentDataPath, AssetBundleSetting.EXPORT_PATH), "*.ab", SearchOption.AllDirectories).Length);
        Assert.True(TestHost.RunUntil(() => Engine.LoadedScene == "Movie" || Engine.LoadedScene == "TutorialCheck", 300), "scene: " + Engine.LoadedScene);
    }

        [Fact]
    public void Menus_MyPageShowsThePlayerAndOpensPreparation()
    {
        using var host = new TestHost();
        Jobs.SignIn(host);
        // The status bar shows the server's player; the armory button opens the preparation page.
        Assert.True(TestHost.RunUntil(() => Jobs.Dump().Contains("\"Captain\""), 600), Jobs.Dump());
        Assert.Contains("label_playerLv \"12\"", Jobs.Dump());
        JobSteps.MyPageButton("Button_Armory");
        Assert.True(TestHost.RunUntil(() => GameObject.Find(UIManager.UIFRAME_PATH + "BodyCamera/Scenes_PreparationTop") != null, 300), Jobs.Dump());
    }

        [Fact]
    public void DebugTools_AreNotOfferedInTheReleaseBuild()
    {
        using var host = new TestHost();
        host.Start("Top");
        Assert.True(TestHost.RunUntil(() => Engine.LoadedScene == "Top" && Initialize.Instance != null && Initialize.Instance.IsFinish(), 300));
        Engine.RunFrames(5, true);
        // Not a debug build: the title hides its debug button, and the config button opens the
        // Android menu instead of the environment switch.
        Assert.Null(GameObject.Find(UIManager.UIFRAME_PATH + "Panel_Title/Anchor_TopLeft/Button_Debug"));
        var config = GameObject.Find(UIManager.UIFRAME_PATH + "Panel_Title/Anchor_BottomRight/Button_Config");
        Assert.Equal("OpenAndroidMenu", config.GetComponent<NGuiEventsToPlaymakerFsmEvents>().customEventsValues[0]);
    }
}

/// Gaps that stop a job before its end (the report names them with their places).
public static class Gaps
{
    public const string CrewFsm = "Crew screens: CharManager.cs:298 waits for its PlayMaker state machine (a scene-file graph) to be in \"Idle\", so no page is shown";
}

/// Steps the job tests share: the user's presses and the sign-in through the download scene.
public static class Jobs
{
    /// The output of a Player command.
    public static string Run(string command)
    {
        var output = new StringWriter();
        Program.Run(command, output);
        return output.ToString();
    }

    public static string Dump(string path = null) => Run(path == null ? "dump" : "dump " + path);

    /// A press of the scene's button that sends `function` to the target (the button itself is
    /// scene content, not here: it is wired as the scene file wires it, by a UIButtonMessage).
    public static void Press(string button, Component target, string function)
    {
        Assert.True(target != null, "no target for " + button + " in " + Engine.LoadedScene);
        var root = new GameObject("SceneButtons");
        var go = new GameObject(button);
        go.transform.SetParent(root.transform, false);
        var message = go.AddComponent<UIButtonMessage>();
        message.target = target.gameObject;
        message.functionName = function;
        string output = Run("tap SceneButtons/" + button);
        UnityEngine.Object.Destroy(root);
        Assert.Equal("", output);
        Engine.Frame();
    }

    /// The download scene from its start up to the master data loaded (the user's "download" press
    /// included when the server has new bundles).
    public static void Download(TestHost host, params string[] prefs)
    {
        host.Start("Download", prefs);
        // The size to download is shown once the server's bundle list is read.
        Assert.True(TestHost.RunUntil(() => Engine.LoadedScene == "Download" && Dump("SceneObj/fileSizeLabel").Contains("MB\""), 600),
            "scene: " + Engine.LoadedScene + "\n" + Dump());
        Press("Button_Download", UnityEngine.Object.FindObjectOfType<AssetBundleLoadScene>(), "OnRecommendButton");
        Assert.True(TestHost.RunUntil(() => Engine.LoadedScene != "Download", 1800), "stuck in Download\n" + Dump());
    }

    /// Sign-in: the download scene (the opening movie already seen), then the tutorial check asks
    /// the server for the save point, which is My Page for the seeded player.
    public static void SignIn(TestHost host)
    {
        Download(host, "StartOPMovie:int=1");
        Assert.True(TestHost.RunUntil(() => Engine.LoadedScene == "TutorialCheck", 300), "scene: " + Engine.LoadedScene);
        BaseSingleton<TutorialStepManager>.Instance.Check();
        Assert.True(TestHost.RunUntil(() => Engine.LoadedScene == "MyPage" && MenuSceneManager.instance != null, 600), "scene: " + Engine.LoadedScene);
        Engine.RunFrames(30, true);
    }
}

public static class JobSteps
{
    /// A message from the page shown in the web view (the page itself is the server's, not here):
    /// the JSON the page passes to the app, base64-encoded as the web view hands it on.
    public static void WebMessage(string json)
    {
        WebViewObject view = null;
        Assert.True(TestHost.RunUntil(() => (view = UnityEngine.Object.FindObjectOfType<WebViewObject>()) != null, 300), "no web view in " + Engine.LoadedScene);
        view.CallFromJS(Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(json)));
        Engine.Frame();
    }

    /// From My Page, a menu button of its view (wired by the scene to MenuSceneViewController.OnClick).
    public static void MyPageButton(string name)
    {
        Jobs.Press(name, UnityEngine.Object.FindObjectOfType<MenuSceneViewController>(), "OnClick");
    }

    public static bool Scene(string name, int frames = 900) => TestHost.RunUntil(() => Engine.LoadedScene == name && !Engine.LoadPending, frames);
}

public static class TestHostExtensions
{
    static readonly System.Net.Http.HttpClient http = new System.Net.Http.HttpClient();

    /// A server route's answer, read as the client would (a GET).
    public static string Get(this TestHost host, string route) => http.GetStringAsync(host.ServerUrl.TrimEnd('/') + route).GetAwaiter().GetResult();
}
