using UnityEngine;

/// <summary>
/// The layers windows are drawn on in front of the screen.
/// </summary>
public static class FrontWindow
{
	public static class LayerType
	{
		// Drawn over everything by the front camera.
		public static readonly int OVERRAY = LayerMask.NameToLayer("Top");
	}
}
