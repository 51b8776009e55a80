/*
 * Accumulates the battle's score, gold-type and CP points and mirrors them into labels, and tracks
 * which battles dropped an item. Add methods change the totals at any time; Update writes a label
 * only when its value differs from the cached previous one. The Calc methods compute per-hit gains
 * from damage, attack time and turn, and the drop-flag table is created with
 * InitDropItemGetFlagTbl, then marked and exported as CSV.
 */
using UnityEngine;

public class ScoreBoard : BaseSingleton<ScoreBoard>
{
	private static ScoreBoard instance;

	/// <summary>
	/// スコア表示ラベル.
	/// </summary>
	public UILabel score_label;

	public UILabel g_label;

	public UILabel cp_label;

	private long score;

	private long pointG;

	private long pointCP;

	private UISprite[] score_num;

	private UISprite[] g_num;

	private UISprite[] cp_num;

	private string[] _dropItemGetFlagTbl;

	/// <summary>
	/// Starting at -1 makes the first Update write all three labels, since the totals start at 0.
	/// </summary>
	private long m_sPrevScore = -1;
	private long m_sPrevPointG = -1;
	private long m_sPrevPointCP = -1;

	private PartsSkillManager m_pPartsSkillMng;

	private void Start()
	{
		m_pPartsSkillMng = PartsSkillManager.Instance;
	}


	private void Update()
	{
		long score = this.score;
		if (m_sPrevScore != score)
		{
			m_sPrevScore = score;
			// D9 pads to nine digits, so 1234 shows as 000001234; the skill manager hook runs on
			// every score change, including that first frame.
			this.score_label.text = score.ToString("D9");
			m_pPartsSkillMng.Category302();
		}
		long pointG = this.pointG;
		if (this.m_sPrevPointG != pointG)
		{
			this.m_sPrevPointG = pointG;
			this.g_label.text = pointG.ToString("D9");
		}
		long pointCP = this.pointCP;
		if (m_sPrevPointCP != pointCP)
		{
			m_sPrevPointCP = pointCP;
			this.cp_label.text = pointCP.ToString("D9");
		}
	}

	/// <summary>
	/// スコアを加算する.
	/// </summary>
	/// <param name="add_score">加算するスコア.</param>
	public void AddScore(long add_score)
	{
		this.score += add_score;
	}

	public void AddPointG(long add_pointG)
	{
		this.pointG += add_pointG;
	}

	public void AddPointCP(long add_pointCP)
	{
		this.pointCP += add_pointCP;
	}

	/// <summary>
	/// Per-hit score is half the damage; a kill adds the enemy's base score times a ratio. Example:
	/// attack time 2.3 rounds up to 3 of max 6, turn 1 gives (0.5 + 5) / 1 = 5.5, so a base score
	/// of 200 adds 1100. By turn 6 the divisor 1.5^5 is about 7.6, the ratio falls below 1 and is
	/// clamped to 1.
	/// </summary>
	public long CalcScore(long damage ,EnemyShipControl esc) {

		int attackTime = (int)System.Math.Ceiling(BaseSingleton<PlayerAttackStepManager>.Instance.PlayerAttackTime);
		int time = (int)BaseSingleton<PlayerAttackStepManager>.Instance.maxPlayerAttackTime;
		float damageScore = 1f;
		long addScore = (long)(damage * 0.5f * damageScore);


		if(esc.IsDead()) {
			int turn = BaseSingleton<BattlePhaseManager>.Instance.turn;
			// A non-positive max time drops the time term to 0 instead of dividing by zero.
			float ratioDisplacement = ((time > 0 ? (float)attackTime / time : 0f) + 5) / (float)System.Math.Pow(1.5, turn - 1);
			if(ratioDisplacement < 1f) {
				ratioDisplacement = 1f;
			}
			int res = 1000;
			// Falls back to 1000 if reading the enemy score throws.
			try {
				res = esc.enemy_ship_info.score;
			} catch(System.Exception e) {
				DebugUtils.Log(e.ToString());
				res = 1000;
			}

			addScore = addScore + (long)(res * ratioDisplacement);
			DebugUtils.Log("score:" + addScore);
		}
		return addScore;
	}

/// <summary>
/// Starts from the enemy's gold and, on a kill, adds the gold again: an enemy worth 50 gives 50 per
/// hit and 100 on the killing hit.
/// </summary>
public long CalcPointG(EnemyShipControl esc)
	{

		long addPoint = esc.enemy_ship_info.gold;

		if(esc.IsDead()) {
			int res = 1000;
			try {
				res = esc.enemy_ship_info.gold;
			} catch(System.Exception e) {
				DebugUtils.Log(e.ToString());
				res = 1000;
			}
			addPoint = addPoint + res;

			DebugUtils.Log("pointG:" + esc.enemy_ship_info.gold);
		}
		return addPoint;
	}

	/// <summary>
	/// Same pattern as CalcPointG for CP: the base value, plus the value again on a kill.
	/// </summary>
	public long CalcPointCP(EnemyShipControl esc)
	{
		long addPoint = esc.enemy_ship_info.cp;

		if(esc.IsDead()) {
			int res = 1000;
			try {
				res = esc.enemy_ship_info.cp;
			} catch(System.Exception e) {
				DebugUtils.Log(e.ToString());
				res = 1000;
			}
			addPoint = addPoint + res;

			DebugUtils.Log("pointCP:" + esc.enemy_ship_info.cp);
		}
		return addPoint;
	}

	/// <summary>
	/// スコアを取得する.
	/// </summary>
	/// <returns>スコア.</returns>
	public long GetScore()
	{

		return score;
	}

	public long GetPointG()
	{
		return pointG;
	}

	public long GetPointCP()
	{
		return pointCP;
	}


	// ドロップアイテムゲットフラグテーブル生成・初期化
	public void InitDropItemGetFlagTbl(int tblCnt)
	{
		// A count of zero or less leaves any existing table unchanged.
		if(tblCnt <= 0) {
			return;
		}
		var tbl = new string[tblCnt];
		for(int i = 0;i < tbl.Length;i++) {
			tbl[i] = "0";
		}
		_dropItemGetFlagTbl = tbl;
	}

	/// <summary>
	/// ドロップアイテムゲットフラグテーブルを更新
	/// </summary>
	/// <param name="index"></param>
	public void UpdateDropItemGetFlagTbl(int index) {
		// Requires the table to exist and index to lie within it.
		_dropItemGetFlagTbl[index] = "1";
	}

	/// <summary>
	/// 指定したバトル番目のドロップで、アイテムのゲットフラグが立っているか確認
	/// </summary>
	/// <param name="index"></param>
	/// <returns>TRUE:ゲット済み</returns>
	/// <returns>FALSE:未ゲット(該当データ無し含む)</returns>
	public bool IsUpdatedDropItemGetFlagTbl(int index) {
		// A missing table or an index past its end reads as not obtained.
		if(_dropItemGetFlagTbl != null && index < _dropItemGetFlagTbl.Length && _dropItemGetFlagTbl[index] == "1") {
			return true;
		}
		return false;
	}

    /// <summary>
    /// One entry per battle, for example 0,1,1; null when the table was never created.
    /// </summary>
    public string GetDropItemGetFlagCsv() {
		if(_dropItemGetFlagTbl != null) {
			return string.Join(",", _dropItemGetFlagTbl);
		}
		return null;
	}

    /// <summary>
    /// Lists only the battles that dropped, numbered from 1: flags 0,1,1 give "2,3"; empty when
    /// nothing dropped or no table exists.
    /// </summary>
    public string GetDropItemGetBattleNumCsv() {
		var result = string.Empty;
		if(_dropItemGetFlagTbl != null) {
			string[] getBattles = new string[_dropItemGetFlagTbl.Length];
			int cnt = 0;
			for(int i = 0;i < _dropItemGetFlagTbl.Length;i++) {
				if(_dropItemGetFlagTbl[i] == "1") {				// 取得している場合
					getBattles[cnt] = (i + 1).ToString();		// +1 しているのは、配列が 0 からスタートしているのに対して、データとしては 0 は入れないようにするため。
					cnt++;
				}
			}
			result = string.Join(",", getBattles, 0, cnt);
		}
		return result;
	}
}
