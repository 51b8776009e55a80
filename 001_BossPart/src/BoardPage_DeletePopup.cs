/*
 * Shows a confirmation popup for deleting one board entry. It fills in the poster's name and
 * character texture, then shows either a shortened comment or a stamp image, depending on the
 * entry's type. Open stores the entry's ids and both callbacks, so it must run before OK or
 * Cancel. Both buttons run their callback and then hide the popup.
 */
using System;
using UnityEngine;

public class BoardPage_DeletePopup : MonoBehaviour
{
    [SerializeField]
    private UILabel userName;

    [SerializeField]
    private UITexture texChar;

    [SerializeField]
    private GameObject goComment;

    [SerializeField]
    private UILabel lblComment;
    
    [SerializeField]
    private UITexture texStamp;

    [SerializeField]
    private UILabel lblDoDelete;

    /// <summary>
    /// Number of characters kept before "..." is appended.
    /// </summary>
    [SerializeField]
    private int maxCommentLength;

    private int commentId;

    private int userId;

    private Action<int, int> onDeleteComment;

    private Action onCancelButton;

    private static readonly string DELETE_COMMENT_TEXT = "コメントを削除しますか？";

    private static readonly string DELETE_STAMP_TEXT = "スタンプを削除しますか？";

    /// <summary>
    /// BoardPage_BoardData型の引数を定義することでデータの受取が必要になる。
    /// ボードで表示しているデータなどを受けて、ポップアップを表示する。
    /// </summary>
    public void Open(BoardPage_BoardData board, Action<int, int> callback, Action cancel)
    {
        userId = board.UserId;
        commentId = board.CommentId;

        userName.text = board.UserName;
        texChar.mainTexture = board.TexChar;

        // Both content areas are hidden first so content from an earlier opening is not left
        // showing. For an unknown type neither is shown, and lblDoDelete keeps its previous text.
        goComment.SetActive(false);
        texStamp.gameObject.SetActive(false);

        //表示種別振り分け（0：Error, 1：Comment, 2：Stamp）
        switch (board.CommentType)
        {
            case 1:
                goComment.SetActive(true);
                lblComment.text = TrimComment(board.Comment);
                lblDoDelete.text = DELETE_COMMENT_TEXT;
                break;
            case 2:
                texStamp.gameObject.SetActive(true);
                texStamp.mainTexture = board.TexStamp;
                lblDoDelete.text = DELETE_STAMP_TEXT;
                break;
            default:
                Debug.LogError("BoardPage_DeletePopup CommentType Error. Undifine CommentType. TypeValue is " + board.CommentType);
                break;
        }

        onDeleteComment = callback;
        onCancelButton = cancel;

        gameObject.SetActive(true);
    }

    public void OnOkButton()
    {
        // The delete callback receives the comment id first and the user id second.
        onDeleteComment(commentId, userId);
        Close();
    }

    public void OnCancelButton()
    {
        // A null cancel callback is allowed; the popup still closes.
        if (onCancelButton != null)
        {
            onCancelButton();
        }
        Close();
    }

    private void Close()
    {
        gameObject.SetActive(false);
    }

    private string TrimComment(string comment)
    {
        // Whitespace is trimmed before the length check, and inner newlines become spaces. For
        // example, with maxCommentLength 5, " hello\nworld " becomes "hello world" (11 characters)
        // and is shown as "hello...".
        comment = comment.Trim();
        comment = comment.Replace('\n', ' ');
        if (comment.Length > maxCommentLength)
        {
            return comment.Substring(0, maxCommentLength) + "...";
        }
        return comment;
    }
}
