/*
 * Drives a swipeable status area on the menu that cycles among raid boss, next achievement, GvG
 * ship and ship-count cards. InitStatus fills each card from MainMenuModel and master or user
 * data, adds only the cards that have data to slideList in raid, achievement, GvG, ship order, and
 * wires press and release messages on this object. OnTap stores the press x. OnRelease treats a
 * short release as a tap that opens the current card's page, or else sets slideCheck to request a
 * slide, which Update hands to CheckSlideAnim to animate with LeanTween. SetStart returns to the
 * first card once InitStatus has run.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class MenuSideStatus : MonoBehaviour {
	/// <summary>
	/// Card references left unset in the inspector are found by child name in Awake, and these are
	/// the same names that OnRelease matches on.
	/// </summary>
	public GameObject nextChallenge;
	public GameObject gvgShipProssess;
	public GameObject shipProssess;
	public GameObject raidBoss;

	/// <summary>
	/// Pending slide direction: +1 or -1 set by OnRelease, 0 when there is none; CheckSlideAnim
	/// consumes it.
	/// </summary>
	private int slideCheck = 0;
	/// <summary>
	/// Screen x of the last press, recorded by OnTap and compared in OnRelease.
	/// </summary>
	private float tapPosX;
	private int slideIndex = 0;
	private List<GameObject> slideList;
	private Animation slideAnim;
	/// <summary>
	/// Starts true and is not changed here, so InitStatus adds the ship-count card and slideList
	/// has at least one entry before it is indexed.
	/// </summary>
	private bool isShipProssess = true;
	/// <summary>
	/// Cleared in InitStatus when GvGShipId is negative; SetGvGShipData then returns without
	/// filling or adding the GvG card.
	/// </summary>
	private bool isGvGShipProssess = true;
	private bool isInit = false;
	private Action soundAction;
	/// <summary>
	/// True from the start of a slide until the incoming card's tween completes; new slides wait
	/// while it is set.
	/// </summary>
	private bool isTweening = false;

	void Awake () {
		if( raidBoss == null ){
			raidBoss = transform.FindChild( "Raid_Data" ).gameObject;
		}
		if( shipProssess == null ){
			shipProssess = transform.FindChild( "Ship_Possess" ).gameObject;
		}
		if( nextChallenge == null ) {
			nextChallenge = transform.FindChild ("Next_Challenge").gameObject;
		}
		if( gvgShipProssess == null ){
			gvgShipProssess = transform.FindChild( "GvG_Stats" ).gameObject;
		}
	}

	/// <summary>
	/// Each card is hidden first and added only when its data exists; a RaidBossId of 0, or a
	/// NextAchieve that is 0 or missing from master data, leaves that card out.
	/// </summary>
	public void InitStatus ( MainMenuModel menuData, Action soundAction ) {
		this.soundAction = soundAction;
		slideList = new List<GameObject> ();

		raidBoss.SetActive (false);
		if (menuData.RaidBossId != 0) {
			raidBoss.transform.FindChild( "Image_Boss" ).GetComponent<UITexture>().mainTexture = ResourceLoader.Load<Texture2D>( AssetBundlePath.GetCharacterTexturePath( AssetBundlePath.CharacterTextureType.Icon, menuData.RaidBossId ));
			raidBoss.transform.FindChild( "Label_BossName" ).GetComponent<UILabel>().text = MasterDataManager.Instance.MCharList[menuData.RaidBossId].Name;
			raidBoss.transform.FindChild( "Label_BossLv" ).GetComponent<UILabel>().text = "" + menuData.RaidBossLv;
			slideList.Add (raidBoss);
		}

		nextChallenge.SetActive (false);
		if (menuData.NextAchieve != 0 && MasterDataManager.Instance.MAchievementList.HasData (menuData.NextAchieve)) {
			MAchievement m = MasterDataManager.Instance.MAchievementList [menuData.NextAchieve];
			nextChallenge.transform.FindChild ("Label_Message").GetComponent<UILabel> ().text = m.AchievementName;
			slideList.Add (nextChallenge);
		}


		gvgShipProssess.SetActive (false);
		// A negative id turns the GvG card off, and a non-negative id not found in the user's
		// ships adds nothing either.
		if (menuData.GvGShipId < 0) {
			isGvGShipProssess = false;
		} else {
			bool exist = BaseSingleton<UserDataManager>.Instance.UserShips.ContainsKey( menuData.GvGShipId );
			if( exist ){
				TUserShip userShip = BaseSingleton<UserDataManager>.Instance.UserShips[ menuData.GvGShipId ];
				// SetGvGShipData adds the GvG card itself, so it lands after the achievement card
				// and before the ship count.
				SetGvGShipData(userShip.Name, menuData.GvGShipLv, menuData.GvGShipHp, menuData.GvGShipAtk, menuData.GvGRankHp, menuData.GvGRankAtk);
				gvgShipProssess.transform.FindChild( "Image_Ship" ).GetComponent<UITexture>().mainTexture = ResourceLoader.Load<Texture2D>( "Textures/ships/" + userShip.ShipId );
			}
		}

		shipProssess.SetActive (false);
		if (isShipProssess) {
			// Shows the count of ships the user owns followed by a counter suffix, so 12 ships
			// gives "12隻".
			shipProssess.transform.FindChild("Label_Possess").GetComponent<UILabel>().text = "" + BaseSingleton<UserDataManager>.Instance.UserShips.Count + "隻";
			slideList.Add( shipProssess );
		}

		// Two UIButtonMessage components route the press to OnTap and the release to OnRelease on
		// this same object.
		UIButtonMessage ubm = gameObject.AddComponent<UIButtonMessage> ();
		ubm.target = gameObject;
		ubm.functionName = "OnTap";
		ubm.trigger = UIButtonMessage.Trigger.OnPress;
		ubm = gameObject.AddComponent<UIButtonMessage> ();
		ubm.target = gameObject;
		ubm.functionName = "OnRelease";
		ubm.trigger = UIButtonMessage.Trigger.OnRelease;
		// slideIndex is 0 on the first call, so the loop starting at 1 hides every card except the
		// one shown.
		slideList [slideIndex].SetActive (true);

		for (int i = 1; i < slideList.Count; i++) {
			slideList [i].SetActive (false);
		}

		isInit = true;
	}

	public void SetStart () {
		// Before InitStatus has run, slideList is null, so this call does nothing.
		if (!isInit) { return; }

		raidBoss.SetActive (false);
		gvgShipProssess.SetActive( false );
		shipProssess.SetActive( false );
		nextChallenge.SetActive( false );
		slideIndex = 0;
		slideList [slideIndex].SetActive (true);
		// Resets to local origin, undoing the -10 x at which a slide tween leaves the incoming
		// card.
		slideList [slideIndex].transform.localPosition = Vector3.zero;
	}

	void Update () {
		CheckSlideAnim ();
	}

	/// <summary>
	/// 横スライドチェック
	/// </summary>
	private void CheckSlideAnim () {
		// Returning while a tween runs leaves slideCheck set, so a swipe made mid-animation still
		// runs once the current tween finishes.
		if (slideCheck == 0) { return; }
		if( isTweening == true ){
			return;
		}

		GameObject prevPanel, nextPanel;

		prevPanel = slideList [slideIndex ];
		isTweening = true;
		// The outgoing card always moves to x 360 and the incoming one always enters from 360,
		// whichever way the swipe went.
		LeanTween.moveLocalX (prevPanel, 360f, 0.5f).setEase (LeanTweenType.easeOutQuad).setOnComplete(()=>{
			prevPanel.SetActive(false);
		});

		// Wraps around: with 3 cards, index 2 plus 1 becomes 0, and index 0 minus 1 becomes 2.
		slideIndex += slideCheck;
		if (slideIndex >= slideList.Count) {
			slideIndex = 0;
		} else if (slideIndex < 0) {
			slideIndex = slideList.Count - 1;
		}
		nextPanel = slideList [slideIndex];
		nextPanel.transform.localPosition = new Vector3( 360, 0, 0 );
		nextPanel.SetActive (true);
		// easeOutBack overshoots before settling at -10; isTweening is cleared only here, so the
		// next slide waits for the incoming card.
		LeanTween.moveLocalX (nextPanel, -10f, 0.5f).setEase (LeanTweenType.easeOutBack).setOnComplete (() => {
			isTweening = false;
		});

		slideCheck = 0;
	}

	/// <summary>
	/// リリース判定
	/// </summary>
	private void OnRelease (GameObject sender){
		// A release within 10 units of the press x on either side counts as a tap: a press at 100
		// and release at 105 is a tap, while a release at 110 is not.
		float judgeWidth = 10f;

		//タップした場合
		if( tapPosX - judgeWidth < Input.mousePosition.x ){
			if( tapPosX + judgeWidth > Input.mousePosition.x ){
				if (soundAction != null) {
					soundAction ();
				}
				// Disables the collider so no further press or release reaches this object while
				// the scene change runs.
				gameObject.GetComponent<BoxCollider> ().enabled = false;
				string url;
				// Dispatches on the GameObject name of the current card; each web view case stores
				// its URL in GameWork before changing scene.
				switch( slideList[slideIndex].name ){
				case "Next_Challenge":
					url = EnvironmentConfig.BaseURL + "/achievement";
					BaseSingleton<GameWork>.Instance.simple_webview_url = url;
					MyPageSceneManager.ChangeSceneAsync( TFSceneManager.SIMPLE_WEBVIEW, url, string.Empty, null );
					break;
				case "GvG_Stats":
					MyPageSceneManager.ChangeSceneAsync( MyPageSceneManager.SCENE_NAMES.CrewManagementTop.ToString(), MyPageSceneManager.PAGE_NAMES.PartyGvG.ToString(), string.Empty, null );
					break;
				case "Ship_Possess":
				url = EnvironmentConfig.BaseURL + "/dock/connect";
					GameWork gw = BaseSingleton< GameWork >.Instance;
					gw.simple_webview_url = url;
					// Only the ship case also sets simple_webview_visivility to false.
					gw.simple_webview_visivility = false;
					MyPageSceneManager.ChangeSceneAsync( TFSceneManager.SIMPLE_WEBVIEW, url, string.Empty, null );
					break;
				case "Raid_Data":
					url = EnvironmentConfig.BaseURL + "/eventRaidBoss";
					BaseSingleton<GameWork>.Instance.simple_webview_url = url;
					MyPageSceneManager.ChangeSceneAsync( TFSceneManager.SIMPLE_WEBVIEW, url, string.Empty, null );
					break;
				default:
					url = "notLink";
					break;
				}
				return;
			}
		}

		//スライドするオブジェクトが無い場合
		if( slideList.Count <= 1 ){ return; }

		//リリースしたときの処理
		if( tapPosX + base.gameObject.GetComponent<BoxCollider>().size.x/5 < Input.mousePosition.x ){
			slideCheck = 1;
		} else if (tapPosX - base.gameObject.GetComponent<BoxCollider>().size.x/5 > Input.mousePosition.x) {
			slideCheck = -1;
		}
	}

	/// <summary>
	/// タッチ判定
	/// </summary>
	private void OnTap (GameObject sender){
		tapPosX = Input.mousePosition.x;
	}

	/// <summary>
	/// 船団戦のステータスを差し替え
	/// </summary>
	public void SetGvGShipData ( string shipName, int shipLv, int shipHp, int shipAtk, int shipHpRank, int shipAtkRank ) {
		// Needs the slideList that InitStatus creates, and every call that gets past this check
		// adds the GvG card to it.
		if (!isGvGShipProssess) {
			return;
		}

		UILabel label;
		label = gvgShipProssess.transform.FindChild ("Label_ShipName").GetComponent<UILabel> ();
		label.text = shipName;

		UILabel textLv = gvgShipProssess.transform.FindChild("Text_Lv").GetComponent<UILabel>();
		label = textLv;
		UILabel labelL = gvgShipProssess.transform.FindChild("Label_Lv").GetComponent<UILabel>();
				labelL.text = "" + shipLv;
		UILabel textHp = gvgShipProssess.transform.FindChild ("Text_HP").GetComponent<UILabel> ();
		UILabel labelHp = gvgShipProssess.transform.FindChild ("Label_HP").GetComponent<UILabel> ();
		labelHp.text = "" + shipHp;
		label = labelHp;
		label.text = "" + shipHp;
		UISprite hpIcon = gvgShipProssess.transform.FindChild ("Icon_HpRank").GetComponent<UISprite> ();
		// Rank icons are named "rank_icon_" plus RankName, so rank 6 gives "rank_icon_s".
		hpIcon.spriteName = "rank_icon_"+RankName (shipHpRank);

		UILabel atk = gvgShipProssess.transform.FindChild ("Text_ATK").GetComponent<UILabel> ();
		UILabel labelAtk = gvgShipProssess.transform.FindChild ("Label_ATK").GetComponent<UILabel> ();
		labelAtk.text = "" + shipAtk;
		label = labelAtk;
		UISprite atkIcon = gvgShipProssess.transform.FindChild ("Icon_AtkRank").GetComponent<UISprite> ();
		atkIcon.spriteName = "rank_icon_"+RankName (shipAtkRank);

		slideList.Add (gvgShipProssess);
	}

	/// <summary>
	/// Ranks 0 and 1 share "e", ranks 2 to 7 map to "d" through "ss", and any other value falls
	/// back to "e".
	/// </summary>
	string RankName (int rank) {
		switch (rank) {
		case 0:
		case 1:
			return "e";
		case 2:
			return "d";
		case 3:
			return "c";
		case 4:
			return "b";
		case 5:
			return "a";
		case 6:
			return "s";
		case 7:
			return "ss";
		}

		return "e";
	}
}
