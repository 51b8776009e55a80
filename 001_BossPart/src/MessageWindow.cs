/*
 * Builds a modal message window from a prefab and runs its open and close animation as a step
 * machine driven from Update. Awake finds the parent frame for the current scene, lays out the
 * bars, buttons and message, and collapses them all at once. Open(OpenParam) wires the button
 * texts and callbacks and moves step to OPEN_START. Update then tweens the bars and backboard
 * apart, then the buttons and message, and waits for taps. After Close it tweens everything shut,
 * calls the close callback, and destroys the window and this component.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// メッセージウィンドウ
/// </summary>
public class MessageWindow : WindowFrame {
	/// <summary>
	/// Default window width and height, also used by OpenParam when no size is given.
	/// </summary>
	public const float WINDOW_DEFAULT_SIZE_X = 720f;
	public const float WINDOW_DEFAULT_SIZE_Y = 300f;

	public const bool YES_BUTTON_LEFT_POSITION_FLAG     = false;

	//ステップ
	private enum STEP {
	    INIT,
	    OPEN_START,
	    OPEN_WINDOW,
	    OPEN_OBJECT,
	    WAIT,
	    CLOSE_START,
	    CLOSE_OBJECT,
	    CLOSE_WINDOW,
	    END
	};
	/// <summary>
	/// Length in seconds of each open and close tween, and of the wait between the later close
	/// steps.
	/// </summary>
	private const float move_timer = 0.1f;

	public delegate void CallbackButton();

	private Vector2 window_size = new Vector2(WINDOW_DEFAULT_SIZE_X, WINDOW_DEFAULT_SIZE_Y);

    protected GameObject back_ground;
	private GameObject frame;
	protected GameObject message_window;
	private GameObject up_bar;
	private GameObject down_bar;
	public GameObject back_board;
	public GameObject message_obj;
	private GameObject btn_left;
	private GameObject btn_center;
	private GameObject btn_right;
	protected GameObject btn_next;
	private GameObject btn_close;
    /// <summary>
    /// Read by CreateFrameParts in Awake, so a subclass must set it before calling base.Awake.
    /// </summary>
    protected WindowFrame.FrameType frame_type;
	private Vector3 btn_size;
	private Vector3 message_size;
	private Vector3 bar_size;
	private STEP step;
	/// <summary>
	/// Seconds added up from Time.deltaTime in Update; each step resets it when it idles or moves
	/// on.
	/// </summary>
	private float timer;
	private MessageWindow.CallbackButton cb_btn_left;
	private MessageWindow.CallbackButton cb_btn_center;
	private MessageWindow.CallbackButton cb_btn_right;
	private MessageWindow.CallbackButton cb_btn_next;
	private MessageWindow.CallbackButton cb_btn_close;
	private MessageWindow.CallbackButton cb_close;

	/// <summary>
	/// The tween that OnFinished reports on. OpenWindow and OpenObject each replace it, so is_open
	/// signals only the most recent one.
	/// </summary>
	private UITweener open_tween;
	/// <summary>
	/// Cleared when an open tween starts and set by OnFinished when that tween ends; the open steps
	/// wait on it.
	/// </summary>
	private bool is_open;
	static private Dictionary<string, int> axy;


	public GameObject WindowObj {
		get { return message_window; }
	}
	
	public virtual void Awake()
	{
		// Picks the parent camera or panel for the window from the loaded scene's name; unlisted
		// scenes use UIFRAME_PATH.
		switch (TFSceneManager.loadedLevelName)
		{
			case "MyPage":
			case "CrewManagementTop":
			case "Mission":
			case "LimitMission":
			case "GachaTop":
			case "Story":
			case "TutorialMyPage":
			case "TutorialCrewManagement":
			case "TutorialGacha":
			case "TutorialMissionResult":
			case "TutorialMissionSelect":
			case "TrialMissionSelect":
				frame = GameObject.Find(UIManager.UIROOT_PATH + "Frame/BodyCamera");
				break;
            case "MultiplatformManage":
                frame = GameObject.Find(UIManager.UICAMERA_PATH + "Anchor/Panel");
                break;
			case "LogInBonus":
				frame = GameObject.Find(UIManager.UIROOT_PATH + "Frame/LogInCamera");
				break;

			case "Load":
			case "TutorialCheck":
				frame = GameObject.Find(UIManager.UIROOT_PATH + "Frame/TopCamera");
				break;

			default:
				frame = GameObject.Find(UIManager.UIFRAME_PATH);
				break;
		}

		string resource_path = "Prefabs/System";

        // The frame parts are built on the new window before it is moved under the parent frame.
        GameObject message_window_obj = ResourceLoader.Load<GameObject>(resource_path + "/MessageWindow", false, false);
        GameObject temp = message_window = (GameObject)GameObject.Instantiate(message_window_obj);
        message_window_obj = null;

        CreateFrameParts(message_window, frame_type);
        DispWindowFrame(Vector3.zero, true);
		temp.transform.parent = frame.transform;
		temp.transform.position = Vector3.zero;
		temp.transform.localScale = new Vector3(1f, 1f, 1f);

		
		up_bar = message_window.transform.FindChild("UpBar").gameObject;
		down_bar = message_window.transform.FindChild("DownBar").gameObject;
		back_board = message_window.transform.FindChild("BackBoard").gameObject;
		
		btn_left = message_window.transform.FindChild("ButtonLeft").gameObject;
		btn_center = message_window.transform.FindChild("ButtonCenter").gameObject;
		btn_right = message_window.transform.FindChild("ButtonRight").gameObject;
		
		btn_next = message_window.transform.FindChild("ButtonNext").gameObject;
		// The collider covers the whole window. At the default 720x300 the next button sits at y
		// -130 and the collider centre is +130 from it, so a tap anywhere on the window counts as
		// next.
		BoxCollider collider = btn_next.GetComponent<BoxCollider>();
		collider.size = new Vector3(window_size.x, window_size.y, 0);
		collider.center = new Vector3(0f, window_size.y*0.5f - 20f, 0);
		
		// メッセージ表示用GameObject
		message_obj = message_window.transform.FindChild("Message").gameObject;
		
		GameObject background = btn_center.transform.FindChild("Button/Background").gameObject; 
		// Button height, taken from the centre button's background sprite and used to lift all
		// three buttons off the bottom edge.
		btn_size = (Vector3)background.GetComponent<UISprite>().localSize;

		message_size = message_obj.transform.localScale;
		
        // ボタン位置補正
		Vector3 bpos = btn_center.transform.localPosition;
		// Buttons sit at btn_size.y - window_size.y/2. At a height of 300 that is one button
		// height above the bottom edge at -150.
		btn_center.transform.localPosition = new Vector3(
		    bpos.x, 
		    btn_size.y - window_size.y * 0.5f,
		    bpos.z);

		bpos = btn_left.transform.localPosition;
		
		btn_left.transform.localPosition = new Vector3(
		    bpos.x, 
		    btn_size.y - window_size.y * 0.5f,
		    bpos.z);
		
		bpos = btn_right.transform.localPosition;
		
		btn_right.transform.localPosition = new Vector3(
		    bpos.x, 
		    btn_size.y - window_size.y * 0.5f, 
		    bpos.z);

		bpos = btn_next.transform.localPosition;
		bpos.x = 0;
		bpos.y = -window_size.y*0.5f + 20f;
		btn_next.transform.localPosition = new Vector3(bpos.x, bpos.y, bpos.z);

		// Get the bounds of the close button
		btn_close = message_window.transform.FindChild("ButtonClose").gameObject;
		GameObject closeBtn = btn_close.transform.FindChild("Button/Background").gameObject;
		// drawingDimensions holds the sprite's local x min, y min, x max and y max. The close
		// button's right extent (w) is lined up with the window's right edge, and its height is
		// offset by the sprite's lower bound (y).
		Vector4 closeBtnRect = closeBtn.GetComponent<UISprite>().drawingDimensions;
		
		// Position the close button
		btn_close.transform.localPosition = new Vector3(window_size.x/2 - closeBtnRect.w, window_size.y/2 + closeBtnRect.y, btn_close.transform.localPosition.z);
		
		// A zero duration collapses the buttons, message, bars and backboard at once and hides the
		// frame, so nothing shows before Open.
		CloseObject(0f);
		CloseWindow(0f);
		
		SetDispWindowFrame(false);
        step = STEP.INIT;
	}
	
	
	/// <summary>
	/// Sets the layer on the object and, recursively, on every descendant; the public overload
	/// applies it to the whole window.
	/// </summary>
	private void ChangeLayer(GameObject go, int layer) {
		go.layer = layer;
		for (int i = 0; i < go.transform.childCount; ++i) {
			GameObject child = go.transform.GetChild(i).gameObject;
			ChangeLayer(child, layer);
		}
	}

	public void ChangeLayer(int layer) {
		ChangeLayer(message_window, layer);
	}
	
    virtual public void Start()
    {
	}

	/// <summary>
	/// Called by name through the tween's callWhenFinished. Tweens other than the current
	/// open_tween are ignored.
	/// </summary>
	void OnFinished(UITweener tween) {
		if (tween == open_tween) {
			is_open = true;
			DebugUtils.Log("finish");
		}
	}

	/// <summary>
	/// The bars start at the centre and slide out to plus and minus half the window height, while
	/// the backboard's y scale grows from 0 to 1. Only the backboard tween is tracked, so is_open
	/// turns true when it ends.
	/// </summary>
	void OpenWindow(float move_time) {
		up_bar.transform.localPosition = new Vector3(0f, 0f, 0f);
		up_bar.GetComponent<UISprite>().width = (int)window_size.x;
		up_bar.GetComponent<UISprite>().height = (int)bar_size.y;
		TweenPosition.Begin(up_bar, move_time, new Vector3(0f, window_size.y*0.5f, 0f));

		down_bar.transform.localPosition = new Vector3(0f, 0f, 0f);
		down_bar.GetComponent<UISprite>().width = (int)window_size.x;
		down_bar.GetComponent<UISprite>().height = (int)-bar_size.y;
		TweenPosition.Begin(down_bar, move_time, new Vector3(0f, -window_size.y*0.5f, 0f));

		back_board.transform.localPosition = new Vector3(0f, 0f, 0f);
		back_board.GetComponent<UISprite>().width = Screen.currentResolution.width;
		back_board.GetComponent<UISprite>().height = 0;
		back_board.transform.localScale = new Vector3(1f, 0f, 1f);
		open_tween = TweenScale.Begin(back_board, move_time, new Vector3(1f, 1f, 1f));
		back_board.GetComponent<UIWidget>().width = Screen.currentResolution.width;
		back_board.GetComponent<UIWidget>().height = Screen.currentResolution.height;

		SetDispWindowFrame(true);

		// is_open is cleared only after the tween exists, and the finish callback set below will
		// raise it again.
		is_open = false;
		open_tween.eventReceiver = this.gameObject;
		open_tween.callWhenFinished = "OnFinished";
	}

	/// <summary>
	/// A zero or negative time collapses the bars and backboard to zero height at once and hides
	/// the frame. Otherwise the bars slide back to the centre and the backboard height tweens to 0,
	/// leaving the frame visible until Update makes the zero-time call.
	/// </summary>
	void CloseWindow(float move_time) {
		if (move_time <= 0f) {
            up_bar.GetComponent<UISprite>().width = (int)window_size.x;
            up_bar.GetComponent<UISprite>().height = 0;

            down_bar.GetComponent<UISprite>().width = (int)window_size.x;
            down_bar.GetComponent<UISprite>().height = 0;

            back_board.GetComponent<UISprite>().width = Screen.currentResolution.width;
            back_board.GetComponent<UISprite>().height = 0;

			SetDispWindowFrame(false);
            return;
		}

		up_bar.GetComponent<UISprite>().width = (int)window_size.x;
		up_bar.GetComponent<UISprite>().height = (int)bar_size.y;
		TweenPosition.Begin(up_bar, move_time, new Vector3(0f, 0f, 0f));

		down_bar.GetComponent<UISprite>().width = (int)window_size.x;
		down_bar.GetComponent<UISprite>().height = (int)-bar_size.y;
		TweenPosition.Begin(down_bar, move_time, new Vector3(0f, 0f, 0f));

		back_board.transform.localPosition = new Vector3(0f, 0f, 0f);
		back_board.GetComponent<UISprite>().width = Screen.currentResolution.width;
		back_board.GetComponent<UISprite>().height = Screen.currentResolution.height;
		TweenWidth.Begin(back_board.GetComponent<UIWidget>(), move_time, Screen.currentResolution.width);
		TweenHeight.Begin(back_board.GetComponent<UIWidget>(), move_time, 0);
	}

	
	/// <summary>
	/// Grows each button's inner Button object and the message from a y scale of 0 to full size.
	/// open_tween becomes the message tween, so is_open marks the end of this stage.
	/// </summary>
	void OpenObject(float move_time) {
		GameObject obj = null;
		Vector3 size = btn_center.transform.localScale;
		size.y = 0f;
		
		obj = btn_center.transform.FindChild("Button").gameObject;
		TweenScale.Begin(obj, move_time, new Vector3(size.x, 1f, size.z));
		obj = btn_left.transform.FindChild("Button").gameObject;
		TweenScale.Begin(obj, move_time, new Vector3(size.x, 1f, size.z));
		obj = btn_right.transform.FindChild("Button").gameObject;
		TweenScale.Begin(obj, move_time, new Vector3(size.x, 1f, size.z));
		obj = btn_next.transform.FindChild("Button").gameObject;
		TweenScale.Begin(obj, move_time, new Vector3(size.x, 1f, size.z));
		obj = btn_close.transform.FindChild("Button").gameObject;
		TweenScale.Begin(obj, move_time, new Vector3(size.x, 1f, size.z));

		message_obj.transform.localScale = new Vector3(message_size.x, 0f, message_size.z);
		open_tween = TweenScale.Begin(message_obj, move_time, message_size);

		is_open = false;
		open_tween.eventReceiver = this.gameObject;
		open_tween.callWhenFinished = "OnFinished";
	}

	/// <summary>
	/// With zero time, the inner Button objects and the message get zero height at once. With a
	/// duration, the outer button objects are tweened instead.
	/// </summary>
	void CloseObject(float move_time) {
        if (move_time <= 0f) {
            GameObject obj = null;
            obj = btn_center.transform.FindChild("Button").gameObject;
            obj.transform.localScale = new Vector3(1f, 0f, 1f);
            obj = btn_left.transform.FindChild("Button").gameObject;
            obj.transform.localScale = new Vector3(1f, 0f, 1f);
            obj = btn_right.transform.FindChild("Button").gameObject;
            obj.transform.localScale = new Vector3(1f, 0f, 1f);
            obj = btn_next.transform.FindChild("Button").gameObject;
            obj.transform.localScale = new Vector3(1f, 0f, 1f);

            obj = btn_close.transform.FindChild("Button").gameObject;
            obj.transform.localScale = new Vector3(1f, 0f, 1f);
            
            message_obj.transform.localScale = new Vector3(message_size.x, 0f, message_size.z);

            return;
        }

		TweenScale.Begin(btn_center, move_time, new Vector3(1f, 0f, 1f));
		TweenScale.Begin(btn_left, move_time, new Vector3(1f, 0f, 1f));
		TweenScale.Begin(btn_right, move_time, new Vector3(1f, 0f, 1f));
		TweenScale.Begin(btn_next, move_time, new Vector3(1f, 0f, 1f));
		TweenScale.Begin(btn_close, move_time, new Vector3(1f, 0f, 1f));
		TweenScale.Begin(message_obj, move_time, new Vector3(message_size.x, 0f, message_size.z));
	}

	/// <summary>
	/// The frame height follows the current gap between the bars, so calling this every frame keeps
	/// the frame in step with the bar tweens.
	/// </summary>
	void SetFrameSize() {
		Vector3 size = up_bar.transform.localPosition - down_bar.transform.localPosition;
		size.x = window_size.x;
		size.z = 1.0f;

		DispWindowFrame(size, true);
	}

	public virtual void Update() {
		timer += Time.deltaTime;

		switch(step) {
		case STEP.INIT:
			timer = 0f;
			break;

		// Opening has two waits: OPEN_WINDOW lasts until the backboard tween ends, and OPEN_OBJECT
		// lasts until the message tween ends. Both depend on OnFinished setting is_open.
		case STEP.OPEN_START:
			timer = 0f;
			OpenWindow(move_timer);
			SetFrameSize();
			step = STEP.OPEN_WINDOW;
			break;

		case STEP.OPEN_WINDOW:
			SetFrameSize();
			if (is_open) {
				OpenObject(move_timer);
				timer = 0f;
				step = STEP.OPEN_OBJECT;
			}
			break;

		case STEP.OPEN_OBJECT:
			if (is_open) {
				timer = 0f;
				step = STEP.WAIT;
			}
			break;

		// WAIT is the only step in which IsOpened is true and taps reach the callbacks.
		case STEP.WAIT:
			timer = 0f;
			break;

		// Closing waits 0.2 s scaled by Time.timeScale, then runs the object and window tweens 0.1
		// s apart. At timeScale 1 that is about 0.4 s from Close to END.
		case STEP.CLOSE_START:
			if (timer > 0.2f * Time.timeScale) {
				CloseObject(move_timer);
				timer = 0f;
				step = STEP.CLOSE_OBJECT;
			}
			break;

		case STEP.CLOSE_OBJECT:
			if (timer > move_timer * Time.timeScale) {
				CloseWindow(move_timer);
				SetFrameSize();
				timer = 0f;
				step = STEP.CLOSE_WINDOW;
			}
			break;

		case STEP.CLOSE_WINDOW:
			if (timer > move_timer * Time.timeScale) {
				// The final zero-time call collapses the bars and hides the frame once the tweens
				// have had their time.
				CloseWindow(0f);
				timer = 0f;
				step = STEP.END;
			}
			SetFrameSize();
			break;

        case STEP.END:
			// cb_close runs before the window is destroyed. Destroy takes effect at the end of the
			// frame, and removing this component stops any further Update calls.
			if (cb_close != null) {
				cb_close();
			}
			Destroy(message_window);
			message_window = null;
			Destroy(this);
            if (timer > 1f * Time.timeScale) {
                timer = 0f;
            }
            break;
		}
	}
 
	/// <summary>
	/// Puts disp_message on the current message object, packs every argument into an OpenParam, and
	/// opens with it.
	/// </summary>
	public virtual void Open(string disp_message, string btn_left_mes, string btn_center_mes, string btn_right_mes, string btn_next_mes,
					   CallbackButton cb_btn_left, CallbackButton cb_btn_center, CallbackButton cb_btn_right, CallbackButton cb_btn_next,
					   CallbackButton cb_close,
					   float window_size_x, float window_size_y, bool isCloseButton = false, CallbackButton cb_btn_close = null) {

		UILabel window_disp_label = message_obj.GetComponent<UILabel>();
		message_obj.transform.localScale = new Vector3(message_size.x, message_size.y, 1f);
		window_disp_label.text = disp_message;

		// Creating open param and execute open
		// Preventing to change interface of "Open" function.
		OpenParam open_param = new OpenParam();
		open_param.Init(message_obj, btn_left_mes, btn_center_mes, btn_right_mes, btn_next_mes,
			cb_btn_left, cb_btn_center, cb_btn_right, cb_btn_next,
			cb_close,
			window_size_x, window_size_y, isCloseButton, cb_btn_close);

		Open(open_param);
	}

	public virtual void Open(OpenParam open_param)
	{
		// Only a window still in INIT accepts Open, and END destroys the component, so each
		// instance opens once and later calls are ignored.
		if (step != STEP.INIT)
		{
			return;
		}

		window_size.x = open_param.window_size_x;
		window_size.y = open_param.window_size_y;

		// The layout from Awake is redone for the requested size.
		BoxCollider collider = btn_next.GetComponent<BoxCollider>();
		collider.size = new Vector3(window_size.x, window_size.y, 0);
		collider.center = new Vector3(0f, window_size.y*0.5f - 20f, 0);

		// ボタン位置補正
		Vector3 pos;

		pos = btn_left.transform.localPosition;
		btn_left.transform.localPosition = new Vector3(
					pos.x, 
					btn_size.y - window_size.y * 0.5f,
					pos.z);

		pos = btn_center.transform.localPosition;
		btn_center.transform.localPosition = new Vector3(
					pos.x, 
					btn_size.y - window_size.y * 0.5f,
					pos.z);

		pos = btn_right.transform.localPosition;
		btn_right.transform.localPosition = new Vector3(
					pos.x, 
					btn_size.y - window_size.y * 0.5f,
					pos.z);

		pos = btn_next.transform.localPosition;
		pos.x = 0;
		pos.y = -window_size.y*0.5f + 20f;
		btn_next.transform.localPosition = new Vector3(pos.x, pos.y, pos.z);
		
		// Get the bounds of the close button
		GameObject closeBtn = btn_close.transform.FindChild("Button/Background").gameObject;
		Vector4 closeBtnRect = closeBtn.GetComponent<UISprite>().drawingDimensions;
		
		// Position the close button
		btn_close.transform.localPosition = new Vector3(window_size.x/2 - closeBtnRect.w, window_size.y/2 + closeBtnRect.y, btn_close.transform.localPosition.z);

		// The message object from the parameters replaces the prefab's. An unparented one is moved
		// under the window, keeping its local position and scale.
		message_obj = open_param.message_obj;
		message_size = message_obj.transform.localScale;

		if (message_obj.transform.parent == null)
		{
			Vector3 message_obj_localPosition = message_obj.transform.localPosition;
			message_obj.transform.parent = message_window.transform;
			message_obj.transform.localPosition = message_obj_localPosition;
			message_obj.transform.localScale = message_size;
		}

		
		// With no button texts at all, the message is centred in the window. Texts are compared
		// with String.Empty, so a null text counts as present.
		if ((open_param.btn_left_mes == String.Empty)
			&& (open_param.btn_right_mes == String.Empty)
			&& (open_param.btn_center_mes == String.Empty)
			&& (open_param.btn_next_mes == String.Empty))
		{
			Vector3 moveVector = new Vector3(0, 0, 0);
			message_obj.transform.localPosition = moveVector;
			message_obj.transform.localScale = message_size;
		}
		
		// Collapses the buttons and the new message so that OpenObject can grow them.
		CloseObject(0f);
		
		message_window.transform.localPosition = Vector3.zero;
		// A panel depth of 32767 draws this window above panels with lower depth.
		message_window.GetComponent<UIPanel>().depth = 32767;

		// Callbacks are replaced only when given, so a null in the parameters keeps any earlier
		// value.
		if (open_param.cb_close != null) {
			cb_close = open_param.cb_close;
		}
		
		if (open_param.cb_btn_left != null) {
			cb_btn_left = open_param.cb_btn_left;
			// UIButtonMessage sends the named method to this object, passing the tapped button,
			// which the OnTap handlers check.
			UIButtonMessage blistener = btn_left.GetComponent<UIButtonMessage>();
			blistener.target = this.gameObject;
			blistener.functionName = "OnTapLeft";
		}

		if (open_param.cb_btn_center != null) {
			cb_btn_center = open_param.cb_btn_center;
			UIButtonMessage blistener = btn_center.GetComponent<UIButtonMessage>();
			blistener.target = this.gameObject;
			blistener.functionName = "OnTapCenter";
		}

		if (open_param.cb_btn_right != null) {
			cb_btn_right = open_param.cb_btn_right;
			UIButtonMessage blistener = btn_right.GetComponent<UIButtonMessage>();
			blistener.target = this.gameObject;
			blistener.functionName = "OnTapRight";
		}

		if (open_param.cb_btn_next != null) {
			cb_btn_next = open_param.cb_btn_next;
			UIButtonMessage blistener = btn_next.GetComponent<UIButtonMessage>();
			blistener.target = this.gameObject;
			blistener.functionName = "OnTapNext";
		}
		
		GameObject obj = null;

		UILabel labelMessage = null;
		UISprite sprite = null;
		
		// A button with empty text is deactivated; otherwise its label gets the text.
		if (open_param.btn_center_mes != String.Empty) {
			obj = btn_center.transform.FindChild("Button/Label").gameObject;
			
			labelMessage = obj.GetComponent<UILabel>();
			labelMessage.text = open_param.btn_center_mes;
		}
		else {
			btn_center.SetActive(false);
		}

		if (open_param.btn_left_mes != String.Empty) {
			obj = btn_left.transform.FindChild("Button/Label").gameObject;
			labelMessage = obj.GetComponent<UILabel>();
			labelMessage.text = open_param.btn_left_mes;

			obj = btn_left.transform.FindChild("Button/Background").gameObject;
			
			// Japanese: 「いいえ」 ボタンのみスプライトを変更
			// English: Change sprite only for the "No" button
			sprite = obj.GetComponent<UISprite>();
			// The left button gets the cancel sprite and the right button the ok sprite, set on
			// the sprite itself and as the button's normal sprite.
			sprite.spriteName = "btn_cancel";
			UIButton btn = btn_left.GetComponent<UIButton>();
			btn.normalSprite = sprite.spriteName;
		}
		else {
			btn_left.SetActive(false);
		}

		if (open_param.btn_right_mes != String.Empty) {
			obj = btn_right.transform.FindChild("Button/Label").gameObject;
			labelMessage = obj.GetComponent<UILabel>();
			labelMessage.text = open_param.btn_right_mes;

			obj = btn_right.transform.FindChild("Button/Background").gameObject;
			
			// Japanese: 「はい」 ボタンのみスプライトを変更
			// English: Change sprite only for the "Yes" button
			sprite = obj.GetComponent<UISprite>();
			sprite.spriteName = "btn_ok";
			UIButton btn = btn_right.GetComponent<UIButton>();
			btn.normalSprite = sprite.spriteName;
		}
		else {
			btn_right.SetActive(false);
		}

		// A next text only keeps the next button active; the text is not written to any label.
		if (open_param.btn_next_mes != String.Empty) {
			// Blank
		}
		else {
			btn_next.SetActive(false);
		}

		// If the scene has a SceneObj with a BaseSceneManager, its UI camera is switched on.
		GameObject sceneObj = GameObject.Find("SceneObj");
		if (sceneObj != null) {
			BaseSceneManager sceneManager = sceneObj.GetComponent<BaseSceneManager>();
			if (sceneManager != null) {
				sceneManager.SwitchUICameraActivity(true);
			}			
		}

		// The close button shows only when isCloseButton is set. Its callback may still be null,
		// in which case taps on it do nothing.
		if (open_param.isCloseButton) {
			if (open_param.cb_btn_close != null) {
				cb_btn_close = open_param.cb_btn_close;
			}
			UIButtonMessage blistener = btn_close.GetComponent<UIButtonMessage>();
			blistener.target = this.gameObject;
			blistener.functionName = "OnTapClose";
			btn_close.SetActive(true);
		} else {
			btn_close.SetActive(false);
		}
		
		// Update starts the open animation on the next frame.
		step = STEP.OPEN_START;
	}
	
	/// <summary>
	/// True only in WAIT, so the window counts as open only after both open stages finish and
	/// before Close.
	/// </summary>
	public virtual bool IsOpened() {
		return step == STEP.WAIT;
	}
	
	/// <summary>
	/// Ignored unless the window is fully open, so Close during the open animation does nothing.
	/// </summary>
	public virtual void Close() {
		if (!IsOpened()) {
			return;
		}
		step = STEP.CLOSE_START;
	}

	private void ChangeButtonOn(GameObject obj) {
	}

	/// <summary>
	/// Each tap handler ignores messages from other objects and taps outside WAIT, then runs its
	/// callback. None of them closes the window; that is left to the callback.
	/// </summary>
	private void OnTapLeft(GameObject go) {
		if (btn_left != go) {
			return;
		}
		if (!IsOpened()) {
			return;
		}
		ChangeButtonOn(btn_left);
		if (cb_btn_left != null) {
			cb_btn_left();
		}
	}

	private void OnTapCenter(GameObject go) {
		if (btn_center != go) {
			return;
		}
		if (!IsOpened()) {
			return;
		}
		ChangeButtonOn(btn_center);
		if (cb_btn_center != null) {
			cb_btn_center();
		}
	}
	
	private void OnTapRight(GameObject go) {
		DebugUtils.Log("right");

		if (btn_right != go) {
			return;
		}
		if (!IsOpened()) {
			return;
		}
		ChangeButtonOn(btn_right);
		if (cb_btn_right != null) {
			cb_btn_right();
		}
	}

	private void OnTapNext(GameObject go) {
		if (btn_next != go) {
			return;
		}
		if (!IsOpened()) {
			return;
		}

		if (cb_btn_next != null) {
			cb_btn_next();
		}
	}

	private void OnTapClose(GameObject go)
	{
		if (btn_close != go) {
			return;
		}
		if (!IsOpened()) {
			return;
		}
		
		if (cb_btn_close != null) {
			cb_btn_close();
		}
	}

	/// <summary>
	/// Open Parameters.
	/// </summary>
	public class OpenParam
	{
		/// <summary>
		/// Message object to show; Open(OpenParam) takes it over as message_obj.
		/// </summary>
		public GameObject message_obj;
		public string btn_left_mes;
		public string btn_center_mes;
		public string btn_right_mes;
		public string btn_next_mes;

		public CallbackButton cb_btn_left;
		public CallbackButton cb_btn_center;
		public CallbackButton cb_btn_right;
		public CallbackButton cb_btn_next;
		
		public CallbackButton cb_close;
		public float window_size_x;
		public float window_size_y;

		public bool isCloseButton;
		public CallbackButton cb_btn_close;

		/// <summary>
		/// Sets the size to 720x300; texts and callbacks stay null until Init.
		/// </summary>
		public OpenParam()
		{
			window_size_x = WINDOW_DEFAULT_SIZE_X;
			window_size_y = WINDOW_DEFAULT_SIZE_Y;
		}

		/// <summary>
		/// Init overwrites every field, the size included.
		/// </summary>
		public void Init(GameObject message_obj, string btn_left_mes, string btn_center_mes, string btn_right_mes, string btn_next_mes,
					   CallbackButton cb_btn_left, CallbackButton cb_btn_center, CallbackButton cb_btn_right, CallbackButton cb_btn_next,
					   CallbackButton cb_close,
					   float window_size_x = WINDOW_DEFAULT_SIZE_X, float window_size_y = WINDOW_DEFAULT_SIZE_Y, bool isCloseButton = false, CallbackButton cb_btn_close = null)
		{
			this.message_obj = message_obj;
			this.btn_left_mes = btn_left_mes;
			this.btn_center_mes = btn_center_mes;
			this.btn_right_mes = btn_right_mes;
			this.btn_next_mes = btn_next_mes;

			this.cb_btn_left = cb_btn_left;
			this.cb_btn_center = cb_btn_center;
			this.cb_btn_right = cb_btn_right;
			this.cb_btn_next = cb_btn_next;

			this.cb_close = cb_close;
			this.window_size_x = window_size_x;
			this.window_size_y = window_size_y;

			this.isCloseButton = isCloseButton;
			this.cb_btn_close = cb_btn_close;
		}
	}
}
