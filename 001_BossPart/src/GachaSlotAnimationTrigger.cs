/// <summary>
/// What starts a slot light animation.
/// </summary>
public enum GachaSlotAnimationTrigger
{
	Time,
	ReelStop
}
