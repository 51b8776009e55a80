/*
 * Holds the remaining turns and parameters of the lasting skill effects as a scene singleton that
 * skills write into. Each effect is a small mutable record created with the manager, so these
 * public fields are never null while it lives. Turn counters drop by one at turn ends, are clamped
 * at zero, and each drop also ticks the matching skill icon. UpdatePlayerTurnEnd covers four of
 * the five effects; damage reduction counts down only through a separate call to
 * UpdateDamageReduce.
 */
using UnityEngine;
using MissionBattle;
using static BattlePartyData;

/// <summary>
/// クエスト用のスキル管理クラス
/// 継続型のスキルはここで管理する
/// </summary>
public class QuestSkillManager : MonoBehaviour {
	/// <summary>
	/// Set in Awake, so Instance is null until this manager's Awake has run, and a later manager's
	/// Awake replaces it.
	/// </summary>
	private static QuestSkillManager instance;

	public SkillIcon skill_icon;

	/// <summary>
	/// 被ダメージを下げる
	/// </summary>
	public class DamageReduce {
		public int turn;					// 継続ターン
		public float damage_rate;			// 軽減率
		public Element.ELEMENT element;		// 属性
	}
	/// <summary>
	/// 攻撃を上げる
	/// </summary>
	public class AttackUp {
		public int turn;					// 継続ターン
		public Element.ELEMENT element;		// 属性
		public float rate;					// 上昇率
	}
	/// <summary>
	/// 標的を変更する
	/// </summary>
	public class ChangeTarget {
		public int turn;				// 継続ターン
		public Element.ELEMENT from_element;	// 変更元の属性
		public Element.ELEMENT to_element;		// 変更先の属性
	}
	/// <summary>
	/// 攻撃時間を延長する
	/// </summary>
	public class TimeExtension {
		public int turn;				// 継続ターン
		public int extension_time;		// 攻撃時間延長する時間
	}
	/// <summary>
	/// 1ターンごとのチャージ・アーク増量値増加
	/// </summary>
	public class FeverPointBonus {
		public int turn;		// 継続ターン
		public int bonus;		// 増加値
	}

	/// <summary>
	/// These records are created with the component and then updated in place. For example,
	/// QuestSkillTimeExtension overwrites time_extension's fields instead of adding to them.
	/// </summary>
	public DamageReduce		damage_reduce	= new DamageReduce();
	public AttackUp			attack_up		= new AttackUp();
	public ChangeTarget		change_target	= new ChangeTarget();
	public TimeExtension	time_extension	= new TimeExtension();
	public FeverPointBonus	fever_point_bonus = new FeverPointBonus();

	public static QuestSkillManager Instance {
		get {
			return QuestSkillManager.instance;
		}
	}

	void Awake() {
		instance = this;
	}
	// Use this for initialization
	void Start() {
	}
	
	// Update is called once per frame
	void Update() {
	}

	/// <summary>
	/// ダメージ減少残りターンを減らす
	/// </summary>
	public void UpdateDamageReduce() {
		// Clamped so that a counter already at 0 stays at 0 instead of going to -1. The icon
		// countdown is still sent even then.
		this.damage_reduce.turn--;
		if (this.damage_reduce.turn < 0) {
			this.damage_reduce.turn = 0;
		}

		//スキルアイコン更新
		BaseSingleton<MissionBattleManager>.Instance.mission_battle_frame_view_controller.b_sb_hl.CountDown(QuestSkillData.SKILL_CATEGORY_ID.TURN_CHANGE_DMG);
		
	}

	/// <summary>
	/// 攻撃上昇残りターンを減らす
	/// </summary>
	private void UpdateAttackUp() {
		this.attack_up.turn--;
		if (this.attack_up.turn < 0) {
			this.attack_up.turn = 0;
		}

		//スキルアイコン更新
		BaseSingleton<MissionBattleManager>.Instance.mission_battle_frame_view_controller.b_sb_hl.CountDown(QuestSkillData.SKILL_CATEGORY_ID.TURN_CHANGE_ATK);
	}

	/// <summary>
	/// 標的変更残りターンを減らす
	/// </summary>
	private void UpdateChangeTarget() {
		this.change_target.turn--;
		if (this.change_target.turn < 0) {
			this.change_target.turn = 0;
		}

		//スキルアイコン更新
		BaseSingleton<MissionBattleManager>.Instance.mission_battle_frame_view_controller.b_sb_hl.CountDown(QuestSkillData.SKILL_CATEGORY_ID.CHANGE_TARGET);
	}

	/// <summary>
	/// 時間延長残りターンを減らす
	/// </summary>
	private void UpdateTimeExtension() {
		this.time_extension.turn--;
		if (this.time_extension.turn < 0) {
			this.time_extension.turn = 0;
		}

		//スキルアイコン更新
		BaseSingleton<MissionBattleManager>.Instance.mission_battle_frame_view_controller.b_sb_hl.CountDown(QuestSkillData.SKILL_CATEGORY_ID.EXTENSION_ATTACK_TIME);
	}



	/// <summary>
	/// チャージアーク増量値増加残りターンを減らす
	/// </summary>
	private void UpdateFeverPointBonus() {
		this.fever_point_bonus.turn--;
		if (this.fever_point_bonus.turn < 0) {
			this.fever_point_bonus.turn = 0;
		}

		//スキルアイコン更新
		BaseSingleton<MissionBattleManager>.Instance.mission_battle_frame_view_controller.b_sb_hl.CountDown(QuestSkillData.SKILL_CATEGORY_ID.FEVER_POINT_BONUS);
	}

	/// <summary>
	/// プレイヤーのターンが終わった時の更新
	/// </summary>
	public void UpdatePlayerTurnEnd() {
		// Each call removes exactly one turn from each of these four effects; the order only
		// changes the order of the icon countdowns.
		UpdateAttackUp();
		UpdateChangeTarget();
		UpdateTimeExtension();
		UpdateFeverPointBonus();
	}
}
