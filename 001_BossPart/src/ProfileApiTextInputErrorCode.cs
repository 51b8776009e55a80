/// <summary>
/// Profile系テキスト入力エラーコード.
/// </summary>
public class ProfileApiTextInputErrorCode : ApiTextInputErrorCode
{
    /// <summary>
    /// Stores both limits in the inherited properties as given, with no range check.
    /// </summary>
    public ProfileApiTextInputErrorCode(int userNameMaxLength, int commentMaxLength)
    {
        UserNameMaxLength = userNameMaxLength;
        UserCommentMaxLength = commentMaxLength;
    }
}
