// The start: does the engine's part for the game's code. It registers the scene table, loads the
// first scene (or --scene), runs frames paced to the wall clock and reads typed commands:
//   frames N | tap PATH | hold PATH N | type PATH TEXT | touch PATH | swipe PATH DX DY | link TEXT | menu NAME | page | dump [PATH] | scene | quit
// With no input it runs frames until the scene stops changing.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;

public static class Program
{
    // Frames that the loaded scene must stay the same, with no load pending, before a run with no
    // more input ends (10 s at the engine's 30 frames a second).
    const int SettleFrames = 300;

    public static int Main(string[] args)
    {
        var options = Options.Parse(args);
        if (options == null)
        {
            Console.Error.WriteLine("usage: Player [--scene NAME] [--data DIR] [--app-version V] [--host NAME=URL]... [--pref KEY[:int|:float]=VALUE]...");
            return 2;
        }
        Start(options);
        var lines = new BlockingCollection<string>();
        var reader = new Thread(() =>
        {
            string line;
            while ((line = Console.In.ReadLine()) != null) lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true };
        reader.Start();
        int stable = 0;
        string last = Engine.LoadedScene;
        while (!Engine.QuitRequested)
        {
            if (lines.TryTake(out string command))
            {
                if (!Run(command, Console.Out)) break;
                continue;
            }
            if (lines.IsCompleted && stable >= SettleFrames) break;
            Engine.Frame();
            Engine.Pace();
            stable = Engine.LoadedScene == last && !Engine.LoadPending ? stable + 1 : 0;
            last = Engine.LoadedScene;
        }
        Console.Out.Flush();
        return 0;
    }

    public static void Start(Options options)
    {
        Engine.Reset();
        Engine.SetPaths(Path.GetFullPath(options.DataDir));
        HostRedirect.Clear();
        foreach (var h in options.Hosts) HostRedirect.Add(h.Key, h.Value);
        foreach (var p in options.Prefs) SeedPref(p.Key, p.Value);
        WebViewObject.AppVersion = options.AppVersion;
        SceneTable.Register();
        Engine.LoadFirstScene(options.Scene ?? SceneTable.FirstScene);
    }

    static void SeedPref(string key, string value)
    {
        if (key.EndsWith(":int")) PlayerPrefs.SetInt(key.Substring(0, key.Length - 4), int.Parse(value));
        else if (key.EndsWith(":float")) PlayerPrefs.SetFloat(key.Substring(0, key.Length - 6), float.Parse(value, System.Globalization.CultureInfo.InvariantCulture));
        else PlayerPrefs.SetString(key, value);
    }

    /// Runs one typed command; false for quit.
    public static bool Run(string line, TextWriter output)
    {
        string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return true;
        string arg = words.Length > 1 ? line.Trim().Substring(words[0].Length).Trim() : null;
        switch (words[0])
        {
            case "quit":
                return false;
            case "frames":
                int n;
                if (!int.TryParse(arg, out n)) { output.WriteLine("frames needs a number"); break; }
                Engine.RunFrames(n, true);
                break;
            case "scene":
                output.WriteLine(Engine.LoadedScene);
                break;
            case "tap":
                {
                    GameObject go = Find(arg, output);
                    if (go != null && !UICamera.Click(go)) output.WriteLine("not clickable: " + arg);
                    Engine.Frame();
                    break;
                }
            case "hold":
                {
                    // A long press: the object at PATH is pressed for N frames, then released.
                    int space = arg == null ? -1 : arg.LastIndexOf(' ');
                    int frames = 0;
                    if (space < 0 || !int.TryParse(arg.Substring(space + 1), out frames)) { output.WriteLine("hold needs a path and a number of frames"); break; }
                    GameObject go = Find(arg.Substring(0, space), output);
                    if (go == null) break;
                    if (!UICamera.Press(go, true)) { output.WriteLine("not pressable: " + arg.Substring(0, space)); break; }
                    Engine.RunFrames(frames, true);
                    if (go) UICamera.Press(go, false);
                    Engine.Frame();
                    break;
                }
            case "type":
                {
                    if (words.Length < 3) { output.WriteLine("type needs a path and a text"); break; }
                    // A path may hold spaces ("UI Root (2D)/..."): the path is the longest leading part that names an object.
                    string path = words[1], text = words[2];
                    for (int space = arg.LastIndexOf(' '); space > 0; space = arg.LastIndexOf(' ', space - 1))
                        if (GameObject.Find(arg.Substring(0, space)) != null) { path = arg.Substring(0, space); text = arg.Substring(space + 1); break; }
                    GameObject go = Find(path, output);
                    UIInput input = go != null ? go.GetComponent<UIInput>() : null;
                    if (go != null && input == null) output.WriteLine("no UIInput at " + path);
                    if (input != null) { input.isSelected = true; input.value = text; input.Submit(); }
                    Engine.Frame();
                    break;
                }
            case "touch":
                {
                    GameObject go = Find(arg, output);
                    if (go == null) break;
                    UIRoot root = go.GetComponentInParent<UIRoot>();
                    Camera cam = Camera.main;
                    if (root == null && cam == null) { output.WriteLine("no main camera"); break; }
                    Vector3 p = root != null ? UiScreenPoint(root, go.transform.position) : cam.WorldToScreenPoint(go.transform.position);
                    Input.SimulateTouch(new Vector2(p.x, p.y), TouchPhase.Began);
                    Input.SimulateTouch(new Vector2(p.x, p.y), TouchPhase.Ended);
                    Engine.RunFrames(2, true);
                    break;
                }
            case "swipe":
                {
                    // A swipe: the screen pressed where the object at PATH appears, the finger moved
                    // by DX, DY screen pixels (right and up are positive), then lifted; the object
                    // gets the press and the release, as NGUI gives them, with the touch's positions.
                    string[] parts = arg == null ? new string[0] : arg.Split(' ');
                    float dx = 0, dy = 0;
                    if (parts.Length < 3 || !float.TryParse(parts[parts.Length - 2], out dx) || !float.TryParse(parts[parts.Length - 1], out dy))
                    { output.WriteLine("swipe needs a path and DX DY"); break; }
                    string path = string.Join(" ", parts, 0, parts.Length - 2);
                    GameObject go = Find(path, output);
                    if (go == null) break;
                    UIRoot root = go.GetComponentInParent<UIRoot>();
                    if (root == null && Camera.main == null) { output.WriteLine("no main camera"); break; }
                    Vector3 at = root != null ? UiScreenPoint(root, go.transform.position) : Camera.main.WorldToScreenPoint(go.transform.position);
                    Vector2 from = new Vector2(at.x, at.y), to = from + new Vector2(dx, dy);
                    Input.SimulateTouch(from, TouchPhase.Began);
                    Engine.Frame();
                    UICamera.lastTouchPosition = from;
                    if (!UICamera.Press(go, true)) { output.WriteLine("not pressable: " + path); Input.SimulateTouch(from, TouchPhase.Ended); Engine.Frame(); break; }
                    Input.SimulateTouch(to, TouchPhase.Moved);
                    Engine.Frame();
                    UICamera.lastTouchPosition = to;
                    if (go) UICamera.Press(go, false);
                    Input.SimulateTouch(to, TouchPhase.Ended);
                    Engine.RunFrames(2, true);
                    break;
                }
            case "link":
                {
                    WebViewObject view = WebView(output);
                    if (view == null) break;
                    if (string.IsNullOrEmpty(arg)) { output.WriteLine("link needs a text"); break; }
                    if (view.FollowLink(arg) == null) output.WriteLine("no link \"" + arg + "\" on " + view.Url);
                    Engine.Frame();
                    break;
                }
            case "menu":
                {
                    if (string.IsNullOrEmpty(arg)) { output.WriteLine("menu needs a button name"); break; }
                    WebViewObject view = UnityEngine.Object.FindObjectOfType<WebViewObject>();
                    if (view == null) { output.WriteLine("no web view"); break; }
                    view.PressMenuButton(arg);
                    Engine.Frame();
                    break;
                }
            case "page":
                {
                    WebViewObject view = WebView(output);
                    if (view == null) break;
                    WebBrowser page = view.Browser;
                    output.WriteLine(page.Url + (page.Error != null ? " (" + page.Error + ")" : ""));
                    output.WriteLine(page.PageText());
                    foreach (var link in page.Links) output.WriteLine("  [" + link.Key + "] " + LinkTarget(link.Value));
                    break;
                }
            case "dump":
                if (arg == null) foreach (GameObject root in Engine.Roots()) Dump(root, 0, output);
                else { GameObject go = Find(arg, output); if (go != null) Dump(go, 0, output); }
                break;
            default:
                output.WriteLine("unknown command: " + words[0]);
                break;
        }
        output.Flush();
        return true;
    }

    // Frames a page may take to load before `link` and `page` give up waiting (10 s).
    const int PageFrames = 300;

    /// The web view shown, once its page has loaded.
    static WebViewObject WebView(TextWriter output)
    {
        WebViewObject view = UnityEngine.Object.FindObjectOfType<WebViewObject>();
        if (view == null) { output.WriteLine("no web view"); return null; }
        for (int i = 0; i < PageFrames && view != null && view.Browser.IsLoading; i++) { Engine.Frame(); Engine.Pace(); }
        if (view == null) output.WriteLine("no web view");
        return view;
    }

    /// A link's address; a `unity:` link's message is shown decoded as well.
    static string LinkTarget(string href)
    {
        if (!href.StartsWith("unity:")) return href;
        try { return href + " " + Encoding.UTF8.GetString(Convert.FromBase64String(href.Substring(6))); }
        catch (FormatException) { return href; }
    }

    /// Where an NGUI object appears: its place under the UI root, the root's height filling the screen's.
    static Vector3 UiScreenPoint(UIRoot root, Vector3 position)
    {
        Vector3 p = root.transform.InverseTransformPoint(position);
        float pixels = (float)Screen.height / root.activeHeight;
        return new Vector3(Screen.width * 0.5f + p.x * pixels, Screen.height * 0.5f + p.y * pixels, 0f);
    }

    static GameObject Find(string path, TextWriter output)
    {
        GameObject go = string.IsNullOrEmpty(path) ? null : GameObject.Find(path);
        if (go == null) output.WriteLine("no active object at " + path);
        else
        {
            // Of same-named siblings the newest is drawn over the others, where the user sees it:
            // the path goes down through the last active one at each level.
            string[] parts = path.Trim('/').Split('/');
            Transform t = go.transform;
            for (int i = 1; i < parts.Length && t.parent != null; i++) t = t.parent;
            for (int i = 1; i < parts.Length && t != null; i++)
                t = t.Cast<Transform>().LastOrDefault(c => c.name == parts[i] && c.gameObject.activeInHierarchy);
            if (t != null) go = t.gameObject;
        }
        return go;
    }

    static void Dump(GameObject go, int depth, TextWriter output)
    {
        if (!go.activeInHierarchy) return;
        var line = new StringBuilder(new string(' ', depth * 2)).Append(go.name);
        UILabel[] labels = go.GetComponents<UILabel>();
        UILabel label = labels.Length > 0 ? labels[0] : null;
        if (label != null && !string.IsNullOrEmpty(label.text)) line.Append(" \"").Append(label.text.Replace("\n", "\\n")).Append('"');
        output.WriteLine(line);
        foreach (Transform child in go.transform) Dump(child.gameObject, depth + 1, output);
    }
}

public class Options
{
    public string Scene;
    public string DataDir = "player-data";
    /// The installed app's version, as the device reports it (the web view's GetUUID).
    public string AppVersion = CurrentBundleVersion.version;
    public readonly List<KeyValuePair<string, string>> Hosts = new List<KeyValuePair<string, string>>();
    public readonly List<KeyValuePair<string, string>> Prefs = new List<KeyValuePair<string, string>>();

    public static Options Parse(string[] args)
    {
        var o = new Options();
        for (int i = 0; i < args.Length; i++)
        {
            if (i + 1 >= args.Length) return null;
            string value = args[++i];
            switch (args[i - 1])
            {
                case "--scene": o.Scene = value; break;
                case "--data": o.DataDir = value; break;
                case "--app-version": o.AppVersion = value; break;
                case "--host":
                case "--pref":
                    int eq = value.IndexOf('=');
                    if (eq <= 0) return null;
                    (args[i - 1] == "--host" ? o.Hosts : o.Prefs).Add(new KeyValuePair<string, string>(value.Substring(0, eq), value.Substring(eq + 1)));
                    break;
                default: return null;
            }
        }
        return o;
    }
}
