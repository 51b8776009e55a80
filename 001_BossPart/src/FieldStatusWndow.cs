/*
 * Drives the guild-battle field status panel: a header with the selected guild's name and capital
 * HP, and a scrolling grid with one row per member of the selected role. Awake builds the panel
 * from prefabs, wires its buttons and hides it. Open stores a GvGFieldStatus snapshot and builds
 * the grid. InitWindow recreates the rows, while UpdateWindow only refreshes the rows that already
 * exist, so anything that changes the set of rows (role or guild type) must go through InitWindow.
 * Rows are named by zero-padded user ID; that name is both the lookup key for updates and the sort
 * key.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// フィールド状況ウィンドウ
/// </summary>
public class FieldStatusWndow : WindowFrame {

	/// <summary>
	/// Sprite for the button of the role currently shown; the other role's button uses
	/// ButtonNormalSprite.
	/// </summary>
	private static readonly string ButtonSelectedSprite = "btn_log_on";
	private static readonly string ButtonNormalSprite = "btn_log";

	public static FieldStatusWndow instance { get; private set; }

	private GameObject panelObject;
	private GameObject scrollPanelObject;
	private GameObject guildStatusObject;
	private GameObject gridObject;
    private GameObject gridItemResourceObject;
	private UIButton buttonRegular;
	private UIButton buttonSupport;
	private UIButton buttonChange;

	/// <summary>
	/// Latest snapshot from Open or UpdateMemberStatus; UpdateNewNPCStatus edits it in place.
	/// </summary>
	private GvG.GvGFieldStatus fieldStatus;
	private GvG.GvGFieldStatus.GuildType guildType;
	/// <summary>
	/// Holds either GvG.GuildStatus.REGULAR_ROLE_ID or SUPPORT_ROLE_ID and picks which member list
	/// fills the grid.
	/// </summary>
	private int roleId;

	/// <summary>
	/// Static, so shared by every instance; SetMyID stores it in the same eight-digit form as row
	/// names so the comparer can match it.
	/// </summary>
	private static string myID = "00000000";

	private UIWidget partWindowWidget;

	void Awake () {
		// Exposes the last instance that woke as the shared access point.
		instance = this;

		GameObject res = ResourceLoader.Load<GameObject>("Prefabs/GuildBattle/UI/FieldStatusWindowPanel");
		this.panelObject = GameObject.Instantiate (res) as GameObject;
        // 背景だけ、解像度に合わせ、伸縮させる
        Transform back_panel = this.panelObject.transform.FindChild("Background");
        // Sized from the screen resolution so the backdrop covers the whole screen.
        back_panel.GetComponent<UISprite>().width = Screen.currentResolution.width;
        back_panel.GetComponent<UISprite>().height = Screen.currentResolution.height;
        // パネルの位置は画面中央
        GameObject UIFrame = GameObject.Find(UIManager.UIFRAME_PATH);
		this.panelObject.transform.parent = UIFrame.transform;
		// The negative z is the panel's fixed depth offset within the UI frame.
		this.panelObject.transform.localPosition = new Vector3(0.0f, 0.0f, -150.0f);
		this.panelObject.transform.localScale = Vector3.one;

		this.scrollPanelObject = this.panelObject.transform.FindChild("ScrollPanel").gameObject;

		res = ResourceLoader.Load<GameObject>("Prefabs/GuildBattle/UI/GuildStatusViewItem");
		this.guildStatusObject = GameObject.Instantiate (res) as GameObject;
		this.guildStatusObject.transform.parent = this.panelObject.transform;
		// Keeps the prefab's own local offset instead of centring the header.
		this.guildStatusObject.transform.localPosition = res.transform.localPosition;
		this.guildStatusObject.transform.localScale = Vector3.one;
		this.guildStatusObject.AddComponent<GuildStatusView> ();


		this.gridObject = this.scrollPanelObject.transform.FindChild("Grid").gameObject;

		this.gridItemResourceObject = ResourceLoader.Load<GameObject>("Prefabs/GuildBattle/UI/MemberStatusGridItem");

		UIButtonMessage closeButton = this.panelObject.transform.Find ("FrontObject/Close Button").GetComponent<UIButtonMessage>();
		closeButton.target = this.gameObject;
		closeButton.functionName = "OnClickCloseFieldStatusButton";

		this.buttonRegular = this.guildStatusObject.transform.FindChild ("Buttons/ButtonRegular").GetComponent<UIButton>();
		// Regular and Support share one handler that just toggles the role; UpdateWindow disables
		// the button of the current role, so only the other one can be pressed.
		EventDelegate.Add(this.buttonRegular.onClick, this.OnClickChangeGuildMember);
		this.buttonSupport = this.guildStatusObject.transform.FindChild ("Buttons/ButtonSupport").GetComponent<UIButton>();
		EventDelegate.Add(this.buttonSupport.onClick, this.OnClickChangeGuildMember);
		this.buttonChange = this.guildStatusObject.transform.FindChild ("Buttons/ButtonChange").GetComponent<UIButton>();
		EventDelegate.Add(this.buttonChange.onClick, this.OnClickChangeGuildStatus);

		this.partWindowWidget = this.panelObject.transform.Find ("WindowParts").GetComponent<UIWidget> ();

		// The panel starts hidden; Open shows it.
		NGUITools.SetActive(this.panelObject,false);

		this.gridObject.GetComponent<UIGrid>().onCustomSort = FieldStatusWndow.SortByIDAscWithoutMyself;
	}

	/// <summary>
	/// Grid comparer that orders rows by name and moves the player's own row first. Row names are
	/// eight-digit IDs such as "00001234", so ordinal-style comparison matches numeric order, and
	/// replacing myID with "00000000" makes that row compare no greater than any other.
	/// </summary>
	public static int SortByIDAscWithoutMyself(Transform a, Transform b) {
		string ObjectA_name = a.name;
		string ObjectB_name = b.name;

		if (ObjectA_name == myID) {
			ObjectA_name = "00000000";
		}

		if (ObjectB_name == myID) {
			ObjectB_name = "00000000";
		}

		return string.Compare(ObjectA_name, ObjectB_name);
	}

	/// <summary>
	/// Destroy only takes effect at the end of the frame, so DetachChildren also removes the rows
	/// from the grid at once; otherwise Reposition and FindChild in the same frame would still see
	/// the old rows.
	/// </summary>
	void DestroyGridChildren()  {
		UIGrid grid = this.gridObject.GetComponent<UIGrid>();
		int childCount = grid.transform.childCount;
        for (int i = 0; i < childCount; ++i) {
			Transform child = grid.transform.GetChild(i);
			GameObject.Destroy(child.gameObject);
		}
        grid.transform.DetachChildren();
	}

    void RepositionItemMenu() {
        // カテゴリーアイテムを再配置
        UIGrid grid = this.gridObject.GetComponent<UIGrid>();
        grid.Reposition();

        // ItemMenuをリセット（リセットしないとリスト末尾に行かない事がある)
        UIPanel panel = this.scrollPanelObject.GetComponent<UIPanel>();
        Vector4 pos = panel.baseClipRegion;
        // Only the x offset of the clip region is cleared; its size and y are kept.
        pos.x = 0.0f;
        panel.baseClipRegion = pos;
        UIScrollView scroll = panel.GetComponent<UIScrollView>();
        scroll.ResetPosition();
    }

    public bool IsOpened() {
        return NGUITools.GetActive(this.panelObject);
    }

	private void SetGuildStatus(string guildName, GvG.CapitalStatus capitalStatus) {
		GuildStatusView guildStatusView = this.guildStatusObject.GetComponent<GuildStatusView>();
		guildStatusView.SetGuildStatus (this.guildType, guildName, capitalStatus);
	}

	private void AddMemberStatus(GvG.MemberStatus memberStatus) {
        // The row prefab depends on guild type: Own rows use MemberStatusGridItem2 and Rival rows
        // use MemberStatusGridItem. The prefab is reloaded on each call.
        if (this.guildType == GvG.GvGFieldStatus.GuildType.Own) {
            this.gridItemResourceObject = ResourceLoader.Load<GameObject>("Prefabs/GuildBattle/UI/MemberStatusGridItem2");
        }
        else {
            this.gridItemResourceObject = ResourceLoader.Load<GameObject>("Prefabs/GuildBattle/UI/MemberStatusGridItem");
        }
		GameObject itemObject = GameObject.Instantiate (this.gridItemResourceObject) as GameObject;
		// User 1234 becomes "00001234"; SetMemberStatus and the sort comparer both depend on this
		// exact format.
		itemObject.name = string.Format ("{0:D8}", memberStatus.userID);
		itemObject.AddComponent<MemberStatusGridItem>();
		itemObject.transform.parent = this.gridObject.transform;
		itemObject.transform.localPosition = new Vector3 (0.0f, 0.0f, 0.0f);
		itemObject.transform.localScale = Vector3.one;
	}

	/// <summary>
	/// Finds the row by its padded ID and pushes new data into it. A member with no row, for
	/// example one added to the list after InitWindow, is skipped without error.
	/// </summary>
	private void SetMemberStatus(GvG.MemberStatus memberStatus) {
		Transform child = this.gridObject.transform.FindChild (string.Format ("{0:D8}", memberStatus.userID));
		GameObject itemObject = child != null ? child.gameObject : null;
		if (itemObject != null) {
			MemberStatusGridItem memberStatusGridItem = itemObject.GetComponent<MemberStatusGridItem>();
			if (memberStatusGridItem != null) {
				memberStatusGridItem.SetMemberStatus (this.guildType, memberStatus);
			}
		}
	}

	private void UpdateWindow() {
		UISprite backgroundRegular = this.buttonRegular.transform.FindChild ("Background").GetComponent<UISprite>();
		UISprite backgroundSupport = this.buttonSupport.transform.FindChild ("Background").GetComponent<UISprite>();
		// The button for the role on show is disabled and uses the selected sprite, so it reads as
		// the active tab.
		if (this.roleId == GvG.GuildStatus.REGULAR_ROLE_ID) {
			this.buttonRegular.isEnabled = false;
			this.buttonSupport.isEnabled = true;
			backgroundRegular.spriteName = ButtonSelectedSprite;
			backgroundSupport.spriteName = ButtonNormalSprite;
		} else {
			this.buttonRegular.isEnabled = true;
			this.buttonSupport.isEnabled = false;
			backgroundRegular.spriteName = ButtonNormalSprite;
			backgroundSupport.spriteName = ButtonSelectedSprite;
		}

		// Refreshes data only: it walks the current role's list and updates matching rows, without
		// adding or removing any.
		GvG.GuildStatus guildStatus = this.fieldStatus.GetGuildStatus (this.guildType);

		// ギルドステータス
		this.SetGuildStatus (guildStatus.guildName, guildStatus.capitalStatus);

		// メンバ一覧
		if (this.roleId == GvG.GuildStatus.REGULAR_ROLE_ID) {
			List<GvG.MemberStatus> regularMembers = guildStatus.GetRegularMembers ();
			foreach (GvG.MemberStatus memberStatus in regularMembers) {
				this.SetMemberStatus (memberStatus);
			}
		} else {
			List<GvG.MemberStatus> supportMembers = guildStatus.GetSupportMembers ();
			foreach (GvG.MemberStatus memberStatus in supportMembers) {
				this.SetMemberStatus (memberStatus);
			}
		}
	}
		
	/// <summary>
	/// Order matters: the old rows are cleared, one empty row is created per member, UpdateWindow
	/// then fills the header and rows, and finally the grid is laid out and scrolled back to its
	/// start.
	/// </summary>
	private void InitWindow() {
		GvG.GuildStatus guildStatus = this.fieldStatus.GetGuildStatus (this.guildType);

		this.DestroyGridChildren ();

		if (this.roleId == GvG.GuildStatus.REGULAR_ROLE_ID) {
			List<GvG.MemberStatus> regularMembers = guildStatus.GetRegularMembers ();
			foreach (GvG.MemberStatus memberStatus in regularMembers) {
				this.AddMemberStatus (memberStatus);
			}
		} else {
			List<GvG.MemberStatus> supportMembers = guildStatus.GetSupportMembers ();
			foreach (GvG.MemberStatus memberStatus in supportMembers) {
				this.AddMemberStatus (memberStatus);
			}
		}

		// ギルドステータスを更新
		this.UpdateWindow ();
        // グリッドを更新
        this.RepositionItemMenu();
	}

	public void Open(GvG.GvGFieldStatus fieldStatus, GvG.GvGFieldStatus.GuildType guildType) {
		this.fieldStatus = fieldStatus;
		this.guildType = guildType;
		// Each open starts on the regular members list, whatever role was shown before.
		this.roleId = GvG.GuildStatus.REGULAR_ROLE_ID;

		NGUITools.SetActive(this.panelObject,true);

		// Registers the panel's WindowParts widget with the chat/action log; Close undoes this
		// with DisConnectWindow.
		ChatAndActionLogController.instance.SetConnectWindow (this.partWindowWidget);

		// When the network flag is off, the panel is shown but the grid is not rebuilt.
		if (DebugConfig.GuildBattleSetting.is_valid_network) {
			this.InitWindow();
		}
	}

	public void SetMyID(int _myID) {
		FieldStatusWndow.myID = string.Format ("{0:D8}", _myID);
	}

	/// <summary>
	/// Always keeps the new snapshot, but redraws only while the panel is visible; a hidden panel
	/// shows the snapshot the next time it opens.
	/// </summary>
	public void UpdateMemberStatus(GvG.GvGFieldStatus fieldStatus) {
		this.fieldStatus = fieldStatus;
		if( NGUITools.GetActive(this.panelObject) ) {
			this.UpdateWindow ();
		}
	}

	public void UpdateNewNPCStatus(List<GvG.MemberInfo> memberInfo) {

        // Changes only rival guild members. Each incoming info overwrites hp, maxHP and offense of
        // the first member with the same ID, and infos with no match are ignored.
        int memberNum = this.fieldStatus.rivalGuildStatus.members.Count;

        foreach (GvG.MemberInfo info in memberInfo)
        {
            for( int loop = 0; loop < memberNum; loop++ )
            {
                if( info.user_id == this.fieldStatus.rivalGuildStatus.members[loop].userID )
                {
                    this.fieldStatus.rivalGuildStatus.members[loop].hp = info.currentHP;
                    this.fieldStatus.rivalGuildStatus.members[loop].maxHP = info.maxHP;
                    this.fieldStatus.rivalGuildStatus.members[loop].offense = info.atk;
                    break;
                }
            }
        }
		if (NGUITools.GetActive (this.panelObject))
        {
			this.UpdateWindow ();
		}
        
	}

	/// <summary>
	/// Any role other than regular switches to regular. A full InitWindow is needed because the
	/// other role has a different set of rows.
	/// </summary>
	public void ChangeGuildMember() {
		if (this.roleId == GvG.GuildStatus.REGULAR_ROLE_ID) {
			this.roleId = GvG.GuildStatus.SUPPORT_ROLE_ID;
		} else {
			this.roleId = GvG.GuildStatus.REGULAR_ROLE_ID;
		}

		this.InitWindow ();
	}

	public void OnClickChangeGuildMember() {
		this.ChangeGuildMember ();
	}

	public void ChangeGuildStatus() {
		// Any type other than Own switches to Own. The grid is rebuilt because each guild type
		// uses a different row prefab and member list.
		if (this.guildType == GvG.GvGFieldStatus.GuildType.Own) {
			this.guildType = GvG.GvGFieldStatus.GuildType.Rival;
		} else {
			this.guildType = GvG.GvGFieldStatus.GuildType.Own;
		}

		this.InitWindow ();
	}

	public void Close() {
		NGUITools.SetActive(this.panelObject,false);

		ChatAndActionLogController.instance.DisConnectWindow (this.partWindowWidget);
	}

	public void OnClickChangeGuildStatus() {
		ChangeGuildStatus ();
	}

}
