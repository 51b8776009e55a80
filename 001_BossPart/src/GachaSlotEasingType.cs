/// <summary>
/// How a slot reel's speed changes.
/// </summary>
public enum GachaSlotEasingType
{
	Fixed,
	Acceleration,
	Reduce,
	AcceleAndReduce
}
