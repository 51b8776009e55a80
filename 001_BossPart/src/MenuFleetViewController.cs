/*
 * Drives a fleet detail screen for the player's own fleet or for another fleet. Awake resolves
 * scene references and starts the Init coroutine. Init shows the loading indicator, takes an
 * optional fleet ID, background and BGM from the current page arguments, waits for master data,
 * then requests guild data. The response either sends the player to the in-game web view, when it
 * carries a URL, or fills the screen through InitScene. OnEnable refreshes sound, character and
 * counters once data exists. The click handlers turn a touched button's name into a path under the
 * fleet page URL and open it in the web view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MenuFleetViewController : BaseViewController
{
	#region const
	/// <summary>
	/// Placed in the NotMoveWindow label by InitScene on another fleet's page when the regulation
	/// message branch does not apply.
	/// </summary>
	const string notRequest = "現在、艦隊戦準備中、または艦隊戦中のため加入することができません。";
	/// <summary>
	/// Placed in the NotMoveWindow label by InitScene on the player's own fleet page when the
	/// regulation message branch does not apply.
	/// </summary>
	const string notOperation = "艦隊戦中、艦隊戦準備中の間は\nこの操作は実行できません。";
	const string notSecession = "現在、艦隊戦準備中、または艦隊戦中のため脱退することができません。";

	/// <summary>
	/// Confirmation body texts; InitScene picks one by fleet and request state and hands it to the
	/// FSM's body_text variable.
	/// </summary>
	const string joinMessage = "加入しますか？";
	const string requestMessage = "加入申請をしますか？";
	const string cancelRequestMessage= "加入申請を取り下げますか？";
	const string breakRequestMessage = "この操作は取り消しできません。\n本当に解散しますか？";

	/// <summary>
	/// Confirmation button captions; InitScene hands the chosen one to the FSM's button_text
	/// variable, while the join and request cases reuse the move button's own label text instead.
	/// </summary>
	const string join = "加入";
	const string request = "加入申請";
	const string cancelRequest= "取り下げる";
	const string breakRequest = "解散する";
	#endregion

	#region public
	/// <summary>
	/// Inspector references; Awake and InitScene fill many of them by fixed child paths only when
	/// they are left unset, so assigned values take priority.
	/// </summary>
	public GameObject page;
	public GameObject commentInfo;
	public GameObject requestInfo;
	public GameObject fleetStatus;
	public GameObject detailStatus;
	public GameObject memberWish;
	public GameObject baseFleetStatus;
	public Texture2D imageTex;
	public cfFullSizeCharacter imageChara;
	public GameObject memberListParent;
	public GameObject button_myGuild;
	public GameObject button_otherGuild;

	public GameObject button_master;
	public GameObject button_subMaster;
	public GameObject button_secession;
	public UILabel memberCountLabel;

	public UILabel guildMasterName;
	public UILabel guildComment;

	public GameObject title;
	public UILabel labelTitle;
	public UILabel labelTitleMessage;
	public BaseSceneManager basescenemanager;

	public GameObject memberObj;

	public GameObject rankUpAnime;
	public GameObject beforeRank_rankUp;
	public GameObject afterRank_rankUp;

	public GameObject rankDownAnime;
	public GameObject beforeRank_rankDown;
	public GameObject afterRank_rankDown;

	/// <summary>
	/// Set by DoRankChangeAnime: the TopCamera object that parents the effect, and the loaded
	/// RankUp or RankDown prefab.
	/// </summary>
	GameObject TopCam;
	GameObject RankChangeAnimation;

	/// <summary>
	/// Rank point widgets, filled by InitScene only when guildData.IsRankPoint is true and hidden
	/// otherwise.
	/// </summary>
	public GameObject rankPointButton;
	public UILabel rankPointMessageLabel;
	public UISprite prevRankIcon;
	public UISprite nextRankIcon;
	public UIProgressBar rankPointGauge;

	/// <summary>
	/// RankChangeObj is the live instance of the rank change effect until VanishRankChangeAnime
	/// destroys it; detailStatusObjParent stays null until InitScene assigns it.
	/// </summary>
	GameObject RankChangeObj;
	GameObject detailStatusObjParent;
	#endregion

	#region private
	/// <summary>
	/// Stays empty unless the page supplies at least three arguments; Init passes it unchanged to
	/// GetGuildDataResultApi.
	/// </summary>
	private string other_guild_Id = string.Empty;
	private string imageName      = string.Empty;
	private string imageBgm       = string.Empty;
	#endregion

	/// <summary>
	/// Assigned only in the success callback of the guild data request; while it is null, OnEnable
	/// does nothing beyond setting the back action.
	/// </summary>
	public GuildDataModel guildData { get; private set; }

	public override void Awake()
	{
		base.Awake();

		if (page == null)
		{
			page = gameObject.transform.FindChild("page").gameObject;
		}
		if (memberObj == null)
		{
			// Loaded member banner template; InitScene writes each member's values into it and
			// then clones it once per member.
			memberObj = ResourceLoader.Load<GameObject>("Prefabs/MyPage/Button_Member00", false, false);
		}
		if (memberListParent == null)
		{
			memberListParent = page.transform.FindChild("Anchor Top Left").FindChild("MemberList").FindChild("BannerList").gameObject;
		}
		if (button_myGuild == null)
		{
			// button_myGuild must be resolved before the master, sub-master, secession and notice
			// board lookups below, because they search under it.
			button_myGuild = page.transform.FindChild("Anchor Bottom").FindChild("Positioner").FindChild("NormalButton").gameObject;
		}
		if (button_otherGuild == null)
		{
			button_otherGuild = page.transform.FindChild("Anchor Bottom").FindChild("Positioner").FindChild("OtherButton").gameObject;
		}
		if (button_master == null)
		{
			button_master = button_myGuild.transform.FindChild("Button_Master").gameObject;
		}
		if (button_subMaster == null)
		{
			button_subMaster = button_myGuild.transform.FindChild("Button_SubMaster").gameObject;
		}
		if (button_secession == null)
		{
			button_secession = button_myGuild.transform.FindChild("Button_Secession").gameObject;
		}

		// キャラクター画像
		if (imageChara == null)
		{
			imageChara = MenuSceneManager.instance.fullSizeChar;
		}
		// Points the character texture's PlayMaker variable voiceTarget at this object; OnEnable
		// repeats this after reloading the character.
		imageChara.CharTexture.GetComponent<PlayMakerFSM>().FsmVariables.GetFsmGameObject("voiceTarget").Value = this.gameObject;

		if (commentInfo == null)
		{
			commentInfo = button_myGuild.transform.FindChild("Button_NoticeBoard").FindChild("info").gameObject;
		}

		// Data loading continues in a coroutine so it can wait for master data across frames.
		StartCoroutine(Init());
	}

	/// <summary>
	/// 初期化
	/// </summary>
	/// <returns></returns>
	private IEnumerator Init()
	{
		// ロード開始
		Loading.Instance.SetActive(true);

		// 背景スイッチャー
		MenuSceneManager.instance.bg_switcher.SwitchBg("Fleet");

		// 他ギルドID
		// 背景名
		// BGM名
		if (MyPageSceneManager.currentScene != null && MyPageSceneManager.currentScene.pageArgs != null && MyPageSceneManager.currentScene.pageArgs.Count > 2 && MyPageSceneManager.GetCurrentScene().pageArgs[0] is string)
		{
			// Argument order is fixed: 0 is the fleet ID, 1 the background name and 2 the BGM
			// name. The block runs only when there are more than two arguments and the first is a
			// string.
			other_guild_Id = (string)MyPageSceneManager.GetCurrentScene().pageArgs[0];
			imageName      = (string)MyPageSceneManager.GetCurrentScene().pageArgs[1];
			imageBgm       = (string)MyPageSceneManager.GetCurrentScene().pageArgs[2];
		}

		// 背景名が指定されていたら
		if (imageName != null || imageName != string.Empty)
		{
			// Resources.Load returns null for a missing texture, so an unknown name keeps the
			// "Fleet" background that was just switched in.
			Texture2D bgTex = Resources.Load("Textures/bg/" + imageName) as Texture2D;
			if (bgTex != null)
			{
				MenuSceneManager.instance.bg_switcher.bg_texture.mainTexture = bgTex;
			}
		}

		// BGMを鳴らす
		if (imageBgm != null && imageBgm != string.Empty)
		{
			// A page-supplied BGM always wins; the fixed track is played only when DefaultBGM is
			// null.
			SoundManager.PlayBgm(imageBgm);
		}
		else
		{
			if (DefaultBGM == null)
			{
				SoundManager.PlayBgm("bgm_1003");
			}
		}

		// マスターデータロード待ち
		while (MasterDataManager.Instance.LoadComplete == false)
		{
			// Yields one frame at a time, so the guild request is never sent before master data
			// has finished loading.
			yield return null;
		}

		// ギルド情報取得
		GameApiManager.Instance.GetGuildDataResultApi(
			other_guild_Id,
			(json) =>
			{
				// Builds a fresh model from the response's JSON dictionary; this assignment is
				// what lets OnEnable proceed on later activations.
				guildData = new GuildDataModel();
				guildData.SetData(((JsonWrapper)json).Dic);

				if (guildData.Url != null)
				{
					// When the response carries a URL, the full address is stored in GameWork for
					// the web view and InitScene is skipped, so this screen is not populated.
					GameWork.Instance.simple_webview_url = EnvironmentConfig.BaseURL + guildData.Url;
					MyPageSceneManager.ChangeSceneAsync(TFSceneManager.SIMPLE_WEBVIEW, guildData.Url, String.Empty);
				}
				else
				{
					InitScene();
				}
			},
			(error) =>
			{
				// On failure the code only switches the background again and logs the error;
				// InitScene is not run.
				MenuSceneManager.instance.bg_switcher.SwitchBg("Fleet");
				Debug.LogError(error);
			});

	}

	/// <summary>
	/// The back action is set on every enable, including the first one before guild data arrives.
	/// </summary>
	protected override void OnEnable()
	{
		base.OnEnable();

		// 戻るボタンのアクションをセットする
		MenuSceneManager.instance.SetBackAction();

		if (guildData == null) return;

		// BGMを鳴らす
		if (imageBgm != null && imageBgm != string.Empty)
		{
			SoundManager.PlayBgm(imageBgm);
		}
		else
		{
			if (DefaultBGM == null)
			{
				SoundManager.PlayBgm("bgm_1003");
			}
		}

		// キャラクター画像
		if (imageChara == null)
		{
			imageChara = MenuSceneManager.instance.fullSizeChar;
		}
		// Reloads the leader character from guildData on each re-enable, because other screens may
		// share the same full-size character object.
		imageChara.LoadTexture(guildData.LeaderCharaID, guildData.LeaderCharaPotentialLv);
		imageChara.CharTexture.GetComponent<PlayMakerFSM>().FsmVariables.GetFsmGameObject("voiceTarget").Value = this.gameObject;

		// スイッチ
		MenuSceneManager.instance.bg_switcher.SwitchBg("Fleet");

		// 背景名が指定されていたら
		if (imageName != null || imageName != string.Empty)
		{
			Texture2D bgTex = Resources.Load("Textures/bg/" + imageName) as Texture2D;
			if (bgTex != null)
			{
				MenuSceneManager.instance.bg_switcher.bg_texture.mainTexture = bgTex;
			}
		}

		imageChara.CharTexture.GetComponent<Animation>().Play();

		// 表示していたタイトルを再表示し、アニメーションを再生
		title.SetActive(true);
		title.GetComponent<Animation>().Play();

		if (guildData.IsMyGuild)
		{
			MenuSceneManager.instance.SetUnReadCnt(commentInfo);
		}
		MenuSceneManager.instance.SetInfoEventCnt();

		// requestInfo is the badge that InitScene reassigns for master roles 1 and 2.
		MenuSceneManager.instance.SetInfoCount(requestInfo, guildData.RequestCnt.ToString());

	}

	// 称号画像のセット
	private IEnumerator SetCognomenTexture(UITexture tex)
	{
		// Builds the image address from the image host, "/title_guild/" and the numeric TitleId,
		// e.g. TitleId 12 gives ".../title_guild/12.png". If the download reports an error, the
		// UITexture is left unchanged.
		string url = EnvironmentConfig.ImageHostURL + "/title_guild/" + guildData.TitleId + ".png";
		Texture2D wTex = null;

		using (WWW www = new WWW(url))
		{
			yield return www;
			if (String.IsNullOrEmpty(www.error))
			{
				wTex = www.texture;
				// Creates the target texture square, with both sides set to the downloaded image's
				// height, without mipmaps and in linear mode, before LoadImageIntoTexture fills
				// it.
				Texture2D tex2d = new Texture2D(wTex.height, wTex.height, TextureFormat.ARGB32, false, true);
				tex2d.anisoLevel = 0;

				www.LoadImageIntoTexture(tex2d);
				tex2d.Apply();
				tex.mainTexture = tex2d;
				wTex = null;
				tex2d = null;
			}
		}
	}

	/// <summary>
	/// Fills the whole screen from guildData in one pass: wish counts, status labels, the bottom
	/// buttons for the player's own fleet or another fleet, member banners, FSM variables, and the
	/// detail window. It then hides the loading indicator and plays the entrance animations.
	/// </summary>
	private void InitScene()
	{
		string message = string.Empty;
		string Button_Text = string.Empty;

		// タイトル
		bool isTitle = guildData.TitleId != 0;

		// 艦隊ステータスがセットされていない場合、セットする
		if (fleetStatus == null)
		{
			fleetStatus = page.transform.FindChild("Fleet_Status").gameObject;
		}


		// 前途希望
		for (int i = 0; i < guildData.memberList[0].isSupport.Length; i++)
		{
			// レギュラー
			UILabel regular_label = memberWish.transform.Find("WishList/Battle_" + i + "/Label_Regular/Label_Value").GetComponent<UILabel>();
			int regularCount = guildData.GetRegularCount(i);
			regular_label.text = regularCount.ToString();

			// サポート
			if (guildData.GetSupportCount(i) > guildData.MaxSupportNum)
			{
				memberWish.transform.Find("WishList/Battle_" + i + "/Label_Support/Label_Value").GetComponent<UILabel>().text = "[E63D3A]" + guildData.GetSupportCount(i) + "/" + guildData.MaxSupportNum + "[-]";
			}
			else
			{
				memberWish.transform.Find("WishList/Battle_" + i + "/Label_Support/Label_Value").GetComponent<UILabel>().text = guildData.GetSupportCount(i) + "/" + guildData.MaxSupportNum;
			}
		}

		// 所属人数

		memberCountLabel.text = guildData.memberList.Count + "/" + guildData.MaxMemberNum;

		GameObject statusInfo = fleetStatus.transform.Find("StatusInfo").gameObject;

		// 称号
		fleetStatus.SetActive(guildData.TitleName != null && guildData.TitleName.Length > 0);

		// 称号名
		UILabel titleLabel = statusInfo.transform.FindChild("Label_Cognomen").GetComponent<UILabel>();
		titleLabel.text = guildData.TitleName;
		// 称号
		UITexture cognomenTex = statusInfo.transform.FindChild("Texture_Cognomen").GetComponent<UITexture>();
		// 取得
		StartCoroutine(SetCognomenTexture(cognomenTex));

		GameObject statusInfo_guild = baseFleetStatus.transform.FindChild("GuildStatusInfo").gameObject;

		// 艦隊ランク
		UISprite icon_rank = statusInfo_guild.transform.Find("Icon_FleetRank").GetComponent<UISprite>();
		// IsDispRank is an int flag; only the value 1 shows the rank icon, with RateRank as its
		// sprite name.
		if (guildData.IsDispRank == 1)
		{
			icon_rank.spriteName = guildData.RateRank;
			icon_rank.gameObject.SetActive(true);
		}
		else
		{
			icon_rank.gameObject.SetActive(false);
		}

		// ギルドランクポイント
		if (guildData.IsRankPoint)
		{
			// ギルドランクポイントボタン表示
			rankPointButton.SetActive(true);
			nextRankIcon.spriteName = guildData.NextRankIcon;
			prevRankIcon.spriteName = guildData.PrevRankIcon;
			// The guard keeps the gauge at 0 instead of dividing by zero; otherwise 30 points out
			// of 120 fills it to 0.25.
			if (guildData.NextRankPoint <= 0)
			{
				rankPointGauge.value = 0;
			}
			else
			{
				rankPointGauge.value = (float)guildData.CurrentRankPoint / (float)guildData.NextRankPoint;
			}
			// A null message leaves the label's existing text in place.
			if (guildData.RankPointMessage != null)
			{
				rankPointMessageLabel.text = guildData.RankPointMessage;
			}
		}
		else
		{
			// ギルドランクポイントボタン非表示
			rankPointButton.SetActive(false);
		}

		// 艦隊等級
		UILabel lvLabel = statusInfo_guild.transform.FindChild("Label_Lv").GetComponent<UILabel>();
		// 勝利数
		UILabel winLabel = statusInfo_guild.transform.FindChild("Label_Wins").GetComponent<UILabel>();

		// 現在の所属人数
		UILabel numLabell = page.transform.FindChild("Anchor Top Left").transform.Find("MemberList").transform.Find("Label_MemberNum").GetComponent<UILabel>();

		// These lookups run only when the inspector left the references unset.
		if (title == null)
		{
			title = page.transform.FindChild("Anchor Top Left").FindChild("Title").gameObject;
		}

		if (labelTitle == null)
		{
			labelTitle = title.transform.FindChild("Message_base").FindChild("Label_Message").GetComponent<UILabel>();
		}

		if (labelTitleMessage == null)
		{
			labelTitleMessage = title.transform.FindChild("Title_base").FindChild("Label_Title").GetComponent<UILabel>();
		}

		// タイトル
		labelTitle.text        = guildData.GuildName;
		// labelTitle receives the guild name, and labelTitleMessage copies the text currently
		// shown in MenuSceneManager's message label.
		labelTitleMessage.text = MenuSceneManager.instance.messageLabel.text;

		lvLabel.text  = guildData.GuildLv.ToString();
		winLabel.text = guildData.WinCount.ToString() + "勝";
		numLabell.text = "所属数 " + guildData.MemberNum + "/" + guildData.MaxMemberNum;

		// 船団長の名前
		guildMasterName.text = "[8ff3ff]船団長 [-]" + guildData.MasterName;
		// 船団コメント
		guildComment.text = guildData.GuildComment;

		// 更新されないように処理を無効にする
		button_master.SetActive(false);
		button_subMaster.SetActive(false);
		button_secession.SetActive(false);

		page.SetActive(true);

		PlayMakerFSM fsm = base.gameObject.GetComponent<PlayMakerFSM>();

		// Both bottom button groups start hidden; exactly one is re-enabled by the branch below,
		// and the FSM is pointed at it.
		button_otherGuild.SetActive(false);
		button_myGuild.SetActive(false);

		// 自分のギルドではない場合
		if (!guildData.IsMyGuild)
		{
			button_otherGuild.SetActive(true);

			// 下ボタン配列登録
			fsm.FsmVariables.GetFsmGameObject("BottomButton").Value	     = button_otherGuild;
			fsm.FsmVariables.GetFsmGameObject("BottomDetailButton").Value = page.transform.FindChild("Anchor Bottom").FindChild("Positioner").FindChild("OtherDetailButton").gameObject;

			GameObject obj_other = button_otherGuild.transform.FindChild("Button_Move").gameObject;
			obj_other.SetActive(true);
			// Rewrites the first custom event of the move button so a tap raises GoMoveWindowEvent
			// in the FSM.
			obj_other.GetComponent<NGuiEventsToPlaymakerFsmEvents>().customEventsValues[0] = "GoMoveWindowEvent";
			string text_other = string.Empty;
			// A pending request takes priority and turns the button into cancel. Otherwise, when
			// requests are allowed, auto-join fleets get join and the rest get request. In every
			// other case the button is hidden. The object name is what the click handlers read
			// after stripping "Button_".
			if (guildData.IsJoinRequest == 1)
			{
				text_other = "加入申請取り消し";
				obj_other.name = "Button_CancelRequest";

				message     = cancelRequestMessage;
				Button_Text = cancelRequest;
			}
			else if (guildData.CanRequest == 1)
			{
				if (guildData.IsAutoJoinRequest == 1)
				{
					text_other = "加入する";
					message     = joinMessage;
					Button_Text = text_other;
				}
				else if (guildData.IsJoinRequest == 0)
				{
					text_other = "加入申請する";
					message     = requestMessage;
					Button_Text = text_other;
				}
				obj_other.name = "Button_Request";
			}
			else
			{
				obj_other.SetActive(false);
			}

			// The label is written even when the button is hidden, in which case it gets an empty
			// string.
			obj_other.transform.FindChild("Label").GetComponent<UILabel>().text = text_other;
		}
		else
		{
			// ボタン
			message = breakRequestMessage;
			Button_Text = breakRequest;

			// ボタン表示
			button_myGuild.SetActive(true);

			// 下ボタン配列登録
			fsm.FsmVariables.GetFsmGameObject("BottomButton").Value	     = button_myGuild;
			fsm.FsmVariables.GetFsmGameObject("BottomDetailButton").Value = page.transform.FindChild("Anchor Bottom").FindChild("Positioner").FindChild("DetailButton").gameObject;

			// MasterRole 0 shows leaving, 1 shows the master button and 2 the sub-master button.
			// Roles 1 and 2 also redirect requestInfo to the badge under button_myGuild with the
			// pending request count. Any other value shows no role button.
			switch (guildData.MasterRole)
			{
				case 0: //"一般メンバー権限";
					button_secession.SetActive(true);
				break;
				case 1: //'幹事長権限',
					button_master.SetActive(true);
					requestInfo = button_myGuild.transform.Find("requestInfo").gameObject;
					MenuSceneManager.instance.SetInfoCount(requestInfo, guildData.RequestCnt.ToString());
				break;
				case 2: //'幹事権限'
					requestInfo = button_myGuild.transform.Find("requestInfo").gameObject;
					MenuSceneManager.instance.SetInfoCount(requestInfo, guildData.RequestCnt.ToString());
					button_subMaster.SetActive(true);
				break;
			}
		}

		// 前途配列オブジェクト初期化
		UIButtonMessage message_button = memberObj.GetComponent<UIButtonMessage>();
		message_button.target = this.gameObject;


		UITexture icon_img        = memberObj.transform.FindChild("Icon_Chara").GetComponent<UITexture>();
		UILabel   name_text       = memberObj.transform.FindChild("Label_Name").GetComponent<UILabel>();
		UILabel   hp_text         = memberObj.transform.FindChild("Label_HP").GetComponent<UILabel>();
		UILabel   atk_text        = memberObj.transform.FindChild("Label_ATK").GetComponent<UILabel>();
		UISprite  hp_rank         = memberObj.transform.FindChild("Icon_HPRank").GetComponent<UISprite>();
		UISprite  atk_rank        = memberObj.transform.FindChild("Icon_ATKRank").GetComponent<UISprite>();
		UILabel   subObj1_label   = memberObj.transform.Find("Label_First_Support/Label_FirstWish").GetComponent<UILabel>();
		UILabel   subObj2_label   = memberObj.transform.Find("Label_Second_Support/Label_SecondWish").GetComponent<UILabel>();

		// 前途配列
		for (int i = 0; i < guildData.memberList.Count; i++)
		{
			// キャラのアイコン画像
			icon_img.mainTexture = ResourceLoader.Load<Texture2D>(AssetBundlePath.GetCharacterTexturePath(AssetBundlePath.CharacterTextureType.Icon, guildData.memberList[i].charaId), true, false);
			// プレイヤー名
			name_text.text  = guildData.memberList[i].name;

			// ＨＰ合計値
			hp_text.text = guildData.memberList[i].totalHp.ToString();
			// ＡＴＫ合計値
			atk_text.text = guildData.memberList[i].totalAtk.ToString();
			// ＨＰランク
			hp_rank.spriteName = "rank_icon_" + this.RankName(guildData.memberList[i].totalHpRank);
			// ＡＴＫランク
			atk_rank.spriteName = "rank_icon_" + this.RankName(guildData.memberList[i].totalAtkRank);

			// サポート一つ目
			if (guildData.memberList[i].isSupport[0])
			{
				subObj1_label.text = "サポート希望";
			}
			else
			{
				subObj1_label.text = "レギュラー希望";
			}
			// サポート二つ目
			if (guildData.memberList[i].isSupport[1])
			{
				subObj2_label.text = "サポート希望";
			}
			else
			{
				subObj2_label.text = "レギュラー希望";
			}

			// The clone is parented under the banner list and given the template's local position,
			// rotation and scale; the UIGrid reposition below lays the banners out.
			GameObject memberObjCopy = Instantiate(memberObj);
			memberObjCopy.transform.parent = memberListParent.transform;
			memberObjCopy.transform.localPosition = memberObj.transform.localPosition;
			memberObjCopy.transform.localRotation = memberObj.transform.localRotation;
			memberObjCopy.transform.localScale = memberObj.transform.localScale;

			// Other members' banners are named by user ID so OnClickMember can parse it back. The
			// player's own banner is named "my_user" and shows PlayerFrame.
			if (!guildData.memberList[i].my_user)
			{
				// オブジェクト名にユーザーIDを登録
				memberObjCopy.name = guildData.memberList[i].userId.ToString();
			}
			else
			{
				// 自分は特別枠
				memberObjCopy.transform.FindChild("PlayerFrame").gameObject.SetActive(true);
				memberObjCopy.name = "my_user";
			}
		}

		// Runs once after all banners exist, so the grid lays them out in one pass.
		memberListParent.GetComponent<UIGrid>().Reposition();

		if (detailStatus == null)
		{
			detailStatus = page.transform.FindChild("Anchor Top Left").FindChild("Status").gameObject;
		}
		detailStatusObjParent = detailStatus.transform.FindChild("Status01").gameObject;


		// 見栄えを調整

		// タイトル保持
		fsm.FsmVariables.GetFsmBool("isTitle").Value = isTitle;

		// キャンセルボタン権限
		fsm.FsmVariables.GetFsmBool("isCancel").Value = guildData.IsMove == false || !guildData.isMoveEvent;

		// 自分のギルドかどうか
		fsm.FsmVariables.GetFsmBool("isMyGuild").Value = guildData.IsMyGuild;

		// 不参加ウィンドウの文字を変更
		GameObject notMove = GameObject.Find("TopCamera").transform.FindChild("Top").FindChild("MainPanel").FindChild("NotMoveWindow").gameObject;

		// The regulation text applies only while IsMove is set outside a move event; otherwise the
		// player's own fleet gets notOperation and other fleets get notRequest.
		if ((guildData.IsMove == true) && (!guildData.isMoveEvent))
		{
			notMove.transform.FindChild("Label_Message").GetComponent<UILabel>().text = guildData.regulationMsg;
		}
		else if (guildData.IsMyGuild)
		{
			notMove.transform.FindChild("Label_Message").GetComponent<UILabel>().text = notOperation;
		}
		else
		{
			notMove.transform.FindChild("Label_Message").GetComponent<UILabel>().text = notRequest;
		}

		// フラグ保持
		fsm.FsmVariables.GetFsmBool("isAutoJoin").Value = guildData.IsAutoJoinRequest == 1;
		// body用テキスト
		fsm.FsmVariables.GetFsmString("body_text").Value = message;
		// ボタン用テキスト
		fsm.FsmVariables.GetFsmString("button_text").Value = Button_Text;
		// 読み込み完了!!
		fsm.FsmVariables.GetFsmBool("isLoadEnd").Value = true;


		// 大きいステータスウィンドウ
		UILabel lvLabelB = detailStatusObjParent.transform.FindChild("Label_Lv").GetComponent<UILabel>();
		UILabel nextEXPLabelB = detailStatusObjParent.transform.FindChild("Label_NextEXP").GetComponent<UILabel>();
		UILabel propertyLabelB = detailStatusObjParent.transform.FindChild("Label_Property").GetComponent<UILabel>();
		UILabel memberLabelB = detailStatusObjParent.transform.FindChild("Label_Member").GetComponent<UILabel>();
		UILabel foundationLabelB = detailStatusObjParent.transform.FindChild("Label_Foundation").GetComponent<UILabel>();
		UILabel masterLabelB = detailStatusObjParent.transform.FindChild("Label_Master").GetComponent<UILabel>();
		UILabel maxHpLabelB = detailStatusObjParent.transform.FindChild("Label_HP").GetComponent<UILabel>();
		UILabel winningLabelB = detailStatusObjParent.transform.FindChild("Label_winning").GetComponent<UILabel>();
		UILabel HiGPLabelB = detailStatusObjParent.transform.FindChild("Label_HiGP").GetComponent<UILabel>();
		UILabel postLabelB = detailStatusObjParent.transform.FindChild("Label_PostNum").GetComponent<UILabel>();
		UILabel congnomenLabelB = detailStatusObjParent.transform.FindChild("Label_CognomenNum").GetComponent<UILabel>();

		lvLabelB.text = guildData.GuildLv.ToString();
		nextEXPLabelB.text = guildData.RestExp.ToString() + "Exp";
		propertyLabelB.text = guildData.GuildGold.ToString() + "G";
		memberLabelB.text = "" + guildData.MemberNum + "/" + guildData.MaxMemberNum;
		foundationLabelB.text = guildData.GuildCreateAt;
		masterLabelB.text = guildData.MasterName.ToString();
		maxHpLabelB.text = guildData.KingHp.ToString();
		winningLabelB.text = guildData.WinCount.ToString() + "勝";
		HiGPLabelB.text = guildData.MaxGp;
		postLabelB.text = guildData.GuildRoleNum.ToString();
		congnomenLabelB.text = guildData.GuildTitleNum.ToString();

		// The counters are copied into MenuSceneManager before SetUnReadCnt and SetInfoEventCnt
		// refresh the badges from them.
		MenuSceneManager.instance.unReadCnt = guildData.UnReadCount;
		MenuSceneManager.instance.infoCnt = guildData.InfoCount;
		if (guildData.IsMyGuild)
		{
			MenuSceneManager.instance.SetUnReadCnt(commentInfo);
		}

		MenuSceneManager.instance.SetInfoEventCnt();

		// ロード終了!!
		Loading.Instance.SetActive(false);

		// キャラ画像を描画しアニメーションを再生
		imageChara.CharTexture.transform.localPosition = new Vector3(Screen.width, 0, 0);
		imageChara.LoadTexture(guildData.LeaderCharaID, guildData.LeaderCharaPotentialLv);
		imageChara.gameObject.SetActive(true);

		// 前途描画
		memberListParent.GetComponent<UIScrollView>().ResetPosition();

		imageChara.CharTexture.GetComponent<Animation>().Play();

		// タイトル
		title.SetActive(true);
		title.GetComponent<Animation>().Play();

		// ランクアニメーション
		DoRankChangeAnime();
	}

	/// <summary>
	/// Maps a tapped banner back to a user: "my_user" becomes the logged-in user's ID, and any
	/// other name is parsed as an int, e.g. "12345" gives 12345. A non-numeric name makes int.Parse
	/// throw. The ID is then passed to the Profile scene.
	/// </summary>
	public void OnClickMember(GameObject sender)
	{
		SoundManager.PlaySound("se_0001", true);
		int memberId = -1;

		if (sender.name.Equals("my_user"))
		{
			memberId = UserDataManager.Instance.User.UserId;
		}
		else
		{
			memberId = int.Parse(sender.name);
		}

		Debug.Log("button : " + memberId);

		MenuSceneManager.instance.ChangeScenes("Profile", memberId);
	}

	private void OnClickCharaSe()
	{
		// Plays the fleet leader's skill voice.
		SoundManager.PlayVoice(guildData.LeaderCharaID, SoundManager.VoiceType.Skill, true, false);
	}

	public void OnClick()
	{
		SoundManager.PlaySound("se_0001", true);
		// Reads the touched object's name without "Button_", e.g. "Button_Role" becomes "Role" and
		// leads to SendanPageURL + "/role".
		string button = NGuiEventsToPlaymakerFsmEvents.currentTouch.current.name.Replace("Button_", string.Empty);

		// URLを変更

		string NextURL = EnvironmentConfig.SendanPageURL;

		switch (button)
		{
			case "Member":       NextURL += "/member";     break;
			// The notice board opens the Board scene directly, so the web view code below is
			// skipped.
			case "NoticeBoard":
			PushSceneCheck();
			MyPageSceneManager.ChangeScene("Board", "Board", new List<object>() { BoardType.GUILD_BOARD });
			return;
			case "Secession":    NextURL += "/leave";      break;
			case "Role":         NextURL += "/role";       break;
			case "Title":        NextURL += "/title";      break;
			case "gvgRecord":    NextURL += "/gvgRecord";  break;
			case "Request":
			// Request and RightButton share one route: the player's own fleet goes to /doDisperse,
			// and other fleets go to /doRequest, or to /stopRequest when a request is already
			// pending.
			case "RightButton":  // 画面右下のボタン
			if (guildData.IsMyGuild)
			{
				NextURL += "/doDisperse";
			}
			else
			{
				if (guildData.IsJoinRequest != 1)
				{
					NextURL += "/doRequest";
				}
				else
				{
					// For other fleets the ID and token are appended below, as for a request.
					NextURL += "/stopRequest";
					break;
				}
			}
			break;

			// 大きいステータスウィンドウ
			case "Details":
				detailStatusObjParent.SetActive(true);
				return;
			// Unknown button names do nothing.
			default:
				NextURL = null;
			return;
		}

		// ギルドＩＤを渡さないと駄目なものに系統は、ここでＩＤを割り振る
		if (!guildData.IsMyGuild)
		{
			// Other fleets get the fleet ID and token as a query, e.g. GuildId 42 turns
			// ".../doRequest" into ".../doRequest?guild_id=42&token=" followed by the token.
			NextURL += "?guild_id=" + guildData.GuildId + "&token=" + guildData.Token;
		}

		// Registers the current scene and its page arguments before switching to the web view.
		PushSceneCheck();
		// 簡易ブラウザの場合、GameWorkに一時保存する
		GameWork.Instance.simple_webview_url = NextURL;
		// URLを移動
		MyPageSceneManager.ChangeSceneAsync(TFSceneManager.SIMPLE_WEBVIEW, NextURL, String.Empty);
	}

	/// <summary>
	/// 艦隊ステータス画面上部から遷移する選択肢ウィンドウ
	/// </summary>
	public void OnClickWindowIcon()
	{
		SoundManager.PlaySound("se_0001", true);
		// Same name-to-path scheme as OnClick, but no fleet ID or token is appended. Both
		// "Expulision" and "Expulsion" lead to /dismiss.
		string button = NGuiEventsToPlaymakerFsmEvents.currentTouch.current.name.Replace("Button_", string.Empty);

		// URLを変更
		string NextURL = EnvironmentConfig.SendanPageURL;

		switch (button)
		{
			case "Shop":            NextURL += "/shop"; break;
			case "Search":          NextURL += "/guidance"; break;
			case "Request":         NextURL += "/requestList"; break;
			case "Setting":         NextURL += "/gvgEntry"; break;
			case "PostChange":      NextURL += "/role"; break;
			case "InformationEdit": NextURL += "/setting"; break;
			case "Expulision":      NextURL += "/dismiss"; break;
			case "Expulsion":       NextURL += "/dismiss"; break;
			case "Secession":       NextURL += "/leave"; break;
			default:                NextURL = null; return;
		}

		// Runs the same steps as PushSceneCheck, only when basescenemanager is assigned.
		if (basescenemanager != null)
		{
			List<object> args = null;
			if (MyPageSceneManager.GetCurrentScene() != null) {
				args = MyPageSceneManager.GetCurrentScene().pageArgs;
			}

			MyPageSceneManager.PushSceneCheck(TFSceneManager.loadedLevelName, basescenemanager.PageMoveCategory, String.Empty, args);
		}

		// 簡易ブラウザの場合、GameWorkに一時保存する
		GameWork.Instance.simple_webview_url = NextURL;
		MyPageSceneManager.ChangeSceneAsync(TFSceneManager.SIMPLE_WEBVIEW, NextURL, String.Empty);
	}

	enum RankChange
	{
		NO_CHANGE,
		UP,
		DOWN
	}

	/// <summary>
	/// Maps a member's stat rank to the suffix of an icon sprite: 0 and 1 give "e" and 7 gives
	/// "ss", e.g. 4 gives "rank_icon_b". Values outside 0–7 fall back to "e".
	/// </summary>
	private string RankName(int rank)
	{
		switch (rank) {
		case 0:
		case 1: return "e";
		case 2: return "d";
		case 3: return "c";
		case 4: return "b";
		case 5: return "a";
		case 6: return "s";
		case 7: return "ss";
		default: return "e";
		}
	}

	/// <summary>
	/// Maps a fleet rank from 0 to 4 onto "c" through "ss"; any other value falls back to "c".
	/// </summary>
	private string GuildRankName(int rank)
	{
		switch (rank)
		{
			case 0: return "c";
			case 1: return "b";
			case 2: return "a";
			case 3: return "s";
			case 4: return "ss";
			default: return "c";
		}
	}

	/// <summary>
	/// Registered as the effect's click handler. It disables the button so further taps are
	/// ignored, then starts the alpha tween and calls VanishRankChangeAnime when the tween
	/// finishes.
	/// </summary>
	public void EndRankChangeAnime()
	{
		UIButton button = RankChangeObj.GetComponent<UIButton>();
		button.enabled = false;

		TweenAlpha tween = RankChangeObj.GetComponent<TweenAlpha>();
		tween.onFinished.Add(new EventDelegate(this, "VanishRankChangeAnime"));
		tween.enabled = true;
	}

	public void VanishRankChangeAnime()
	{
		// Deactivates and destroys the effect; the RankChangeObj field still holds the destroyed
		// object afterwards.
		RankChangeObj.SetActive(false);
		GameObject.Destroy (RankChangeObj.gameObject);
	}

	private void DoRankChangeAnime()
	{
		// DoRankAnimeFlg 0 means no effect, 1 loads RankUp and 2 loads RankDown. Any other value
		// leaves the prefab null and returns at the null check below.
		if (guildData.DoRankAnimeFlg == 0) return;

		RankChangeAnimation = null;

		TopCam = GameObject.Find("TopCamera");

		// The before and after rank images are loaded from "Textures/Fleet/" followed by the rank
		// names from guildData.
		Texture2D Before = ResourceLoader.Load<Texture2D>("Textures/Fleet/"+guildData.BeforeRank, true, false);
		Texture2D After  = ResourceLoader.Load<Texture2D>("Textures/Fleet/"+guildData.AfterRank, true, false);

		if (guildData.DoRankAnimeFlg == 1)
		{
			RankChangeAnimation = ResourceLoader.Load<GameObject>("Effects/StageEffect/Prefabs/RankUp", true, false);
		}
		else if (guildData.DoRankAnimeFlg == 2)
		{
			RankChangeAnimation = ResourceLoader.Load<GameObject>("Effects/StageEffect/Prefabs/RankDown", true, false);
		}

		if (RankChangeAnimation == null) return;

		RankChangeObj = GameObject.Instantiate(RankChangeAnimation) as GameObject;
		// SetParent keeps the world transform by default, so the local scale is reset to 1 below
		// after parenting under TopCamera.
		RankChangeObj.transform.SetParent(TopCam.transform);

		GameObject beforeRank = RankChangeObj.gameObject.transform.FindChild("Content").FindChild("img_Rera_before").gameObject;
		GameObject afterRank = RankChangeObj.gameObject.transform.FindChild("Content").FindChild("img_Rera_after").gameObject;

		beforeRank.GetComponent<UITexture>().mainTexture = Before;
		afterRank.GetComponent<UITexture>().mainTexture = After;

		RankChangeObj.transform.localScale = new Vector3(1,1,1);

		RankChangeObj.SetActive(true);

		if (RankChangeObj != null)
		{
			UIButton button = RankChangeObj.GetComponent<UIButton>();
			button.onClick.Add(new EventDelegate(this, "EndRankChangeAnime"));

			// Sizes the collider to the screen's width and height so a tap anywhere reaches the
			// button and ends the effect.
			Vector3 size = new Vector3 ();
			size.x = Screen.width;
			size.y = Screen.height;
			RankChangeObj.GetComponent<BoxCollider>().size = size;
		}
	}

	public void OnClickGuildRankRewardBtn()
	{
	}

	void OnDestroy()
	{
		// Drops the references to the texture and the banner template when this object is
		// destroyed.
		imageTex = null;
		memberObj = null;
	}

	/// <summary>
	/// Records the loaded level, basescenemanager's page category and the current page arguments
	/// through MyPageSceneManager.PushSceneCheck. The arguments are null when there is no current
	/// scene, and nothing is recorded when basescenemanager is unset.
	/// </summary>
	void PushSceneCheck()
	{
		if (basescenemanager != null)
		{
			List<object> args = null;
			if (MyPageSceneManager.GetCurrentScene() != null) {
				args = MyPageSceneManager.GetCurrentScene().pageArgs;
			}

			MyPageSceneManager.PushSceneCheck(TFSceneManager.loadedLevelName, basescenemanager.PageMoveCategory, String.Empty, args);
		}
	}

}
