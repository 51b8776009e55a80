// The project's shot point directions of a ship; the value indexes ShipBaseScript.ShotPoint.
public enum ShipShotPoint
{
	ShotPointD,
	ShotPointU,
	ShotPointL,
	ShotPointR,
	ShotPointF,
	Max,
}
