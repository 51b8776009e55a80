/*
 * Maps the follower color enum to fixed display colors; NONE, ALL and any unlisted value all give
 * fully transparent black.
 */
using UnityEngine;

namespace MissionBattle.Follower.Common
{
	public class FollowerColor
	{
		public enum COLOR
		{
			RED,
			BLUE,
			GREEN,
			NONE,	
			ALL,
		}

		/// <summary>
		/// Channels are 0–255 values scaled to Unity's 0–1 range; for example, 244/255 ≈ 0.957.
		/// </summary>
		public static Color RED = new Color( 244f / 255f, 21f / 255f, 21f / 255f, 1f );
		public static Color GREEN = new Color( 28f / 255f, 171f / 255f, 0f / 255f, 1f );
		public static Color BLUE = new Color( 0f / 255f, 77f / 255f, 255f / 255f, 1f );
		public static Color NONE = new Color32(0,0,0,0);
		public static Color ConvertToColor(COLOR color)
		{
			switch (color) {
			case COLOR.RED:
				return RED;

			case COLOR.GREEN:
				return GREEN;

			case COLOR.BLUE:
				return BLUE;

			case COLOR.NONE:
				return NONE;

			case COLOR.ALL:
				return NONE;

			default:
				return NONE;
			}
		}
	}

}
