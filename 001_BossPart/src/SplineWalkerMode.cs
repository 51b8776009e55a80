/// <summary>How a SplineWalker runs along its spline: Once stops at the end.</summary>
public enum SplineWalkerMode
{
	Once,
}
