/*
 * Runs the guild-battle party list page. It creates one list object per party id in
 * `UserInfo.PartyInfo` and fills in the entry-time and support labels. The first tap on a party
 * selects it, and a tap on the already-selected party opens the member page. Copy mode is armed by
 * a confirm popup that takes the selected party as the source; the next tapped party becomes the
 * destination and, after another confirmation, is overwritten locally and saved. The page also
 * offers removing all members, a preview-then-apply server auto formation, and an API call that
 * makes the selected party the one used for battle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[InspectorGroup(InspectorGroupAttribute.GroupingType.Alphabet)]
public class GuildBattlePartySelectPartyUI : GuildBattlePartyPageBase
{
	static readonly string TITLE_LABEL = "艦隊戦　部隊一覧";             //タイトルのテキスト
	static readonly string SUPPORT_MEMBER_TEXT = "希望中";
	static readonly string SUPPORT_NON_MEMBER_TEXT = "希望なし";

	[SerializeField]
	private GuildBattlePartySelectPartyObject partyObjectPrefab;
	[SerializeField]
	private UIScrollView						scrollView;
	[SerializeField]
	private UITable listTable;
	[SerializeField]
	private List<UILabel> gvgEntryTimeLabel = new List<UILabel>();
	[SerializeField]
	private List<UILabel> gvgSupportFlagLabel = new List<UILabel>();
	[SerializeField]
	private GuildBattlePartyAutoPartyConfirmPopup			autoPartyConfirmPopup;
	[SerializeField]
	private GuildBattlePartyAllRemoveConfirmPopup			allRemoveConfirmPopup;
	[SerializeField]
	private GuildBattlePartyCopyToConfirmPopup				copyToConfirmPopup;
	[SerializeField]
	private GuildBattlePartyCopyConfirmPopup				copyConfirmPopup;
	[SerializeField]
	private List<UIButton> copyModeDisableButton;

	/// <summary>
	/// Keyed by party id. Objects are created on demand in `UpdateView` and never removed.
	/// </summary>
	private Dictionary<int, GuildBattlePartySelectPartyObject> partyObjectList = new Dictionary<int, GuildBattlePartySelectPartyObject>();
	/// <summary>
	/// When true, the next `OnEnable` scrolls the list to the top. `OnSceneDisable` sets it back to
	/// true.
	/// </summary>
	private bool isScrollViewUpdate = true;
	/// <summary>
	/// Holds -1 whenever no copy source is chosen; leaving copy mode always resets it.
	/// </summary>
	private int copyFromPartyId = -1;

	private bool _isCopyMode;
	public bool IsCopyMode
	{
		get
		{
			return _isCopyMode;
		}
		// During copy mode every button in `copyModeDisableButton` is disabled. Leaving copy mode
		// hides the source's copy message and clears the source id; entering it does not set the
		// source, so the caller must set `copyFromPartyId` first.
		set
		{
			_isCopyMode = value;
			for (int i = 0; i < copyModeDisableButton.Count; i++) {
				copyModeDisableButton[i].isEnabled = !_isCopyMode;
			}

			if (!_isCopyMode) {
				if (partyObjectList.ContainsKey(copyFromPartyId)) {
					partyObjectList[copyFromPartyId].SetCopyMessageActive(false);
				}

				copyFromPartyId = -1;
			}
		}
	}

	/// <summary>
	/// Overwrites the destination party's local data with the source's, saves only the destination,
	/// refreshes the list, and then calls `onFinishe` so the waiting confirm coroutine can end.
	/// </summary>
	private IEnumerator CopyPartySaveCor(int copyFrom, int copyTo, System.Action onFinishe)
	{
		// ロード画面表示
		Loading.Instance.SetActive(true);

		// テキト〜にデータをコピーしている
		GuildBattlePartyPartyInfo from = GuildBattlePartyUI.Instance.UserInfo.PartyInfo[copyFrom];
		GuildBattlePartyPartyInfo to = GuildBattlePartyUI.Instance.UserInfo.PartyInfo[copyTo];
		from.CopyTo(to);

		// 部隊を保存
		yield return CharManager.instance.SaveGuildParty(copyTo);

		// 表示更新
		UpdateView();

		// ロード画面非表示
		Loading.Instance.SetActive(false);

		onFinishe();
	}

	private IEnumerator CopyPartyConfirmCor(int partyId)
	{
		bool isFinished = false;
		copyConfirmPopup.Open(
			GuildBattlePartyUI.Instance.UserInfo.PartyInfo[copyFromPartyId].PartyName,
			GuildBattlePartyUI.Instance.UserInfo.PartyInfo[partyId].PartyName, () => {
				// SE再生
				SoundManager.PlayDecideSound();

				// The arguments, `copyFromPartyId` included, are evaluated before the next line
				// runs `IsCopyMode = false`, which resets that field to -1. Swapping these two
				// lines would pass -1 as the source.
				StartCoroutine(CopyPartySaveCor(copyFromPartyId, partyId, () => {	isFinished = true;	}));
				IsCopyMode = false;
			},
			() => {
				// Cancelling ends the wait but leaves copy mode on, so another destination can
				// still be picked.
				isFinished = true;
			}
		);

		// Polls once per frame until either the copy has been saved or the popup was cancelled.
		while (true) {
			if (isFinished) break;
			yield return null;
		}

		yield return null;
	}

	public void OnSelectedParty(GuildBattlePartySelectPartyObject party)
	{
		// SE再生
		SoundManager.PlaySelectSound();
		// In copy mode a tap picks the copy destination instead of selecting a party, and a locked
		// destination shows the error popup.
		if (IsCopyMode){
			if (!GuildBattlePartyUI.Instance.UserInfo.PartyInfo[party.PartyId].CanChanged) {
				GuildBattlePartyUI.Instance.PartyChangeErrorPopup.Open();
				return;
			}
			StartCoroutine(CopyPartyConfirmCor(party.PartyId));
			return;
		}

		// A tap on the already-selected party opens its member page. Otherwise the selection
		// moves, and both the old and the new list objects refresh their highlight.
		if (GuildBattlePartyUI.Instance.SelectedPartyId == party.PartyId) {
			ChangePageSelectMember(party.PartyId);
		} else {
			// 切り替え
			int old = GuildBattlePartyUI.Instance.SelectedPartyId;
			GuildBattlePartyUI.Instance.SelectedPartyId = party.PartyId;

			// 古い方からはずして
			if (partyObjectList.ContainsKey(old)) {
				partyObjectList[old].UpdateSelectedView();
			}

			// 新しい方を選択する
			partyObjectList[GuildBattlePartyUI.Instance.SelectedPartyId].UpdateSelectedView();
		}
	}

    /// <summary>
    /// Clears every occupied member slot except the leader, which is matched by reference to
    /// `GetLeaderChar`, and clears every awakening slot. The loading screen then covers the save
    /// and the refresh.
    /// </summary>
    private IEnumerator AllMemberRemoveCor()
    {
        GuildBattlePartyPartyInfo partyInfo = GuildBattlePartyUI.Instance.SelectedPartyInfo;
        foreach (KeyValuePair<int, TUserChar> pair in partyInfo.MemberChar) {
            if (pair.Value == null || pair.Value == partyInfo.GetLeaderChar()) continue;
            partyInfo.SetChar(-1, pair.Key);
        }
        foreach (KeyValuePair<int, TUserChar> pair in partyInfo.AwakeningMember) {
            partyInfo.SetAwakeningChar(-1, pair.Key);
        }

        // ロード画面表示
        Loading.Instance.SetActive(true);

        // 部隊を保存
        yield return CharManager.instance.SaveGuildParty(GuildBattlePartyUI.Instance.SelectedPartyId);

        // 表示更新
        UpdateView();

        // ロード画面非表示
        Loading.Instance.SetActive(false);

        yield return null;
    }

    public void OnAllRemoveButton()
    {
        // SE再生
        SoundManager.PlaySelectSound();

        if (!GuildBattlePartyUI.Instance.SelectedPartyInfo.CanChanged)
        {
            GuildBattlePartyUI.Instance.PartyChangeErrorPopup.Open();
            return;
        }

        // Members are removed only if the confirm popup is accepted.
        allRemoveConfirmPopup.Open(()
            => {
                    StartCoroutine(AllMemberRemoveCor());
        });
    }

    public void OnAutoPartyButton()
    {
        // SE再生
        SoundManager.PlaySelectSound();

        if (!GuildBattlePartyUI.Instance.SelectedPartyInfo.CanChanged)
        {
            GuildBattlePartyUI.Instance.PartyChangeErrorPopup.Open();
            return;
        }

        // Auto formation runs in two steps: `GetPartyGvGAutoFormationInfoApi` returns a preview,
        // and confirming the popup calls `DoPartyGvGAutoFormationApi`. The local party is then
        // rebuilt from the preview's "party" list and totals, not from `doResult`.
        Loading.Instance.SetActive(true);

        BaseSingleton<GameApiManager>.Instance.GetPartyGvGAutoFormationInfoApi(
             GuildBattlePartyUI.Instance.SelectedPartyId, GuildBattlePartyUI.Instance.SelectedPartyInfo.ShipId,
             (result) =>
            {
                Loading.Instance.SetActive(false);
                Dictionary<string, object> resultDic = ((JsonWrapper)result).Dic;
                int totalAtk = resultDic.GetObject<int>("total_attack");
                int totalHp = resultDic.GetObject<int>("total_hp");
                autoPartyConfirmPopup.Open(
                    resultDic,
                    () => {
						             // SE再生
						             SoundManager.PlaySelectSound();

						             Loading.Instance.SetActive(true);
						             BaseSingleton<GameApiManager>.Instance.DoPartyGvGAutoFormationApi(
						                 GuildBattlePartyUI.Instance.SelectedPartyId, GuildBattlePartyUI.Instance.SelectedPartyInfo.ShipId,
						                 (doResult) =>
						                {
                                                Loading.Instance.SetActive(false);
                                                 GuildBattlePartyPartyInfo partyInfo = GuildBattlePartyUI.Instance.SelectedPartyInfo;
						                    int cost = 0;
						                    if (resultDic.ContainsKey("party"))
						                    {
							                    List<object> partyList = resultDic.GetObject<List<object>>("party");
							                    for (int i = 0; i < partyList.Count; i++)
							                    {
								                    Dictionary<string, object> charData = (Dictionary<string, object>)partyList[i];
								                    int charId = charData.GetObject<int>("char_id");
								                    int positionId = charData.GetObject<int>("position_id");
								                    // The cost is summed from the locally known
								                    // characters. For example, costs 10 and 12 plus one
								                    // id missing from `UserChars` give 22, and the
								                    // missing one's slot is set to -1.
								                    if (BaseSingleton<UserDataManager>.Instance.UserChars.ContainsKey(charId)) cost += BaseSingleton<UserDataManager>.Instance.UserChars[charId].Cost;
								                    partyInfo.SetChar(BaseSingleton<UserDataManager>.Instance.UserChars.ContainsKey(charId) ? BaseSingleton<UserDataManager>.Instance.UserChars[charId].CharId : -1, positionId);
							                    }
						                    }
						                    partyInfo.TotalAttack = totalAtk;
						                    partyInfo.TotalHp = totalHp;
						                    partyInfo.TotalCost = cost;
						                    UpdateView();
						                },
						                 (doResult) =>
						                {

						                });
					}
					);
                },
                 (result) =>
                {

                });
    }

	/// <summary>
	/// The confirm callback records the currently selected party as the copy source, shows its copy
	/// message, and only then turns copy mode on. The loop waits until copy mode is active.
	/// </summary>
	private IEnumerator CopyPartyCor()
	{
		copyToConfirmPopup.Open(() => {
			copyFromPartyId = GuildBattlePartyUI.Instance.SelectedPartyId;
			if (partyObjectList.ContainsKey(copyFromPartyId)) {
				partyObjectList[copyFromPartyId].SetCopyMessageActive(true);
			}
			IsCopyMode = true;
		});

		while (true) {
			if (IsCopyMode) break;
			yield return null;
		}

		yield return null;
	}

	public void OnCopyPartyButton()
	{
		// The same button cancels copy mode when it is active.
		if (IsCopyMode) {
			// SE再生
			SoundManager.PlayCancelSound();
			IsCopyMode = false;
		} else {
			// SE再生
			SoundManager.PlaySelectSound();
			StartCoroutine(CopyPartyCor());
		}
	}

	/// <summary>
	/// 現在の部隊を選択するボタン
	/// このボタンは部隊切り替えを行うのみ
	/// </summary>
	public void OnSetGvGParty()
	{
		// SE再生
		SoundManager.PlaySelectSound();

		// `UserInfo.SelectedPartyId` is the battle party on the server side and changes only after
		// `ChangePartyGvGApi` succeeds; `GuildBattlePartyUI.Instance.SelectedPartyId` is the party
		// selected on this page. If the two already match, no request is sent.
		if (GuildBattlePartyUI.Instance.UserInfo.SelectedPartyId == GuildBattlePartyUI.Instance.SelectedPartyId) {
			return;
		}

		Loading.Instance.SetActive(true);
		BaseSingleton<GameApiManager>.Instance.ChangePartyGvGApi(GuildBattlePartyUI.Instance.SelectedPartyId,
			(result) => {
				int old = GuildBattlePartyUI.Instance.UserInfo.SelectedPartyId;
				GuildBattlePartyUI.Instance.UserInfo.SelectedPartyId = GuildBattlePartyUI.Instance.SelectedPartyId;

				// 古い方からはずして
				if (partyObjectList.ContainsKey(old)) {
					partyObjectList[old].UpdateSelectedView();
				}
				// 新しい方を選択する
				partyObjectList[GuildBattlePartyUI.Instance.SelectedPartyId].UpdateSelectedView();
				Loading.Instance.SetActive(false);
			},
			(result) => {
				
			});
	}

	public void OnSelectMemberButton()
	{
		// SE再生
		SoundManager.PlaySelectSound();

		ChangePageSelectMember(GuildBattlePartyUI.Instance.SelectedPartyId);
	}

	private void ChangePageSelectMember(int partyId)
	{
		SoundManager.PlaySelectSound();

		GuildBattlePartyUI.Instance.SelectedPartyId = partyId;
		GuildBattlePartyUI.Instance.SetPage(GuildBattlePartyUI.PageType.SelectMember, false);
	}

	/// <summary>
	/// Refreshes the entry times, then creates any missing list object and updates the status and
	/// highlight of every party. Objects are named "_" plus the id as two digits, for example id 3
	/// becomes "_03".
	/// </summary>
	private void UpdateView()
    {
		//GVGエントリー日時表示
		UpdateGvgEntryTime();

		foreach (KeyValuePair<int, GuildBattlePartyPartyInfo> pair in GuildBattlePartyUI.Instance.UserInfo.PartyInfo) {
			if (!partyObjectList.ContainsKey(pair.Key)) {
				GuildBattlePartySelectPartyObject partyObject = Instantiate(partyObjectPrefab);
				partyObject.transform.SetParent(listTable.transform);
				partyObject.transform.localScale = Vector3.one;
				partyObject.transform.localPosition = Vector3.zero;
				partyObject.name = "_" + pair.Key.ToString("00");
				partyObject.SetCopyMessageActive(false);
				partyObject.gameObject.SetActive(true);

				partyObjectList.Add(pair.Key, partyObject);
			}

			partyObjectList[pair.Key].SetStatus(pair.Value);
			partyObjectList[pair.Key].UpdateSelectedView();
		}
	}

	private void UpdateGvgEntryTime()
	{
		List<GuildBattlePartyEntryTime> entryTimeList = GuildBattlePartyUI.Instance.UserInfo.EntryTimeList;

		// The loop is bounded by both the entry list and the time labels. The same index is used
		// for `gvgSupportFlagLabel`, so that list needs at least as many labels; for example,
		// entry time 9 shows "09".
		for (int i = 0; i < entryTimeList.Count && i < gvgEntryTimeLabel.Count; i++) {
			gvgEntryTimeLabel[i].text = string.Format("{0:D2}", entryTimeList[i].EntryTime);
			gvgSupportFlagLabel[i].text = entryTimeList[i].IsSupport ? SUPPORT_MEMBER_TEXT : SUPPORT_NON_MEMBER_TEXT;
		}
	}

	public override void OnSceneDisable()
	{
		// Makes the list start from the top again when the page is next enabled.
		isScrollViewUpdate = true;
	}

	private void OnEnable()
	{
		CharManager.instance.titleLabel.text = TITLE_LABEL;
		partyObjectPrefab.gameObject.SetActive(false);
		// Showing the page always leaves copy mode, which also clears any chosen source.
		IsCopyMode = false;
		UpdateView();

		//一度読み終わった後戻ってきたときにも、リストの上部から表示されるようにする
		if (isScrollViewUpdate) {
			isScrollViewUpdate = false;
			listTable.repositionNow = true;
			scrollView.SetDragAmount(0, 0, true);
			// The scroll position is reset one frame later, after the table has repositioned.
			CoroutineManager.WaitFrame(1, () => {
				scrollView.ResetPosition();
			});
		}
	}
}
