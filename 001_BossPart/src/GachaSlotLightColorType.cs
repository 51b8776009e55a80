/// <summary>
/// The colours of the slot lights (each names a sprite).
/// </summary>
public enum GachaSlotLightColorType
{
	light_white,
	light_red,
	light_blue,
	light_green,
	light_yellow
}
