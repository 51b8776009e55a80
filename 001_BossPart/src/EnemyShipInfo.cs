using UnityEngine;
using System.Collections.Generic;
using BossPart;

/// <summary>
/// 敵船のデータ構造
/// </summary>
public class EnemyShipInfo
{
	/// <summary>
	/// The names suggest attack categories and their pairs, with ALL equal to 0 as the default.
	/// </summary>
	public enum DEFENSE_TYPE : int
	{
		ALL			= 0,
		NORMAL		= 1,
		RUSH		= 2,
		SKILL		= 3,
		NORMAL_RUSH = 4,
		NORMAL_SKILL= 5,
		RUSH_SKILL	= 6
	}
	
	// 出現位置(0 or 1 or 2)
	public int      ship_index;
	
	/// <summary>
	/// 船の属性
	/// </summary>
	public Element.ELEMENT element;
	
	// 現在のHP
	public int      now_hp;
	// 最大HP
	public int      max_hp;
	// 攻撃力
	public int      attack;
	// 防御力
	public int      defense;
	public DEFENSE_TYPE	defense_type;
    //撃破時スコア
    public int      score;
    /// <summary>
    /// スワイプカウント.
    /// </summary>
	public int		swipe_count;
	
	/// <summary>
	/// 撃破時報酬
	/// </summary>
	public int exp;			//経験値
    public int ship_exp;    //兵器経験値.
	public int gold;		//ゴールド
	public int cp;			//カードポイント

	/// <summary>
	/// ボス船かどうか
	/// </summary>
	public bool is_boss;
	/// <summary>
	/// ボス出現時のアラート情報
	/// </summary>
	public List<BossAlertInfo> alertInfo = new List<BossAlertInfo>();
    
    public int revive_turn;   //敵を復活させるターン.

    /// <summary>
    /// -1 means the ship has not been revived yet.
    /// </summary>
    public int revived_count = -1;     //蘇生回数.

    public float revive_time;  //! 蘇生する時間.
    public int revive_cnt; //! 蘇生回数.

	//! 死亡した時間.
    public float dead_time = float.MaxValue;    
    public int dead_cnt;   //! 死亡した回数.

	//! 蘇生へ移行するターン.
	public int dead_turn = int.MaxValue - 1;		

	/// <summary>
	/// 死亡フラグ.
	/// </summary>
	public bool is_dead = true;		

    // Ｚ座標奥行き補正値.
    public float z_away;

	/// <summary>
	///アニメーション名 
	/// </summary>
	public string animationName;

	/// <summary>
	/// 通常のAIが使用する攻撃ターン時データ
	/// </summary>
	public EnemyShipAiBase.AttackTurnInfo attack_turn_info = new EnemyShipAiBase.AttackTurnInfo();
	
	/// <summary>
	/// ボスのAIが使用する攻撃ターン時データ
	/// </summary>
	public BossPart.BossEnemyShipAiBase.AttackTurnInfo enemy_attack_turn_info = new BossPart.BossEnemyShipAiBase.AttackTurnInfo();

	/// <summary>
	/// デフォルトコンストラクタ
	/// </summary>
    public EnemyShipInfo()
	{
		ship_index      = 0;
		element         = Element.ELEMENT.BLUE;
		// The default HP is full at 1000 out of 1000 and the default defense applies to every
		// type.
		now_hp          = 1000;
		max_hp          = 1000;
		attack          = 100;
		defense         = 0;
		defense_type	= DEFENSE_TYPE.ALL;
        score           = 1000;
		swipe_count     = 3;
		is_boss			= false;
	}
}
