// Shared set-up: the server stand-in in-process on a free loopback port, and the program started
// through the Player (scene table, engine reset, the code's host pointed at that server).
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class TestHost : IDisposable
{
    public readonly string ServerUrl;
    public readonly string DataDir;
    readonly WebApplication server;
    /// The installed app's version the Player reports (its --app-version).
    public string AppVersion = CurrentBundleVersion.version;

    /// The server stand-in (unless withServer is false) with its seeded player, who is past the
    /// tutorial, or a new player who has not done it.
    /// serverOptions: more of the server stand-in's options (such as --gvg-round-seconds), as its command line takes them.
    public TestHost(bool withServer = true, bool newPlayer = false, string[] serverOptions = null)
    {
        DataDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(DataDir);
        if (!withServer) return;
        server = GameServerHost.Start(new[] { "--urls", "http://127.0.0.1:0", "--player", newPlayer ? "new" : "seed" }.Concat(serverOptions ?? new string[0]).ToArray());
        ServerUrl = server.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
    }

    /// Starts the program at the first scene (or the given one), as the Player does.
    public void Start(string scene = null, params string[] prefs)
    {
        var options = new Options { Scene = scene, DataDir = DataDir, AppVersion = AppVersion };
        if (ServerUrl != null) options.Hosts.Add(new("app.example", ServerUrl));
        foreach (string p in prefs)
        {
            int eq = p.IndexOf('=');
            options.Prefs.Add(new(p.Substring(0, eq), p.Substring(eq + 1)));
        }
        Program.Start(options);
    }

    /// Prepares the engine as Start does (paths, host, scene table) but loads no scene: for tests
    /// that create the code's own components themselves.
    public void Bare()
    {
        Engine.Reset();
        Engine.SetPaths(DataDir);
        HostRedirect.Clear();
        if (ServerUrl != null) HostRedirect.Add("app.example", ServerUrl);
        SceneTable.Register();
    }

    /// Runs frames (paced to the wall clock, as the Player does) until the condition holds; false
    /// when it still doesn't after maxFrames.
    public static bool RunUntil(Func<bool> condition, int maxFrames = 900)
    {
        for (int i = 0; i < maxFrames; i++)
        {
            if (condition()) return true;
            Engine.Frame();
            Engine.Pace();
        }
        return condition();
    }

    /// The program stops, as the Player's process ends on `quit`; its data stays, and the next
    /// Start is a new launch on it.
    public void Quit()
    {
        // As when the player stops: every object is disabled (OnDisable), then destroyed (OnDestroy), so
        // sockets and database files the code opened are closed.
        foreach (GameObject root in Engine.Roots()) root.SetActive(false);
        foreach (GameObject root in Engine.Roots()) UnityEngine.Object.DestroyImmediate(root);
        Engine.Reset();
        HostRedirect.Clear();
        // As in a new process: the code's previous scene is static, and Initialize reads an empty one
        // as a cold start.
        typeof(TFSceneManager).GetField("prev_scene_name", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, string.Empty);
        // Likewise the scene history My Page keeps (a new process starts with none).
        MyPageSceneManager.sceneStack.Clear();
        MyPageSceneManager.currentScene = MyPageSceneManager.prevScene = null;
        // And the ship settings ShipData keeps, whose placeholder prefabs the engine's reset destroyed.
        ShipData.ClearSettingCache();
    }

    public void Dispose()
    {
        Quit();
        server?.StopAsync().GetAwaiter().GetResult();
        try { Directory.Delete(DataDir, true); } catch (IOException) { }
    }
}
