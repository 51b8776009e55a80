/*
 * Builds one board entry view. Create loads the board prefab from the asset bundle, instantiates
 * it under the parent at the local origin with unit scale, and fills it. SetData shows either the
 * own-comment layout or the other-user layout by comparing the entry's user id with the model's
 * user id.
 */
using UnityEngine;

public class BoardPage_Board : MonoBehaviour
{
	[SerializeField] private UIWidget sizeWidget;
	[SerializeField] private NguiContentsFitter contentsFitter;

	[SerializeField] private BoardPage_BoardData myBoard;
	[SerializeField] private BoardPage_BoardData otherBoard;

	/// <summary>
	/// NGUI worldCorners are ordered bottom-left, top-left, top-right, bottom-right, so index 1
	/// gives the world-space top and index 0 the bottom.
	/// </summary>
	public float WidgetTop { get { return sizeWidget.worldCorners[1].y; } }
	public float WidgetBottom{ get { return sizeWidget.worldCorners[0].y; } }
	public float Height { get { return sizeWidget.height; } }

	static readonly string BOARD_PREFAB_PATH = "Prefabs/Board/Board";

	public static BoardPage_Board Create(GameObject parent, BoardPage_Model.BoardData data)
	{
		GameObject obj = ResourceLoader.Load<GameObject>(BOARD_PREFAB_PATH, ResourceLoader.LoadType.Bundle);
		if (obj == null)
		{
			Debug.LogError("BoardPage_Board Error:: Prefab is not exist.");
			// Callers get null when the prefab cannot be loaded and must check for it.
			return null;
		}

		obj = Instantiate(obj);
		obj.transform.SetParent(parent.transform);
		obj.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
		obj.transform.localScale = new Vector3(1f, 1f, 1f);

		BoardPage_Board boardComment = obj.GetComponent<BoardPage_Board>();
		boardComment.SetData(data);

		return boardComment;
	}

	public void SetData(BoardPage_Model.BoardData data)
	{
		// Both layouts are hidden first so that exactly one is visible after the branch below.
		otherBoard.gameObject.SetActive(false);
		myBoard.gameObject.SetActive(false);

		// Requires BoardManager.Instance.BoardModel to be set, which happens in UpdateScene.
		if (data.UserId == BoardManager.Instance.BoardModel.UserId)
		{
			// 自分のコメント
			myBoard.SetData(data);
			myBoard.gameObject.SetActive(true);
		}
		else
		{
			// 自分以外のコメント.
			otherBoard.SetData(data);
			otherBoard.gameObject.SetActive(true);
		}
	}

	public void UpdateSize()
	{
		contentsFitter.UpdateWidget();
	}
}
