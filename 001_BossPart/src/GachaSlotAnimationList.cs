/*
 * Holds the candidate slot animation configs and picks one for a gacha result. GetAnimationConfigs
 * returns every config whose ResultRarity equals the requested rarity. GetAnimationConfig also
 * requires all of a config's reel rarities to fall within the given bounds, then picks one of the
 * matches at random. When none fit, it reports through GachaManager.OnError and returns null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GachaSlotAnimationList : MonoBehaviour
{
	#region 演出リストのMonoBehaviourフィールド
	[SerializeField]
	private List<GachaSlotAnimationConfig> animationList = new List<GachaSlotAnimationConfig>();

	public List<GachaSlotAnimationConfig> AnimationList
	{
		get
		{
			return animationList;
		}
	}
	#endregion

	/// <summary>
	/// 結果に対するスロット演出の一覧を返す。
	/// </summary>
	/// <param name="resultRarity">結果のレアリティ</param>
	/// <returns>スロット演出の一覧。</returns>
	public GachaSlotAnimationConfig[] GetAnimationConfigs(int resultRarity)
	{
		List<GachaSlotAnimationConfig> candidate = new List<GachaSlotAnimationConfig>();

		for (int i = 0; i < AnimationList.Count; ++i)
		{
			if (AnimationList[i].ResultRarity == resultRarity)
			{
				candidate.Add(AnimationList[i]);
			}
		}

		return candidate.ToArray();
	}

	/// <summary>
	/// データで指定された情報から、スロット演出を検索し、
	/// データで指定された範囲に収まるもののなかから、
	/// ランダムに１つを選出する。
	/// </summary>
	/// <param name="resultRarity">結果表示レアリティ。</param>
	/// <param name="minRarity">最小表示レアリティ。</param>
	/// <param name="maxRarity">最大表示レアリティ。</param>
	/// <returns>スロットの演出情報。</returns>
	public GachaSlotAnimationConfig GetAnimationConfig(int resultRarity, int minRarity, int maxRarity)
	{
		List<int> animationCandidate = new List<int>();

		for (int i = 0; i < AnimationList.Count; ++i)
		{
			if (AnimationList[i].ResultRarity != resultRarity)
			{
				continue;
			}

			// For example, with result 4, min 2 and max 4, a config whose reels span 2 to 4 is
			// kept. One containing a reel of 5 or 1 is dropped.
			if (AnimationList[i].MaxRarity > maxRarity)
			{
				continue;
			}

			if (AnimationList[i].FirstMinRarity < minRarity)
			{
				continue;
			}

			if (AnimationList[i].MinRarity < minRarity)
			{
				continue;
			}

			animationCandidate.Add(i);
		}

		if (animationCandidate.Count == 0)
		{
			GachaManager.OnError("GachaSlotAnimationConfig error MinRarity:" + minRarity + " MaxRarity:" + maxRarity + " ResultRarity:" + resultRarity , GachaErrorType.Error);
		}
		else
		{
			// The integer Random.Range excludes its upper bound, so each index from 0 to Count-1
			// is equally likely.
			int index = UnityEngine.Random.Range(0, animationCandidate.Count);
			return AnimationList[animationCandidate[index]];
		}
		return null;
	}
}
