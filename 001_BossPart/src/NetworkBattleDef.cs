// --------------------------------------------------------
// バトル用ネットワークデフィニション
// 
// 作成日 : 2014/10/14
// --------------------------------------------------------
using UnityEngine;

/// <summary>
/// バトル用ネットワークデフィニション
/// </summary>
public class NetworkBattleDef
{
	/// <summary>
	/// 攻撃パケット
	/// </summary>
	public const string BATTLE_ATTACK = "battle_attack";
	/// <summary>
	/// 防御パケット
	/// </summary>
	public const string BATTLE_DEFENSE = "battle_defense";

	/// <summary>
	/// バトル結果
	/// </summary>
	public const string BATTLE_RESULT = "battle_result";

	/// <summary>
	/// 攻撃タイプ：通常弾
	/// </summary>
	public const string ATTACK_TYPE_NORMAL_BULLET = "normal_bullet";
	/// <summary>
	/// 攻撃タイプ：ミサイル
	/// </summary>
	public const string ATTACK_TYPE_MISSILE = "missile";
	/// <summary>
	/// 攻撃タイプ：マジック
	/// </summary>
	public const string ATTACK_TYPE_MAGIC = "magic";

	/// <summary>
	/// 通常弾到達時間
	/// </summary>
	public const float ARRIVAL_TIME_NORMAL_BULLET = 0.4f;
	/// <summary>
	/// ミサイル到達時間
	/// </summary>
	public const float ARRIVAL_TIME_MISSILE = 1.5f;
	/// <summary>
	/// マジック到達時間
	/// </summary>
	public const float ARRIVAL_TIME_MAGIC = 5.0f;

	/// <summary>
	/// 防御タイプ：船体到達時物理障壁
	/// </summary>
	public const string DEFENSE_TYPE_PHYSICAL_BARRIER = "physical_barrier";
	/// <summary>
	/// 防御タイプ：移動
	/// </summary>
	public const string DEFENSE_TYPE_MOVE = "move";

	/// <summary>
	/// 物理障壁の効果時間
	/// </summary>
	public const float EFFECT_TIME_PHYSICAL_BARRIER = 5.0f;
	/// <summary>
	/// 移動の効果時間
	/// </summary>
	public const float EFFECT_TIME_MOVE = 5.0f;
}
