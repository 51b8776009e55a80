/*
 * Runs the guild-battle party member editing page for whichever party
 * `GuildBattlePartyUI.Instance.SelectedPartyInfo` currently returns. `UpdateView` creates a slot
 * view for each member entry and reuses it later, then fills in the totals, cost, element counts
 * and awakening slots. Tapping a slot, the ship or an edit button opens another scene through
 * `CharManager.instance.ChangeScenes`. Drag mode can be switched on and off: in it, slots are
 * swapped in place, and each swap edits only the local `partyInfo`, which is saved to the server
 * when drag mode is left. Most edit entry points check `partyInfo.CanChanged` first and open the
 * shared error popup when it is false.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[InspectorGroup(InspectorGroupAttribute.GroupingType.Alphabet)]
public class GuildBattlePartySelectMemberUI : GuildBattlePartyPageBase
{
	/// <summary>
	/// Normal lets a tap on a slot open the character list; in Drag, slots are swapped by dragging.
	/// `MemberChangeModeCor` cycles through this enum modulo its member count.
	/// </summary>
	public enum CharChangeModeType
	{
		Normal = 0,
		Drag = 1,
	}

	/// <summary>
	/// The declaration order sets the cycle used by `OnStatusChangeButton`, and each value's int is
	/// passed to every slot's `ShowStatus`.
	/// </summary>
	private enum ShowStatusType
	{
		Status = 0,
		RegularSkill = 1,
		SupportSkill = 2,
	}

	/// <summary>
	/// The same limit goes to the rename input popup and to the text-input error-code helper.
	/// </summary>
	private const int PARTY_NAME_MAX_LENGTH = 8;

	static readonly string TITLE_LABEL = "艦隊戦　部隊編成";             //タイトルのテキスト
	static readonly string PARTY_NAME_CHANGE_POPUP_TITLE = "部隊名変更";

	[SerializeField]
	private GuildBattlePartySelectMemberShip ship;
	[SerializeField]
	private GuildBattlePartySelectMemberChar charPrefab;
	[SerializeField]
	private UIScrollView scrollView;
	[SerializeField]
	private UITable charListTable;
	[SerializeField]
	private UILabel totalStatusAtkLabel;
	[SerializeField]
	private UILabel totalStatusHpLabel;
	[SerializeField]
	private UILabel totalStatusCostLabel;
	[SerializeField]
	private UILabel partyNameLabel;
	[SerializeField]
	private UILabel partyIdLabel;
	[SerializeField]
	private UILabel elementRedCountLabel;
	[SerializeField]
	private UILabel elementBlueCountLabel;
	[SerializeField]
	private UILabel elementGreenCountLabel;
	[SerializeField]
	private GuildBattlePartyShipSkillPopup shipSkillPopup;
	[SerializeField]
	private GuildBattlePartyPotentialSkillPopup potentialSkillPopup;
	[SerializeField]
	private GuildBattlePartyAwakeningSkillPopup awakeningSkillPopup;
	[SerializeField]
	private GameObject dragModeTouchBlock;
	[SerializeField]
	private UIWidget scrollAnchor;
	[SerializeField]
	private UISprite hpRankSprite;
	[SerializeField]
	private UISprite atkRankSprite;
	[SerializeField]
	private PopupWindow errorPopupWindow;
	[SerializeField]
	private NguiButtonSpriteChanger bodyStatusChangeButton;
	[SerializeField]
	private NguiButtonSpriteChanger topStatusChangeButton;
	[SerializeField]
	private List<GuildBattlePartySelectMemberAwakeningChar> awakeningCharList = new List<GuildBattlePartySelectMemberAwakeningChar>();

	/// <summary>
	/// Holds the scroll anchor's left inset from before drag mode was entered; on leaving, both the
	/// left and right insets are set back to this value.
	/// </summary>
	private int scrollViewMoveValue;
	/// <summary>
	/// Holds the `Input.multiTouchEnabled` value from before drag mode, so that leaving drag mode
	/// puts the user's setting back.
	/// </summary>
	private bool multiTouchCopy;
	/// <summary>
	/// Set by each drag swap, and read when drag mode is left to decide whether the party must be
	/// saved.
	/// </summary>
	private bool isChangedDragChar;
	private ApiTextInputErrorCode textInputErrorCode = new ApiTextInputErrorCode(PARTY_NAME_MAX_LENGTH, 100);
	/// <summary>
	/// A value of -1 makes the next `UpdateView` treat the party as new and scroll the list back to
	/// the top.
	/// </summary>
	private int lastShowPartyId = -1;
	/// <summary>
	/// The party id remembered on leaving for the party list; `SetPageActive` restores it on a back
	/// navigation and then resets it to -1.
	/// </summary>
	private int backButtonPartyId = -1;
	/// <summary>
	/// Keyed by zero-based slot index. Views are created on demand in `UpdateView`, reused
	/// afterwards, and never removed here.
	/// </summary>
	private Dictionary<int, GuildBattlePartySelectMemberChar> charList = new Dictionary<int, GuildBattlePartySelectMemberChar>();

	private ShowStatusType _showStatus;
	private ShowStatusType ShowStatus
	{
		get
		{
			return _showStatus;
		}
		// Pushes the new value to every slot view, so all slots always show the same kind of
		// information.
		set
		{
			_showStatus = value;
			foreach (KeyValuePair<int, GuildBattlePartySelectMemberChar> pair in charList) {
				pair.Value.ShowStatus((int)_showStatus);
			}
		}
	}

	private CharChangeModeType _charChangeMode;
	public CharChangeModeType CharChangeMode
	{
		get
		{
			return _charChangeMode;
		}
		set
		{
			// The early return is needed: entering Drag twice would otherwise store the
			// already-disabled multi-touch flag in `multiTouchCopy`, and leaving drag mode could
			// then not restore it.
			if (_charChangeMode == value) {
				return;
			}
			_charChangeMode = value;

			bool isDrag = _charChangeMode == CharChangeModeType.Drag;
			if (isDrag) {
				multiTouchCopy = Input.multiTouchEnabled;
				Input.multiTouchEnabled = false;
			} else {
				Input.multiTouchEnabled = multiTouchCopy;
			}

			// While dragging, the touch blocker is shown and the ship view is hidden; leaving drag
			// mode reverses both.
			dragModeTouchBlock.gameObject.SetActive(isDrag);
			ship.gameObject.SetActive(!isDrag);

			UIPanel panel = scrollView.GetComponent<UIPanel>();
			if (isDrag) {
				// The two status buttons copy each other's index whenever the mode changes, so the
				// visible button keeps the current status kind.
				topStatusChangeButton.SetObject(bodyStatusChangeButton.CurrentIndex);
				// For example, a left inset of 40 is saved and both insets are set to 0, so the
				// scroll view spans the full width; on leaving drag mode, both insets go back to
				// 40.
				scrollViewMoveValue = scrollAnchor.leftAnchor.absolute;
				scrollAnchor.leftAnchor.absolute = 0;
				scrollAnchor.rightAnchor.absolute = 0;
				panel.UpdateAnchors();
				scrollView.Scroll(-0.0001f);
			} else {
				bodyStatusChangeButton.SetObject(topStatusChangeButton.CurrentIndex);
				scrollAnchor.leftAnchor.absolute = scrollViewMoveValue;
				scrollAnchor.rightAnchor.absolute = scrollViewMoveValue;
				panel.UpdateAnchors();
				scrollView.Scroll(0.0001f);
			}
		}
	}

	/// <summary>
	/// Re-read on every access, so after `SelectedPartyId` changes, later reads see the newly
	/// selected party.
	/// </summary>
	private GuildBattlePartyPartyInfo partyInfo
	{
		get
		{
			return GuildBattlePartyUI.Instance.SelectedPartyInfo;
		}
	}

	public void OnSelectedChar(GuildBattlePartySelectMemberChar c)
	{
		// SE再生
		SoundManager.PlaySelectSound();

		if (!partyInfo.CanChanged) {
			GuildBattlePartyUI.Instance.PartyChangeErrorPopup.Open();
			return;
		}

		CharManager.instance.charaListViewController.initialized = true;
		// The slot position is passed twice, along with the character (which may be null for an
		// empty slot) and the party id.
		CharManager.instance.ChangeScenes("CharaList", new object[] { c.UserChar, partyInfo.PartyId, c.PositionIndex, c.PositionIndex });
	}

	public void OnLongTouchChar(GuildBattlePartySelectMemberChar c)
	{
		// Long-pressing an empty slot does nothing and plays no sound.
		if (c.UserChar == null) {
			return;
		}

		// SE再生
		SoundManager.PlaySelectSound();
		CharManager.instance.ChangeScenes("CharaView", new object[] { c.UserChar, CharaViewViewController.FirstSkillPageType.GvGRegular });
	}

	public void OnAwakeningEditButton()
	{
		// SE再生
		SoundManager.PlaySelectSound();
		CharManager.instance.ChangeScenes("AwakeningSkillSelect", new object[] { GuildBattlePartyUI.Instance.SelectedPartyId });
	}

	public void OnPressAwakeningChar(GuildBattlePartySelectMemberAwakeningChar c)
	{
		// SE再生
		SoundManager.PlaySelectSound();
		// Pressing an awakening slot shows its popup and releasing hides it, so the details stay
		// visible only while the slot is held.
		awakeningSkillPopup.SetData(c);
	}

	public void OnReleaseAwakeningChar(GuildBattlePartySelectMemberAwakeningChar c)
	{
		// SE再生
		SoundManager.PlaySelectSound();
		awakeningSkillPopup.gameObject.SetActive(false);
	}

	public void OnPartyNameChangeButton()
	{
		// SE再生
		SoundManager.PlaySelectSound();

		if (!partyInfo.CanChanged) {
			GuildBattlePartyUI.Instance.PartyChangeErrorPopup.Open();
			return;
		}

		// Confirming the input leads to `OnPartyNameChanged`, which sends the name to the server;
		// cancelling only plays a sound.
		GuildBattlePartyUI.Instance.InputPopup.Open(PARTY_NAME_CHANGE_POPUP_TITLE, OnPartyNameChanged, OnPartyNameChangeCancel, partyInfo.PartyName, PARTY_NAME_MAX_LENGTH);
	}

	public void OnShipInfoButton()
	{
		// SE再生
		SoundManager.PlaySelectSound();
		shipSkillPopup.Open(partyInfo.PassiveSkillList);
	}

	public void OnAwakeningSkillButton()
	{
		// SE再生
		SoundManager.PlaySelectSound();
		potentialSkillPopup.Open(partyInfo.PotentialList);
	}

	/// <summary>
	/// Switches between the two modes behind a loading screen. Leaving Drag after at least one swap
	/// saves the party and refreshes the view. Example: in Drag with a swap, `isUpdate` is true,
	/// the mode becomes (1+1)%2 = 0 (Normal), the save is awaited, and the flag is cleared. From
	/// Normal, the mode becomes (0+1)%2 = 1 and only a select sound plays.
	/// </summary>
	private IEnumerator MemberChangeModeCor()
	{
		// ロード画面表示
		Loading.Instance.SetActive(true);

		bool isUpdate = false;
		// This must be worked out before the mode is toggled below, because afterwards the mode no
		// longer reads Drag.
		if (CharChangeMode == CharChangeModeType.Drag && isChangedDragChar) {
			isUpdate = true;
		}

		CharChangeMode = (CharChangeModeType)(((int)CharChangeMode + 1) % System.Enum.GetNames(typeof(CharChangeModeType)).Length);
		foreach (KeyValuePair<int, GuildBattlePartySelectMemberChar> pair in charList) {
			pair.Value.ChangeMode(CharChangeMode);
		}

		if (isUpdate) {
			// SE再生
			SoundManager.PlayDecideSound();

			// 部隊を保存
			yield return CharManager.instance.SaveGuildParty(partyInfo.PartyId);

			// 表示更新
			UpdateView();
			// Cleared only after a successful save path; leaving Drag without any swap leaves it
			// false.
			isChangedDragChar = false;
		} else {
			// SE再生
			SoundManager.PlaySelectSound();
		}

		// ロード画面非表示
		Loading.Instance.SetActive(false);
	}

	public void OnMemberChangeModeButton()
	{
		// For a locked party the mode stays unchanged, and the user hears the select sound and
		// sees the error popup.
		if (!partyInfo.CanChanged) {
			// SE再生
			SoundManager.PlaySelectSound();
			GuildBattlePartyUI.Instance.PartyChangeErrorPopup.Open();
			return;
		}

		StartCoroutine(MemberChangeModeCor());
	}

	private void PartyNameChange(string partyName)
	{
		Loading.Instance.SetActive(true);
		// The new name is applied locally only in the success callback. The error callback shows
		// the server's message if it sent a non-empty one; otherwise it maps the numeric code
		// through `textInputErrorCode`. Only the success and error callbacks hide the loading
		// screen.
		BaseSingleton<GameApiManager>.Instance.GvgSetPartyName(partyInfo.PartyId, partyName,
			(result) => {
				partyInfo.PartyName = partyName;
				partyNameLabel.text = partyName;
				Loading.Instance.SetActive(false);
			},
			(result) => {

			},
			(errorCode, errorMessage) => {
				string message = string.Empty;
				if (errorMessage != null && errorMessage.Length > 0) {
					message = errorMessage;
				} else {
					ApiTextInputErrorCode.ErrorCode code = (ApiTextInputErrorCode.ErrorCode)errorCode;
					message = textInputErrorCode.GetErrorMessage(code);
				}

				Loading.Instance.SetActive(false);
				errorPopupWindow.MessageText = message;
				errorPopupWindow.Open(() => { }, null);
			});
	}

	private void OnPartyNameChanged(string partyName)
	{
		// SE再生
		SoundManager.PlayDecideSound();
		PartyNameChange(partyName);
	}

	private void OnPartyNameChangeCancel()
	{
		// SE再生
		SoundManager.PlayCancelSound();
	}

	public void OnSelectedShip()
	{
		// SE再生
		SoundManager.PlaySelectSound();

		TUserShip shipData = partyInfo.ShipData;
		// The ship-list scene receives the current ship together with the whole party info object.
		CharManager.instance.ChangeScenes("ShipListGvG", new object[] { shipData, partyInfo });
	}

	public void OnPartyListButton()
	{
		// Resetting `lastShowPartyId` makes the member list scroll to the top the next time this
		// page shows a party.
		backButtonPartyId = partyInfo.PartyId;
		lastShowPartyId = -1;

		// SE再生
		SoundManager.PlaySelectSound();
		GuildBattlePartyUI.Instance.SetPage(GuildBattlePartyUI.PageType.SelectParty, false);
	}

	public void OnStatusChangeButton()
	{
		// SE再生
		SoundManager.PlaySelectSound();

		// Example: from `SupportSkill` (2), (2+1)%3 = 0, so the cycle returns to `Status`.
		int next = ((int)ShowStatus + 1) % System.Enum.GetValues(typeof(ShowStatusType)).Length;
		ShowStatus = (ShowStatusType)next;
	}

	private void OnCharDragStarted(NguiScrollViewItemDrag item)
	{
		// SE再生
		SoundManager.PlaySelectSound();
	}

	/// <summary>
	/// Decides whether a drag may swap two slots. Position 1 is the leader, and a swap is refused
	/// in either direction if it would move an empty slot into position 1. Example: dragging the
	/// leader (position 1) onto empty slot 3 gives `char2.UserChar == null`, so it returns false.
	/// </summary>
	private bool OnCanChangeChar(GameObject obj1, GameObject obj2)
	{
		GuildBattlePartySelectMemberChar char1 = obj1.GetComponent<GuildBattlePartySelectMemberChar>();
		GuildBattlePartySelectMemberChar char2 = obj2.GetComponent<GuildBattlePartySelectMemberChar>();

		// リーダー位置を空にはできない
		if (char1.PositionIndex == 1 && char2.UserChar == null) {
			return false;
		}
		if (char2.PositionIndex == 1 && char1.UserChar == null) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// Exchanges the two views' position indices and then writes each occupant, or -1 for an empty
	/// slot, into `partyInfo` at its new position. Nothing is saved here; the save happens when
	/// drag mode is left.
	/// </summary>
	private void OnChangeCharPosition(GameObject obj1, GameObject obj2)
	{
		GuildBattlePartySelectMemberChar char1 = obj1.GetComponent<GuildBattlePartySelectMemberChar>();
		GuildBattlePartySelectMemberChar char2 = obj2.GetComponent<GuildBattlePartySelectMemberChar>();

		int position = char1.PositionIndex;
		char1.SetPositionIndex(char2.PositionIndex);
		char2.SetPositionIndex(position);

		partyInfo.SetChar(char1.UserChar != null ? char1.UserChar.CharId : -1, char1.PositionIndex);
		partyInfo.SetChar(char2.UserChar != null ? char2.UserChar.CharId : -1, char2.PositionIndex);
		isChangedDragChar = true;

		// SE再生
		SoundManager.PlaySelectSound();
	}

	public void OnChangeChar(int charId, int partyId, int sectionId, int positionId)
	{
		// A result for a party other than the selected one is logged and dropped, leaving
		// `partyInfo` untouched.
		if (GuildBattlePartyUI.Instance.SelectedPartyId != partyId) {
			Debug.LogError("PartyId error");
			return;
		}

		partyInfo.SetChar(charId, positionId);
	}

	private void UpdateView()
	{
		ship.SetStatus(partyInfo);
		// Example: party 2 of 5 parties shows "2/5".
		partyIdLabel.text = partyInfo.PartyId + "/" + GuildBattlePartyUI.Instance.UserInfo.PartyInfo.Count;
		totalStatusHpLabel.text = partyInfo.TotalHp.ToString();
		totalStatusAtkLabel.text = partyInfo.TotalAttack.ToString();
		// Shows the party's total cost against the user's cost limit, for example "45/60".
		totalStatusCostLabel.text = partyInfo.TotalCost + "/" + BaseSingleton<UserDataManager>.Instance.User.Cost;
		hpRankSprite.spriteName = GuildBattlePartyUI.NumToSpriteName(partyInfo.TotalHp);
		atkRankSprite.spriteName = GuildBattlePartyUI.NumToSpriteName(partyInfo.TotalAttack);
		partyNameLabel.text = partyInfo.PartyName;

		// 属性ごとの人数
		Dictionary<int, int> elementCount = new Dictionary<int, int>();
		elementCount.Add(1, 0);
		elementCount.Add(2, 0);
		elementCount.Add(3, 0);

		Dictionary<int, UILabel> elementLabel = new Dictionary<int, UILabel>();
		elementLabel.Add(1, elementRedCountLabel);
		elementLabel.Add(2, elementGreenCountLabel);
		elementLabel.Add(3, elementBlueCountLabel);

		int index = 0;
		// The slot index follows the enumeration order of `MemberChar`, not its keys. The view at
		// index i is given position i+1, so positions are one-based.
		foreach (KeyValuePair<int, TUserChar> pair in partyInfo.MemberChar) {
			if (!charList.ContainsKey(index)) {
				GuildBattlePartySelectMemberChar charView = Instantiate(charPrefab);
				charView.Init();
				charView.CharDrag.OnCanChange = OnCanChangeChar;
				charView.CharDrag.OnChangePosition = OnChangeCharPosition;
				charView.CharDrag.OnDragStarted = OnCharDragStarted;
				charView.transform.SetParent(charListTable.transform);
				charView.transform.localPosition = Vector3.zero;
				charView.transform.localScale = Vector3.one;
				charView.name = "_position" + index.ToString("000");
				charView.gameObject.SetActive(true);

				charList.Add(index, charView);
			}

			// Empty members (null) and elements outside 1–3 are skipped when counting.
			if (pair.Value != null && elementCount.ContainsKey(pair.Value.Element)) {
				elementCount[pair.Value.Element]++;
			}

			charList[index].SetPositionIndex(index + 1);
			charList[index].SetStatus(pair.Value);
			index++;
		}

		foreach (KeyValuePair<int, int> pair in elementCount) {
			// The denominator is the number of slot views, empty ones included; for example, 2 red
			// members in 6 slots shows "2/6".
			elementLabel[pair.Key].text = pair.Value + "/" + charList.Count;
		}

		Dictionary<int, int> awakeningMemberId = partyInfo.AwakeningMemberId;
		foreach (KeyValuePair<int, int> pair in awakeningMemberId) {
			int position = pair.Key;
			// Awakening keys are one-based positions, so position 1 uses `awakeningCharList[0]`. A
			// character id that is not in `UserChars` sets the slot to null.
			GuildBattlePartySelectMemberAwakeningChar awakeningChar = awakeningCharList[position - 1];
			TUserChar userChar = null;
			if (BaseSingleton<UserDataManager>.Instance.UserChars.ContainsKey(pair.Value)) {
				userChar = BaseSingleton<UserDataManager>.Instance.UserChars[pair.Value];
			}
			awakeningChar.SetPositionIndex(position);
			awakeningChar.SetStatus(userChar);
		}

		charListTable.Reposition();

		// 別の部隊を表示するときはリストの上部から表示する
		if (lastShowPartyId != partyInfo.PartyId) {
			lastShowPartyId = partyInfo.PartyId;
			charListTable.repositionNow = true;
			scrollView.SetDragAmount(0, 0, true);
			CoroutineManager.WaitFrame(1, () => {
				scrollView.ResetPosition();
			});
		}
	}

	/// <summary>
	/// Clears any pending drag-swap state and forces Normal mode before refreshing. If the page was
	/// left in Drag, this also restores multi-touch, the anchors and the ship view.
	/// </summary>
	private IEnumerator OnEnableCor()
	{
		isChangedDragChar = false;
		CharChangeMode = CharChangeModeType.Normal;
		UpdateView();
		yield return null;
	}

	private void OnEnable()
	{
		CharManager.instance.titleLabel.text = TITLE_LABEL;
		// The prefab object is kept inactive, and each clone made in `UpdateView` is activated on
		// its own.
		charPrefab.gameObject.SetActive(false);
		StartCoroutine(OnEnableCor());
	}

	public override void SetPageActive(bool active, bool isBack)
	{
		// On a back navigation with a remembered party, the selection is restored before the base
		// class activates the page.
		if (active && isBack && backButtonPartyId != -1) {
			GuildBattlePartyUI.Instance.SelectedPartyId = backButtonPartyId;
			backButtonPartyId = -1;
		}

		base.SetPageActive(active, isBack);
	}
}
