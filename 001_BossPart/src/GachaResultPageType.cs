/// <summary>
/// The gacha result's pages (each names a child of the result object).
/// </summary>
public enum GachaResultPageType
{
	List,
	Detailed,
	Slot,
	BonusSheet,
	GaugeGacha
}
