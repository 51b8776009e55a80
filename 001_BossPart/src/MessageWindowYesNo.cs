/// <summary>
/// メッセージウィンドウ はい-いいえ
/// </summary>
public class MessageWindowYesNo : MessageWindow {

	override public void Start()
    {
		base.Start();
    }

	override public void Update()
    {
		base.Update();
    }

	public void Open(string disp_message, CallbackButton cb_btn_left, CallbackButton cb_btn_right, CallbackButton cb_close, float sizeX = 720f, float sizeY = 300f) {
		// No goes on the left button and Yes on the right. The left button runs cb_btn_right, and
		// the right button runs cb_btn_left.
		base.Open(disp_message, SystemStrings.No, string.Empty, SystemStrings.Yes, string.Empty, cb_btn_right, null, cb_btn_left, null, cb_close, sizeX, sizeY);
	}
}
