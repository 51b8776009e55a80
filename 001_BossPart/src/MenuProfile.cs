/*
 * Controls the profile screen for either the logged-in user or another user. OnEnable resolves the
 * user ID in order: first MenuSceneManager's scene args, then MyPageSceneManager's page args, then
 * the logged-in user. It uses that ID to choose which button set to show and to request the
 * profile from the API. InitStatus then fills the labels, title icon and leader character from the
 * response. The navigation buttons record the current scene where needed and move to the board,
 * web view, fleet or ship screens. Name and comment edits go through a popup and an API call under
 * the loading screen. Errors show the server's message, or else a client-side message looked up
 * from the error code.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// プロフィール画面のコントローラクラス
/// </summary>
public class MenuProfile : BaseViewController
{
    // ユーザー名の最大文字数
    private const int USER_NAME_MAX_LENGTH = 8;

    // 一言の最大文字数
    private const int USER_COMMENT_MAX_LENGTH = 100;

    /// <summary>
    /// statusRoot stays hidden from OnEnable until InitStatus has filled every label.
    /// </summary>
    [SerializeField]
    private GameObject statusRoot = null;

    [SerializeField]
    private GameObject pageTitleRoot = null;

    [SerializeField]
    private UILabel userNameLabel = null;

    // 称号アイコン
    [SerializeField]
    private UITexture titleTexture = null;

    // 称号ネーム
    [SerializeField]
    private UILabel titleNameLabel = null;

    // 全身画像
    [SerializeField]
    private cfFullSizeCharacter fullSizeCharacter = null;

    // 所属艦隊
    [SerializeField]
    private UILabel guildNameLabel = null;

    // 司令レベル
    [SerializeField]
    private UILabel userLvLabel = null;

    // HP
    [SerializeField]
    private UILabel hpLabel = null;

    // 攻撃力
    [SerializeField]
    private UILabel attackLabel = null;

    // 艦船数
    [SerializeField]
    private UILabel shipCountLabel = null;

    // 艦船数（レベルMAX）
    [SerializeField]
    private UILabel shipLvMaxCountLabel = null;

    // キャラ図鑑数
    [SerializeField]
    private UILabel charCollectionLabel = null;

    // 称号取得数
    [SerializeField]
    private UILabel titleCountLabel = null;

    // 艦隊戦勝利数
    [SerializeField]
    private UILabel gvgWinCountLabel = null;

    // ユーザーID
    [SerializeField]
    private UILabel userIdLabel = null;

    // 一言
    [SerializeField]
    private UILabel commentLabel = null;

    // ボタンのGrid
    [SerializeField]
    private UIGrid buttonGrid = null;

    // 挨拶変更ポップアップ
    [SerializeField]
    private ProfileInfoChangePopup popup = null;

    // エラーのポップウィンドウ
    [SerializeField]
    private PopupWindow errorPopupWindow = null;

    // 自分用のボタンを格納
    [SerializeField]
    private GameObject[] mineProfileButtons = null;

    // 他人用のボタンを格納
    [SerializeField]
    private GameObject[] otherUserProfileButtons = null;

    /// <summary>
    /// userId is -1 while unresolved, and OnEnable always replaces that with a real ID. guildId and
    /// leaderId come from the profile response; leaderId stays 0 until the first profile arrives.
    /// </summary>
    private int userId = -1;
    private int guildId = -1;
    private bool isMine;
    private int leaderId;

    // APIのテキスト入力エラーコードのクラス
    private ProfileApiTextInputErrorCode textInputErrorCode
        = new ProfileApiTextInputErrorCode(USER_NAME_MAX_LENGTH, USER_COMMENT_MAX_LENGTH);

    /// <summary>
	/// 播放取消音
	/// </summary>
	public void OnPlayCancelSe()
	{
		SoundManager.PlayCancelSound();
	}
	
	/// <summary>
	/// 角色声音
	/// </summary>
	public void OnPlayCharVoice()
	{
		// Plays the leader character's Skill voice, using the leaderId set by InitStatus.
		SoundManager.PlayVoice(leaderId, SoundManager.VoiceType.Skill);
	}

	/// <summary>
	/// 播放确认音
	/// </summary>
	private void PlaySelectSe()
	{
		SoundManager.PlaySelectSound();
	}

    // 挨拶
    public void OnGreetingButton()
    {
        // The board scene receives the profile board type and the shown user's ID as page args.
        PlaySelectSe();

        // 返回当前的SCENE
        PushSceneCheck();

        // シーンの移動
        MyPageSceneManager.ChangeScene(
            "Board", "Board",
            new List<object>() {
                    BoardType.PROFILE_BOARD,
                    userId
                });
    }

    // 称号
    public void OnTitleButton()
    {
        PlaySelectSe();

        // 返回当前的SCENE
        PushSceneCheck();

        // The web view URL is stored in GameWork and also passed to the scene change.
        string url = EnvironmentConfig.BaseURL + "/profile/title";

        BaseSingleton< GameWork >.Instance.simple_webview_url = url;

        // シーンの移動
        MyPageSceneManager.ChangeSceneAsync(TFSceneManager.SIMPLE_WEBVIEW, url, string.Empty, null);
    }

    // 図鑑
    public void OnCharacterCollection()
    {
        PlaySelectSe();

        // 返回当前的SCENE
        PushSceneCheck();

        string url = EnvironmentConfig.BaseURL + "/profile/book";

        BaseSingleton< GameWork >.Instance.simple_webview_url = url;

        // シーンの移動
        MyPageSceneManager.ChangeSceneAsync(TFSceneManager.SIMPLE_WEBVIEW, url, string.Empty, null);
    }

    // 「リーダー変更」ボタン
    public void OnLeaderButton()
    {
        PlaySelectSe();

        // 返回当前的SCENE
        PushSceneCheck();

        // WebView表示
        string url = EnvironmentConfig.BaseURL + "/profile/leader";

        BaseSingleton< GameWork >.Instance.simple_webview_url = url;

        // シーンの移動
        MyPageSceneManager.ChangeSceneAsync(TFSceneManager.SIMPLE_WEBVIEW, url, string.Empty, null);
    }

    // 「所属艦隊」ボタン
    public void OnGuildButton()
    {
        // This button does not push the current scene. The fleet screen receives the guild ID as a
        // string, a background name and null.
        PlaySelectSe();

        // 艦隊情報の画面表示
        MyPageSceneManager.ChangeSceneAsync(
            "MyPage", "Fleet",
            new List<object>() {
                    guildId.ToString(),
                    "bg_guild",
                    null
                });
    }

    // 「艦船数」ボタン
    public void OnShipButton()
    {
        PlaySelectSe();

        // The target user is passed through GameWork before moving to the Communication scene,
        // which reads next_next_scene.
        BaseSingleton< GameWork >.Instance.next_next_scene = "ShowShip";
        BaseSingleton< GameWork >.Instance.show_ship_user_id = userId.ToString();

        // シーンの移動
        MyPageSceneManager.ChangeSceneAsync("Communication", string.Empty, string.Empty, null);
    }

    /// <summary>
    /// Hides the loading screen and shows the error popup. A server message takes priority;
    /// otherwise the code is cast to the shared error enum and a client-side message is looked up.
    /// </summary>
    private void OnChangeNameError(int errorCode, string errorMessage)
    {
        BaseSingleton< Loading >.Instance.SetActive(false);

        // サーバーから送られて来た文字列
        string message = string.Empty;
        // サーバーから文章が送られてこなかったら
        if (errorMessage != null)
        {
            message = errorMessage;
        }
        else
        {
            // クライアント側で文章を取得
            var code = (ApiTextInputErrorCode.ErrorCode)errorCode;
            message = textInputErrorCode.GetErrorMessage(code);
        }

        errorPopupWindow.MessageText = message;
        errorPopupWindow.Open(() => { }, null);
    }

    // ユーザー名変更
    private void OnChangeName(string userName)
    {
        SoundManager.PlaySound("se_0002");

        // ローディング開始
        BaseSingleton< Loading >.Instance.SetActive(true);

        // The name label changes only after the server accepts the change; the error-code callback
        // routes to OnChangeNameError.
        BaseSingleton< GameApiManager >.Instance.GetProfileChangeUserNameApi(
            userName,
            // API通信完了
            (result) =>
            {
                userNameLabel.text = userName;

                // ローディング終了
                BaseSingleton< Loading >.Instance.SetActive(false);
            },
            // API通信エラー
            (result) =>
            {
            },
            (errorCode, errorMessage) =>
            {
                OnChangeNameError(errorCode, errorMessage);
            });
    }

    // 「ユーザー名変更」ボタン
    public void OnChangeNameButton()
    {
        PlaySelectSe();

        // The popup gets a title, the submit and cancel handlers, the current name as its starting
        // text, and the 8-character limit.
        popup.Open(
            "ユーザー名変更",
            OnChangeName,
            OnPlayCancelSe,
            userNameLabel.text,
            USER_NAME_MAX_LENGTH);
    }

    /// <summary>
    /// Follows the same priority as OnChangeNameError: the server message first, then the client
    /// message for the error code.
    /// </summary>
    private void OnChangeCommentError(int errorCode, string errorMessage)
    {
        BaseSingleton< Loading >.Instance.SetActive(false);

        // サーバーから送られて来た文字列
        string message = string.Empty;
        // サーバーから文章が送られてこなかったら
        if (errorMessage != null)
        {
            message = errorMessage;
        }
        else
        {
            // クライアント側で文章を取得
            var code = (ApiTextInputErrorCode.ErrorCode)errorCode;
            message = textInputErrorCode.GetErrorMessage(code);
        }

        errorPopupWindow.MessageText = message;
        errorPopupWindow.Open(() => { }, null);
    }

    // 挨拶変更
    private void OnChangeComment(string comment)
    {
        SoundManager.PlaySound("se_0002");

        // ローディング開始
        BaseSingleton< Loading >.Instance.SetActive(true);

        BaseSingleton< GameApiManager >.Instance.GetProfileChangeUserMessageApi(
            comment,
            // API通信完了
            (result) =>
            {
                commentLabel.text = comment;

                // ローディング終了
                BaseSingleton< Loading >.Instance.SetActive(false);
            },
            // API通信エラー
            (result) =>
            {
            },
            (errorCode, errorMessage) =>
            {
                OnChangeCommentError(errorCode, errorMessage);
            });
    }

    // 「挨拶変更」ボタン
    public void OnChangeCommentButton()
    {
        PlaySelectSe();

        // Uses the 100-character limit for the comment.
        popup.Open(
            "一言編集",
            OnChangeComment,
            OnPlayCancelSe,
            commentLabel.text,
            USER_COMMENT_MAX_LENGTH);
    }

    /// <summary>
    /// 現在呼んでいるScene情報をQueueに差し込む
    /// </summary>
    private void PushSceneCheck()
    {			
        //リストから変更したページを復帰させようとしたらエラー起きるので
        MenuSceneManager.instance.IsBackEnabled = true;

        // MenuSceneManager戻る画面の情報をスタックにつむ
        if (MenuSceneManager.instance != null)
        {
            List<object> pageArgs = null;
            if (MyPageSceneManager.GetCurrentScene() != null)
            {
                pageArgs = MyPageSceneManager.GetCurrentScene().pageArgs;
            }
            Debug.Log(TFSceneManager.loadedLevelName + " " +
                        MenuSceneManager.instance.PageMoveCategory);
            MyPageSceneManager.PushSceneCheck(
                                TFSceneManager.loadedLevelName,
                                MenuSceneManager.instance.PageMoveCategory,
                                string.Empty,
                                pageArgs);
        }
    }

    
	/// <summary>
	/// 「称号」アイコン画像を読み込む
	/// </summary>
	/// <param name="titleId">アイコンID</param>
	private IEnumerator LoadTitleIcon(int titleId)
	{
		titleTexture.mainTexture = null;
		
		// For example, a title ID of 12 loads "title_user/12.png" from the image host. The texture
		// is cleared first so that an old icon does not linger.
		string url = EnvironmentConfig.ImageHostURL + "/title_user/" + titleId + ".png";
		
		using (WWW www = new WWW(url))
		{
			yield return www;
			titleTexture.mainTexture = www.texture;
		}
		
		yield return null;
	}


    // データを表示する
    private void InitStatus(Dictionary<string, object> data)
    {
        // ページタイトル表示
        pageTitleRoot.SetActive(true);

        // 艦隊ID
        guildId = data.GetObject<int>("guildId");

        // 称号
        int titleId = data.GetObject<int>("userTitleId");

        // A title ID of 0 means no title: the icon is hidden and the name is cleared.
        if (titleId != 0)
        {
            titleTexture.gameObject.SetActive(true);
            titleNameLabel.text = data.GetObject<string>("userTitleName");
            StartCoroutine(LoadTitleIcon(titleId));
        }
        else
        {
            titleTexture.gameObject.SetActive(false);
            titleNameLabel.text = string.Empty;
        }

        // ユーザー名
        userNameLabel.text = data.GetObject<string>("userName");

        // リーダーキャラ
        leaderId = data.GetObject<int>("leaderCharId");
        // The leader's full-size image depends on both the character ID and its potential level.
        fullSizeCharacter.LoadTexture(leaderId, data.GetObject<int>("leaderCharPotentialLv"));
        fullSizeCharacter.gameObject.SetActive(true);

        // 艦隊名
        guildNameLabel.text = data.GetObject<string>("guildName");

        // 司令レベル
        userLvLabel.text = data.GetObject<int>("userLv").ToString();

        // HP
        hpLabel.text = data.GetObject<int>("hp").ToString();

        // 攻撃
        attackLabel.text = data.GetObject<int>("atk").ToString();

        // 艦船数
        shipCountLabel.text = data.GetObject<int>("shipNum").ToString() + "隻";

        // 艦船数（レベルMAX)
        shipLvMaxCountLabel.text = data.GetObject<int>("lvMaxShipNum").ToString() + "隻";

        // キャラ図鑑
        charCollectionLabel.text = data.GetObject<int>("charNum").ToString() + "人";

        // 獲得称号
        titleCountLabel.text = data.GetObject<int>("titleNum").ToString() + "個";

        // 艦隊戦勝利
        gvgWinCountLabel.text = data.GetObject<int>("gvgWinNum").ToString() + "勝";

        // ユーザーID
        userIdLabel.text = userId.ToString();

        // 一言
        commentLabel.text = data.GetObject<string>("comment");

        // ステータス表示開始
        statusRoot.SetActive(true);
    }

    /// <summary>
    /// Hides the page title while this view is disabled; InitStatus shows it again after the next
    /// load.
    /// </summary>
    private void OnDisable()
    {
        // ページタイトル非表示
        pageTitleRoot.SetActive(false);
    }

    protected override void OnEnable()
    {
        #region [背景切换和BGM播放]
        // A non-empty BGM from menuData takes priority; otherwise the DefaultBGM check decides the
        // fallback.
        string bgm = MenuSceneManager.instance.menuData.Bgm;
        string img = MenuSceneManager.instance.menuData.Img;
        if (bgm != null && bgm != string.Empty)
            SoundManager.PlayBgm(bgm);
        else
        {
            if (DefaultBGM == null)
                SoundManager.PlayBgm("bgm_1001");
        }

        // The background switches to MyPage first, then its texture is replaced from Resources
        // "Textures/bg/" plus img when that asset loads.
        MenuSceneManager.instance.bg_switcher.SwitchBg("MyPage");
        if (img != null || img != string.Empty)
        {
            Texture2D textureImg = Resources.Load("Textures/bg/" + img) as Texture2D;
            if (textureImg != null)
                MenuSceneManager.instance.bg_switcher.bg_texture.mainTexture = textureImg;
        }
        #endregion

        base.OnEnable();

        // Reset on each enable so that a user from a previous visit is not reused.
        userId = -1;

        if (MenuSceneManager.instance.currentScenes.args != null &&
            MenuSceneManager.instance.currentScenes.args.Length > 0)
        {
            // 自分、他人
            if (!int.TryParse( MenuSceneManager.instance.currentScenes.args[0].ToString(), out userId))
            {
                // TryParse writes 0 on failure, so -1 is restored to let the next source be tried.
                // For example, args[0] of "abc" falls through to the page args.
                userId = -1;
            }
        }
        if (userId == -1 &&
            MyPageSceneManager.currentScene.pageArgs != null &&
            MyPageSceneManager.currentScene.pageArgs.Count > 0)
        {
            // 自分、他人
            if (!int.TryParse(MyPageSceneManager.currentScene.pageArgs[0].ToString(), out userId))
            {
                userId = -1;
            }
        }
        if (userId == -1)
        {
            // With no usable argument, the screen shows the logged-in user's own profile.
            userId = BaseSingleton< UserDataManager >.Instance.User.UserId;
        }

		isMine = (userId == BaseSingleton<UserDataManager>.Instance.User.UserId);
        
        // ステータス非表示
        statusRoot.SetActive(false);

        // ボタン
        GameObject[] showButtons = (isMine) ? (mineProfileButtons) : (otherUserProfileButtons);
        GameObject[] hideButtons = (isMine) ? (otherUserProfileButtons) : (mineProfileButtons);

        // Hiding runs before showing, so a button listed in both arrays ends up active.
        foreach (GameObject btn in hideButtons)
        {
            btn.SetActive(false);
        }
        foreach (GameObject btn in showButtons)
        {
            btn.SetActive(true);
        }
        // ボタンのGrid
        buttonGrid.repositionNow = true;

        // リーダーキャラ
        fullSizeCharacter.gameObject.SetActive(false);

        // プロフィール情報を取得する
        BaseSingleton< GameApiManager >.Instance.GetProfileResultApi(
            userId,
            // リザルトでプロフィール情報取得
            (json) =>
            {
                var j = ((JsonWrapper)json).Dic;
                InitStatus(j);
            },
            // リザルトでエラー
            (error) =>
            {
                // On error the failure is only logged, and the status block stays hidden.
                Debug.LogError(error);
            }
        );
    }

    void Start()
    {
    }

    void Update()
    {
    }
}
