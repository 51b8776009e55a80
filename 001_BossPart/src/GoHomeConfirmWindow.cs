/*
 * Confirmation dialog shown before leaving the guild battle for the home web view. Static
 * factories create it from a prefab under the UI frame and open it either as Yes/No or as a single
 * Back button. Yes and Back both close the battle network connection and change scene. Two flags
 * set before the dialog closes decide what CallbackClosed does: dontHideBackPanel keeps the dialog
 * object instead of destroying it, and shouldReConnect reconnects to the socket balancer.
 */
using UnityEngine;

public class GoHomeConfirmWindow : MessageWindow
{
    /// <summary>
    /// When true, CallbackClosed keeps the dialog GameObject instead of destroying it.
    /// </summary>
    private bool dontHideBackPanel;
    private bool shouldReConnect;

    /// <summary>
    /// インスタンスを生成して初期設定するのに使います
    /// </summary>
    private static GoHomeConfirmWindow CreateWindow()
    {
        GameObject UIFrame = GameObject.Find(UIManager.UIFRAME_PATH);

        GameObject res = ResourceLoader.Load<GameObject>("Prefabs/GuildBattle/UI/DialogConfirmPanel");
        GameObject dialog = GameObject.Instantiate(res) as GameObject;
        dialog.GetComponent<UIPanel>().depth = 10000; // ヘルプアイコンよりも大きい値に設定
        dialog.transform.parent = UIFrame.transform;
        dialog.transform.localPosition = res.transform.localPosition;
        dialog.transform.localScale = res.transform.localScale;
        res = null;
        // The component is added after the dialog is parented, so its Awake runs with the dialog
        // already under the UI frame.
        return dialog.AddComponent<GoHomeConfirmWindow>();
    }

    public static GoHomeConfirmWindow CreateWindowYesNo(string message)
    {
        GoHomeConfirmWindow window = CreateWindow();
        window.OpenYesNo(message);

        return window;
    }

    public static GoHomeConfirmWindow CreateWindowBack(string message)
    {
        GoHomeConfirmWindow window = CreateWindow();
        window.OpenBack(message);

        return window;
    }

    public override void Awake()
    {
        base.Awake();
    }

    public override void Start()
    {
        base.Start();
    }

    public override void Update()
    {
        base.Update();
    }

    public void OpenYesNo(string message)
    {
        // Both flags are reset on every open, so a reused instance does not carry over an earlier
        // choice.
        this.dontHideBackPanel = false;
        this.shouldReConnect = false;

        base.Open(
            message,
            SystemStrings.No, string.Empty,
            SystemStrings.Yes, string.Empty,
            new CallbackButton(this.OnClickNoButton), null,
            new CallbackButton(this.OnClickYesButton), null,
            new CallbackButton(this.CallbackClosed),
            WINDOW_DEFAULT_SIZE_X, WINDOW_DEFAULT_SIZE_Y,
            false, null
        );
    }

    public void OpenBack(string message)
    {
        this.dontHideBackPanel = false;
        this.shouldReConnect = false;

        base.Open(
            message,
            string.Empty, SystemStrings.Back,
            string.Empty, string.Empty,
            null, new CallbackButton(this.OnClickYesButton),
            null, null,
            new CallbackButton(this.CallbackClosed),
            WINDOW_DEFAULT_SIZE_X, WINDOW_DEFAULT_SIZE_Y,
            false, null
        );
    }

    private void OnClickYesButton()
    {
		// The network connection is closed before the scene change starts.
		GvGNetworkManager.instance.Close();

        // Set before Close so that the close callback leaves the dialog object in place while the
        // scene switches.
        this.dontHideBackPanel = true;
        this.Close();

		BaseSingleton<GameWork>
			.Instance
			.simple_webview_url = GameWork.my_page;
        TFSceneManager.ChangeScene( TFSceneManager.SIMPLE_WEBVIEW, false );
    }

    private void OnClickNoButton()
    {
        this.dontHideBackPanel = false;
        this.Close();
    }

    private void CallbackClosed()
    {
        if (this.dontHideBackPanel == false) GameObject.Destroy(base.gameObject);
        if (this.shouldReConnect == true) GvGNetworkManager.instance.ReConnectToSocketIOBalancer();
    }
}
