/// <summary>
/// Limits shared by the screens.
/// </summary>
public static class BaseDefine
{
	// The highest potential level of a character (a potential row exists for each level).
	public const int MAX_POTENTIAL_LV = 4;
}
