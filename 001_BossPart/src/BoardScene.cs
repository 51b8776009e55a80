/*
 * Shows a message board as a scroll view with a fixed number of board widgets, which are reused as
 * the user scrolls and each show one entry of BoardManager's board list. Init clears old widgets
 * and starts CreateBoard, which stacks boards downward from y 0. After that, Update moves
 * whichever board has left the visible panel to the opposite end and fills it with the next or
 * previous entry, tracked by boardIndex. The top and bottom margin widgets are attached to the
 * scroll view only when the first or last entry is reached. Comment and stamp posts go through
 * GameApiManager, and errors appear in BoardManager's error popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BoardScene : MonoBehaviour {
    private const int USER_COMMENT_MAX_LENGTH = 90;  // ユーザーの書き込みの最大文字数

    /// <summary>
    /// Number of board widgets created and then reused; CreateBoard clamps it to the size of the
    /// board list.
    /// </summary>
    [SerializeField, Header("Body")] private int createBoardCount;
    [SerializeField]      private UIScrollView  boardScrollview;
    [SerializeField]      private GameObject    goNoBoard;

    [SerializeField, Header("TopCamera")] private BoardPage_InputPopup commentPopup;
    [SerializeField] private BoardPage_StampWindow stampWindow;

    [SerializeField] private UIWidget topMargin;
    [SerializeField] private UIWidget bottomMargin;

    /// <summary>
    /// List index of the entry in the topmost board; the entries on screen run from boardIndex to
    /// boardIndex + boardList.Count - 1.
    /// </summary>
    private int boardIndex;

    /// <summary>
    /// Once reuse starts, the order of this list no longer matches the order on screen, so TopBoard
    /// and BottomBoard search by y position.
    /// </summary>
    private List<BoardPage_Board> boardList = new List<BoardPage_Board>();
    private UIPanel boardPanel;

    /// <summary>
    /// Built with the 90-character limit; OnPostCommentError uses it to turn a numeric error code
    /// into a message.
    /// </summary>
    private BoardApiTextInputErrorCode textInputErrorCode = new BoardApiTextInputErrorCode(USER_COMMENT_MAX_LENGTH);

    #region プロパティ
    /// <summary>
    /// Fetched from the scroll view on first use and cached.
    /// </summary>
    private UIPanel BoardPanel {
        get {
            if(boardPanel == null) {
                boardPanel = boardScrollview.GetComponent<UIPanel>();
            }
            return boardPanel;
        }
    }

    /// <summary>
    /// NGUI worldCorners are ordered bottom-left, top-left, top-right, bottom-right, so index 1
    /// gives the top edge and index 0 the bottom edge.
    /// </summary>
    private float PanelTop {
        get {
            return BoardPanel.worldCorners[1].y;
        }
    }

    private float PanelBottom {
        get {
            return BoardPanel.worldCorners[0].y;
        }
    }

    /// <summary>
    /// Positive y momentum means the content is moving up, which brings later entries in from
    /// below; negative momentum means it is moving down.
    /// </summary>
    private bool IsScrollToTop {
        get { return boardScrollview.currentMomentum.y > 0; }
    }

    private bool IsScrollToBottom {
        get { return boardScrollview.currentMomentum.y < 0; }
    }

    // 今表示中(最新)の index.
    private int TopBoardIndex {
        get { return boardIndex; }
    }

    // 今表示中(最古)の index.
    private int BottomBoardIndex {
        get { return boardIndex + (boardList.Count - 1); }
    }
    #endregion
    #region 上下ボタン
    private void Update() {
        // アイテム移動方式を、上に移動した時と、下に移動した時で、切り替える。
        if(IsScrollToTop) {
            // Content moving up: the top board is reused only once its bottom edge has risen to or
            // past the panel top, which means it is fully out of view.
            BoardPage_Board board = TopBoard;
            if(board == null) {
                return;
            }

            if(board.WidgetBottom < PanelTop) {
                return;
            }

            // The last entry is already shown, so instead of reusing a board, the bottom margin is
            // parked below the lowest board so scrolling ends there.
            if(BottomBoardIndex >= BoardManager.Instance.BoardModel.BoardList.Count - 1) {
                // 終端の場合
                bottomMargin.transform.SetParent(boardScrollview.transform);
                bottomMargin.transform.localPosition = new Vector3(0, BottomBoard.transform.localPosition.y - BottomBoard.Height, 0);
                return;
            }

            // The margins leave the scroll view while boards are being reused in the middle of the
            // list.
            ReleaseMarginParent();

            // Example: with 5 boards and boardIndex 0, entries 0–4 are shown; boardIndex becomes 1
            // and the reused board takes entry 5 (BottomBoardIndex = 1 + 4).
            boardIndex++;
            BoardPage_Model.BoardData item = BoardManager.Instance.BoardModel.BoardList[BottomBoardIndex];

            board.SetData(item);
            board.UpdateSize();
            // The reused board still sits above the old lowest board, so BottomBoard returns that
            // old board here and the reused one lands directly below it.
            board.transform.localPosition = new Vector3(0, BottomBoard.transform.localPosition.y - BottomBoard.Height, 0);

        } else if(IsScrollToBottom) {
            BoardPage_Board board = BottomBoard;
            if(board == null) {
                return;
            }

            // Content moving down: the bottom board is reused only after its top edge has dropped
            // to or below the panel bottom.
            if(board.WidgetTop > PanelBottom) {
                return;
            }

            // The newest entry is already at the top, so the top margin goes above it instead of a
            // board being reused.
            if(boardIndex <= 0) {
                // 先頭の場合.
                topMargin.transform.SetParent(boardScrollview.transform);
                topMargin.transform.localPosition = new Vector3(0, TopBoard.transform.localPosition.y + topMargin.height);
                return;
            }

            ReleaseMarginParent();

            // Example: boardIndex 3 becomes 2, and the reused board takes entry 2 and moves above
            // the current top board.
            boardIndex--;
            BoardPage_Model.BoardData item = BoardManager.Instance.BoardModel.BoardList[TopBoardIndex];

            board.SetData(item);
            board.UpdateSize();
            // The reused board has not moved yet, so BottomBoard still returns it, and its own new
            // height sets how far above the top board it goes.
            board.transform.localPosition = new Vector3(0, TopBoard.transform.localPosition.y + BottomBoard.Height);
        }
    }
    #endregion
    #region public

    /// <summary>
    /// 初期化処理.
    /// </summary>
    public void Init() {
        // The margins are detached first so that DestroyBoard, which destroys every child of the
        // scroll view, leaves them alone.
        ReleaseMarginParent();
        DestroyBoard();
        ResetPanelPosition();
        goNoBoard.SetActive(false);

        if(BoardManager.Instance.BoardModel.BoardList.Count > 0) {
            // With entries, CreateBoard builds the boards over several frames; with none, only the
            // no-board notice is shown.
            StartCoroutine(CreateBoard());
        } else {
            goNoBoard.SetActive(true);
        }

        // CreateBoard fills boards starting at entry 0, which is why the index resets to 0.
        InitIndex();

        stampWindow.Init();
    }

    /// <summary>
    /// コメント投稿.
    /// </summary>
    public void OnBoardCommentButton() {
        SoundManager.PlaySelectSound();
        // コメント入力ポップアップを開く.
        commentPopup.Open(string.Empty, OnPostComment, OnPlayCancelSe, commentPopup.InputLabel.text, USER_COMMENT_MAX_LENGTH);
    }

    /// <summary>
    /// 顔表情を選択した選択ウィンドウを開く.
    /// </summary>
    public void OnStampWindowButton() {
        SoundManager.PlaySelectSound();
        // スタンプウィンドウを開く.
        stampWindow.Open(OnPostStamp, OnPlayCancelSe);
    }

    /// <summary>
    /// 更新ボタン.
    /// </summary>
    public void OnUpdateButton() {
        BaseSingleton<Loading>.Instance.SetActive(true);
        SoundManager.PlaySelectSound();
        BoardManager.Instance.GetBoardApiResult();
    }

    #endregion

    #region private
    /// <summary>
    /// 掲示版削除.
    /// </summary>
    private void DestroyBoard() {
        // Destroy takes effect at the end of the frame, so the children are still present while
        // the loop walks them.
        boardList.Clear();
        // シーンに出ている掲示板を削除する.
        foreach(Transform t in boardScrollview.transform) {
            Destroy(t.gameObject);
        }
    }

    /// <summary>
    /// パネルの位置を修正する.
    /// </summary>
    private void ResetPanelPosition() {
        // Returns the scroll view and clip offset to zero so that new boards, placed from y 0
        // downward, start in view.
        boardScrollview.transform.position = new Vector3(0f, 0f, 0f);
        BoardPanel.clipOffset = new Vector2(0f, 0f);
    }

    /// <summary>
    /// 掲示版生成.
    /// </summary>
    private IEnumerator CreateBoard() {
        // Example: a createBoardCount of 8 with 3 entries creates 3 boards.
        int createCount = Mathf.Clamp(createBoardCount, 0, BoardManager.Instance.BoardModel.BoardList.Count);

        BoardPage_Board beforeBoard = null;
        for(int i = 0; i < createCount; i++) {
            BoardPage_Model.BoardData item = BoardManager.Instance.BoardModel.BoardList[i];

            BoardPage_Board board = BoardPage_Board.Create(boardScrollview.gameObject, item);
            // If creation fails, the coroutine stops and the boards built so far get no top margin
            // and no scroll reset.
            if(board == null) { yield break; }
            board.UpdateSize();
            // Waits one frame after UpdateSize before positioning; the next board reads this
            // board's Height to stack below it.
            yield return null;

            board.name = "Board_" + i;
            // The first board sits at y 0 and each later one goes one board height below the
            // previous; for example, heights 120 and 80 give y 0, -120 and -200.
            float posY = (beforeBoard == null) ? 0 : beforeBoard.transform.localPosition.y - beforeBoard.Height;
            board.transform.localPosition = new Vector3(0, posY, 0);

            beforeBoard = board;
            boardList.Add(board);
        }

        // 先頭固定の マージン をセット.
        topMargin.transform.SetParent(boardScrollview.transform);
        // The top margin is placed topMargin.height above the top board so the space above the
        // newest entry is part of the scrolled content.
        topMargin.transform.localPosition = new Vector3(0, TopBoard.transform.localPosition.y + topMargin.height);
        // Runs only after every board and the margin are in place.
        boardScrollview.ResetPosition();
    }

    /// <summary>
    /// 固定 Object の親を リリースする.
    /// </summary>
    private void ReleaseMarginParent() {
        // A null parent moves the margins out of the scroll view's content.
        topMargin.transform.SetParent(null);
        bottomMargin.transform.SetParent(null);
    }

    private void InitIndex() { boardIndex = 0; }

    /// <summary>
    /// 最古の掲示板.
    /// </summary>
    private BoardPage_Board BottomBoard {
        get {
            // Linear scan for the lowest y; on a tie, the earlier board in the list wins.
            if(boardList.Count <= 0) { return null; }

            BoardPage_Board lowestBoard = boardList[0];
            for(int i = 0; i < boardList.Count; i++) {
                if(boardList[i].transform.localPosition.y < lowestBoard.transform.localPosition.y) {
                    lowestBoard = boardList[i];
                }
            }
            return lowestBoard;
        }
    }

    /// <summary>
    /// 最新の掲示板.
    /// </summary>
    private BoardPage_Board TopBoard {
        get {
            // Same scan as BottomBoard, but for the highest y.
            if(boardList.Count <= 0) {
                return null;
            }

            BoardPage_Board topBoard = boardList[0];
            for(int i = 0; i < boardList.Count; i++) {
                if(boardList[i].transform.localPosition.y > topBoard.transform.localPosition.y) {
                    topBoard = boardList[i];
                }
            }
            return topBoard;
        }
    }
    #endregion

    #region プライベート
    /// <summary>
    /// 掲示板にコメント追加.
    /// </summary>
    /// <param name="type">書き込むコメントの種類(テキスト or スタンプ)</param>
    /// <param name="comment">書き込むコメント</param>
    /// <param name="stampId">書き込むスタンプの番号</param>
    private void AddBoardComment(BoardCommentType type, string comment, int stampId) {
        // The loading indicator stays up until the success callback or OnPostCommentError hides
        // it; board types other than these two send nothing.
        BaseSingleton<Loading>.Instance.SetActive(true);
        if(BoardManager.Instance.BoardType == BoardType.GUILD_BOARD) {
            BaseSingleton<GameApiManager>.Instance.AddGuildBoardComment((int)type, comment, stampId,
            success => {
                // The response dictionary is handed to BoardManager to refresh the board scene.
                BoardManager.Instance.UpdateScene(((JsonWrapper)success).Dic);
                BaseSingleton<Loading>.Instance.SetActive(false);
            }, error => {
                Debug.LogError("書き込み失敗");
            }, OnPostCommentError);
        } else if(BoardManager.Instance.BoardType == BoardType.PROFILE_BOARD) {
            // Profile posts go to the player whose id is the second page argument of the current
            // MyPage scene; that argument must be a boxed int or the cast throws.
            int playerId = (int)MyPageSceneManager.currentScene.pageArgs[1];
            BaseSingleton<GameApiManager>.Instance.AddProfileBoardComment((int)type, comment, stampId, playerId,
                success => {
                    BoardManager.Instance.UpdateScene(((JsonWrapper)success).Dic);
                    BaseSingleton<Loading>.Instance.SetActive(false);
                }, error => {
                    Debug.LogError("書き込み失敗");
                }, OnPostCommentError);
        }
    }

    private void OnPostComment(string comment) {
        SoundManager.PlayDecideSound();
        int stampId = 0;  // コメント投稿ではスタンプは投稿できない.
        AddBoardComment(BoardCommentType.Comment, comment, stampId);
    }

    private void OnPostStamp(int stampId) {
        SoundManager.PlayDecideSound();
        string comment = string.Empty;  // スタンプ投稿ではコメントは投稿できない.
        AddBoardComment(BoardCommentType.Stamp, comment, stampId);
    }

    private void OnPlayCancelSe() {
        SoundManager.PlayCancelSound();
    }

    /// <summary>コメント/スタンプの投稿に失敗した場合に呼ばれる</summary>
    private void OnPostCommentError(int errorCode, string errorMessage) {
        BaseSingleton<Loading>.Instance.SetActive(false);
        string message = string.Empty;
        if(errorMessage != null) {
            message = errorMessage;
        } else {
            // With no server message, the numeric code is cast to the text-input error enum and
            // looked up for a message.
            ApiTextInputErrorCode.ErrorCode apiErrorCode = (ApiTextInputErrorCode.ErrorCode)errorCode;
            message = textInputErrorCode.GetErrorMessage(apiErrorCode);
        }

        // エラー用ポップアップを開く.
        BoardManager.Instance.ErrorPopup.MessageText = message;
        // Both popup callbacks do nothing, so closing the popup only dismisses it.
        BoardManager.Instance.ErrorPopup.Open(
            () => { },
            null
        );
    }
    #endregion
}
