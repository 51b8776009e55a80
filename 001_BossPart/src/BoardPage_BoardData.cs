/*
 * Fills one comment layout from a BoardData: user name, leader character icon, either trimmed text
 * or a stamp texture chosen by comment type, the formatted post time, and the delete button when
 * the entry allows it. The delete button opens the manager's delete popup with DeleteBoardComment
 * as the confirm callback; that method calls the guild or profile delete API and rebuilds the
 * whole scene from the response through BoardManager.UpdateScene. OnMoveProfile opens the profile
 * page of the comment's author.
 */
using System;
using UnityEngine;

public class BoardPage_BoardData : MonoBehaviour
{
	// ユーザーID
	private int userId;
	public int UserId { get { return userId; } }

	// コメントID
	private int commentId;
	public int CommentId { get { return commentId; } }

	// コメントタイプ 1=テキスト 2=スタンプ
	private int commentType;
	public int CommentType { get { return commentType; } }

	// ユーザー名
	[SerializeField] private UILabel lblUserName;
	public string UserName { get { return lblUserName.text; } }

	// 使用キャラクター
	[SerializeField] private UITexture texChar;
	public Texture TexChar { get { return texChar.mainTexture; } }

	// コメント
	[SerializeField] private GameObject goComment;
	[SerializeField] private UILabel lblComment;
	public string Comment { get { return lblComment.text; } }

	// スタンプ
	[SerializeField] private UITexture texStamp;
	public Texture TexStamp { get { return texStamp.mainTexture; } }

	// 投稿日時
	[SerializeField] private UILabel lblPostTime;

	// 削除ボタン
	[SerializeField] private UIButton deleteButton;

	public void SetData(BoardPage_Model.BoardData data)
	{
		userId = data.UserId;
		commentId = data.CommentId;
		lblUserName.text = data.UserName;
		string charIconPath = AssetBundlePath.GetCharacterTexturePath(AssetBundlePath.CharacterTextureType.Icon, data.LeaderCharId);
		texChar.mainTexture = ResourceLoader.Load<Texture2D>(charIconPath, ResourceLoader.LoadType.Bundle);
		commentType = data.CommentType;
		goComment.SetActive(false);
		texStamp.gameObject.SetActive(false);
		// Text and stamp objects were both hidden just above, so an unknown type shows neither and
		// only logs an error.
		switch (commentType)
		{
			case 1:
				goComment.SetActive(true);
				lblComment.text = data.Comment.Trim();
				break;
			case 2:
				texStamp.gameObject.SetActive(true);
				// A stamp comment carries its id wrapped in delimiter characters, which GetStampId
				// strips before parsing.
				string stampIconPath = AssetBundlePath.GetStampTexturePath(GetStampId(data.Comment));
				texStamp.mainTexture = ResourceLoader.Load<Texture2D>(stampIconPath, ResourceLoader.LoadType.Bundle);
				break;
			default:
				Debug.LogError("BoardPage_Board CommentType Error. Undifine CommentType. TypeValue is " + data.CommentType);
				break;
		}
		// DateTime.Parse uses the current culture and throws on a null or malformed PostTime.
		DateTime dt = DateTime.Parse(data.PostTime);
		lblPostTime.text = dt.ToString("yyyy/MM/dd HH:mm");

		if (data.IsDelete)
		{
			deleteButton.gameObject.SetActive(true);
		}
		else
		{
			deleteButton.gameObject.SetActive(false);
		}
	}

	// 削除ボタンを押したとき.
	public void OnDeleteButton()
	{
		SoundManager.PlaySelectSound();
		// The popup receives this view together with the confirm and cancel callbacks;
		// DeleteBoardComment expects the comment id and the writer's user id.
		BoardManager.Instance.DeletePopup.Open(this, DeleteBoardComment, OnPlayCancelSe);
	}

	public void OnMoveProfile()
	{
		if (BaseSingleton<UserDataManager>.Instance.User == null)
		{
			Debug.LogError("UserData is null.");
			return;
		}

		// Passes the comment author's id as the single page argument of the profile page.
		MyPageSceneManager.ChangeSceneAsync("MyPage", "Profile", new System.Collections.Generic.List<object>() { userId });
	}

	// スタンプコメントからスタンプIDを返す.
	private int GetStampId(string comment)
	{
		char[] delimiterChars = { '(', 's', ':', ')' };

		// Trim removes only leading and trailing characters from the set, so "(s:12)" becomes "12"
		// and parses to 12; anything left that is not an integer makes int.Parse throw.
		return int.Parse(comment.Trim(delimiterChars));
	}

	// ボードのコメントを削除する.
	private void DeleteBoardComment(int commentId, int writeUserId)
	{
		SoundManager.PlayDecideSound();
		BaseSingleton<Loading>.Instance.SetActive(true);

		if (BoardManager.Instance.BoardType == BoardType.GUILD_BOARD)
		{
			BaseSingleton<GameApiManager>.Instance.DelGuildBoardComment(commentId, success =>
			{
				BoardManager.Instance.UpdateScene(((JsonWrapper)success).Dic);

				BaseSingleton<Loading>.Instance.SetActive(false);
			},
			error =>
			{
				Debug.LogError("削除失敗");
			});
		}
		else if (BoardManager.Instance.BoardType == BoardType.PROFILE_BOARD)
		{
			// Reads pageArgs[1] again, so the page arguments must still be those of the profile
			// board when deleting.
			int playerId = (int)MyPageSceneManager.currentScene.pageArgs[1];
			BaseSingleton<GameApiManager>.Instance.DelProfileBoardComment(commentId, playerId, writeUserId, success =>
			{
				BoardManager.Instance.UpdateScene(((JsonWrapper)success).Dic);

				BaseSingleton<Loading>.Instance.SetActive(false);
			},
			error =>
			{
				Debug.LogError("削除失敗");
			});
		}
	}

	// SE再生
	private void OnPlayCancelSe()
	{
		SoundManager.PlayCancelSound();
	}
}
