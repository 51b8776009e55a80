/*
 * Shows a sequence of messages in a copy of the tutorial panel, with an optional navigator face,
 * tips image and background for each message. Awake clones the panel and caches its parts. Open or
 * OpenTips stores the message, face, tips and background arrays and sets the step to OPEN_START.
 * Update then runs a step machine: the background scales open, OnFinished sets is_open, the label
 * scales open, and the window waits. In WAIT, OnClickNext shows the next entry until the array
 * runs out and then calls Close. Timed steps then shrink the window, run cb_close and destroy the
 * copy and this component.
 */
using UnityEngine;

/// <summary>
/// 簡易ウィンドウクラス
/// </summary>
public class MenuWindow : MessageWindow
{

    #region define

    /// <summary>
    /// Seconds for each open and close tween and for the pauses between close steps.
    /// </summary>
    private const float move_timer = 0.1f;

    /// <summary>Step</summary>
    private enum STEP
    {
        /// <summary>
        /// Steps run in declaration order; INIT and WAIT are idle states, and OnClickSkipButton can
        /// jump to END from any step.
        /// </summary>
        INIT = 0,
        OPEN_START,
        OPEN_WINDOW,
        OPEN_OBJECT,
        WAIT,
        CLOSE_START,
        CLOSE_OBJECT,
        CLOSE_WINDOW,
        END,
    };

    #endregion

    #region instance

    /// <summary>Step</summary>
    STEP step;
	/// <summary>
	/// Set by OnFinished when the latest open tween ends; each open call clears it first.
	/// </summary>
	bool is_open;

    /// <summary>経過時間</summary>
    float timer;

    /// <summary>Closeコールバック</summary>
    CallbackButton cb_close;

    // 表示メッセージ列
    string[] mes_array;
    // Navi表示フェイス列
	char[] faceArray = null;
	
	// Tips列
	string[] tipsArray = null;
	
	// 背景表示列
	int[] backWindow = null;
	
    /// <summary>
    /// Index of the next message to show; Open sets it to 1 after displaying entry 0.
    /// </summary>
    int mes_cnt;

    // 次へボタンのコールバック
    CallbackButton cb_btn_next;


    #endregion

	// メッセージのオブジェクト
	GameObject message_object = null;
	/// <summary>
	/// Latest open tween, compared in OnFinished so that only this tween sets is_open.
	/// </summary>
	UITweener open_tween = null;
	/// <summary>
	/// The label's original scale, restored when the label tweens open.
	/// </summary>
	Vector3 message_size;
	
    /*
     * アニメーション
     */
	Vector3  backSpSize = Vector3.zero;
	public GameObject skipButton{get; private set;}
	public GameObject copyWindow{get; private set;}
	
	GameObject naviAnchor = null;
	UISprite naviFace = null;
	UITexture tips_board = null;

	/// <summary>
	/// NGUI calls this by name through callWhenFinished, which OpenWindow and OpenObject set.
	/// </summary>
	void OnFinished(UITweener tween)
	{
		if(tween == open_tween)
		{
			is_open = true;
			DebugUtils.Log("finish");
		}
	}

    /*
     * プロパティ
     */ 
    public int MessageCount
    {
        get { return mes_cnt; }
    }


    // 初回.
    public override void Awake()
    {
        frame_type = WindowFrame.FrameType.TUTORIAL;

        // チュートリアルに用意してあるメッセージウィンドウを流用.
        MenuTutorialManager pMenuTutorialMng = MenuTutorialManager.instance;
        GameObject pTutoObj = null;
        // Looks for the panel on the tutorial manager first, then on the menu scene manager.
        if (pMenuTutorialMng != null) {
            pTutoObj = pMenuTutorialMng.tutorialPanel;
        } else {
            Debug.Log("pMenuTutorialMng is null.");
            var pMenuSceneMng = MenuSceneManager.instance;
            if (pMenuSceneMng == null) {
                Debug.Log("pMenuSceneMng is null.");
            } else {
                pTutoObj = pMenuSceneMng.tutorialPanel;
            }
        }
        if (pTutoObj == null) {
            Debug.Log("tutoObj is null.");
            // Without a panel to copy, every cached reference stays unset.
            return;
        }

		// The copy keeps the source's parent, local position and scale, so it covers the same
		// spot.
		GameObject copyTutPanel = Object.Instantiate(pTutoObj) as GameObject;
		copyTutPanel.transform.parent = pTutoObj.transform.parent;
		copyTutPanel.transform.localPosition = pTutoObj.transform.localPosition;
		copyTutPanel.transform.localScale = pTutoObj.transform.localScale;
		copyTutPanel.SetActive(true); // メッセージオブジェクトのActive状態を元にする
		
		skipButton =  copyTutPanel.transform.FindChild("Button_Skip").gameObject; // スキップボタンを命名
		// The skip button routes to OnClickSkipButton on this component.
		UIButtonMessage skipMessage = skipButton.AddComponent<UIButtonMessage>(); // スキップの設定を追加
		skipMessage.target = this.gameObject;
		skipMessage.functionName = "OnClickSkipButton"; 
		
		naviAnchor = copyTutPanel.transform.FindChild("Anchor_BottomRight").gameObject;
		message_window = copyTutPanel.transform.FindChild("MessageWindow").gameObject;
		back_board = copyTutPanel.transform.FindChild("Anchor_Center/BG_Black").gameObject; // 背景用の画像
		// Doubles the w and z values of drawingDimensions; OpenWindow and CloseWindow size the
		// background from these values.
		backSpSize.x = back_board.GetComponent<UISprite>().drawingDimensions.w * 2.0f;
		backSpSize.y = back_board.GetComponent<UISprite>().drawingDimensions.z * 2.0f;
		naviAnchor = copyTutPanel.transform.FindChild("Anchor_BottomRight").gameObject;
		naviFace = naviAnchor.transform.FindChild("NaviChara/Face").GetComponent<UISprite>();
		tips_board = copyTutPanel.transform.FindChild("Anchor_TopLeft/Tutorial_Image").GetComponent<UITexture>();
		// Found under the inner MessageWindow child before message_window is reassigned to the
		// clone's root below.
		message_object = message_window.transform.FindChild("Label_Message").gameObject;
		// 生成した元を保存
		message_window = copyTutPanel;
		
		// After the reassignment message_window is the whole clone, so destroying it at END
		// removes the entire copied panel.
		copyWindow = message_window;
		// The background serves as the next button; once Open registers the handler, taps anywhere
		// on it reach OnClickNext.
		btn_next = back_board; // 親
		
		BoxCollider col = btn_next.GetComponent<BoxCollider>();
		if(col == null){
			col = btn_next.AddComponent<BoxCollider>();
			// The unit-sized collider is only a starting size; autoResizeBoxCollider below has
			// NGUI fit it to the sprite.
			col.size = Vector3.one;
		}	
		
		UISprite spr = (UISprite)back_board.GetComponent("UISprite");
		spr.autoResizeBoxCollider = true;
		
		message_size = message_object.transform.localScale;
		// Collapses the background at once so the window starts hidden.
		CloseWindow(0);
		step = STEP.INIT;
    }

    public override void Update()
    {

        // INIT and WAIT zero the timer every frame, so it only accumulates during transition
        // steps.
        timer = timer + Time.deltaTime;

        switch (step)
        {
            case STEP.INIT:

                timer = 0;
                break;

            case STEP.OPEN_START:

                timer = 0;
                OpenWindow(move_timer);
                step = STEP.OPEN_WINDOW;
                break;

            case STEP.OPEN_WINDOW:
				// Moves on only after OnFinished reports that the background tween is done.
				if(is_open)
				{
	                OpenObject(move_timer);
	                timer = 0;
	                step = STEP.OPEN_OBJECT;
				}
                break;

            case STEP.OPEN_OBJECT:
				// OpenObject cleared is_open, so this waits for the label tween.
				if(is_open)
				{
					// 背景の表示設定
				
					if(backWindow != null)
					{
						// Only backWindow[0] is applied here; OnClickNext applies later indexes. A
						// value of 0 hides the background sprite, and any other value shows it.
						if(backWindow.Length > 0)
						{
							if(backWindow[0] == 0)
							{
								back_board.GetComponent<UISprite>().enabled = false;
							}
							else
							{
								back_board.GetComponent<UISprite>().enabled = true;
							}
						}
					}
	                // タッチ判定情報を生成.
	                BoxCollider pCol = btn_next.GetComponent<BoxCollider>();
	                // Only the z depth changes; x and y stay as the sprite's auto-resize set them.
	                pCol.size = new Vector3(pCol.size.x, pCol.size.y, 5.0f);
	                timer = 0;
	                step = STEP.WAIT;
				}
                break;

            case STEP.WAIT:
                timer = 0;
                break;

            /*
                * クローズ
                */
            case STEP.CLOSE_START:

                // タッチされた演出が入るので.
                if (timer > 0.2f * Time.timeScale)
                {
                    // Thresholds are multiplied by timeScale while timer grows by scaled
                    // deltaTime, so the waits stay constant in real time. At timeScale 0.5 the 0.2
                    // threshold becomes 0.1, which is reached after 0.2 real seconds.
                    CloseObject(move_timer);
                    timer = 0;
                    step = STEP.CLOSE_OBJECT;
                }
                break;

            case STEP.CLOSE_OBJECT:

                if (timer > move_timer * Time.timeScale)
                {
                    CloseWindow(move_timer);
                    timer = 0;
                    step = STEP.CLOSE_WINDOW;
                }
                break;

            case STEP.CLOSE_WINDOW:
                if (timer > move_timer * Time.timeScale)
                {
                    // Sets the collapsed size directly once the tween time has passed.
                    CloseWindow(0);
                    timer = 0;
                    step = STEP.END;
                }
                break;

            // 終了
            case STEP.END:
                // cb_close runs before the component is destroyed.
                if (cb_close != null) { cb_close(); }
				
				Animation anim = naviAnchor.transform.FindChild("NaviChara").GetComponent<Animation> ();
				// If the navigator is not already on its close clip, the clip plays and both
				// destroys are delayed by its length; otherwise both are destroyed at once.
				if(anim.clip != anim.GetClip("TutorialChara_Close"))
				{
					anim.clip = anim.GetClip("TutorialChara_Close");
					anim.Play();
					Destroy(message_window, anim.clip.length);
					Destroy(this, anim.clip.length);
				}
				else
				{
                	Destroy(message_window);
	                message_window = null;
	                Destroy(this);
				}

                if (timer > 1 * Time.timeScale)
                {
                    timer = 0;
                }
                break;

        }
    }

    /// <summary>
    /// ポップアップ部分が開く
    /// </summary>
    void OpenWindow(float move_time)
    {
        // Starts from zero height and a y scale of 0, then tweens the scale to one; width and
        // height are set to full right after the tween starts, so the scale tween alone opens the
        // window.
        back_board.transform.localPosition = new Vector3(0, 0, 0);
        UISprite s = back_board.GetComponent<UISprite>();
        s.width = (int)backSpSize.x;
        s.height = 0;
        back_board.transform.localScale = new Vector3(1, 0, 1);
        open_tween = TweenScale.Begin(back_board, move_time, new Vector3(1, 1, 1));

        UIWidget w = back_board.GetComponent<UIWidget>();
	        	
		// 背景縦幅を指定して調整する
		w.width = (int)backSpSize.x;
		w.height = (int)backSpSize.y;
	        	
        // Cleared after TweenScale.Begin, so OnFinished from this tween is what sets it.
        is_open = false;
		open_tween.eventReceiver = gameObject;
		open_tween.callWhenFinished = "OnFinished";
    }

    /// <summary>
    /// ポップアップ部分が閉じる
    /// </summary>
    void CloseWindow(float move_time)
    {

        // ポップアップビューを閉じる
        UISprite spr = back_board.GetComponent<UISprite>();
        // A zero or negative time collapses the window at once without a tween; Awake and the
        // final close step use this.
        if (move_time <= 0)
        {
            spr.width = (int)backSpSize.x;
            spr.height = 0;
            return;
        }

        back_board.transform.localPosition = new Vector3(0, 0, 0);
        spr.width = (int)backSpSize.x;
        spr.height = (int)backSpSize.y;
        UIWidget w = back_board.GetComponent<UIWidget>();
        // Width tweens to its current value, so only the height visibly shrinks to zero.
        TweenWidth.Begin(w, move_time, (int)backSpSize.x);
        TweenHeight.Begin(w, move_time, 0);
    }


    /// <summary>OK,0ボタンとメッセージの表示</summary>
    void OpenObject(float move_time)
    {

        Vector3 scale = btn_next.transform.localScale; 
        scale.y = 0; // メッセージボタンは横に大きく伸びてくる
        // The label starts flattened on y and tweens back to message_size.
        message_object.transform.localScale = new Vector3(message_size.x, 0.0f, message_size.z);

        open_tween = TweenScale.Begin(message_object, move_time, message_size);

        is_open = false;
		open_tween.eventReceiver = gameObject;
		open_tween.callWhenFinished = "OnFinished";
    }


    /// <summary>OK,0ボタンとメッセージの終了</summary>
    void CloseObject(float move_time)
    {

        // Open calls this with 0 to hide the label before the open sequence.
        if (move_time <= 0)
        {
            message_object.transform.localScale = new Vector3(message_size.x, 0.0f, message_size.z);
            return;
        }

        // The background and the label flatten on y together.
        TweenScale.Begin(btn_next, move_time, new Vector3(1, 0.0f, 1));
        TweenScale.Begin(message_object, move_time, new Vector3(message_size.x, 0.0f, message_size.z));
    }	

	// TipsのTexture分入れた方を作る
	public void OpenTips(string[] disp_message, CallbackButton cb_btn_next, CallbackButton cb_close, float window_size_x, float window_size_y, char[] charaFaceIndex = null, string[] tipsTextureName = null, int[] backWindow = null){
		// Tips names are stored only when given; the board stays hidden until OnClickNext loads a
		// texture for the current index.
		if(tipsTextureName != null) {
			this.tipsArray = tipsTextureName;
			tips_board.gameObject.SetActive(false);// Texture入れるとアクティブになるため、先にスタートではOff
		}
		Open(disp_message, cb_btn_next, cb_close, window_size_x, window_size_y, charaFaceIndex, backWindow);
	}

    /// <summary>
    /// disp_message needs at least one entry, which is shown at once; the face and background
    /// arrays are indexed in parallel with it.
    /// </summary>
    public void Open(string[] disp_message, CallbackButton cb_btn_next, CallbackButton cb_close, float window_size_x, float window_size_y, char[] charaFaceIndex = null, int[] backWindow = null)
    {

        // 次へボタンのコールバックを設定.
        this.cb_btn_next = cb_btn_next;
        this.cb_close = cb_close;
		this.backWindow = backWindow;
		
		// Hidden first, so the activeSelf check below starts the open clip whenever a face is set.
		naviAnchor.SetActive(false);
		
		if(charaFaceIndex != null){
			faceArray = charaFaceIndex;
			// A space means no face; otherwise the sprite named "navi_" plus that character is
			// shown.
			if(charaFaceIndex[0] != ' ') {
				if(!naviAnchor.activeSelf) {
					naviAnchor.SetActive(true);
					Animation anim = naviAnchor.transform.FindChild("NaviChara").GetComponent<Animation> ();
	        		anim.clip = anim.GetClip("TutorialChara_Open");
		        	anim.Play();
				}
				naviFace.spriteName = "navi_" + charaFaceIndex[0];
			}
		}
        mes_array = disp_message;
        mes_cnt = 1;

        // 表示メッセージをセット.
        UILabel label = message_object.GetComponent<UILabel>();
        label.fontSize = 32; 
        label.text = disp_message[0];
        
        // 改行の数でメッセージの行数調整
        string[] splitMes = label.text.Split(new string[]{"\n"}, System.StringSplitOptions.RemoveEmptyEntries);
        // Pads the label to at least three lines: text with two non-empty lines gets one extra
        // newline. Blank lines are dropped by the split and do not count.
        for(int i = splitMes.Length; i < 3; i++)
        {
        	label.text = label.text + "\n";
        }

        OpenParameter param = new OpenParameter();
        // btn_next_mes is the literal "next" here, so the branch below that hides btn_next is not
        // taken.
        param.Init(message_object, "", "", "", "next", null, null, null, cb_btn_next, cb_close, window_size_x, window_size_y);

        // Outside INIT only the label, face and callbacks change; the open sequence and handler
        // setup run only from INIT.
        if (step != STEP.INIT)
        {
            return;
        }

        // メッセージ格納オブジェクトを更新.
        message_object = param.message_obj;
        message_size = message_object.transform.localScale;
        // 親子関係が存在しない場合
        if(message_object.transform.parent == null)
        {
        	Vector3 pos = message_object.transform.localPosition;
        	message_object.transform.parent = message_window.transform;
        	message_object.transform.localPosition = pos;
        	message_object.transform.localScale = message_size;
        }

        CloseObject(0);
        message_window.transform.localPosition = Vector3.zero;
        // This large depth puts the copied panel above panels with lower depth.
        message_window.GetComponent<UIPanel>().depth = 32767;

        // コールバックを設定.
        if (param.cb_close != null) { this.cb_close = param.cb_close; }
        if (param.cb_btn_next != null)
        {
            this.cb_btn_next = param.cb_btn_next;
            var button_message = btn_next.GetComponent<UIButtonMessage>();
            if (button_message == null)
            {
                button_message = btn_next.AddComponent<UIButtonMessage>();
            }
            button_message.target = gameObject;
            // Next taps route to OnClickNext by name.
            button_message.functionName = "OnClickNext";
        }

        // ボタン文章が存在するならテキストを設定.
        if (param.btn_next_mes != string.Empty)
        {
        }
        else
        {
            // ボタンが存在しない
            btn_next.SetActive(false);
        }

        // Update starts the open tweens on its next run.
        step = STEP.OPEN_START;
    }

    void OnClickNext()
    {
        // Ignored unless WAIT, so taps during tweens or while closing do nothing.
        if (!IsOpened()) { return; }
        // cb_btn_next runs before the text advances, including on the tap that closes. With three
        // messages, Open shows entry 0 and sets mes_cnt to 1; two taps show entries 1 and 2,
        // leaving 3; the third tap calls Close.
        UILabel label = message_object.GetComponent<UILabel>();
        // コールバック
        if (cb_btn_next != null) { cb_btn_next(); }
        // 次のメッセージ表示.
        if (mes_cnt < mes_array.Length)
        {
            // メッセージ.
            label.text = mes_array[mes_cnt];
           
            // A face is shown only for a non-space entry inside faceArray; otherwise the close
            // clip plays, even if the navigator is already hidden.
            if (faceArray != null && mes_cnt < faceArray.Length && faceArray[mes_cnt] != ' '){
				if(!naviAnchor.activeSelf) {
					naviAnchor.SetActive(true);
					Animation anim = naviAnchor.transform.FindChild("NaviChara").GetComponent<Animation> ();
	        		anim.clip = anim.GetClip("TutorialChara_Open");
		        	anim.Play();
				}
				naviFace.spriteName = "navi_" + faceArray[mes_cnt];
            }else{
				// 表情の指定がなければ、消す
				Animation anim = naviAnchor.transform.FindChild("NaviChara").GetComponent<Animation> ();
        		anim.clip = anim.GetClip("TutorialChara_Close");
	        	anim.Play();
			}
			
			if (tipsArray != null && mes_cnt < tipsArray.Length){
				// ここでTipsを変更するプログラム
				Texture2D tipsTexture = ResourceLoader.Load<Texture2D>("Textures/Tutorial/tutorial_" + tipsArray[mes_cnt], ResourceLoader.LoadType.BundleAndLocal);
				if(tipsTexture != null) {
					tips_board.gameObject.SetActive(true);
					tips_board.mainTexture = tipsTexture;
				} else {
					tips_board.gameObject.SetActive(false);
				}
			}
			
			// Same rule as in OPEN_OBJECT: 0 hides the background sprite and other values show it;
			// past the end of the array the last setting stays.
			if(backWindow != null && mes_cnt < backWindow.Length)
			{
				if(backWindow[mes_cnt] == 0)
				{
					back_board.GetComponent<UISprite>().enabled = false;
				}
				else
				{
					back_board.GetComponent<UISprite>().enabled = true;
				}
			}
			
            // 改行の数でメッセージの行数調整
	        string[] splitMes = label.text.Split(new string[]{"\n"}, System.StringSplitOptions.RemoveEmptyEntries);
	        for(int i = splitMes.Length; i < 3; i++)
	        {
	        	label.text = label.text + "\n";
	        }
            // Incremented only after the entry is fully applied.
            mes_cnt++;

        } else {
            // Close acts only in WAIT, which holds here because of the check above.
            Close();
        }
    }

	public void SetEnableButton(bool flag){
		// btn_next is the background object, so this also shows or hides the background.
		btn_next.SetActive(flag);
	}
	
    void OnTapNext(GameObject go)
    {
        // Reacts only to the next button and only calls the callback; it does not advance
        // messages.
        if (btn_next != go) { return; }
        if (!IsOpened()) { return; }
        if (cb_btn_next != null) { cb_btn_next(); }
    }

    public override bool IsOpened()
    {
        // Only WAIT counts as open, so clicks and Close are refused during the open and close
        // tweens.
        return (step == STEP.WAIT);
    }

    public override void Close()
    {
        if (!IsOpened()) { return; }
        step = STEP.CLOSE_START;
    }
    
     
    public void OnClickSkipButton()
    {
        // Jumps straight to END and skips the close tweens; END runs cb_close and destroys the
        // window.
        step = STEP.END;
    }

    /// <summary>
    /// パラメータ類
    /// </summary>
    public class OpenParameter
    {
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

        public OpenParameter()
        {
            // Defaults to 720 by 720; Init overwrites both.
            window_size_x = 720;
            window_size_y = 720;
        }

        /// <summary>
        /// Copies every argument as given; Open reads message_obj, btn_next_mes, cb_btn_next and
        /// cb_close.
        /// </summary>
        public void Init(GameObject message_obj, string btn_left_mes, string btn_center_mes, string btn_right_mes, string btn_next_mes, CallbackButton cb_btn_left, CallbackButton cb_btn_center, CallbackButton cb_btn_right, CallbackButton cb_btn_next, CallbackButton cb_close, float window_size_x, float window_size_y)
        {
            this.message_obj = message_obj;
            // ボタンテキスト
            this.btn_left_mes = btn_left_mes;
            this.btn_center_mes = btn_center_mes;
            this.btn_right_mes = btn_right_mes;
            this.btn_next_mes = btn_next_mes;
            // コールバック.
            this.cb_btn_left = cb_btn_left;
            this.cb_btn_center = cb_btn_center;
            this.cb_btn_right = cb_btn_right;
            this.cb_btn_next = cb_btn_next;
            this.cb_close = cb_close;
            // ウィンドウサイズ.
            this.window_size_x = window_size_x;
            this.window_size_y = window_size_y;
        }
    }

    /// <summary>
    /// Signature shared by the next and close callbacks and the OpenParameter button callbacks.
    /// </summary>
    public delegate void CallbackButton();

}
