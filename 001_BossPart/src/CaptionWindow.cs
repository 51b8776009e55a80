/*
 * Shows tutorial captions as a series of messages in the shared message window, one message per
 * tap on its next button. Awake creates the caption label, and Open shows the first message and
 * passes OnClickNext to the base window as its next-button handler. OnClickNext runs the caller's
 * callback, then shows the next message, or closes the window after the last one.
 */
using UnityEngine;

/// <summary>
/// チュートリアル中のキャプション表示ウィンドウ
/// </summary>
public class CaptionWindow : MessageWindow {
	string[] mes_array;
	int mes_cnt;
	public int MessageCount {
		get { return mes_cnt; }
	}

	MessageWindow.CallbackButton cb_btn_next;

	GameObject message_object;

	/// <summary>
	/// frame_type is set before base.Awake, which builds the frame parts from it.
	/// </summary>
	public override void Awake() {
		frame_type = WindowFrame.FrameType.TUTORIAL;
		string resource_path = "Prefabs/System";
		GameObject message_window_obj = ResourceLoader.Load<GameObject>(resource_path + "/CaptionMessage", false, false);
		message_object = (GameObject)GameObject.Instantiate(message_window_obj);
		message_window_obj = null;

		base.Awake();
	}

	public override void Start() {
		base.Start();
	}

	public override void Update() {
		base.Update();
	}

	/// <summary>
	/// disp_message needs at least one entry, because index 0 is read every time. For example, with
	/// three messages, Open shows the first, two taps show the others, and a third tap closes.
	/// </summary>
	public void Open(string[] disp_message, CallbackButton cb_btn_next, CallbackButton cb_close, float window_size_x, float window_size_y) {
		this.cb_btn_next = cb_btn_next;

		mes_array = disp_message;
		mes_cnt = 1;

		UILabel command_message = message_object.GetComponent<UILabel>();
		command_message.fontSize = 30;
		command_message.text = disp_message[0];

		// <username> is replaced by the current user's name, or by an empty string when no user is
		// loaded.
		if (command_message.text != null && command_message.text.Contains("<username>"))
		{
			string userName = string.Empty;
			if (BaseSingleton<UserDataManager>.Instance.User != null)
			{
				userName = BaseSingleton<UserDataManager>.Instance.User.Name;
			}
			command_message.text = command_message.text.Replace("<username>", userName);
		}

		OpenParam param = new OpenParam();
		param.Init(message_object, string.Empty, string.Empty, string.Empty, "next", null, null, null, OnClickNext, cb_close, window_size_x, window_size_y);
		base.Open(param);
	}

	private void OnClickNext() {
		if (!IsOpened()) {
			return;
		}
		UILabel command_message = message_object.GetComponent<UILabel>();
		if (cb_btn_next != null) {
			cb_btn_next();
		}

		if (mes_cnt < mes_array.Length)
		{
			command_message.text = mes_array[mes_cnt];
			
			if (command_message.text != null && command_message.text.Contains("<username>"))
			{
				string userName = string.Empty;
				if (BaseSingleton<UserDataManager>.Instance.User != null)
				{
					userName = BaseSingleton<UserDataManager>.Instance.User.Name;
				}
				command_message.text = command_message.text.Replace("<username>", userName);
			}

			++mes_cnt;
			return;
		}
		Close();
	}

	public void SetEnableButton(bool flag)
	{
		btn_next.SetActive(flag);
	}
}
