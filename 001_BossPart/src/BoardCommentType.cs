/// <summary>
/// What a board post holds (sent to the server as its type).
/// </summary>
public enum BoardCommentType
{
	Comment,
	Stamp
}
