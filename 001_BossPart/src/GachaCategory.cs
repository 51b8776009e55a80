/// <summary>
/// The currency a gacha is paid with (its object category).
/// </summary>
public enum GachaCategory
{
	GachaPoint = 12,
	Crystal = 14
}
