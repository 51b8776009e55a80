using System;
using UnityEngine;


/// <summary>
/// Computes one eased value over time. Past EasingTime it either holds the end value, plays back in
/// reverse, or loops, depending on IsEasingTimeEnd and IsLoop.
/// </summary>
[System.Serializable]
/// <summary>
/// スロット風のアニメーションを行います。
/// </summary>
public class GachaSlotEasing
{
	#region プロパティ

	#region フィールド

	[SerializeField]
	private bool isLoop = false;
	
	[SerializeField]
	private float easingTime = 0f;

	[SerializeField]
	private GachaSlotEasingType easingType = GachaSlotEasingType.AcceleAndReduce;

	[SerializeField]
	private bool isEasingTimeEnd = true;

	private float from = 0f;

	private float to = 0f;

	private float currentValue = 0f;

	private float currentTime = 0f;

	/// <summary>
	/// 変数をコンポーネントでの設定で、直接書き換えているエフェクトで、
	/// 値の更新タイミングを同期したい場合は、Reelではなく、直接
	/// こちらのフラグをTrueに書き換えて更新をリクエストしてください。
	/// </summary>
	protected bool isUpdate = true;

	/// <summary>
	/// 動きのタイプ。
	/// </summary>
	public GachaSlotEasingType EasingType
	{
		get
		{
			return easingType;
		}

		set
		{
			easingType = value;
		}
	}

	/// <summary>
	/// 動きのループの終端をどこにするか。
	/// </summary>
	public bool IsEasingTimeEnd
	{
		get
		{
			return isEasingTimeEnd;
		}
		set
		{
			isEasingTimeEnd = value;
		}
	}

	/// <summary>
	/// 動きがループするか？
	/// </summary>
	public bool IsLoop
	{
		get
		{
			return isLoop;
		}
		set
		{
			isLoop = value;
		}
	}

	/// <summary>
	/// 動きが終了しているか。
	/// </summary>
	public bool IsPlaying
	{
		get
		{
			// A looping easing never counts as finished. Finish() clears IsLoop so that it can
			// end.
			if (IsLoop)
			{
				return true;
			}

			if (IsEasingTimeEnd)
			{
				return CurrentTime < EasingTime;
			}

			// Without end-clamping, the motion runs forward and then back, so it lasts twice
			// EasingTime.
			return CurrentTime < EasingTime * 2f;
		}
	}


	/// <summary>
	/// 動きにかける時間。
	/// </summary>
	public float EasingTime
	{
		get
		{
			return easingTime;
		}
		set
		{
			easingTime = value;
			// Negative times are clamped to 0, and GetEasingValue then returns From.
			if (easingTime < 0)
			{
				easingTime = 0;
			}
		}
	}

	/// <summary>
	/// 動きの始点。
	/// </summary>
	public float From
	{
		get
		{
			return from;
		}
		set
		{
			from = value;
		}
	}

	/// <summary>
	/// 動きの終点。
	/// </summary>
	public float To
	{
		get
		{
			return to;
		}

		set
		{
			to = value;
		}
	}

	/// <summary>
	/// 動きの現在値。
	/// この値を利用して表示を更新する。
	/// </summary>
	public float CurrentValue
	{
		get
		{
			// Results are cached until CurrentTime changes. Changing From, To or EasingType
			// directly does not set isUpdate, so the cached value stays stale until the next time
			// change.
			if (isUpdate)
			{
				currentValue = GetEasingValue(From, To, EasingTime, EasingCalculationTime, EasingType);
				isUpdate = false;
			}

			return currentValue;
		}
	}



	#endregion // フィールド

	#region フィールドプロパティ

	/// <summary>
	/// 計算開始以後の、動きの時間軸。
	/// 動きの終了した以後のループや、巻き戻し処理を含んだ現在時間。
	/// </summary>
	protected float EasingCalculationTime
	{
		get
		{
			float calculationTime = currentTime;

			// 現在の経過時間が、動き時間を超過した場合は、延長処理
			if (calculationTime > easingTime)
			{
				if (IsEasingTimeEnd)
				{
					// Held at the end, so the value stays at To.
					calculationTime = easingTime;
				}
				else
				{
					// 巻き戻し開始より前の処理。
					if (currentTime > easingTime * 2f)
					{
						// ループするならば
						if (IsLoop)
						{
							// I = 2 * EasingTime + X 
							// I = EasingTime + (EasingTime + X) 
							// I-EasingTime = EasingTime + X
							// I-EasingTime-EasingTime = X
							calculationTime = currentTime -  easingTime  * 2;

						}
						// ループしないならば。
						else
						{
							// 開始時点に戻す。
							calculationTime = 0;
						}
					}
					else
					{
						// Y = 2 * EasingTime + X
						// EasingTime - Y = EasingTime + X
						// EasingTime - Y - EasingTime = X
						// EasingTime - (Y - EasingTime) = X
						// EasingTime - (currentTime - EasingTime) = X
						calculationTime = easingTime - (currentTime - easingTime);
					}
				}
			}
			return calculationTime;
		}
	}



	/// <summary>
	/// 動きにかけている現在時間。
	/// </summary>
	public float CurrentTime
	{
		get
		{
			return currentTime;
		}
		set
		{
			// 値が変化していない場合は、処理を行う必要はないので、処理しません。
			if (currentTime == value)
			{
				return;
			}

			// 値を反映
			currentTime = value;

			// 現在の経過時間が、動き時間を超過した場合は、延長処理
			if (currentTime > easingTime)
			{
				if (IsEasingTimeEnd)
				{
					currentTime = easingTime;
				}
				else
				{
					if (currentTime > easingTime * 2f)
					{
						if (IsLoop)
						{
							// Wraps the stored time so it stays bounded while looping. Only one
							// period is subtracted, so a single step larger than 2×easingTime
							// leaves the time beyond the period.
							currentTime = currentTime - easingTime * 2;
						}
					}
				}
			}

			isUpdate = true;
		}
	}
	#endregion // フィールドプロパティ

	#endregion // プロパティ

	#region 基本メソッド

	#region コンストラクタ

	/// <summary>
	/// 基本コンストラクタ。
	/// </summary>
	public GachaSlotEasing()
	{
	}

	/// <summary>
	/// 指定された動きタイプでの初期化処理。
	/// </summary>
	/// <param name="easingType"></param>
	public GachaSlotEasing(GachaSlotEasingType easingType)
	{
		EasingType = easingType;
	}
	#endregion // コンストラクタ

	#region 動き時間加算

	/// <summary>
	/// 動き時間を足し算し、動きの差分値を返します。
	/// </summary>
	/// <param name="time">動き時間。</param>
	/// <returns>動きの差分値。</returns>
	public float AddTime(float time)
	{
		// The value is read before the time changes, so the difference covers exactly this step.
		float oldValue = CurrentValue;
		CurrentTime += time;
		return CurrentValue - oldValue;
	}

	#endregion // 動き時間加算

	#region リスタート
	/// <summary>
	/// 現在の動きを最初から再生を行う使用に設定する。
	/// </summary>
	public void ReStart()
	{
		CurrentTime = 0f;
	}
	#endregion // リスタート

	#region 終了
	/// <summary>
	/// 現在の動きを最後の状態で終了するように設定する。
	/// </summary>
	public void Finish()
	{
		// Writes the field directly and skips the setter, so isUpdate is set here to refresh
		// CurrentValue.
		currentTime = easingTime;
		IsLoop = false;
		isUpdate = true;
	}

	#endregion // 終了

	#region イージング計算
	/// <summary>
	/// 指定された条件でのEasingの計算を行い、
	/// その現在値を返す。
	/// </summary>
	/// <param name="from">開始位置</param>
	/// <param name="to">終了位置</param>
	/// <param name="easingTime">総再生時間</param>
	/// <param name="currentTime">現在指定時間</param>
	/// <param name="easingType">動きのタイプ</param>
	/// <returns></returns>
	public static float GetEasingValue(float from, float to, float easingTime, float currentTime, GachaSlotEasingType easingType)
	{
		// エラー処理。
		// 現在の時間が0設定されているか、総再生時間が０の場合は、開始位置を返す。
		// NOTE:
		// イージングの開始時に、エッジ検出するのではない理由は、イージングはFrom To の両方が途中で書き換えられる可能性があるため、
		// 明示的に開始を宣言させないから。
		if (currentTime == 0 || easingTime == 0)
		{
			return from;
		}
		
		// 開始から終了まで何ポイント設定されているかの時間軸。
		float distance = to - from;
		// currentTimeは経過時間なので、0.0f - 1.0fまでで、何％の数値に存在するかに提要。
		float per = currentTime / easingTime;

		// 結果を受け取るための一時変数。
		float result = 0f;

		// 動きの種類に応じて、計算式を変化。
		switch (easingType)
		{
				// 上昇のみ。
			case GachaSlotEasingType.Acceleration:
				result = from + distance * per * per;
				break;

				// 減少のみ。
			case GachaSlotEasingType.Reduce:
				// Quadratic ease-out. Example: per 0.5 gives from + 0.75×distance.
				result = from + -distance * per * (per - 2);
				break;

				// 動きにかける時間の半分は、加速。
				// 動きにかける時間の半分は、減速する動き。
				// 結果として、以下のイージングになる。
				// 加速して、減速して止まる動き。
			case GachaSlotEasingType.AcceleAndReduce:
				// per now runs from 0 to 2. The first half is ease-in to the midpoint and the
				// second half is ease-out. Example: per 1 gives from + distance/2.
				per = currentTime / (easingTime / 2.0f);

				if (per < 1)
				{
					result = from + distance / 2f * per * per;
				}
				else
				{
					--per;
					result = from - distance / 2f * (per * (per - 2) - 1);
				}
				break;

				// 一定の速度で動きます。
			case GachaSlotEasingType.Fixed:
				result = from + distance / easingTime * currentTime;
				break;
		}

		return result;
	}

	#endregion // イージング計算

	#endregion // 基本メソッド
}
