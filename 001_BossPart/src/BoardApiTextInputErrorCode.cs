/// <summary>
/// Supplies the board's comment length limit and its own NG-word rejection message to the base
/// error-code class.
/// </summary>
public class BoardApiTextInputErrorCode : ApiTextInputErrorCode
{
	public BoardApiTextInputErrorCode(int commentMaxLength)
	{
		UserCommentMaxLength = commentMaxLength;
	}

	public override string GetErrorMessage_NgWord()
	{
		return "NGワードが含まれているため送信できません";
	}
}
