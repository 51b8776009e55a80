/*
 * Gathers a finished mission's results from several game singletons and writes them as a JSON
 * object whose values are each encrypted strings. SetPlayResult fills every property from the
 * battle work model, score board, battle manager, HUD, rush managers and enemy manager.
 * SetDefaultPlayResult fills only the identifiers and the score. ToEncryptJson reads the
 * properties as they stand, so one of the two setters runs first. get_gold and get_cp are sums of
 * their follower and boss parts and are not stored.
 */
using UnityEngine;
using System.Text;

public class MissionEndModel
{
	public int play_id { get; set; }
	public int space_id { get; set; }
	public int mission_id { get; set; }
	public int stage_id { get; set; }
	public long total_follower_damage { get; set; }
	public long total_boss_damage { get; set; }
	public int chain_cnt { get; set; }
	public long follower_sec { get; set; }
	public long boss_sec { get; set; }
	public long score { get; set; }
	public int skill_use_num { get; set; }
	public int rush_count { get; set; }
	public int burst_rush_count { get; set; }
	/// <summary>
	/// Derived each time it is read: follower gold 120 plus boss gold 80 gives 200.
	/// </summary>
	public long get_gold { get{return get_follower_gold + get_boss_gold;} }
	public long get_cp { get{return get_follower_cp + get_boss_cp;} }
	public long get_follower_gold { get; set; }
	public long get_follower_cp { get; set; }
	public long get_boss_gold { get; set; }
	public long get_boss_cp { get; set; }
	public int lesser_enemy_dead_num { get; set; }

	/// <summary>
	/// プレイ結果を設定
	/// </summary>
	public void SetPlayResult()
	{
		MissionBattleModel model = BaseSingleton<MissionBattleWork>.Instance.Model;
		play_id = model.play_id;
		space_id = model.space_id;
		mission_id = model.mission_id;
		stage_id = model.stage_id;

		MissionBattle.MissionScoreBoard board = MissionBattle.MissionScoreBoard.Instance;
		total_follower_damage = board.TotalFollowerDamage;
		total_boss_damage = board.TotalBossDamage;
		chain_cnt = MissionBattle.MissionBattleManager.Instance.MaxChainNum;
		follower_sec = board.FollowerSec;
		boss_sec = board.BossSec;
		score = board.Score;
		skill_use_num = BossPart.BossHudManager.Instance.skill_use_num;
		MissionBattle.Follower.FollowerRushModeManager follower_rush_manager = MissionBattle.Follower.FollowerRushModeManager.Instance;
		BossPart.BossFeverGauge boss_rush_manager = BossPart.BossFeverGauge.Instance;
		// A missing rush manager counts as 0, so a follower count of 2 with no boss gauge gives
		// rush_count 2.
		int rush_count_normal = (follower_rush_manager != null) ? follower_rush_manager.feverIntCount : 0;
		int rush_count_boss = (boss_rush_manager != null) ? boss_rush_manager.fever_into_count : 0;
		rush_count = rush_count_normal + rush_count_boss;
		int burst_rush_count_normal = (follower_rush_manager != null) ? follower_rush_manager.burstFeverIntCount : 0;
		int burst_rush_count_boss = (boss_rush_manager != null) ? boss_rush_manager.burst_fever_into_count : 0;
		burst_rush_count = burst_rush_count_normal + burst_rush_count_boss;
		get_follower_gold = board.FollowerPointG;
		get_follower_cp = board.FollowerPointCP;
		get_boss_gold = board.BossPointG;
		get_boss_cp = board.BossPointCP;
		lesser_enemy_dead_num = BossPart.BossEnemyShipManager2.Instance.EnemyDeadCount;
	}

	public void SetDefaultPlayResult()
	{
		MissionBattleModel model = BaseSingleton<MissionBattleWork>.Instance.Model;
		play_id = model.play_id;
		space_id = model.space_id;
		mission_id = model.mission_id;
		stage_id = model.stage_id;
		// Only the identifiers and a fixed score are set; every other property keeps its current
		// value, which is zero on a new instance.
		score = 11248;
	}

	public string ToEncryptJson()
	{
		DebugUtils.Log(ToString());

		// The JSON is built by hand: keys are written literally, and each value is the number's
		// string passed through Encryptor.Encrypt1 and wrapped in quotes, so every field reaches
		// the receiver as a string.
		StringBuilder kvStrBuilder = new StringBuilder();

		string enc =  Encryptor.Encrypt1(play_id.ToString());
		Encryptor.Decrypt(Encryptor.key,Encryptor.iv,enc);

		kvStrBuilder.Append("{");

		kvStrBuilder.Append("\"" + "play_id"						+ "\"" + ":" + "\"" + Encryptor.Encrypt1(play_id.ToString()) + "\"" + ",");
		kvStrBuilder.Append("\"" + "space_id"						+ "\"" + ":" + "\"" + Encryptor.Encrypt1(space_id.ToString()) + "\"" + ",");
		kvStrBuilder.Append("\"" + "mission_id"						+ "\"" + ":" + "\"" + Encryptor.Encrypt1(mission_id.ToString()) + "\"" + ",");
		kvStrBuilder.Append("\"" + "stage_id"						+ "\"" + ":" + "\"" + Encryptor.Encrypt1(stage_id.ToString()) + "\"" + ",");
		kvStrBuilder.Append("\"" + "total_follower_damage"			+ "\"" + ":" + "\"" + Encryptor.Encrypt1(total_follower_damage.ToString()) + "\"" + ",");
		kvStrBuilder.Append("\"" + "total_boss_damage"				+ "\"" + ":" + "\"" + Encryptor.Encrypt1(total_boss_damage.ToString()) + "\"" + ",");
		kvStrBuilder.Append("\"" + "chain_cnt"						+ "\"" + ":" + "\"" + Encryptor.Encrypt1(chain_cnt.ToString()) + "\"" + ",");
		// follower_sec and boss_sec are left out entirely when zero, so the object may lack those
		// keys.
		if(follower_sec != 0){
		kvStrBuilder.Append("\"" + "follower_sec"					+ "\"" + ":" + "\"" + Encryptor.Encrypt1(follower_sec.ToString()) + "\"" + ",");
		} 
		if(boss_sec != 0){
		kvStrBuilder.Append("\"" + "boss_sec"						+ "\"" + ":" + "\"" + Encryptor.Encrypt1(boss_sec.ToString()) + "\"" + ",");
		} 
		kvStrBuilder.Append("\"" + "score"							+ "\"" + ":" + "\"" + Encryptor.Encrypt1(score.ToString()) + "\"" + ",");
		kvStrBuilder.Append("\"" + "skill_use_num"					+ "\"" + ":" + "\"" + Encryptor.Encrypt1(skill_use_num.ToString()) + "\"" + ",");
		kvStrBuilder.Append("\"" + "rush_count"						+ "\"" + ":" + "\"" + Encryptor.Encrypt1(rush_count.ToString()) + "\"" + ",");
		kvStrBuilder.Append("\"" + "burst_rush_count"				+ "\"" + ":" + "\"" + Encryptor.Encrypt1(burst_rush_count.ToString()) + "\"" + ",");
		// Sent alongside the four parts and computed from them at this moment.
		kvStrBuilder.Append("\"" + "get_gold"						+ "\"" + ":" + "\"" + Encryptor.Encrypt1(get_gold.ToString()) + "\"" + ",");
		kvStrBuilder.Append("\"" + "get_cp"							+ "\"" + ":" + "\"" + Encryptor.Encrypt1(get_cp.ToString()) + "\"" + ",");
		kvStrBuilder.Append("\"" + "get_follower_gold"				+ "\"" + ":" + "\"" + Encryptor.Encrypt1(get_follower_gold.ToString()) + "\"" + ",");
		kvStrBuilder.Append("\"" + "get_follower_cp"				+ "\"" + ":" + "\"" + Encryptor.Encrypt1(get_follower_cp.ToString()) + "\"" + ",");
		kvStrBuilder.Append("\"" + "get_boss_gold"					+ "\"" + ":" + "\"" + Encryptor.Encrypt1(get_boss_gold.ToString()) + "\"" + ",");
		kvStrBuilder.Append("\"" + "get_boss_cp"					+ "\"" + ":" + "\"" + Encryptor.Encrypt1(get_boss_cp.ToString()) + "\"" + ",");
		// Every earlier pair ends in a comma and this last one has none; a field added after it
		// must move the comma.
		kvStrBuilder.Append("\"" + "lesser_enemy_dead_num"			+ "\"" + ":" + "\"" + Encryptor.Encrypt1(lesser_enemy_dead_num.ToString()) + "\"");

		kvStrBuilder.Append("}");
		return kvStrBuilder.ToString();
	}

	public override string ToString ()
	{
		// ToEncryptJson logs this at its start, so the plain values appear before encryption.
		return string.Format ("[MissionEndModel: play_id={0}, space_id={1}, mission_id={2}, stage_id={3}, total_follower_damage={4}, total_boss_damage={5}, chain_cnt={6}, follower_sec={7}, boss_sec={8}, score={9}, skill_use_num={10}, rush_count={11}, burst_rush_count={12}, get_gold={13}, get_cp={14}, get_follower_gold={15}, get_follower_cp={16}, get_boss_gold={17}, get_boss_cp={18}, lesser_enemy_dead_num={19}]", play_id, space_id, mission_id, stage_id, total_follower_damage, total_boss_damage, chain_cnt, follower_sec, boss_sec, score, skill_use_num, rush_count, burst_rush_count, get_gold, get_cp, get_follower_gold, get_follower_cp, get_boss_gold, get_boss_cp, lesser_enemy_dead_num);
	}
}
