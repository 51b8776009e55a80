/*
 * Message window that shows tips. Open takes an array of messages, starts on a random one and
 * opens the base window around a label built from the TipsMessage prefab. Every ten seconds,
 * Update moves the label to the next message and loops back to the start. The Next button walks
 * the array from index 1 and closes the window after the last message.
 */
using UnityEngine;

public class TipsWindow : MessageWindow
{
	string[] mes_array;
	int mes_cnt;
	MessageWindow.CallbackButton cb_btn_next;
	GameObject message_object;
	float change_timer;
	int disp_index;
	readonly float CHANGE_INTERVAL = 10.0f;

	// Initialize
	public override void Awake()
	{
		//---------------------------------------
		frame_type =  WindowFrame.FrameType.NORMAL;
		//---------------------------------------
		var prefab_mes =  ResourceLoader.Load<GameObject>("Prefabs/System/TipsMessage");
		message_object = Instantiate(prefab_mes) as GameObject;
		prefab_mes = null;

        base.Awake();
	}
    
    public override void Start()
    {
		base.Start();
	}
	
	/// 更新.
	public override void Update()
	{
		base.Update();

		change_timer += Time.deltaTime;
		if(change_timer > CHANGE_INTERVAL)
		{
			change_timer = 0.0f;

			UILabel mes_label = message_object.GetComponent<UILabel>();
			// The index is advanced and then wrapped; with 3 messages, index 2 shows [2] and wraps
			// to 0. Open must have set mes_array before the first ten-second tick.
			mes_label.text = mes_array[disp_index++];
			disp_index %= mes_array.Length;
		}
	}

	public void Open(
		string[] disp_message,
		MessageWindow.CallbackButton cb_btn_next,
		MessageWindow.CallbackButton cb_close,
		GameObject window_panel,
		float window_size_x,
		float window_size_y)
	{
		this.cb_btn_next = cb_btn_next;
		
		//メッセージ設定
		mes_array = disp_message;
		mes_cnt = 1;
		UILabel mes_label = message_object.GetComponent<UILabel>();

		// Integer Random.Range excludes the upper bound, so the index runs from 0 to Length - 1;
		// an empty array fails on the next line.
		disp_index = Random.Range(0, disp_message.Length);
		mes_label.text = disp_message[disp_index];

		//表示
		var open_param = new MessageWindow.OpenParam();
		open_param.Init(
			message_object,
			string.Empty,
			string.Empty,
			string.Empty,
			string.Empty,
			null,
			null,
			null,
			null,
			cb_close,
			window_size_x,
			window_size_y
			);
		base.Open(open_param);
		message_window.transform.localPosition = new Vector3(0, 160, 0);
		message_window.GetComponent<UIPanel>().depth = 32766;
	}

	/// <summary>
	/// 「次へ」ボタンが押された時に呼ばれる
	/// </summary>
	void OnClickNext ()
	{
		if(!IsOpened())
		{
			return;
		}

		UILabel mes_label = message_object.GetComponent<UILabel>();

        if(cb_btn_next != null)
        {
            cb_btn_next();
        }

		// mes_cnt is independent of disp_index. With 3 messages, clicks show [1] and then [2], and
		// the third click closes the window.
		if(mes_cnt < mes_array.Length)
		{
			mes_label.text = mes_array[mes_cnt];
			mes_cnt++;
		}
		else
		{
			Close ();
		}
	}
}
