using UnityEngine;

/// <summary>
/// Target marker layouts. Each pattern is rows of cells read by ShipMarker/BossShipMarker:
/// -1 empty, 0 red, 1 green, 2 blue, 3 red or green, 4 green or blue, 5 red or blue, 6 any of
/// the three, 7 a black obstacle. The rank tables hold the layouts of one marker count.
/// </summary>
public class TargetPattern : MonoBehaviour
{
	public static readonly int[][] pattern_tutorial_0000 = {
		new int[] { 0, 0 },
		new int[] { 0, 0 },
	};

	public static readonly int[][] pattern_tutorial_3011 = {
		new int[] { 0, 0, 0 },
	};

	public static readonly int[][] pattern_4011 = {
		new int[] { 0, 0 },
		new int[] { 1, 1 },
	};

	public static readonly int[][][] pattern_tutorial_rank_03 = {
		new int[][] { new int[] { 0, 0, 0 } },
	};

	public static readonly int[][][] pattern_rank_03 = {
		new int[][] { new int[] { 6, 6, 6 } },
		new int[][] { new int[] { -1, 6, -1 }, new int[] { 6, -1, 6 } },
		new int[][] { new int[] { 6 }, new int[] { 6 }, new int[] { 6 } },
	};

	public static readonly int[][][] pattern_rank_05 = {
		new int[][] { new int[] { 3, -1, 3 }, new int[] { -1, 6, -1 }, new int[] { 4, -1, 4 } },
		new int[][] { new int[] { -1, 5, 5, -1 }, new int[] { 6, -1, -1, 6 }, new int[] { -1, -1, 6, -1 } },
		new int[][] { new int[] { 6, 6, 6, 6, 6 } },
	};

	public static readonly int[][][] pattern_rank_06 = {
		new int[][] { new int[] { 3, 3, 3 }, new int[] { 4, 4, 4 } },
		new int[][] { new int[] { -1, 5, -1 }, new int[] { 6, 7, 6 }, new int[] { 5, 6, 5 } },
		new int[][] { new int[] { 6, 6 }, new int[] { 6, 6 }, new int[] { 6, 6 } },
	};

	public static readonly int[][][] pattern_rank_07 = {
		new int[][] { new int[] { -1, 6, -1, 6, -1 }, new int[] { 3, -1, 7, -1, 4 }, new int[] { -1, 5, -1, 6, -1 } },
		new int[][] { new int[] { 6, 6, 6, 6 }, new int[] { -1, 5, 7, 5 } },
		new int[][] { new int[] { 6, 6, 6, 6, 6, 6, 6 } },
	};

	public static readonly int[][][] pattern_rank_09 = {
		new int[][] { new int[] { 3, 6, 4 }, new int[] { 6, 7, 6 }, new int[] { 5, 6, 3 } },
		new int[][] { new int[] { 6, -1, 6, -1, 6 }, new int[] { -1, 4, 7, 5, -1 }, new int[] { 6, -1, 6, -1, 6 } },
		new int[][] { new int[] { 6, 6, 6 }, new int[] { 6, 6, 6 }, new int[] { 6, 6, 6 } },
	};
}
