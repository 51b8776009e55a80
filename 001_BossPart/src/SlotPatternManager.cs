/*
 * Picks the reel script for a gacha result of a given rarity. The constructor fills a table for
 * rarities 1 to 6, each holding alternative scripts, and each script is a sequence of SlotPattern
 * stages played in order. Register(rarity) chooses one script at random, may override the choice
 * for rarity 4, and sets IsBadPattern. Callers then read CurrentPattern and step through the
 * stages with HasNext and Next.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class SlotPatternManager : MonoBehaviour
{
	/// <summary>
	/// Keyed by rarity; each value lists alternative scripts, and each script lists its stages.
	/// </summary>
	Dictionary<int, List<List<SlotPattern>>> slot_patterns;

	/// <summary>
	/// The script chosen by the last Register, plus the index of its current stage.
	/// </summary>
	List<SlotPattern> slot_pattern;
	int now_pattern_index;

	/// <summary>
	/// True only when rarity 4 script index 4 is chosen, the one that shows 4,4,5 and then settles
	/// on 4,4,4.
	/// </summary>
	public bool IsBadPattern = false;

	/// <summary>
	/// 0  1  2
	/// [1][1][1]
	/// [2][2][2]
	/// [3][3][3]
	/// [4][4][4]
	/// [5][5][5]
	/// [6][6][6]
	/// </summary>

	public SlotPatternManager()
	{
		this.slot_patterns = new Dictionary<int, List<List<SlotPattern>>>();

		this.slot_patterns.Add(1, new List<List<SlotPattern>>() {
			new List<SlotPattern>() {
				new SlotPattern().Register(new int[] { 1, 1, 1 }, new int[] { 1, 1, 1 }, new float[] { 0.0f, 0.0f, 0.0f }, new int[] { 0, 0, 0 }, 2, 1.0f)
			}
		});
		this.slot_patterns.Add(2, new List<List<SlotPattern>>() {
			new List<SlotPattern>() {
				new SlotPattern().Register(new int[] { 2, 2, 2 }, new int[] { 2, 2, 2 }, new float[] { 0.0f, 0.0f, 0.0f }, new int[] { 0, 0, 0 }, 2, 1.0f)
			},
			new List<SlotPattern>() {
				new SlotPattern().Register(new int[] { 1, 1, 2 }, new int[] { 2, 2, 2 }, new float[] { 0.8f, 0.8f, 0.0f }, new int[] { 5, 5, 0 }, 1, 1.0f)
			},
		});
		this.slot_patterns.Add(3, new List<List<SlotPattern>>() {
			new List<SlotPattern>() {
				new SlotPattern().Register(new int[] { 3, 3, 3 }, new int[] { 3, 3, 3 }, new float[] { 0.0f, 0.0f, 0.0f }, new int[] { 0, 0, 0 }, 2, 1.0f)
			}
		});
		// Rarity 4 has five scripts. Only index 0 lands with no effect; the others start from
		// lower or mixed symbols and use effects to reach 4,4,4.
		this.slot_patterns.Add(4, new List<List<SlotPattern>>()
		{
			new List<SlotPattern>() {
				new SlotPattern().Register(new int[] { 4, 4, 4 }, new int[] { 4, 4, 4 }, new float[] { 0, 0, 0 }, new int[] { 0, 0, 0 }, 2, 1.0f)
			},
			new List<SlotPattern>() {
				new SlotPattern().Register(new int[] { 3, 3, 3 }, new int[] { 4, 4, 4 }, new float[] { 0.8f, 0.9f, 1.0f }, new int[] { 6, 6, 6 }, 2, 1.0f)
			},
			new List<SlotPattern>() {
				new SlotPattern().Register(new int[] { 3, 4, 4 }, new int[] { 4, 4, 4 }, new float[] { 0.8f, 0.0f, 0.0f }, new int[] { 1, 0, 0 }, 0, 1.0f)
			},
			new List<SlotPattern>() {
				new SlotPattern().Register(new int[] { 3, 3, 4 }, new int[] { 4, 4, 4 }, new float[] { 0.8f, 0.9f, 0.0f }, new int[] { 4, 4, 0 }, 1, 1.0f)
			},
			new List<SlotPattern>() {
				new SlotPattern().Register(new int[] { 4, 4, 5 }, new int[] { 4, 4, 4 }, new float[] { 0.0f, 0.0f, 0.8f }, new int[] { 0, 0, 7 }, 2, 1.0f)
			}
		});
		this.slot_patterns.Add(5, new List<List<SlotPattern>>()
		{
			new List<SlotPattern>() {
				new SlotPattern().Register(new int[] { 5, 5, 5 }, new int[] { 5, 5, 5 }, new float[] { 0, 0, 0 }, new int[] { 0, 0, 0 }, 2, 1.0f)
			},
			new List<SlotPattern>() {
				new SlotPattern().Register(new int[] { 4, 4, 4 }, new int[] { 5, 5, 5 }, new float[] { 0.8f, 0.8f, 0.8f }, new int[] { 2, 2, 2 }, 2, 1.0f),
			},
			new List<SlotPattern>() {
				new SlotPattern().Register(new int[] { 4, 4, 5 }, new int[] { 5, 5, 5 }, new float[] { 0.8f, 0.8f, 0.8f }, new int[] { 4, 4, 0 }, 1, 1.0f)
			},
		});
		// Rarity 6 has six scripts. The last two run two stages each: the first stage lands on
		// 5,5,5 or 4,4,6 with finish_delay 0, and the second continues from that result to 6,6,6.
		this.slot_patterns.Add(6, new List<List<SlotPattern>>()
		{
			new List<SlotPattern>() {
				new SlotPattern().Register(new int[] { 6, 6, 6 }, new int[] { 6, 6, 6 }, new float[] { 0, 0, 0 }, new int[] { 0, 0, 0 }, 2, 1.0f)
			},
			new List<SlotPattern>() {
				new SlotPattern().Register(new int[] { 4, 4, 4 }, new int[] { 6, 6, 6 }, new float[] { 0.8f, 0.8f, 0.8f}, new int[] { 6, 6, 6 }, 2, 1.0f)
			},
			new List<SlotPattern>() {
				new SlotPattern().Register(new int[] { 4, 4, 6 }, new int[] { 6, 6, 6 }, new float[] { 0.8f, 0.9f, 0.0f}, new int[] { 4, 4, 0 }, 1, 1.0f)
			},
			new List<SlotPattern>() {
				new SlotPattern().Register(new int[] { 5, 5, 5 }, new int[] { 6, 6, 6 }, new float[] { 0.8f, 0.8f, 0.8f}, new int[] { 2, 2, 2 }, 2, 1.0f)
			},
			new List<SlotPattern>() {
				new SlotPattern().Register(new int[] { 4, 4, 4 }, new int[] { 5, 5, 5 }, new float[] { 0.8f, 0.8f, 0.8f}, new int[] { 2, 2, 2 }, 2, 0.0f),
				new SlotPattern().Register(new int[] { 5, 5, 5 }, new int[] { 6, 6, 6 }, new float[] { 0.8f, 0.8f, 0.8f }, new int[] { 2, 2, 2 }, 2, 1.0f)
			},
			new List<SlotPattern>() {
				new SlotPattern().Register(new int[] { 4, 4, 5 }, new int[] { 4, 4, 6 }, new float[] { 0.0f, 0.0f, 0.8f }, new int[] { 0, 0, 7 }, 2, 0.0f),
				new SlotPattern().Register(new int[] { 4, 4, 6 }, new int[] { 6, 6, 6 }, new float[] { 0.8f, 0.9f, 1.0f }, new int[] { 5, 5, 5 }, 2, 1.0f)
			},
		});
	}

	public SlotPattern CurrentPattern
	{
		get
		{
			// Needs Register to have run, since slot_pattern is null until then.
			return this.slot_pattern[this.now_pattern_index];
		}
	}

	public bool IsFinish
	{
		get
		{
			return now_pattern_index >= this.slot_pattern.Count;
		}
	}

	public bool HasNext
	{
		get
		{
			// Checks the following index, so a one-stage script returns false at once. IsFinish,
			// by contrast, compares the current index.
			return now_pattern_index + 1 < this.slot_pattern.Count;
		}
	}

	public SlotPattern Next
	{
		get
		{
			// Advances the shared index before reading, so each access moves one stage on. Guard
			// every call with HasNext.
			return this.slot_pattern[++now_pattern_index];
		}
	}

	public void Register(int rarity)
	{
		// rarity must be a key from 1 to 6, or the lookup throws KeyNotFoundException.
		int pattern_count = slot_patterns[rarity].Count;

		// Random.value can return 1.0, so the result is capped at pattern_count - 1.
		// Example with 5 patterns: 0.63 gives 3.
		int resultID = Mathf.Min((int)(UnityEngine.Random.value * pattern_count), pattern_count - 1);

		// The uniform pick may be replaced here. IsBadPattern is computed afterwards, so it
		// reflects the final index.
		CheckResultID(rarity, ref resultID);

		IsBadPattern = false;

		if (rarity == 4 && resultID == 4)
		{
			IsBadPattern = true;
		}

		Register(rarity, resultID);
	}

	private void Register(int rarity, int resultID)
	{
		this.slot_pattern = this.slot_patterns[rarity][resultID];
	}

	//ハズレのノーマルが出て来ないよう調整（排出率は変えない）
	private void CheckResultID(int rarity, ref int resultID)
	{
		// GachaManager.instance must exist at this point. Rarity 4 draws from Crystal10 or Star4
		// are forced to an even split between script 0 and script 4, ignoring the uniform pick
		// over all five.
		GachaManager.GachaType type = GachaManager.instance.selectGachaType;
		
		//1/2平均
		//クリスタ10連
		//スター4ガチャ
		if(rarity == 4)
		{
			if(type == GachaManager.GachaType.Crystal10 ||
			   type == GachaManager.GachaType.Star4)
			{
				float _rand = UnityEngine.Random.value;
				// For example, a Star4 draw with _rand 0.3 gives script 0, while 0.7 gives script
				// 4 and sets IsBadPattern.
				if(_rand < 0.5f)
				{
					resultID = 0;
				}
				else
				{
					resultID = 4;
				}
			}
		}
	}
}
