/// <summary>
/// The gacha screen's pages (each names a child of the pages object).
/// </summary>
public enum GachaPageType
{
	Top,
	Result
}
