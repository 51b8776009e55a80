/*
 * Runs the potential screen: a main page plus popups for choosing items, confirming, results, the
 * awakening skill and help. currentPage gates every button handler so each acts only from certain
 * pages. Plus and minus presses, repeated while held through the Update poll, change item counts
 * and the TotalExp and AfterExp on PotentialUp, and CalcPotentialUpExp turns these into a
 * predicted level capped by Rank. Confirm copies that prediction; Result sends the chosen amounts,
 * syncs user data, reloads the character, plays the level up effect and voice, then opens the
 * result popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 潜在能力 Controller
/// </summary>
public class PotentialController : BaseViewController
{
	/// <summary>
	/// Which page is open; each button handler switches on this and ignores presses from pages it
	/// does not handle.
	/// </summary>
	public enum PageType
	{
		MainPage = 0,
		PotentialUp = 1,
		Confirm = 2,
		Result = 3,
		AwakenSkill = 4,
		Help = 5,
	};

	[System.Serializable]
	public class PopupList
	{
		public GameObject potentialUp;
		public GameObject confirm;
		public GameObject result;
		public GameObject awakeningSkill;
		public GameObject help;
	}

	public const int MAX_POTENTIAL_LV = 4;

	private int getExp;						// 潜在排兵数に加算する
	private int currentLv;					// 現在の潜在Lv
	private int afterLv;					// 排兵後の潜在Lv
	private int currentExp;					// 現在の潜在経験値
	private int afterExp;					// 排兵後の潜在経験値(Lv毎に初期化)
	private int afterNecessaryExp;			// 排兵後の必要経験値(Lv毎に次のLvの必要経験値に更新)
	private bool limitBuildUpFlag;			// 限界突破の場所に到達したか

	private TUserChar charaInfo;     // 現在のキャラ情報
	private PageType currentPage;       // 現在のページ情報

	[SerializeField]
	private PotentialUI potentialUI;    // 潜在能力画面 ユーザーインターフェースクラス
	[SerializeField]
	private PopupList popupList;        // 各ページ情報リスト
	[SerializeField]
	private GameObject lvUpEffect;      // Lvが上がった際のエフェクト

	[SerializeField]
	private float waitTimeAfterVoice;   // 限界突破時に全画面表示時、バイブレーション再生のためにボイス再生後に処理を止める

	/// <summary>
	/// Set by CalcPotentialUpExp when the selection passes Rank; confirm and result then show one
	/// below the level's necessary exp instead of afterExp.
	/// </summary>
	bool isLvOver;	//潜在経験値が貯まりすぎてただし全部使用できないか

	/// <summary>
	/// Rebuilt on each result press with one item_id and amount entry per item slot, including
	/// slots with zero selected.
	/// </summary>
	List<Dictionary<string, int>> potentialUpItemData = new List<Dictionary<string, int>>();    // 送信する潜在経験値のデータリスト
	string reservation_pattern = "Potential";

	[SerializeField]
	private float awakeEffectTime = 3.5f;

	public override void Awake()
	{
		// プッシュボタン関連の処理初期化
		isPressed = false;
		btnPressed = null;
		nextTime = 0;

		// Only sizes the item array from the child count of the Item node; InitButtonAction fills
		// the slots in Start, so the array holds nulls until then.
		int itemNum = transform.Find("PopUpPanel/Popup_PotentialUp/Item").childCount;
		potentialUI.PotentialUp.PotentialUpItem = new PotentialUpItem[itemNum];
	}

	protected override void OnEnable()
	{
		// ポップアップページ情報初期化
		popupList.help.SetActive(false);
		popupList.awakeningSkill.SetActive(false);
		popupList.potentialUp.SetActive(false);
		popupList.confirm.SetActive(false);
		popupList.result.SetActive(false);

		// Every enable starts on the main page with all popups closed, and SetCurrentData reads
		// charaInfo, so SetPageMoveArgs must have run before this.
		currentPage = PageType.MainPage;

		SetCurrentData();
		potentialUI.PotentialResult.SetCurrentData(currentExp, currentLv, charaInfo.PotentialLv + 1);
		potentialUI.InitPotentialPage(charaInfo);

		EntryBackAction();
	}

	private void EntryBackAction()
	{
		// Replaces any back handler set earlier, so the back action fades this screen out instead.
		CharManager.instance.specialAction = BackPage;
	}

	private void BackPage()
	{
		var anim = transform.Find("MainPanel").GetComponent<Animation>();
		StartCoroutine(BackPage(anim));
	}

	private IEnumerator BackPage(Animation anim)
	{
		anim.Play("Myself_FadeOut");
		while (true)
		{
			if (!anim.isPlaying)
			{
				break;
			}
			yield return null;
		}
		CharManager.instance.OnReturn(new object[] { charaInfo });
	}

	private void Start()
	{
		InitButtonAction();
	}

	private void Update()
	{
		UpdateButtonPressed();
	}

	/// <summary>
	/// キャラクター画像のロード処理
	/// </summary>
	/// <returns></returns>
	private IEnumerator LoadFullSizeChara()
	{
		// Clears the old texture, starts loading this character's full-size image and polls
		// IsLoadComplete every frame. The effect object is kept hidden during this, and once
		// loading finishes the texture is copied to the back and silhouette layers.
		var fullSizeChara = lvUpEffect.GetComponent<cfFullSizeCharacter>();
		fullSizeChara.CharTexture.mainTexture = null;
		fullSizeChara.LoadTexture(charaInfo.CharId);

		while (true)
		{
			if (fullSizeChara.IsLoadComplete)
			{
				SetStateLvUpEffect(false);
				break;
			}
			yield return null;
		}

		UITexture charaBack = fullSizeChara.transform.Find("MainPanel/Character_Back").GetComponent<UITexture>();
		UITexture charaSilhouette = fullSizeChara.transform.Find("MainPanel/Character_Silhouette").GetComponent<UITexture>();


		charaBack.mainTexture = fullSizeChara.CharTexture.mainTexture;
		charaSilhouette.mainTexture = fullSizeChara.CharTexture.mainTexture;
	}

	// 排兵前の情報をセットする
	private void SetCurrentData()
	{
		currentLv = charaInfo.PotentialLv;
		currentExp = charaInfo.PotentialExp;
	}

	// 排兵後の情報をセットする
	private void SetAfterData()
	{
		afterLv = potentialUI.PotentialUp.AfterLv;
		afterExp = potentialUI.PotentialUp.AfterExp;
		afterNecessaryExp = potentialUI.PotentialUp.AfterNecessaryExp;
	}

	public void OnPressIncreaseSelectedCount()
	{
		var btn = UIButton.current;
		IncreaseItemCount(btn);
	}

	private void IncreaseItemCount(UIButton btn)
	{
		var item = btn.gameObject.GetComponentInParent<PotentialUpItem>();
		if(item == null)
		{
			return;
		}

		//リミットブレイクした後にアイテムを+ボタンで増やしても何も変化しないように
		if( potentialUI.PotentialUp.AfterLv >= charaInfo.Rank)
		{
			// Once the predicted level has reached Rank, a plus press adds nothing and only
			// refreshes the item display.
			potentialUI.PotentialUp.UpdateUseItem(charaInfo);
			return;
		}

		// Selection is capped at the possessed count, and the possession label shows how many
		// would remain.
		if (item.SelectedCount < item.PossessionCount)
		{
			SoundManager.PlaySelectSound();
			item.SelectedCount ++;
			item.LabelSelected.text = item.SelectedCount.ToString();
			item.LabelPossession.text = (item.PossessionCount - item.SelectedCount).ToString();

			// Both totals grow by the item's exp, and CalcPotentialUpExp then moves any overflow
			// into the predicted level.
			potentialUI.PotentialUp.TotalExp += item.CalculateExp;
			potentialUI.PotentialUp.AfterExp += item.CalculateExp;

			CalcPotentialUpExp();
		}
	}

	public void OnPressDecreaseSelectedCount()
	{
		var btn = UIButton.current;
		DecreaseItemCount(btn);
	}

	private void DecreaseItemCount(UIButton btn)
	{
		var item = btn.gameObject.GetComponentInParent<PotentialUpItem>();
		if (item == null)
		{
			return;
		}

		// The count never goes below zero. The subtraction can make AfterExp negative, which
		// CalcPotentialUpExp undoes by stepping the level down.
		if (item.SelectedCount > 0)
		{
			SoundManager.PlaySelectSound();
			item.SelectedCount --;
			item.LabelSelected.text = item.SelectedCount.ToString();
			item.LabelPossession.text = (item.PossessionCount - item.SelectedCount).ToString();

			potentialUI.PotentialUp.TotalExp -= item.CalculateExp;
			potentialUI.PotentialUp.AfterExp -= item.CalculateExp;

			CalcPotentialUpExp();
		}
	}

	/// <summary>
	/// 選択した潜在能力の経験値で上昇するLvを計算する
	/// </summary>
	public void CalcPotentialUpExp()
	{
		// Recursively normalizes AfterExp, the exp inside AfterLv, against AfterNecessaryExp, the
		// exp that level needs. For example, AfterLv 1, AfterExp 150 and a need of 100 give
		// AfterLv 2 and AfterExp 50; the need then becomes the level 2 value, and the call repeats
		// until AfterExp is below it.
		isLvOver = false;

		getExp = potentialUI.PotentialUp.TotalExp;
		if (potentialUI.PotentialUp.AfterExp >= potentialUI.PotentialUp.AfterNecessaryExp)
		{	
			// A level already above MAX_POTENTIAL_LV is clamped to it, and the method stops
			// without refreshing the items.
			if(potentialUI.PotentialUp.AfterLv > MAX_POTENTIAL_LV)
			{
				potentialUI.PotentialUp.AfterLv = MAX_POTENTIAL_LV;
				return;
			}

			potentialUI.PotentialUp.AfterLv ++;

			// Crossing Rank caps the level at Rank, sets isLvOver, and replaces getExp with the
			// exp needed from currentLv through Rank, minus one. For example, currentLv 1 and Rank
			// 2 with needs of 100 and 200 give getExp 299.
			if(potentialUI.PotentialUp.AfterLv > charaInfo.Rank)
			{
				getExp = 0;
				for(int i=currentLv; i<=charaInfo.Rank; i++)
				{
					getExp += charaInfo.GetNecessaryExpPotentialLv(i);
				}
				getExp--;

				//全部使う事はできない場合
				potentialUI.PotentialUp.AfterLv = charaInfo.Rank;
				potentialUI.PotentialUp.UpdateUseItem(charaInfo);
				isLvOver = true;
				return;
			}

			potentialUI.PotentialUp.AfterExp -= potentialUI.PotentialUp.AfterNecessaryExp;
			potentialUI.PotentialUp.AfterNecessaryExp = charaInfo.GetNecessaryExpPotentialLv(potentialUI.PotentialUp.AfterLv);

			CalcPotentialUpExp();
		}
		else if (potentialUI.PotentialUp.AfterExp < 0)
		{
			// Negative AfterExp borrows from the level below: AfterLv 2 with AfterExp -30 and a
			// level 1 need of 100 becomes AfterLv 1 with AfterExp 70, and the method then
			// recurses.
			isLvOver = false;
			potentialUI.PotentialUp.AfterLv--;
			potentialUI.PotentialUp.AfterExp += charaInfo.GetNecessaryExpPotentialLv(potentialUI.PotentialUp.AfterLv);
			potentialUI.PotentialUp.AfterNecessaryExp = charaInfo.GetNecessaryExpPotentialLv(potentialUI.PotentialUp.AfterLv);
			
			CalcPotentialUpExp();
		}
		potentialUI.PotentialUp.UpdateUseItem(charaInfo);
	}

	/// <summary>
	/// 各ポップアップページ閉じる際のアニメーション再生
	/// </summary>
	/// <param name="closeObj"></param>
	/// <param name="animName"></param>
	/// <returns></returns>
	private IEnumerator CloseWindowAnim(GameObject closeObj, string animName)
	{
		// Plays the close animation and deactivates the object only after it stops, so the popup
		// stays visible while it closes.
		Animation anim = closeObj.GetComponent<Animation>();
		anim.Play(animName);

		while (true)
		{
			if (!anim.isPlaying)
			{
				break;
			}

			yield return null;
		}

		closeObj.SetActive(false);
	}

	/// <summary>
	/// ポップアップページ移動処理
	/// </summary>
	/// <param name="closeObj"></param>
	/// <param name="openObj"></param>
	/// <param name="animName"></param>
	/// <returns></returns>
	private IEnumerator SwitchPopup(GameObject closeObj, GameObject openObj, string animName)
	{
		yield return CloseWindowAnim(closeObj, animName);
		openObj.SetActive(true);
	}

	/// <summary>
	/// 潜在能力画面に戻る処理
	/// </summary>
	public void OnPressButtonToMain()
	{
		switch (currentPage)
		{
			case PageType.PotentialUp:
				SoundManager.PlayCancelSound();
				StartCoroutine(CloseWindowAnim(popupList.potentialUp, "Myself_PopupWindow_Close"));
				break;
			case PageType.Result:
				{
					SoundManager.PlaySelectSound();
					// Leaving the result page re-reads level and exp from charaInfo, which
					// PotentialSuccessRoutine replaced with the refreshed data, and hides the
					// popup without an animation.
					SetCurrentData();
					potentialUI.PotentialResult.SetCurrentData(currentExp, currentLv, charaInfo.PotentialLv + 1);
					potentialUI.UpdatePotentialPage(charaInfo);
					popupList.result.SetActive(false);
				}
				break;
			case PageType.AwakenSkill:
				SoundManager.PlayCancelSound();
				StartCoroutine(CloseWindowAnim(popupList.awakeningSkill, "Myself_PopupWindow_Close"));
				break;
			case PageType.Help:
				SoundManager.PlayCancelSound();
				StartCoroutine(CloseWindowAnim(popupList.help, "Climb_PopupWindow_Close"));
				break;
			default:
				return;
		}
		currentPage = PageType.MainPage;
	}

	/// <summary>
	/// 潜在能力使用画面に行く処理
	/// </summary>
	public void OnPressButtonToPotentialUp()
	{
		//ボタンが押しっぱなしになって爆走するのを防ぐため
		if( btnPressed != null)
		{
			// Clears btnPressed and isPressed through OnReleaseButton, so UpdateButtonPressed
			// stops repeating.
			OnReleaseButton(btnPressed);
		}

		switch (currentPage)
		{
			case PageType.MainPage:
				SoundManager.PlaySelectSound();
				popupList.potentialUp.SetActive(true);
				break;
			case PageType.Confirm:
				{
					SoundManager.PlayCancelSound();
					// Going back from Confirm first closes it, then reopens the item popup.
					StartCoroutine(SwitchPopup(popupList.confirm, popupList.potentialUp, "Myself_PopupWindow_Close"));
				}
				break;
			default:
				return;
		}
		currentPage = PageType.PotentialUp;
	}

	/// <summary>
	/// 潜在能力使用選択画面から選択結果確認画面に行く処理
	/// </summary>
	public void OnPressButtonToConfirm()
	{
		switch (currentPage)
		{
			case PageType.PotentialUp:
				{
					SoundManager.PlaySelectSound();
					SetAfterData();
					// With isLvOver set, the exp after is shown as one below the necessary exp of
					// afterLv, just short of the next level.
					potentialUI.PotentialConfirm.SetData(
						getExp,
						currentExp,
						currentLv,
						isLvOver? charaInfo.GetNecessaryExpPotentialLv(afterLv)-1 : afterExp ,
						afterLv,
						afterNecessaryExp,
						charaInfo.HasGvgAwakeningSkill
						);
					StartCoroutine(SwitchPopup(popupList.potentialUp, popupList.confirm, "Myself_PopupWindow_Close"));
				}
				break;
			default:
				return;
		}
		currentPage = PageType.Confirm;
		CharManager.instance.IsGvgPartyStatusChanged = true;
	}

	/// <summary>
	/// 選択結果確認画面から結果画面へ移行する処理
	/// </summary>
	public void OnPressButtonToResult()
	{
		switch (currentPage)
		{
			case PageType.Confirm:
				SoundManager.PlaySelectSound();
				potentialUpItemData.Clear();
				// One entry per item slot, in slot order; HttpConnect sends this list together
				// with the character id.
				for (int i = 0; i < potentialUI.PotentialUp.PotentialUpItem.Length; i++)
				{
					potentialUpItemData.Add(new Dictionary<string, int>()
                    {
                        {"item_id", potentialUI.PotentialUp.PotentialUpItem[i].Id},
                        {"amount", potentialUI.PotentialUp.PotentialUpItem[i].SelectedCount}
                    });
				}
				HttpConnect();
				break;
			default:
				break;
		}
		currentPage = PageType.Result;
	}

	/// <summary>
	/// 覚醒スキル確認画面を表示する処理
	/// </summary>
	public void OnPressButtonToAwakenSkill()
	{
		switch (currentPage)
		{
			case PageType.MainPage:
				SoundManager.PlaySelectSound();
				popupList.awakeningSkill.SetActive(true);
				break;
			default:
				return;
		}
		currentPage = PageType.AwakenSkill;
	}

	/// <summary>
	/// ヘルプ画面を表示する処理
	/// </summary>
	public void OnPressButtonToHelp()
	{
		switch (currentPage)
		{
			case PageType.MainPage:
				{
					SoundManager.PlaySelectSound();
					UIScrollView scrollView = popupList.help.transform.Find("About_AwakeningSkill/ScrollView").GetComponent<UIScrollView>();
					scrollView.SetDragAmount(0, 0, false);
					popupList.help.SetActive(true);
				}
				break;
			default:
				return;
		}
		currentPage = PageType.Help;
	}

	private void HttpConnect()
	{
		// Loading stays shown and back stays disabled until the Connected chain or ConnectError
		// turns them back.
		Loading.Instance.SetActive(true);
		CharManager.instance.IsBackEnabled = false;
		GameApiManager.Instance.ActivatePotential(
			charaInfo.CharId, 
			potentialUpItemData, 
			Connected, ConnectError);
	}

	void Connected(object success)
	{
		// After the server accepts, the reservation pattern is checked and user data is synced. A
		// successful sync starts PotentialSuccessRoutine, and Connected2, passed as the second
		// callback, repeats the same check and sync.
		UserDataManager.Instance.CheckPatternForReservation(reservation_pattern);

		UserDataManager.Instance.SyncUserData(
			(string res) => { StartCoroutine(PotentialSuccessRoutine()); },
			Connected2, true
			);
	}

	void Connected2(string success)
    {
		UserDataManager.Instance.CheckPatternForReservation(reservation_pattern);

		UserDataManager.Instance.SyncUserData(
			(string res) => { StartCoroutine(PotentialSuccessRoutine()); },
			Connected2, true
			);
	}

	private IEnumerator PotentialSuccessRoutine()
    {
		// Order matters: the full-size image loads first, then master data must be ready before
		// charaInfo is replaced by the synced copy looked up by CharId.
		yield return LoadFullSizeChara();

		while (!MasterDataManager.Instance.LoadComplete)
		{
			yield return null;
		}

		charaInfo = UserDataManager.Instance.UserChars[charaInfo.CharId];

		potentialUI.PotentialResult.SetAfterData(
			getExp,
			isLvOver? charaInfo.GetNecessaryExpPotentialLv(afterLv)-1 : afterExp ,
			afterLv,
			afterLv + 1);
		potentialUI.PotentialResult.UpdatePage(charaInfo);

		yield return CloseWindowAnim(popupList.confirm, "Myself_PopupWindow_Close");
		StartCoroutine(ToResult(awakeEffectTime));
		Loading.Instance.SetActive(false);
		CharManager.instance.IsBackEnabled = true;
	}


	private void ConnectError(string error)
	{
		Loading.Instance.SetActive(false);
		CharManager.instance.IsBackEnabled = true;
	}

	/// <summary>
	/// LvUPする場合に結果画面を表示する処理
	/// </summary>
	/// <param name="time"></param>
	/// <returns></returns>
	private IEnumerator ToResult(float time)
	{
		yield return ShowLvUpEffect(time);
		popupList.result.SetActive(true);
	}

	public void OnSkipLvupEffect()
	{
		// StopAllCoroutines halts every coroutine on this component, including the effect wait and
		// ToResult, so the result popup is opened here directly.
		StopAllCoroutines();
		SetStateLvUpEffect(false);
		popupList.result.SetActive(true);
	}

	/// <summary>
	/// LvUPボイスを再生する処理
	/// </summary>
	/// <returns></returns>
	private IEnumerator PlayCharVoice()
	{
		var voice = SoundManager.GetVoice(charaInfo.CharId, SoundManager.VoiceType.LvUp);
		SoundManager.PlayVoice(voice);
		// Waits the clip's full length plus waitTimeAfterVoice before the effect hides.
		yield return new WaitForSeconds(voice.clip.length + waitTimeAfterVoice);
	}

	public void SetStateLvUpEffect(bool isActive)
	{
		lvUpEffect.SetActive(isActive);
		lvUpEffect.transform.Find("MainPanel").gameObject.SetActive(isActive);
	}

	/// <summary>
	/// LvUPエフェクトを再生する
	/// </summary>
	private IEnumerator ShowLvUpEffect(float time)
	{
		SetStateLvUpEffect(true);
		yield return new WaitForSeconds(time);
		yield return PlayCharVoice();
		SetStateLvUpEffect(false);
	}

	public override void SetPageMoveArgs(object[] args)
	{
		// args[0] must be a TUserChar or an int character id, which is looked up in UserChars; any
		// other type throws.
		if (!(args[0] is TUserChar) && !(args[0] is int))
		{
			throw new UnityException("args is not user_chara_data.");
		}

		if (args[0] is TUserChar)
		{
			charaInfo = args[0] as TUserChar;
		}
		else if (args[0] is int)
		{
			int charaId = (int)args[0];
			charaInfo = UserDataManager.Instance.UserChars[charaId];
		}

		DebugUtils.Log(string.Format("SetPageMoveArgs : char_id : {0}", charaInfo.CharId));

		base.SetPageMoveArgs(args);
	}

	/// <summary>
	/// ＋－ボタンに長押し機能をつける
	/// </summary>
	private void InitButtonAction()
	{
		int itemNum = potentialUI.PotentialUp.PotentialUpItem.Length;
		for (int i = 0; i < itemNum; i++)
		{
			// Slots are named Item_0 followed by the 1-based index, so slot 0 is Item_01. A slot
			// without a PotentialUpItem is skipped.
			potentialUI.PotentialUp.PotentialUpItem[i] = transform.Find("PopUpPanel/Popup_PotentialUp/Item/Item_0" + (i + 1).ToString()).GetComponent<PotentialUpItem>();
			if (potentialUI.PotentialUp.PotentialUpItem[i] == null) continue;

			string prefix = "PopUpPanel/Popup_PotentialUp/Item/Item_0" + (i + 1).ToString() + "/Button/";
			UIButton plusBtn = transform.Find(prefix + "Button_Plus").GetComponent<UIButton>();
			UIButton minuxBtn = transform.Find(prefix + "Button_Minus").GetComponent<UIButton>();

			EventDelegate.Set(plusBtn.onClick, new EventDelegate.Callback(OnPressIncreaseSelectedCount));
			EventDelegate.Set(minuxBtn.onClick, new EventDelegate.Callback(OnPressDecreaseSelectedCount));

			InitHoldAction(plusBtn);
			InitHoldAction(minuxBtn);
		}
	}

	private void InitHoldAction(UIButton btn)
	{
		// Adds a trigger whose press and release call OnPressButton and OnReleaseButton by name,
		// with the button as the argument, so renaming those methods requires changing these
		// strings.
		UIEventTrigger trigger = btn.gameObject.AddComponent<UIEventTrigger>();

		EventDelegate onPress = new EventDelegate(this, "OnPressButton");
		EventDelegate onRelease = new EventDelegate(this, "OnReleaseButton");

		onPress.parameters[0].obj = btn;
		onRelease.parameters[0].obj = btn;

		trigger.onPress.Add(onPress);
		trigger.onRelease.Add(onRelease);
	}

	//長押し関連
	bool isPressed = false;				//ボタンが押されているか判別する
	/// <summary>
	/// The button being held, or null; only that button's own release clears it.
	/// </summary>
	UIButton btnPressed = null;
	float nextTime = 0;					//次の実行時間


	private void OnPressButton(UIButton btn)
	{
		if(btn == null)
		{
			Debug.LogError("called.");
		}

		isPressed = true;
		btnPressed = btn;
		nextTime = Time.realtimeSinceStartup + 0.5f;
	}


	private void OnReleaseButton(UIButton btn)
	{
		if (btnPressed != btn)
		{
			return;
		}

		isPressed = false;
		btnPressed = null;

	}

	private void UpdateButtonPressed()
	{
		// Polled every frame. Once nextTime passes, the held button's action repeats, chosen by
		// whether its name is Button_Plus, and then repeats every 0.1 s. Holding for one second
		// gives about six repeats.
		if (isPressed == true && nextTime < Time.realtimeSinceStartup)
		{
			if(btnPressed == null)
			{
				OnReleaseButton(btnPressed);
			}

			if(btnPressed.gameObject.name == "Button_Plus")
			{
				IncreaseItemCount(btnPressed);
			}
			else
			{
				DecreaseItemCount(btnPressed);
			}
			nextTime = Time.realtimeSinceStartup + 0.1f;
		}
	}
}
