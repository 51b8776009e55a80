/*
 * Holds the settings for one battle phase: the AI pattern, the entry side, the spawn interval, the
 * enemy ship list and the boss flag, along with treasure box counters. SetDropCount sets the
 * current and maximum count of each box type to the same value. MaxDropCount and NowDropCount sum
 * those three pairs. addDropBoxType maps 2 to silver and 3 to gold in two separate box enums, and
 * any other value to wood.
 */
using UnityEngine;

public class BattlePhase
{
	//==========================
	// 定数
	//==========================
	/** AIパターン */
	public enum AI_TYPE
	{
		SLIP = 0,																// ズリスリAI
		INFIGHT,																// ドンパチAI
		HIT_AND_AWAY,															// ヒットアンドアウェイAI
		STAY,																	// その場AI
        TUTORIAL,                                                               // チュートリアルAI
        BOSS,                                                                   // ボスAI

		/// <summary>
		/// MAX has the value 6, one past BOSS.
		/// </summary>
		MAX,
	}

	/** 登場パターン */
	public enum APPEAR_TYPE
	{
		NORMAL_LEFT = 0,														// 左から
		NORMAL_RIGHT,															// 右から
	}

	//==============================
	// public変数
	//==============================
	public AI_TYPE ai_type;														// AIパターン
	public APPEAR_TYPE appear_type;												// 登場パターン

    public int max_wood_box;													// 木箱の登場限界数
	public int max_silver_box;													// 銀箱の登場限界数
	public int max_gold_box;													// 金箱の登場限界数

	public int wood_box;														// 木箱がドロップする数
	public int silver_box;														// 銀箱の出現数
	public int gold_box;														// 金箱の出現数

	public int enemy_enter_condition;											// 敵が出るための条件
	public int enemy_revive_condition;											// 敵が復活するための条件

	public int battle_end_condition;											// バトル終了条件

	public int ship_index = 0;													// 出す船のIndex
	public float create_interval;												// 船の出現間隔

	public bool is_boss = false;												// ボス戦フェーズか？
	public bool has_lesser_enemies = false;										// 雑魚が出るフェーズか？

	public EnemyShipInfo[] enemy_ship_info;										// 敵情報達

	public float boundsSize;													// おまけ出現用

	// おまけ木箱が出るか
	public bool hasAddition = true;
	// ボスから登場する雑魚のドロップ箱の種類
	//   1：木箱　2：銀箱　3：金箱
	public int addDropBoxType = 1;

	//==============================
	// コンストラクタ
	//==============================
	public BattlePhase()
	{
	}

	/// <summary>
	/// Box counts, conditions and bounds size keep their zero defaults, and ship_index,
	/// has_lesser_enemies, hasAddition and addDropBoxType keep their initializer values;
	/// SetDropCount must be called separately.
	/// </summary>
	public BattlePhase (AI_TYPE ai_type, APPEAR_TYPE appear_type, float create_interval, EnemyShipInfo[] enemy_ship_info, bool is_boss)
	{
		this.ai_type = ai_type;
		this.appear_type = appear_type;
		this.create_interval = create_interval;
		this.enemy_ship_info = enemy_ship_info;
		this.is_boss = is_boss;
	}

	//==============================
	// 処理
	//==============================
	//----------------------
	// 宝箱数の設定
	//----------------------
	public void SetDropCount(int wood_cnt, int silver_cnt, int gold_cnt)
	{
		// The chained assignments make the maximum and current counts start equal. Example:
		// SetDropCount(3, 1, 0) gives MaxDropCount 4 and NowDropCount 4 until the current counters
		// are changed.
		max_wood_box = wood_box = wood_cnt;
		max_silver_box = silver_box = silver_cnt;
		max_gold_box = gold_box = gold_cnt;
	}

	/// <summary>
	/// 箱の合計値（最大）
	/// </summary>
	public int MaxDropCount
	{
		get
		{
			return max_wood_box + max_silver_box + max_gold_box;
		}
	}

	/// <summary>
	/// 箱の合計値（現在値）
	/// </summary>
	public int NowDropCount
	{
		get
		{
			// A plain sum with no clamping, so it reports whatever the three current counters
			// hold, negative values included.
			return wood_box + silver_box + gold_box;
		}
	}

	/// <summary>
	/// 木箱が増えた時の種類
	/// </summary>
	public ItemGetEffect.BoxType AddDropBoxType
	{
		get
		{
			// 1 and any value not listed, such as 0 or a negative, fall through to WOOD.
			switch (addDropBoxType)
			{
				case 2:
					return ItemGetEffect.BoxType.SILVER;
				case 3:
					return ItemGetEffect.BoxType.GOLD;
			}
			return ItemGetEffect.BoxType.WOOD;
		}
	}

    /// <summary>
    /// 木箱が増えた時の種類(ボス)
    /// </summary>
    public BossPart.BossItemGetEffect.BoxType AddDropBoxTypeBoss
    {
        get
        {
            // Uses the same mapping as AddDropBoxType, but targets the boss effect's BoxType enum,
            // so the two switches must be changed together.
            switch (addDropBoxType)
            {
                case 2:
                    return BossPart.BossItemGetEffect.BoxType.SILVER;
                case 3:
                    return BossPart.BossItemGetEffect.BoxType.GOLD;
            }
            return BossPart.BossItemGetEffect.BoxType.WOOD;
        }
    }
}
