/// <summary>
/// メッセージウィンドウ OKのみ
/// </summary>
public class MessageWindowOk : MessageWindow {

	override public void Start()
    {
		base.Start();
    }

	override public void Update()
    {
		base.Update();
    }

	/// <summary>
	/// Shows only a centre button labelled OK; cb_btn_center runs when it is tapped, and the
	/// default size is 720x300.
	/// </summary>
	public void Open(string disp_message, CallbackButton cb_btn_center, CallbackButton cb_close, float sizeX = 720f, float sizeY = 300f) {
		base.Open(disp_message, string.Empty, "OK", string.Empty, string.Empty, null, cb_btn_center, null, null, cb_close, sizeX, sizeY);
	}
}
