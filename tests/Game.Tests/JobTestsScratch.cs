using System.Reflection;
using UnityEngine;
// SCRATCH (not to keep): drives GameApiManager's missing PlayMaker state machine to see what follows.
public class ApiFsmDriver : MonoBehaviour
{
    int seen;
    void Awake() { if (System.Environment.GetEnvironmentVariable("T2_TABLE") == "1" && TFIAPManager.Instance == null) { var g = new GameObject("iap"); DontDestroyOnLoad(g); g.AddComponent<TFIAPManager>(); } }
    void Update()
    {
        if (System.Environment.GetEnvironmentVariable("T2_TABLE") == "1" && Engine.LoadedScene == "Top" && TopTermsManager.Instance == null && GameObject.Find("SceneObj") != null) GameObject.Find("SceneObj").AddComponent<TopTermsManager>();
        var api = BaseSingleton<GameApiManager>.Instance;
        if (api == null || api.fsm == null) return;
        var fsm = api.fsm;
        if (fsm.ActiveStateName == "") fsm.ActiveStateName = "Ready";
        while (seen < fsm.SentEvents.Count)
        {
            string e = fsm.SentEvents[seen++];
            string s = fsm.ActiveStateName;
            string call = null;
            if (s == "Ready" && e == "GO_NEXT") { s = "Request"; call = "SendRequest"; }
            else if (e == "POSITIVE" && s == "Request") { s = "Success"; call = "Success"; }
            else if (e == "POSITIVE") { s = "Request"; call = "SendRequest"; }
            else if (e == "NEGATIVE" && s == "Request") { s = "Error"; call = "Error"; }
            else if (e == "TimeOut") { s = "TimeOut"; call = "TimeOut"; }
            else if (e == "GO_NEXT" || e == "NEGATIVE" || e == "Ready") s = "Ready";
            fsm.ActiveStateName = s;
            System.Console.WriteLine("FSM " + e + " -> " + s);
            if (call == "SendRequest") api.StartCoroutine((System.Collections.IEnumerator)typeof(GameApiManager).GetMethod(call, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(api, null));
            else if (call != null) typeof(GameApiManager).GetMethod(call, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(api, null);
        }
    }
}

public class JobScratch
{
    [System.Runtime.CompilerServices.ModuleInitializer]
    public static void Init()
    {
        if (System.Environment.GetEnvironmentVariable("T2_FSM") == "1")
            Engine.BeforeFrame += () => { if (GameObject.Find("ApiFsmDriver") == null) Drive(); };
        if (System.Environment.GetEnvironmentVariable("T2_LOG") == "1") Log();
    }
    public static void Log()
    {
        var w = new System.IO.StreamWriter("/tmp/b/t2scratch/out.txt") { AutoFlush = true };
        System.Console.SetOut(w); System.Console.SetError(w);
        Engine.OnReset += () => { };
    }
    public static void Drive()
    {
        var go = new GameObject("ApiFsmDriver"); go.AddComponent<ApiFsmDriver>(); Object.DontDestroyOnLoad(go);
    }
    [Xunit.Fact]
    public void Scratch()
    {
        using var host = new TestHost();
        Jobs.Download(host);
    }

    [Xunit.Fact]
    public void Flow()
    {
        using var host = new TestHost();
        Jobs.SignIn(host);
        string last = "";
        for (int i = 0; i < 300; i++)
        {
            if (Engine.LoadedScene != last) { last = Engine.LoadedScene; System.Console.WriteLine("SCENE " + last + " at " + i); }
            Engine.Frame(); Engine.Pace();
        }
        System.Console.WriteLine(Jobs.Dump());
    }
}
