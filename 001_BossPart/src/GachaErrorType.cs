/// <summary>
/// How a gacha request failed.
/// </summary>
public enum GachaErrorType
{
	Error,
	Exception
}
