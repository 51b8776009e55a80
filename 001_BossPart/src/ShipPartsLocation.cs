// The project's ship part locations; the value indexes the per-location arrays (0 is the hull).
public enum ShipPartsLocation
{
	BODY,
	HEAD,
	TOP,
	BOT,
	TAIL,
	SIDE_L,
	SIDE_R,
	MAX,
}
