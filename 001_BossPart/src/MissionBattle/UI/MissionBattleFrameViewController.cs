/*
 * Passes battle-frame UI updates on to the child handlers and views assigned to its public fields.
 * Each public method is a one-line forward. Score goes to the score handler and HP to the HP
 * gauge. CP and G go to separate follower and boss handlers, reward points to two treasure
 * handlers, and skill, cooldown and icon state to the character-icon view. Rush points, chain
 * counts and raid escape turns go to their own handlers. The class keeps no state of its own
 * beyond these references, so any field a called method uses must be set first or the call fails
 * with a null reference.
 */
using UnityEngine;

namespace MissionBattle.UI
{
	public class MissionBattleFrameViewController : MonoBehaviour
	{
		public MissionBattleScoreInfoHandler mb_si_hl;
		public MissionBattleHPGaugeHandler mb_hp_gauge_hl;
		/// <summary>
		/// The rush gauge has two references: SetRushGauge goes through this one, while
		/// AddRushPoint, SetRushPoint and ButtonEnable go through mb_r_g_hl; they reach one gauge
		/// only if both fields point at the same component.
		/// </summary>
		public MissionBattleRushGaugeHandler mb_rush_gauge_hl;
		public BossSkillBuffHandler b_sb_hl;
		/// <summary>
		/// The f_ field of each pair gets the follower calls and the b_ field the boss calls.
		/// </summary>
		public MissionBattleCPInfoHandler f_mb_cpi_hl;
		public MissionBattleCPInfoHandler b_mb_cpi_hl;
		public MissionBattleGInfoHandler f_mb_g_hl;
		public MissionBattleGInfoHandler b_mb_g_hl;
		public BossTreasureHandler b_mb_wt_hl;
		public BossTreasureHandler b_mb_gt_hl;

		public FollowerEnemyInfoHandler f_ei_hl;

		public MissionBattleCharaIconViewController mb_ci_vc;

		public MissionBattleRushGaugeHandler mb_r_g_hl;
		public MissionBattleChainHandler mb_c_hl;

		public MissionBattleMainViewController mb_m_vc;

		public BossRaidEscapeGauge raidEscapeRoot;
		
		private void Awake() {
			// Scales the whole frame by the screen adjustment once, before any handler draws into
			// it.
			gameObject.transform.localScale = NguiSetting.GetAdjustScreen();
		}
		
		public void AddScore(long score) {
			mb_si_hl.addScore(score);
		}

		public void SetScore(long score) {
			mb_si_hl.SetScore(score);
		}

		public void SetNowHP(long hp) {
			mb_hp_gauge_hl.SetNowHP(hp);
		}

		public void SetMaxHP(long hp) {
			mb_hp_gauge_hl.SetMaxHP(hp);
		}

		public void StartChainRecoverAnimation() {
			mb_hp_gauge_hl.StartChainRecoverAnimation();
		}

		public void SetRushGauge(int point) {
			mb_rush_gauge_hl.SetRushPoint(point);
		}

		public void SetSkillIcon(BattlePartyData bpd) {
			b_sb_hl.SetSkillIcon(bpd);
		}

		public void AddCPFollower(long point) {
			// Follower CP uses the animated add, which shows a popup, while boss CP below uses the
			// plain add with no popup.
			f_mb_cpi_hl.addCountCPAnimation(point);
		}

		public void SetCPFollower(long point) {
			f_mb_cpi_hl.SetCP(point);
		}

		public void AddCPBoss(long point) {
			b_mb_cpi_hl.addCountCP(point);
		}
		
		public void SetCPBoss(long point) {
			b_mb_cpi_hl.SetCP(point);
		}

		public void AddGFollower(long point) {
			f_mb_g_hl.addCountGAnimation(point);
		}

		public void SetGFollower(long point) {
			f_mb_g_hl.SetG(point);
		}

		public void AddGBoss(long point) {
			b_mb_g_hl.addCountG(point);
		}
		
		public void SetGBoss(long point) {
			b_mb_g_hl.SetG(point);
		}

		public void SetWood(int point) {
			// Sets the field directly instead of calling a method, so any refresh depends on how
			// the treasure handler reads rewardPoint.
			b_mb_wt_hl.rewardPoint = point;
		}

		public void SetGold(int point) {
			b_mb_gt_hl.rewardPoint = point;
		}

		public void SetCountEnemy(int count) {
			f_ei_hl.SetCountEnemy(count);
		}
		
		/// <summary>
		/// Cuts the count enemy.
		/// </summary>
		/// <param name="count">Count.</param>
		public void CutCountEnemy(int count)
		{
			f_ei_hl.CutCountEnemy(count);
		}

		public void SetPartyData(BattlePartyData[] party_data) {
			mb_ci_vc.SetPartyData(party_data);
		}

		public void Init() {
			// Resets the icon view and the chain handler together.
			mb_ci_vc.Init();
			mb_c_hl.Init();
		}

		public void ResetCoolDownGauge() {
			mb_ci_vc.ResetCooldownGauge();
		}

		public void SetFullCoolDownGauge() {
			mb_ci_vc.SetFullCooldownGauge();
		}

		public void SetCompatible(Element.ELEMENT targetElement) {
			mb_ci_vc.SetCompatible(targetElement);
		}

		public void ResetSwipeGuideEffect() {
			mb_ci_vc.ResetSwipeGuideEffect();
		}

		public void ResetSkillGauge() {
			mb_ci_vc.ResetSkillGauge();
		}

		public void ResetSkillGauge(BattlePartyData bpd) {
			mb_ci_vc.ResetSkillGauge(bpd);
		}

		public void AddSkillPoint(BattlePartyData bpd, int point) {
			mb_ci_vc.AddSkillPoint(bpd, point);
		}
		
		public void SetSkillEnable(BattlePartyData bpd, bool flg) {
			mb_ci_vc.SetSkillEnable(bpd, flg);
		}
		
		public void SetSkillEnable(bool flg) {
			mb_ci_vc.SetSkillEnable(flg);
		}

		public void AddSkillChainBonus(int point) {
			mb_ci_vc.AddSkillChainBonus(point);
		}

		public void SwitchCooldownGaugeCharaIconActive(bool active) {
			mb_ci_vc.SwitchCooldownGaugeCharaIconActive(active);
		}
		
		public void SetSkillPoint(BattlePartyData bpd, long point) {
			mb_ci_vc.SetSkillPoint(bpd, point);
		}

		/// <summary>
		/// basePoint defaults to 0 when the caller has no starting point to pass.
		/// </summary>
		public void SetSkillDecreaseTime(BattlePartyData bpd, float time, long basePoint = 0) {
			mb_ci_vc.SetSkillDecreaseTime(bpd, time, basePoint);
		}

		public void CancelSkillDecreaseTime(BattlePartyData bpd) {
			mb_ci_vc.CancelSkillDecreaseTime(bpd);
		}

		public void AddRushPoint(int point) {
			mb_r_g_hl.AddRushPoint(point);
		}

		public void SetRushPoint(int point) {
			mb_r_g_hl.SetRushPoint(point);
		}

		public void CalcChainNum(bool isChain) {
			mb_c_hl.CalcChainNum(isChain);
		}

		public void ButtonEnable(bool enableStatus)
		{
			// The -1 is passed as the icon view's second argument for the enable change.
			mb_ci_vc.SetCharaIconButtonEnable(enableStatus, -1);
			// Enabling or disabling spans three widgets, the character icons, the rush button and
			// the pause button, so they switch together.
			mb_r_g_hl.SetRushButtonEnable(enableStatus);  
			mb_m_vc.SetBtnPauseEnable(enableStatus);
		}

		public void SetRaidBossEscapeTurnMax(int turn)
		{
			raidEscapeRoot.SetEscapeTurnMax(turn);
		}

		public void SetRaidBossEscapeTurn(int turn)
		{
			raidEscapeRoot.SetEscapeTurn(turn);
		}
	}
}
