/*
 * Runs a guild battle party screen with two pages, one for choosing a party and one for choosing
 * its members. When the screen is enabled, a coroutine hides both pages and waits for the shared
 * user info from CharManager. It reloads that info if the party status flag is set, then opens the
 * member page if the selected party exists and the party page if not. SetPage pushes the page
 * being left onto a stack, and OnBackButton pops from it or closes the screen when the stack is
 * empty. Static helpers turn a power value into a rank from 1 to 7 and into a sprite name.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GuildBattlePartyUI : BaseViewController
{
	#region Enum
	/// <summary>
	/// ページタイプ
	/// </summary>
	public enum PageType
	{
		/// <summary>
		/// パーティ選択
		/// </summary>
		SelectParty,

		/// <summary>
		/// メンバー選択
		/// </summary>
		SelectMember
	}
	#endregion
	
	#region Serialize
	/// <summary>
	/// ページ親
	/// </summary>
	[SerializeField] GameObject pageParent = null;
	
	/// <summary>
	/// パーティ選択UI
	/// </summary>
	[SerializeField] GuildBattlePartySelectPartyUI selectPartyUI = null;
	
	/// <summary>
	/// メンバー選択UI
	/// </summary>
	[SerializeField] GuildBattlePartySelectMemberUI selectMemberUI = null;
	
	/// <summary>
	/// 入力Popup
	/// </summary>
	[SerializeField] InputPopupBase inputPopup = null;
	
	/// <summary>
	/// メンバー変更失敗時Popup
	/// </summary>
	[SerializeField] GuildBattlePartyChangeErrorPopup partyChangeErrorPopup = null;
	
	/// <summary>
	/// 「やめる」ボタン用のWidget
	/// </summary>
	[SerializeField] UIWidget backButtonWidget = null;
	
	/// <summary>
	/// 戻るボタン
	/// </summary>
	[SerializeField] GameObject partyGvgBackButton = null;
	#endregion

	#region Variable
	/// <summary>
	/// 現在のページ
	/// </summary>
	PageType currentPage = PageType.SelectMember;
	
	/// <summary>
	/// おすすめパーティの色
	/// </summary>
	[SerializeField] Color partyNameRecommendedColor = Color.yellow;
	
	/// <summary>
	/// おすすめ以外のパーティの色
	/// </summary>
	[SerializeField] Color partyNameDefaultColor = Color.white;
	
	/// <summary>
	/// 選択中のパーティID
	/// </summary>
	int selectedPartyId = -1;
	
	/// <summary>
	/// ページスタック
	/// </summary>
	Stack<PageType> pageStack = new Stack<PageType>();
	#endregion

	#region Property
	/// <summary>
	/// Manager
	/// </summary>
	static GuildBattlePartyUI instance = null;
	
	/// <summary>
	/// Manager
	/// </summary>
	public static GuildBattlePartyUI Instance { get { return GuildBattlePartyUI.instance; } }
	
	/// <summary>
	/// ユーザー情報
	/// </summary>
	public GuildBattlePartyUserInfo UserInfo { get { return CharManager.instance.GuildBattlePartyUserInfo; } }
		
	/// <summary>
	/// 現在のページ
	/// </summary>
	public PageType CurrentPage { get { return currentPage; } }

	/// <summary>
	/// おすすめパーティの色
	/// </summary>
	public Color PartyNameRecommendedColor { get { return partyNameRecommendedColor; } }
	
	/// <summary>
	/// おすすめ以外のパーティの色
	/// </summary>
	public Color PartyNameDefaultColor { get { return partyNameDefaultColor; } }
	
	/// <summary>
	/// ページ親PROPERTY
	/// </summary>
	public GameObject PageParent { get { return pageParent; } }
	
	/// <summary>
	/// 入力FormPROPERTY
	/// </summary>
	public InputPopupBase InputPopup { get { return inputPopup; } }
	
	/// <summary>
	/// メンバー変更失敗時Popup
	/// </summary>
	public GuildBattlePartyChangeErrorPopup PartyChangeErrorPopup { get { return partyChangeErrorPopup; } }
	
	/// <summary>
	/// 選択中のパーティID
	/// </summary>
	public int SelectedPartyId
	{
		get
		{
			// -1 means no choice has been made yet. The first read copies the stored choice from
			// UserInfo and caches it, so later reads keep the local choice until it is set again.
			if(selectedPartyId == -1)
			{
				selectedPartyId = UserInfo.SelectedPartyId;
			}
			
			return selectedPartyId;
		}
		set
		{
			selectedPartyId = value;
		}
	}
	
	/// <summary>
	/// 選択中のパーティ情報
	/// </summary>
	public GuildBattlePartyPartyInfo SelectedPartyInfo { get { return UserInfo.PartyInfo[SelectedPartyId]; } }
	#endregion
	
	#region Method
	/// <summary>
	/// ページ切り替え
	/// </summary>
	public void SetPage(PageType page,bool isBack)
	{
		// A back move must not push, or the page being left would go back onto the stack and back
		// presses could bounce between the two pages.
		if(!isBack)
		{
			AddPageStack(currentPage);
		}
		// Pages are looked up by the child whose name matches the enum member name, so each child
		// of pageParent must be named SelectParty or SelectMember.
		PageParent.transform.Find(currentPage.ToString()).GetComponent<GuildBattlePartyPageBase>().SetPageActive(false,isBack);
		currentPage = page;
		PageParent.transform.Find(currentPage.ToString()).GetComponent<GuildBattlePartyPageBase>().SetPageActive(true,isBack);
	}
	
	/// <summary>
	/// メンバー変更
	/// </summary>
	public void OnChangeMember(int charId, int partyId, int sectionId, int positionId)
	{
		PageParent.transform.Find(PageType.SelectMember.ToString()).GetComponent<GuildBattlePartySelectMemberUI>().OnChangeChar(charId, partyId, sectionId, positionId);
	}
	
	/// <summary>
	/// 戻るボタン押下時処理
	/// </summary>
	public void OnBackButton()
	{
		if(pageStack.Count > 0)
		{
			// The first SetPage pushes the page that was current before it, which starts as
			// SelectMember, so a popped page can equal the current one. Such an entry is skipped
			// by recursing. For example, with the stack holding only SelectMember while on
			// SelectMember, the pop leaves the stack empty and the recursion closes the screen.
			var targetPage = pageStack.Pop();
			if(targetPage == CurrentPage)
			{
				OnBackButton();				
				return;
			}
			
			SoundManager.PlayCancelSound();
			SetPage(targetPage, true);
		}
		else
		{
			// With nothing left to go back to, both page UIs are disabled and the local party
			// choice is reset to the stored one before CharManager leaves the screen.
			SoundManager.PlayCancelSound();
			selectPartyUI.OnSceneDisable();
			selectMemberUI.OnSceneDisable();
			SelectedPartyId = UserInfo.SelectedPartyId;
			CharManager.instance.OnBack();
		}
	}
	
	/// <summary>
	/// ページスタックに追加
	/// </summary>
	void AddPageStack(PageType type)
	{
		// Because Contains blocks repeats, each page appears at most once, so the stack never
		// holds more than two entries.
		if(!pageStack.Contains(type))
		{
			pageStack.Push(type);
		}
	}
	
	/// <summary>
	/// 初期化
	/// </summary>
	IEnumerator EnableInit()
	{
		backButtonWidget.alpha = 0.0f;
		partyGvgBackButton.SetActive (true);
		
		// Pageを非表示
		foreach (PageType page in Enum.GetValues(typeof(PageType)))
		{
			PageParent.transform.Find (page.ToString()).gameObject.SetActive (false);
		}
		
		// Checks once per frame until CharManager supplies the user info.
		while(UserInfo == null)
		{
			yield return null;
		}

		// パーティ状態が変更された場合はユーザー情報取得
		if (CharManager.instance.IsGvgPartyStatusChanged) {
			// The flag is cleared before the reload starts, and the loading indicator covers the
			// reload.
			CharManager.instance.IsGvgPartyStatusChanged = false;
			int loadingId = Loading.Instance.SetEnable();
			yield return CharManager.instance.InitGuildBattlePartyInfo ();
			Loading.Instance.SetDisable(loadingId);
		}

		if(UserInfo.PartyInfo.ContainsKey(SelectedPartyId))
		{
			SetPage(PageType.SelectMember, false);
		}
		else
		{
			SetPage(PageType.SelectParty, false);
		}
		
		// base.OnEnable runs only after the start page is chosen, because the OnEnable override
		// itself only starts this coroutine.
		base.OnEnable();
		CharManager.instance.PageMoveCategory = "PartyGvG";
		
		yield return null;
	}
	#endregion

	#region UnityMethod
	/// <summary>
	/// Disable
	/// </summary>
	void OnDisable ()
	{
		// Restores the widget alpha and hides the back button that EnableInit set up.
		backButtonWidget.alpha = 1f;
		partyGvgBackButton.SetActive (false);
	}

	/// <summary>
	/// Enable
	/// </summary>
	protected override void OnEnable ()
	{
		StartCoroutine(EnableInit());
	}
	
	/// <summary>
	/// Awake
	/// </summary>
	public override void Awake ()
	{
		base.Awake();
		
		// The most recently awoken screen becomes the static Instance.
		GuildBattlePartyUI.instance = this;
	}
	#endregion
	
	#region Static
	/// <summary>
	/// 戦力からランクに変換
	/// </summary>
	public static int NumToRank(int power)
	{
		// Each bound is exclusive. For example, a power of 12999 gives rank 3 and 13000 gives rank
		// 4. Any value below 3000, including a negative one, gives rank 1.
		if(power < 3000)
		{
			return 1;
		}
		else if(power < 8000)
		{
			return 2;
		}
		else if(power < 13000)
		{
			return 3;
		}
		else if(power < 25000)
		{
			return 4;
		}
		else if(power < 40000)
		{
			return 5;
		}
		else if(power < 80000)
		{
			return 6;
		}
		
		return 7;
	}
	
	/// <summary>
	/// 戦力画像名取得
	/// </summary>
	public static string NumToSpriteName(int power)
	{
		return RankToSpriteName(NumToRank(power));
	}
	
	/// <summary>
	/// ランクの画像名取得
	/// </summary>
	public static string RankToSpriteName(int rank)
	{
		switch(rank)
		{
			case 1: return "rank_icon_e";
			case 2: return "rank_icon_d";
			case 3: return "rank_icon_c";
			case 4: return "rank_icon_b";
			case 5: return "rank_icon_a";
			case 6: return "rank_icon_s";
			// Rank 7, and any number outside 1 to 6, maps to the ss sprite.
			default: return "rank_icon_ss";
		}
	}
	#endregion
}
