/// <summary>
/// How the slot lights play.
/// </summary>
public enum GachaSlotLightType
{
	Flash,
	Move
}
