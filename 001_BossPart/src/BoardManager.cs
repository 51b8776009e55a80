/*
 * Runs the guild board and profile board page and is reachable through a static Instance set in
 * Awake. Awake plays the BGM and sets the back action; Start launches CoInit, which shows the
 * loading overlay, reads the board type from the current page arguments, sets the title, waits for
 * master data, then requests the board from the API. The success callback builds a BoardPage_Model
 * and reinitialises BoardScene, and BoardPage_BoardData calls UpdateScene again with the response
 * after a comment is deleted.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public sealed class BoardManager : BaseSceneManager
{
	//インスタンスを取得
	private static BoardManager instance = null;
	public static BoardManager Instance
	{
		get { return instance; }
	}

	// ボードの種類
	private BoardType boardType;

	// ボードの取得情報
	private BoardPage_Model boardModel;

	// ボードページのスクリプト群.
	[SerializeField] private BoardScene boardScene;
	public BoardScene BoardScene
	{
		get { return boardScene; }
	}

	// ポップアップ群
	[SerializeField] private BoardPage_DeletePopup deletePopup;
	public BoardPage_DeletePopup DeletePopup
	{
		get { return deletePopup; }
	}
	[SerializeField] private PopupWindow errorPopup;
	public PopupWindow ErrorPopup
	{
		get { return errorPopup; }
	}

	// プロパティ
	public BoardType BoardType
	{
		get { return boardType; }
	}
	public BoardPage_Model BoardModel
	{
		get { return boardModel; }
	}

	public override void Awake()
	{
		// Set before base.Awake; Instance stays null until this runs, and the most recently woken
		// BoardManager replaces any earlier one.
		instance = this;
		base.Awake();
		this.PageMoveCategory = "Board";

		// BGMを再生.
		SoundManager.PlayBgm("bgm_1003");

		SetBackAction();
	}

	public override void Start()
	{
		base.Start();

		StartCoroutine(CoInit());
	}

	public override void Update()
	{
		base.Update();
	}

	public IEnumerator CoInit()
	{
		BaseSingleton<Loading>.Instance.SetActive(true);

		SetBoardType();
		SetTitle();

		// MasterDataの読み込みが終了するまで待つ.
		while (!MasterDataManager.Instance.LoadComplete)
		{
			yield return null;
		}

		// Only reached after master data has loaded; the overlay shown at the start of CoInit is
		// hidden inside the success callbacks.
		GetBoardApiResult();
	}

	/// <summary> GetBoardApiの結果を取得. </summary>
	public void GetBoardApiResult()
	{
		if (boardType == BoardType.GUILD_BOARD)
		{
			BaseSingleton<GameApiManager>.Instance.GetGuildBoard(success =>
			{
				UpdateScene(((JsonWrapper)success).Dic);
				BaseSingleton<Loading>.Instance.SetActive(false);
			},
			error =>
			{
				Debug.LogError("GetBoard失敗");
			});
		}
		else if (boardType == BoardType.PROFILE_BOARD)
		{
			// pageArgs[1] must hold the profile owner's player id as a boxed int, or the cast
			// throws.
			int playerId = (int)MyPageSceneManager.currentScene.pageArgs[1];
			BaseSingleton<GameApiManager>.Instance.GetProfileBoard(playerId, success =>
			{
				UpdateScene(((JsonWrapper)success).Dic);
				BaseSingleton<Loading>.Instance.SetActive(false);
			},
			error =>
			{

			});
		}
	}

	/// <summary> BoardModelを更新とシーンの更新. </summary>
	public void UpdateScene(Dictionary<string, object> data)
	{
		// A new model replaces the old one on every call, so BoardScene.Init and the entry views
		// read the latest response through BoardModel.
		boardModel = new BoardPage_Model(data);

		boardScene.Init();
	}

	/// <summary> シーン引数からボードの種類を取得. </summary>
	private void SetBoardType()
	{
		// If the first page argument is not a BoardType, boardType keeps its default value and the
		// title switch and API branches act on that value.
		if (MyPageSceneManager.currentScene.pageArgs[0] is BoardType)
		{
			boardType = (BoardType)MyPageSceneManager.currentScene.pageArgs[0];
		}
	}

	/// <summary> タイトルを設定. </summary>
	private void SetTitle()
	{
		// Any type other than the two listed leaves both labels unchanged.
		switch (boardType)
		{
			case BoardType.GUILD_BOARD:
				titleLabel.text = "船団掲示板";
				messageLabel.text = "船団内で共有される掲示板です。メンバーのみ閲覧・投稿可能です。";
				break;
			case BoardType.PROFILE_BOARD:
				titleLabel.text = "挨拶帳";
				messageLabel.text = "プレイヤー同士でメッセージのやり取りをすることができます。";
				break;
			default:
				break;
		}
	}
}
