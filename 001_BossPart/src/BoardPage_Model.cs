/*
 * Parses a board API response dictionary into typed data: comments as BoardData, owned stamp ids,
 * stamp history ids and the viewing user's id. Each section is read only when its key exists, so a
 * missing key leaves that list null rather than empty and UserId at zero.
 */
using System.Collections.Generic;

public class BoardPage_Model
{
	// ボードのコメント群
	private List<BoardData> boardList;
	public List<BoardData> BoardList { get { return boardList; } }

	// 所持しているスタンプ群
	private List<int> haveStampList;
	public List<int> HaveStampList { get { return haveStampList; } }

	// スタンプ履歴
	private List<int> stampSummaryList;
	public List<int> StampSummaryList { get { return stampSummaryList; } }

	// ユーザーID
	private int userId;
	/// <summary>
	/// BoardPage_Board compares this with each BoardData.UserId to decide which entries are the
	/// viewer's own.
	/// </summary>
	public int UserId { get { return userId; } }

	// コンストラクタ
	public BoardPage_Model(Dictionary<string, object> data)
	{
		// ボード
		if (data.ContainsKey("board"))
		{
			boardList = new List<BoardData>();
			// Every element of "board" must be a dictionary; the cast throws otherwise.
			var boardLists = data.GetObject<List<object>>("board");

			for (int i = 0; i < boardLists.Count; i++)
			{
				var boardData = new BoardData((Dictionary<string, object>)boardLists[i]);

				boardList.Add(boardData);
			}
		}
		// スタンプ
		if (data.ContainsKey("stamp"))
		{
			haveStampList = new List<int>();
			var stampLists = data.GetObject<List<object>>("stamp");
			for (int i = 0; i < stampLists.Count; i++)
			{
				var dic = (Dictionary<string, object>)stampLists[i];
				// Entries without an "id" key are skipped, so the list can be shorter than the
				// response array.
				if (dic.ContainsKey("id"))
				{
					haveStampList.Add(dic.GetObject<int>("id"));
				}
			}
		}
		// スタンプ履歴
		if (data.ContainsKey("stampSummary"))
		{
			stampSummaryList = new List<int>();
			var stampSummaryLists = data.GetObject<List<object>>("stampSummary");
			for (int i = 0; i < stampSummaryLists.Count; i++)
			{
				var dic = (Dictionary<string, object>)stampSummaryLists[i];
				if (dic.ContainsKey("id"))
				{
					// Same rule as the owned stamps: entries lacking "id" are dropped and order
					// follows the response.
					stampSummaryList.Add(dic.GetObject<int>("id"));
				}
			}
		}
		// ユーザーID
		if (data.ContainsKey("userId"))
		{
			userId = data.GetObject<int>("userId");
		}
	}

	// ボードのコメント
	public class BoardData
	{
		// コメントID
		private int commentId;
		public int CommentId { get { return commentId; } }
		// コメント
		private string comment;
		public string Comment { get { return comment; } }
		// 投稿日時
		private string postTime;
		public string PostTime { get { return postTime; } }
		// コメントタイプ 1=テキスト 2=スタンプ
		private int commentType;
		public int CommentType { get { return commentType; } }
		// 削除ボタンの可否
		private bool isDelete;
		public bool IsDelete { get { return isDelete; } }
		// リーダーキャラID
		private int leaderCharId;
		public int LeaderCharId { get { return leaderCharId; } }
		// ユーザーID
		private int userId;
		public int UserId { get { return userId; } }
		// ユーザー名
		private string userName;
		public string UserName { get { return userName; } }

		/// <summary>
		/// Reads the comment fields from the nested "board" object and the author from the nested
		/// "user" object, while is_delete and leader_char_id sit at the entry's top level. Any
		/// missing key leaves its field at the default, so Comment and PostTime can be null and
		/// CommentType 0.
		/// </summary>
		public BoardData(Dictionary<string, object> data)
		{
			if (data.ContainsKey("board"))
			{
				Dictionary<string, object> boardData = data.GetObject<Dictionary<string, object>>("board");
				if (boardData.ContainsKey("id"))
				{
					commentId = boardData.GetObject<int>("id");
				}
				if (boardData.ContainsKey("comment"))
				{
					comment = boardData.GetObject<string>("comment");
				}
				if (boardData.ContainsKey("created_at"))
				{
					postTime = boardData.GetObject<string>("created_at");
				}
				if (boardData.ContainsKey("type"))
				{
					commentType = boardData.GetObject<int>("type");
				}
			}
			if (data.ContainsKey("is_delete"))
			{
				isDelete = data.GetObject<bool>("is_delete");
			}
			if (data.ContainsKey("leader_char_id"))
			{
				leaderCharId = data.GetObject<int>("leader_char_id");
			}
			if (data.ContainsKey("user"))
			{
				Dictionary<string, object> useData = data.GetObject<Dictionary<string, object>>("user");
				if (useData.ContainsKey("id"))
				{
					userId = useData.GetObject<int>("id");
				}
				if (useData.ContainsKey("name"))
				{
					userName = useData.GetObject<string>("name");
				}
			}
		}
	}
}
