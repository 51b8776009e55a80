/*
 * Holds one spin stage for the three reels: the starting symbol on each reel, the symbol it lands
 * on, a per-reel delay and effect, and which reel ends the stage after finish_delay.
 */
using System;

public class SlotPattern
{
	public int[] slot = new int[SlotUtil.SLOT_MAX];
	public int[] slot_result = new int[SlotUtil.SLOT_MAX];
	public float[] slot_delay = new float[SlotUtil.SLOT_MAX];
	public SlotUtil.Effect[] slot_effect = new SlotUtil.Effect[SlotUtil.SLOT_MAX];
	public int finish_slot = SlotUtil.SLOT_MAX - 1;
	public float finish_delay = 1;

	public bool HasEffect { get; set; }

	/// <summary>
	/// イージングや左右移動で演出が特殊か。
	/// </summary>
	public bool HasLightEffect { get; set; }

	public void SetSlot(params int[] slot)
	{
		for (int i = 0; i < slot.Length; ++i)
			this.slot[i] = slot[i];
	}

	public void SetDelay(params float[] slot_delay)
	{
		for (int i = 0; i < slot_delay.Length; ++i)
			this.slot_delay[i] = slot_delay[i];
	}

	public void SetResult(params int[] slot_result)
	{
		for (int i = 0; i < slot_result.Length; ++i)
			this.slot_result[i] = slot_result[i];
	}

	/// <summary>
	/// Effect is a struct, so writing through the array index changes the stored element in place.
	/// easing_type is cast straight to the Easing.Type enum.
	/// </summary>
	public void SetEffect(int index, float duration, float count, float wait, int dir, int easing_type)
	{
		this.slot_effect[index].duration = duration;
		this.slot_effect[index].count = count;
		this.slot_effect[index].wait = wait;
		this.slot_effect[index].dir = dir;
		this.slot_effect[index].easing = (portwebview.Easing.Type)easing_type;
	}

	public SlotPattern Register(int[] slot, int[] slot_result, float[] slot_delay, int[] slot_effect_id, int finish_slot, float finish_delay)
	{
		// Copies exactly SLOT_MAX entries, so every array must hold at least three. HasEffect sums
		// the effect ids: {5,5,0} gives 10 and true, and only all-zero ids, which select the empty
		// Effects[0], give false. Returns this so it can be used in initializers.
		int sum = 0;
		for (int i = 0; i < SlotUtil.SLOT_MAX; ++i)
		{
			this.slot[i] = slot[i];
			this.slot_result[i] = slot_result[i];
			this.slot_delay[i] = slot_delay[i];
			this.slot_effect[i] = SlotUtil.Effects[slot_effect_id[i]];
			sum += slot_effect_id[i];
		}

		this.finish_slot = finish_slot;
		this.finish_delay = finish_delay;
		this.HasEffect = sum != 0;

		return this;
	}
}
