/*
 * Shared slot definitions: three reels, six star levels, a per-reel Effect record, a Patterns
 * table, and the Effects list that SlotPattern.Register indexes by effect id.
 */
using System;

using portwebview;

public class SlotUtil
{
	public static readonly int SLOT_MAX = 3;
	public static readonly int STAR_MAX = 6;

	public struct Effect
	{
		public float duration;
		public float count;
		public float wait;
		public int dir;
		public Easing.Type easing;
	}

	/// <summary>
	/// Grouped by rarity from 1 to 6. Each row gives three reel symbols and an effect id. Rows with
	/// a fifth value carry the group's rarity there, such as {1,1,2, 5,2} in group 2.
	/// </summary>
	public static readonly int[][][] Patterns =
	{
		new int[][]
		{
			new int[] { 1,1,1,0 },
		},
		new int[][]
		{
			new int[] { 2,2,2,  0 },
			new int[] { 1,1,2,  5,2 },
		},
		new int[][]
		{
			new int[] { 3,3,3,  0 },
		},
		new int[][]
		{
			new int[] { 4,4,4,  0 },
			new int[] { 3,3,3,  6,	4 },
			new int[] { 3,4,4,  1,	4 },
			new int[] { 3,3,4,  4,	4 },
			new int[] { 4,4,5,  7,	4 },
		},
		new int[][]
		{
			new int[] { 4,4,4,  2,	5 },
			new int[] { 4,4,5,  4,	5 },
			new int[] { 5,5,5,  0 }
		},
		new int[][]
		{
			new int[] { 4,4,4,  6,   6},
			new int[] { 4,4,6,  4,   6},
			new int[] { 5,5,5,  2,   6},
			new int[] { 6,6,6,  0 }
		}
	};

	/// <summary>
	/// Index 0 is an all-zero Effect, which is why id 0 counts as no effect in
	/// SlotPattern.HasEffect. Index 5 leaves wait at 0, and index 6 has a negative count.
	/// </summary>
	public static readonly Effect[] Effects =
	{
		new Effect(),
		new Effect()
		{
			duration = 2.5f,
			count = 1,
			wait = 5,
			dir = -1,
			easing = Easing.Type.EaseInOutCirc,
		},
		new Effect()
		{
			duration = 3.5f,
			count = 3,
			wait = 5,
			dir = 1,
			easing = Easing.Type.EaseInOutBack,
		},
		new Effect()
		{
			duration = 3,
			count = 2,
			wait = 5,
			dir = 1,
			easing = Easing.Type.EaseOutCubic,
		},
		new Effect()
		{
			duration = 3,
			count = 3,
			wait = 5,
			dir = 1,
			easing = Easing.Type.EaseOutBounce,
		},
		new Effect()
		{
			duration = 3,
			count = 1,
			dir = 1,
			easing = Easing.Type.EaseInOutCirc,
		},
		new Effect()
		{
			duration = 2,
			count = -2,
			wait = 5,
			dir = 1,
			easing = Easing.Type.EaseInOutCirc,
		},
		new Effect()
		{
			duration = 2.5f,
			count = 2,
			wait = 5,
			dir = 1,
			easing = Easing.Type.EaseOutElastic,
		}
	};
}
