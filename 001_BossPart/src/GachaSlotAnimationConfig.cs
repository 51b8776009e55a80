/*
 * Holds an inspector-authored slot animation as a list of SlotEffect steps, each with per-reel
 * timing and rarity (ReelEffect) and light cues (LightEffect). The rarity properties summarize the
 * list so GachaSlotAnimationList can choose among configs. MinRarity and MaxRarity scan every reel
 * of every step, and FirstMinRarity scans only the first step. ResultRarity is the rarity shared
 * by all reels of the last step, or -1 when they differ.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GachaSlotAnimationConfig : MonoBehaviour
{
	#region Reelに対してのエフェクト情報

	/// <summary>
	/// Holds timing and rarity settings for a single reel within one step.
	/// </summary>
	[System.Serializable]
	public class ReelEffect
	{
		/// <summary>
		/// レアリティ。
		/// </summary>
		public int rare;

		/// <summary>
		/// 加速の時間。
		/// </summary>
		public float spinTime;

		/// <summary>
		/// 停止済みの時間。
		/// </summary>
		public float stopTime;

		/// <summary>
		/// 跳ね返りの時間。
		/// </summary>
		public float stopBackTime;

		/// <summary>
		/// 一周期が終了して加速に入る境界線の値。
		/// </summary>
		public float spinStartBound;

		/// <summary>
		/// ゲームの仕様上画像を増やして2周期以上使用したい場合に使う境界線値。
		/// </summary>
		public float spinEndBound;

		/// <summary>
		/// 停止する前のスピン回数。
		/// </summary>
		public int spinEndBoundCount;

		/// <summary>
		/// レンズエフェクトを使用するか？
		/// </summary>
		public bool useLensEffect;
	}

	#endregion // Reelに対してのエフェクト情報

	#region ライト演出のエフェクト情報

	/// <summary>
	/// Describes one light cue and when it fires, either by time or by a reel given by
	/// triggerReelIndex.
	/// </summary>
	[System.Serializable]
	public class LightEffect
	{
		/// <summary>
		/// 動作ライトの種類。
		/// </summary>
		public GachaSlotLightType lightType;

		/// <summary>
		/// 動作ライトのグループID。
		/// </summary>
		public int groupIndex;

		/// <summary>
		/// 動作トリガー。
		/// </summary>
		public GachaSlotAnimationTrigger trigger;

		/// <summary>
		/// 起動時間。
		/// </summary>
		public float startUpTime;

		/// <summary>
		/// 動作トリガーがReelになっていた場合のReelの番号。
		/// </summary>
		public int triggerReelIndex;

		/// <summary>
		/// 動作ライトのActive状態。
		/// </summary>
		public bool active;

		/// <summary>
		/// 動作ライトの点滅速度など。
		/// </summary>
		public float interval;

		/// <summary>
		/// 動作ライトの色リスト。
		/// </summary>
		public List<GachaSlotLightColorType> lightColorList = new List<GachaSlotLightColorType>();
	}

	#endregion // ライト演出のエフェクト情報

	#region スロットのエフェクト情報

	/// <summary>
	/// Describes one spin of the slot. reelEffect starts with three entries, one per reel.
	/// </summary>
	[System.Serializable]
	public class SlotEffect
	{
		/// <summary>
		/// リーチ演出の強制起動を行うためのトリガーReel。
		/// </summary>
		public int useDefaultReachEffectTriggerReelIndex;

		/// <summary>
		/// デフォルトのリーチ演出を使うか？
		/// </summary>
		public bool useDefaultReachEffect;

		/// <summary>
		/// リーチ演出で全体を黄色くするか。
		/// </summary>
		public bool isLightYellow;

		/// <summary>
		/// スロットの連続回転の間にかける待機時間。
		/// </summary>
		public float nextSpinWait;

		/// <summary>
		/// Reelのエフェクトの定義
		/// </summary>
		public ReelEffect[] reelEffect = new ReelEffect[3];

		/// <summary>
		/// ライトのエフェクトの定義
		/// </summary>
		public List<LightEffect> lightEffectList = new List<LightEffect>();
	};

	#endregion // スロットのエフェクト情報

	#region 演出リストのMonoBehaviourフィールド

	/// <summary>
	/// Steps are kept in play order, and the last one decides ResultRarity.
	/// </summary>
	[SerializeField]
	private List<SlotEffect> slotEffect = new List<SlotEffect>();

	public List<SlotEffect> SlotEffectList
	{
		get
		{
			return slotEffect;
		}
	}

	#endregion // 演出リストのMonoBehaviourフィールド

	#region 演出リストに登録されている最低レアリティ
	public int MinRarity
	{
		get
		{
			// -1 serves both as the result for an empty list and as the "nothing seen yet" marker.
			// For example, reels with rarities {3,1,2} give 1.
			int minRarity = -1;

			for (int i = 0; i < SlotEffectList.Count; ++i)
			{
				for (int j = 0; j < SlotEffectList[i].reelEffect.Length; ++j)
				{
					if (minRarity == -1 ||
						minRarity > SlotEffectList[i].reelEffect[j].rare)
					{
						minRarity = SlotEffectList[i].reelEffect[j].rare;
					}
				}
			}

			return minRarity;
		}
	}
	#endregion
	#region 演出リストに登録されている最大レアリティ
	public int MaxRarity
	{
		get
		{
			// Uses the same -1 start as MinRarity. For example, reels with rarities {3,1,2} give
			// 3.
			int maxRarity = -1;

			for (int i = 0; i < SlotEffectList.Count; ++i)
			{
				for (int j = 0; j < SlotEffectList[i].reelEffect.Length; ++j)
				{
					if (maxRarity == -1 ||
						maxRarity < SlotEffectList[i].reelEffect[j].rare)
					{
						maxRarity = SlotEffectList[i].reelEffect[j].rare;
					}
				}
			}

			return maxRarity;
		}
	}
	#endregion

	#region 演出リストに登録されている結果表示レアリティ
	public int ResultRarity
	{
		get
		{
			if (SlotEffectList.Count == 0)
			{
				return -1;
			}

			SlotEffect lastEffect = SlotEffectList[SlotEffectList.Count - 1];

			// Returns the last step's rarity only when every reel agrees. For example, {4,4,4}
			// gives 4, while {4,4,3} gives -1.
			int rarity = lastEffect.reelEffect[0].rare;

			for (int i = 0; i < lastEffect.reelEffect.Length; ++i)
			{
				if (rarity != lastEffect.reelEffect[i].rare)
				{
					return -1;
				}
			}

			return rarity;
		}
	}

	#endregion

	public int FirstMinRarity
	{
		get
		{
			if (SlotEffectList.Count == 0)
			{
				return -1;
			}

			// Looks only at the first step, so a first step of {2,3,2} gives 2 regardless of later
			// steps.
			SlotEffect firstEffect = SlotEffectList[0];

			int minRarity = -1;

			for (int j = 0; j < firstEffect.reelEffect.Length; ++j)
			{
				if (minRarity == -1 ||
					minRarity > firstEffect.reelEffect[j].rare)
				{
					minRarity = firstEffect.reelEffect[j].rare;
				}
			}

			return minRarity;
		}
	}
}
