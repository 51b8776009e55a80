/*
 * Builds user-facing error messages for rejected user names and comments, keyed by server error
 * codes. GetErrorMessage maps each ErrorCode to a virtual method so a subclass can reword one
 * message, and the length messages embed the current maximums, which default to 8 and 100 and can
 * be set by constructor or property.
 */
using UnityEngine;

public class ApiTextInputErrorCode {

	public const int DefaultUserNameLength = 8;
	public const int DefaultUserCommentLength = 100;

	/// <summary>
	/// Values are not declared in ascending order; only the numeric codes matter, since
	/// GetErrorMessage switches on them.
	/// </summary>
	public enum ErrorCode {
		NoUserName      = 1001,	//	ユーザー名がない。
        UserNameLength  = 1004,    //  ユーザー名の長さ
        UserNameEmoji   = 1002,    //  記号、絵文字が入っている。
        UserCommentLength = 1005,   //  コメント文の長さ。

        NgWord          = 1009,    //  NGワードが含まれている。
	}

	private int userNameMaxLength = DefaultUserNameLength;
	private int userCommentMaxLength = DefaultUserCommentLength;

    //  コンストラクタ------------------------------------------------------------
	public ApiTextInputErrorCode()
	{
	}

	public ApiTextInputErrorCode(int userNameMaxLength,int userCommentMaxLength)
	{
		this.userNameMaxLength = userNameMaxLength;
		this.userCommentMaxLength = userCommentMaxLength;
	}
	//  アクセサ--------------------------------------------------------------------
	public int UserNameMaxLength { get { return userNameMaxLength; } set { userNameMaxLength = value; } }
	public int UserCommentMaxLength { get { return userCommentMaxLength; } set { userCommentMaxLength = value; } }
	//  publicメソッド----------------------------------------------------------------
	public string GetErrorMessage(ApiTextInputErrorCode.ErrorCode code)
	{
		switch(code)
		{
		case ErrorCode.NoUserName:	  //	ユーザー名がない。
			return GetErrorMessage_NoUserName();
		case ErrorCode.UserNameLength:    //  ユーザー名の長さ
			return GetErrorMessage_UserNameLength();
		case ErrorCode.UserCommentLength:   //  コメント文の長さ。
			return GetErrorMessage_UserCommentLength();
		case ErrorCode.UserNameEmoji:    //  記号、絵文字を使っている。
			return GetErrorMessage_UserNameEmoji();
		case ErrorCode.NgWord:          //  NGワードが含まれている。
			return GetErrorMessage_NgWord();
		// Reached for any int cast to ErrorCode that is not one of the five declared values.
		default:
            return "入力エラー";
		}
	}

	/// <summary>
	/// Same text as the length error, so a missing name and an overlong name read alike; with the
	/// default maximum the message embeds 8.
	/// </summary>
	public virtual string GetErrorMessage_NoUserName()
	{
		return "ユーザー名は1文字以上" + UserNameMaxLength + "文字以内で入力してください";
	}

	public virtual string GetErrorMessage_UserNameLength()
	{
		return "ユーザー名は1文字以上" + UserNameMaxLength + "文字以内で入力してください";
	}

	public virtual string GetErrorMessage_UserCommentLength()
	{
		return "メッセージは1文字以上" + UserCommentMaxLength + "以内で入力してください";
	}

	public virtual string GetErrorMessage_UserNameEmoji()
	{
		return "記号、絵文字は使用できません";
	}

	public virtual string GetErrorMessage_NgWord()
	{
		return "NGワードが含まれているため変更できません";
	}
}
