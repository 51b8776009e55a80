/*
 * Keeps up to MAX_LOG_COUNT action logs and up to MAX_LOG_COUNT chat logs in two lists, and each
 * entry owns one instantiated UI row. The rows are shown in a scrolling NGUI table that can be
 * filtered to chat only, action only or both, in a normal or a wide window. AddLog stamps every
 * entry with a rising uniqueID and trims the oldest row. It may then renumber entries, rebuild
 * showLogList newest first, lay the rows out and try to keep the scroll offset. Tapping a row
 * toggles wide view, and OnClickChangeLogButton cycles the filter. Awake must run before any log
 * is added, since it finds the panels and loads the row prefab.
 */
using UnityEngine;
using System.Collections.Generic;
using GvG;

public class ChatAndActionLogController : MonoBehaviour {

	/// <summary>
	/// This is the cap for each list, since AddLog destroys the oldest row once a list grows past
	/// it. It also caps the total number of rows in the Both view.
	/// </summary>
	public const int MAX_LOG_COUNT = 50;

	public static ChatAndActionLogController instance
	{
		get;
		private set;
	}

	private List<Log>	actionLogList = new List<Log>();
	private List<Log>	chatLogList = new List<Log>();
	/// <summary>
	/// Rows currently shown, newest first. UpdateShowLogs rebuilds this list, and RepositionMenu
	/// and ResizeLogWindow read it.
	/// </summary>
	private List<Log>	showLogList = new List<Log>();

	private ShowLogType			showLogType;

	private GuildBattleChatWindow		chatWindow;

	private GameObject					logScrollPanel;
	private GameObject					logPrefab;

	private UITable						logTable;
	private UIScrollView				logScrollView;

	private bool						isWideLogView;

	private float						logScrollChangeValue;
	/// <summary>
	/// logScrollKeepPosition holds the scroll panel's y after the last resize. logScrollChangeValue
	/// holds the last non-zero value of it. ChangeShowLog and AddLog use both to restore the scroll
	/// offset.
	/// </summary>
	private float						logScrollKeepPosition;
	private float						logScrollMax;

	/// <summary>
	/// Source of uniqueID values. It only grows, so a larger id means a later place in the combined
	/// order.
	/// </summary>
	private long						logUniqueCount = 0;

	/// <summary>
	/// Set when an awake-skill-init action log arrives. While it is set, SortUniqueID reorders
	/// action logs and renumbers both lists.
	/// </summary>
	private bool						isAwakeSkillInit = false;

	private UIWidget					logRootObject;
	private UIWidget					connectWidget;

	private bool						isUpdatePosition; //フレーム後のポジション更新フラグ

	private enum ShowLogType
	{
		Chat = 0,
		Action = 1,
		Both = 2
	}

	private class Log
	{
		public GvG.LogData data;
		public GameObject item;
		public float height;

		public UIWidget itemWidget;
		public BoxCollider collider;
		public UIWidget scaler;
		public UISprite logTypeColorSprite;
		public UISprite lineSprite;
		public UILabel nameLabel;
		public UILabel dateLabel;
		public UILabel messageLabel;

		public UIWidget[] uiWidget;

		public Log(GvG.LogData data, GameObject item)
		{
			this.data = data;
			this.item = item;

			this.itemWidget = this.item.GetComponent<UIWidget>();
			this.collider = this.item.GetComponent<BoxCollider>();
			// The child names must match the row prefab. If a child is missing, Find returns null
			// and GetComponent throws.
			this.scaler = this.item.transform.Find("Scaler").GetComponent<UIWidget>();
			this.lineSprite = this.item.transform.Find("LineSprite").GetComponent<UISprite>();
			this.logTypeColorSprite = this.item.transform.Find("LogTypeColorSprite").GetComponent<UISprite>();
			this.nameLabel = this.item.transform.Find("NameLabel").GetComponent<UILabel>();
			this.dateLabel = this.item.transform.Find("DateLabel").GetComponent<UILabel>();
			this.messageLabel = this.item.transform.Find("MessageLabel").GetComponent<UILabel>();

			// ResizeLogWindow fills this the first time the row is laid out.
			this.uiWidget = null;
		}
	}

	void Awake()
	{
		ChatAndActionLogController.instance = this;

		this.logRootObject = GameObject.Find(UIManager.UIFRAME_PATH + "LogsPanel/Anchor Bottom Right/Logs").GetComponent<UIWidget>();

		this.logScrollPanel = this.logRootObject.transform.FindChild("LogsView/ScrollPanel").gameObject;
		this.logPrefab = ResourceLoader.Load<GameObject>("Prefabs/GuildBattle/UI/LogGridViewItem");
		this.logTable = this.logScrollPanel.transform.Find("Grid").GetComponent<UITable>();
		this.logScrollView = this.logScrollPanel.GetComponent<UIScrollView>();

		this.chatWindow = GameObject.Find(UIManager.UIFRAME_PATH + "LogsPanel").GetComponent<GuildBattleChatWindow>();

		this.showLogType = ShowLogType.Both;
	}

	// Use this for initialization
	void Start()
	{
		this.UpdateShowLogs();
		this.UpdateLogView();
	}

	public void SetConnectWindow(UIWidget target)
	{
		this.connectWidget = target;
		UIWidget widget = this.logRootObject;
		// Moves the widget to the target's world x and shifts it right by half of each width plus
		// a 7.5 gap. It reads that offset in local space, restores the old position, and then
		// tweens by the offset over 0.1 s. For example, widths 200 and 300 give an offset of 257.5
		// from the target's centre.
		Vector3 keepPosition = widget.transform.localPosition;

		widget.transform.position = new Vector3(target.transform.position.x, widget.transform.position.y, widget.transform.position.z);
		widget.transform.localPosition += new Vector3(target.width/2 + widget.width/2 + 7.5f, 0.0f, 0.0f);

		float resultAddPos = widget.transform.localPosition.x - keepPosition.x;
		widget.transform.localPosition = keepPosition;

		TweenPosition.Begin(widget.gameObject, 0.1f, widget.transform.localPosition + new Vector3(resultAddPos, 0.0f, 0.0f));
	}

	public void DisConnectWindow(UIWidget target)
	{
		// Only the currently connected window can disconnect; any other caller is ignored.
		if (this.connectWidget != target)
		{
			return;
		}
		this.connectWidget = null;

		// In wide view the window stays where it is, because ResizeLogWindow has already placed
		// it.
		if (this.isWideLogView)
		{
			return;
		}

		UIWidget widget = this.logRootObject;
		float resultAddPos = this.chatWindow.StartPosition.x - widget.transform.localPosition.x;

		TweenPosition.Begin(widget.gameObject, 0.1f, widget.transform.localPosition + new Vector3(resultAddPos, 0.0f, 0.0f));
	}

	private void SortUniqueID()
	{
		// Runs only while the awake-skill-init flag is set. Once the two lists together hold more
		// than 5 entries the flag is cleared, but this call still finishes.
		if (!this.isAwakeSkillInit)
		{
			return;
		}

		if (this.actionLogList.Count + this.chatLogList.Count > 5)	//userlogInfoが帰ってくるぶん5
		{
			this.isAwakeSkillInit = false;
		}

		int awakeSkillInitIndex = 0;
		long lastUniqueTime = 0;
		// Finds the first awake-skill-init action log. If there is none, index 0 and time 0 are
		// used, and since DateTime ticks are never below 0, nothing is swapped.
		for (int i = 0; i < this.actionLogList.Count; i++)
		{
			if ((this.actionLogList[i].data as ActionLogData).isAwakeSkillInit)
			{
				awakeSkillInitIndex = i;
				lastUniqueTime = this.actionLogList[i].data.dateTime.Ticks;
				break;
			}
		}
		// Each entry whose ticks are earlier than the init entry's time swaps places with the
		// entry at the tracked init index, and the tracked index then moves to that slot.
		for (int i = 0; i < this.actionLogList.Count; i++)
		{
			if (this.actionLogList[i].data.dateTime.Ticks < lastUniqueTime)
			{
				Log keepLog = this.actionLogList[i];
				this.actionLogList[i] = this.actionLogList[awakeSkillInitIndex];
				this.actionLogList[awakeSkillInitIndex] = keepLog;
				awakeSkillInitIndex = i;
			}
		}

		// With no chat logs, the uniqueIDs are left as AddLog stamped them.
		if (this.chatLogList.Count == 0)
		{
			return;
		}

		int actionIndex = 0;
		int chatIndex = 0;

		// Merges both lists by dateTime ticks and gives fresh, increasing ids from logUniqueCount.
		// On equal ticks the chat entry is numbered first. For example, actions at 10:00 and 10:02
		// and a chat at 10:01 get ids n, n+2 and n+1.
		while(actionIndex < this.actionLogList.Count || chatIndex < this.chatLogList.Count)
		{
			if (this.actionLogList.Count > actionIndex && this.chatLogList.Count <= chatIndex)
			{
				this.actionLogList[actionIndex].data.uniqueID = this.logUniqueCount++;
				actionIndex++;
			}
			else if (this.actionLogList.Count <= actionIndex && this.chatLogList.Count > chatIndex)
			{
				this.chatLogList[chatIndex].data.uniqueID = this.logUniqueCount++;
				chatIndex++;
			}
			else if (this.actionLogList[actionIndex].data.dateTime.Ticks < this.chatLogList[chatIndex].data.dateTime.Ticks)
			{
				this.actionLogList[actionIndex].data.uniqueID = this.logUniqueCount++;
				actionIndex++;
			}
			else
			{
				this.chatLogList[chatIndex].data.uniqueID = this.logUniqueCount++;
				chatIndex++;
			}
		}
	}

	private void UpdateShowLogs()
	{
		this.showLogList.Clear();

		switch (this.showLogType)
		{
		case ShowLogType.Action:
			{
				// The action-only view shows action rows newest first and hides every chat row.
				for (int i = this.actionLogList.Count-1; i >= 0; i--)
				{
					this.actionLogList[i].item.SetActive(true);
					this.showLogList.Add(this.actionLogList[i]);
				}

				for (int i = 0; i < this.chatLogList.Count; i++)
				{
					this.chatLogList[i].item.SetActive(false);
				}
			}
			break;

		case ShowLogType.Chat:
			{
				for (int i = 0; i < this.actionLogList.Count; i++)
				{
					this.actionLogList[i].item.SetActive(false);
				}

				for (int i = this.chatLogList.Count-1; i >= 0; i--)
				{
					this.chatLogList[i].item.SetActive(true);
					this.showLogList.Add(this.chatLogList[i]);
				}
			}
			break;

		case ShowLogType.Both:
			{
				int actionIndex = this.actionLogList.Count-1;
				int chatIndex = this.chatLogList.Count-1;

				// Walks back from the newest end of each list and always takes the larger
				// uniqueID, so showLogList comes out newest first. It stops after MAX_LOG_COUNT
				// rows or when both lists run out.
				for (int i = 0; i < MAX_LOG_COUNT; i++)
				{
					if (actionIndex < 0 && chatIndex < 0)
					{
						break;
					}
					else if (actionIndex < 0 && chatIndex >= 0)
					{
						this.chatLogList[chatIndex].item.SetActive(true);
						this.showLogList.Add(this.chatLogList[chatIndex]);
						chatIndex--;
					}
					else if (chatIndex < 0 && actionIndex >= 0)
					{
						this.actionLogList[actionIndex].item.SetActive(true);
						this.showLogList.Add(this.actionLogList[actionIndex]);
						actionIndex--;
					}
					else if (((ActionLogData)this.actionLogList[actionIndex].data).uniqueID < ((ChatLogData)this.chatLogList[chatIndex].data).uniqueID)
					{
						this.chatLogList[chatIndex].item.SetActive(true);
						this.showLogList.Add(this.chatLogList[chatIndex]);
						chatIndex--;
					}
					else
					{
						this.actionLogList[actionIndex].item.SetActive(true);
						this.showLogList.Add(this.actionLogList[actionIndex]);
						actionIndex--;
					}
				}

				// Rows beyond the cap are hidden.
				for (int i = actionIndex; i >= 0; i--)
				{
					this.actionLogList[i].item.SetActive(false);
				}

				for (int i = chatIndex; i >= 0; i--)
				{
					this.chatLogList[i].item.SetActive(false);
				}
			}
			break;
		}
	}

	private void ChangeShowLog()
	{
		this.UpdateShowLogs();
		this.UpdateLogView();

		// Reapplies the last saved non-zero offset only when the relayout above recorded the panel
		// at y 0.
		if (this.logScrollKeepPosition == 0.0f)
		{
			this.logScrollView.MoveRelative(new Vector3(0.0f, this.logScrollChangeValue, 0.0f));
		}
	}

	public void AddActionLog(ActionLogData log)
	{
		this.AddLog(log);
	}

	public void AddChatLog(ChatLogData log)
	{
		this.AddLog(log);
	}
	
	private Log AddLog(LogData logData)
	{
		// This is an exact type test, so anything that is not exactly ActionLogData goes down the
		// chat branch.
		var logType = logData.GetType();
		List<Log> usetype;

		if (logType == typeof(ActionLogData))
		{
			(logData as ActionLogData).uniqueID = this.logUniqueCount++;
			usetype = this.actionLogList;
			if ((logData as ActionLogData).isAwakeSkillInit)
			{
				this.isAwakeSkillInit = true;
			}
		}
		else
		{
			(logData as ChatLogData).uniqueID = this.logUniqueCount++;
			usetype = this.chatLogList;
		}

		Log log = new Log(logData, CreateLogItem(logData));
		usetype.Add(log);
		// Keeps each list at no more than MAX_LOG_COUNT entries. For example, the 51st action log
		// destroys and removes the row at index 0.
		if (usetype.Count > MAX_LOG_COUNT )
		{
			Destroy(usetype[0].item);
			usetype.RemoveAt(0);
		}
		
		this.SortUniqueID();

		// The panel's y before relayout. It is compared below with the saved keep position to see
		// whether the view had moved more than 3 units.
		float oldLogScrollPositionY = this.logScrollPanel.transform.localPosition.y;

		this.UpdateShowLogs();
		this.UpdateLogView();
		this.logScrollView.SetDragAmount(0.0f, 0.0f, false);

		float logScollMax = 0.0f;
		for (int i = 0; i < this.showLogList.Count; i++)
		{
			logScollMax += this.showLogList[i].height;
		}

		// The scroll offset is kept only if the panel had moved more than 3 units and the rows are
		// taller than the view. Otherwise both saved offsets are reset to 0.
		bool isLogScrollPanel = false;

		float logScrollKeepPositionChange = oldLogScrollPositionY - logScrollKeepPosition;
		if (logScrollKeepPositionChange > 3.0f)
		{
			if (this.logScrollView.panel.GetViewSize().y < logScollMax)
			{
				isLogScrollPanel = true;
			}
		}
		if (isLogScrollPanel)
		{
			if (this.showLogType == ShowLogType.Both ||
				(logType == typeof(ActionLogData) && this.showLogType == ShowLogType.Action) ||
				(logType == typeof(ChatLogData) && this.showLogType == ShowLogType.Chat))
			{
				float logScrollPanelHeight = logScrollPanel.GetComponent<UIPanel>().GetViewSize().y;
				// When the new log's type is in the current view, the offset grows by the height
				// of the newest shown row, capped at total row height minus view height. For
				// example, rows totalling 500 in a 300-high view cap the offset at 200.
				logScrollKeepPositionChange = oldLogScrollPositionY + this.showLogList[0].height - this.logScrollKeepPosition;
				if (logScrollKeepPositionChange > logScollMax - logScrollPanelHeight)
				{
					logScrollKeepPositionChange = logScollMax - logScrollPanelHeight;
				}
			}
			else
			{
				// When the new log is filtered out, the previous offset is reapplied unchanged.
				logScrollKeepPositionChange = oldLogScrollPositionY - logScrollKeepPosition;
			}
			
			this.logScrollView.MoveRelative(new Vector3(0.0f, logScrollKeepPositionChange, 0.0f));
		}
		else
		{
			this.logScrollKeepPosition = 0.0f;
			this.logScrollChangeValue = 0.0f;
		}
	
		return log;
	}

	public void AddChatLogs(int ownUserID, List<ChatLogData> logDataList)
	{
		DebugUtils.Log("ChatLogs:" + logDataList.Count);
		foreach (var logData in logDataList)
		{
			// Flags the player's own messages by comparing user ids, then adds each message in
			// list order through AddLog.
			logData.isOwnLog = ownUserID == logData.userID;
			this.AddChatLog(logData);
		}
	}
	
	public void AddActionLogs(int ownGuildID, List<ActionLogData> logDataList)
	{
		DebugUtils.Log("ActionLogs:" + logDataList.Count);
		foreach (var logData in logDataList)
		{
			logData.isOwnGuildLog = ownGuildID == logData.guildID;
			this.AddActionLog(logData);
		}
	}

	private Log GetOldestLog(System.Type type)
	{
		if (type == typeof(ActionLogData))
		{
			return this.actionLogList[0];
		}
		else if (type == typeof(ChatLogData))
		{
			return this.chatLogList[0];
		}
		return null;
	}

	private void RepositionMenu()
	{
		// Stacks the shown rows downward from y 0. Each row is sized to the panel width and its
		// stored height, with its box collider covering the same rect. For example, heights 40 and
		// 60 place the rows at y 0 and y -40.
		float hight = 0.0f;
		this.logTable.transform.localPosition = new Vector3(-this.chatWindow.StartWidth/2, this.logTable.transform.localPosition.y, this.logTable.transform.localPosition.z);
		
		int width = (int)logScrollPanel.GetComponent<UIPanel>().GetViewSize().x;
		// The table sits at minus half the chat window's start width. This offset shifts the rows
		// so they line up with the left edge of the scroll panel.
		int diffPos = -(width/2 - (int)this.chatWindow.StartWidth/2);
		
		for (int i = 0; i < this.showLogList.Count; i++)
		{
			this.showLogList[i].item.transform.localPosition = new Vector3(diffPos, hight, this.showLogList[i].item.transform.localPosition.z);
			this.showLogList[i].itemWidget.width = width;
			this.showLogList[i].itemWidget.height = (int)this.showLogList[i].height;
			this.showLogList[i].collider.center = new Vector3(this.showLogList[i].itemWidget.width/2f, -this.showLogList[i].height/2, this.showLogList[i].collider.center.z);
			this.showLogList[i].collider.size = new Vector2(this.showLogList[i].itemWidget.width, this.showLogList[i].height);
			
			hight -= this.showLogList[i].height;
		}
	}

	private void UpdateLogView()
	{
		this.RepositionMenu();
		this.ResizeLogWindow(this.isWideLogView);
	}

	private GameObject CreateLogItem(LogData logData)
	{
		if (this.logScrollPanel == null)
		{
			return null;
		}

		GameObject item = UnityEngine.Object.Instantiate(this.logPrefab) as GameObject;
		UISprite 	logColorSprite = item.transform.FindChild("LogTypeColorSprite").GetComponent<UISprite>();
		UILabel 	nameLabel = item.transform.FindChild("NameLabel").GetComponent<UILabel>();
		UILabel 	dateLabel = item.transform.FindChild("DateLabel").GetComponent<UILabel>();
		UILabel		mesageLabel = item.transform.FindChild("MessageLabel").GetComponent<UILabel>();

		nameLabel.text = logData.userName;
		if (logData.GetType() == typeof(ChatLogData))
		{
			var chatlogData = (ChatLogData)logData;

			// A later time gives a smaller number, so newer rows get lower names.
			item.name = (long.MaxValue - chatlogData.dateTime.Ticks) + "_chat";
			logColorSprite.spriteName = "index_log";

			if (chatlogData.isOwnLog)
			{
				logColorSprite.color = new Color(0.8f,0.8f,0.8f);
			}
			else
			{
				logColorSprite.color = new Color(0.8f,0.8f,0.8f);
			}
		}
		else
		{
			var actionLogData = (ActionLogData)logData;
			item.name = (long.MaxValue - actionLogData.dateTime.Ticks) + "_action";
			logColorSprite.spriteName = "index_log";

			if (actionLogData.isOwnGuildLog)
			{
				logColorSprite.color = new Color(0.28f,0.82f,0.86f);
			}
			else
			{
				logColorSprite.color = new Color(1.0f,0.35f,0.35f);
			}
		}

		dateLabel.text = logData.dateTime.ToString("HH:mm");
		mesageLabel.text = logData.message;

		item.transform.parent = this.logTable.transform;
		item.transform.localPosition = new Vector3(0f, 0, -10f);
		item.transform.localScale = Vector3.one;
		// Tapping a row sends OnClickChangeWide to this controller, which toggles wide view.
		UIButtonMessage message = item.AddComponent<UIButtonMessage>();
		message.target = this.gameObject;
		message.functionName = "OnClickChangeWide";
		// The row is created inactive, and UpdateShowLogs activates only the rows it shows.
		item.SetActive(false);
		
		return item;
	}

	private void ResizeLogWindow(bool isWide)
	{
		if (isWide)
		{
			// Wide view is refused during the tutorial, but narrow view can always be applied.
			if (this.chatWindow.IsTutorial)
			{
				return;
			}
		}

		UIRoot uiRoot = GameObject.Find("UI Root (2D)").GetComponent<UIRoot>();
		// Converts screen pixels into UI units, so the wide window covers the whole screen plus a
		// 10-unit margin.
		float halfScreenPixel = ((float)uiRoot.activeHeight / (float)Screen.height) / NguiSetting.GetAdjustScreen().y;
		float screenWidthSize = Screen.width * halfScreenPixel;
		float screenHeightSize = Screen.height * halfScreenPixel;

		float sizeX = 0.0f;
		float sizeY = 0.0f;
		float posX = 0.0f;
		float posY = 0.0f;
		
		float addSort = 0.0f;
		int max = 0;

		if (isWide)
		{
			sizeX = screenWidthSize + 10;
			sizeY = screenHeightSize + 10;
			posX = uiRoot.transform.position.x;
			posY = uiRoot.transform.position.y;
			
			addSort = 0;
			max = 0;
			this.chatWindow.GetComponent<UIPanel>().depth = this.chatWindow.StartDepth + 1;
		}
		else
		{
			sizeX = this.chatWindow.StartWidth;
			sizeY = this.chatWindow.StartHeight;
			posX = this.chatWindow.StartPosition.x;
			posY = this.chatWindow.StartPosition.y;
			
			addSort = 70.0f;
			// Narrow view limits each message to 4 lines. Wide view's 0 means no line limit in
			// NGUI's UILabel.
			max = 4;
			this.chatWindow.GetComponent<UIPanel>().depth = this.chatWindow.StartDepth;
		}
				
		UIPanel logScrollPanelUIPanel = logScrollPanel.GetComponent<UIPanel>();
		this.chatWindow.SetPosition(posX, posY, isWide);
		this.chatWindow.SetSize(sizeX, sizeY, isWide);
		logScrollPanelUIPanel.clipOffset = new Vector2(0.0f, 0.0f);
		logScrollPanelUIPanel.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);

		this.logScrollView.SetDragAmount(0.0f, 0.0f, false);

		this.RepositionMenu();
		this.logScrollMax = -sizeY;
		for (int i = 0; i < this.showLogList.Count; i++)
		{
			this.showLogList[i].messageLabel.maxLineCount = max;
			if (this.showLogList[i].uiWidget == null)
			{
				this.showLogList[i].uiWidget = this.showLogList[i].item.GetComponentsInChildren<UIWidget>();
			}

			for (int j = 0; j < this.showLogList[i].uiWidget.Length; j++)
			{
				this.showLogList[i].uiWidget[j].MakePixelPerfect();
				this.showLogList[i].uiWidget[j].Update();
				this.showLogList[i].uiWidget[j].UpdateAnchors();
			}
			
			// A row's height is the depth of its line sprite below the row plus padding, so it
			// follows the wrapped message. These heights feed the next RepositionMenu and
			// logScrollMax.
			addSort = Mathf.Abs(this.showLogList[i].lineSprite.transform.localPosition.y) + this.chatWindow.ScrollViewPadding;
			this.logScrollMax += addSort;
			this.showLogList[i].height = addSort;
		}

		// Records the panel's y after the resize. A non-zero value is also saved as the change
		// value that ChangeShowLog reapplies.
		this.logScrollKeepPosition = this.logScrollPanel.transform.localPosition.y;
		if (this.logScrollKeepPosition != 0.0f)
		{
			this.logScrollChangeValue = this.logScrollKeepPosition;
		}
		this.isWideLogView = isWide;
		
		// The rows are laid out twice: once before measuring at the new width, and again here with
		// the new heights.
		this.RepositionMenu();
		this.logTable.repositionNow = true;
		this.logTable.Reposition();
	}

	private void OnClickChangeLogButton(GameObject sender)
	{
		// Cycles the filter Chat, then Action, then Both, then back to Chat.
		switch (this.showLogType)
		{
		case ShowLogType.Chat:
			this.showLogType = ShowLogType.Action;
			break;
		case ShowLogType.Action:
			this.showLogType = ShowLogType.Both;
			break;
		case ShowLogType.Both:
			this.showLogType = ShowLogType.Chat;
			break;
		}
		
		this.ChangeShowLog();
		this.logScrollView.MoveRelative(new Vector3(0.0f, 0.0f, 0.0f));
		this.logScrollView.ResetPosition();
		this.logScrollKeepPosition = 0.0f;
		this.logScrollChangeValue = 0.0f;
		// Makes LateUpdate ask the table for one more reposition on the next frame.
		this.isUpdatePosition = true;
		this.logTable.repositionNow = true;	//キー操作時にポジションが画面外行くから再度再度ポジション更新
	}

	private void OnClickChangeWide(GameObject sender)
	{
		this.ResizeLogWindow(!isWideLogView);
	}

	private void LateUpdate()
	{
		if (this.isUpdatePosition)
		{
			this.isUpdatePosition = false;
			this.logTable.repositionNow = true;
		}
	}
}
