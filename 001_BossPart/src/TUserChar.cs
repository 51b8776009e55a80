/*
 * TUserChar is one owned character: its stored progress (level, rank, plus, skill levels and
 * potential values) is read from the BaseModel dictionary, while names, stat ranges, skills and
 * growth curves come from the MChar master row found by CharId. Derived stats such as HP, attack,
 * fusion value and release CP combine both sources. Skill helpers return 0 or an empty string when
 * the master data has no such skill, and they fall back to the stored skill level when asked for
 * level 0 or one above the skill's maximum. Retire writes to UserDataManager, adding CP to the
 * user and removing this character from the owned list.
 */
using UnityEngine;
using System.Collections.Generic;
using CommonLogic;

public class TUserChar : BaseModel
{
	/// <summary>
	/// Used is true only while this is a positive id.
	/// </summary>
	public int shipId;
	public int positionId;

	static readonly string KEY_CHAR_ID = "char_id"; //キャラID
	static readonly string KEY_RANK = "rank"; //限界突破の現在の回数
	static readonly string KEY_PLUS = "plus";
	static readonly string KEY_LV = "lv";
	static readonly string KEY_QUEST_SKILL_LV = "quest_skill_lv";
	static readonly string KEY_GVG_REGULAR_SKILL_LV = "gvg_regular_skill_lv";
	static readonly string KEY_GVG_SUPPORT_SKILL_LV = "gvg_support_skill_lv";
	static readonly string KEY_HP = "hp";
	static readonly string KEY_ATTACK = "attack";
	static readonly string KEY_GVG_AWAKENING_SKILL_ID = "gvg_awakeing_skill_id";
	static readonly string KEY_GVG_AWAKENING_SKILL_LV = "gvg_awakeing_skill_lv";
	static readonly string KEY_POTENTIAL_LV = "potential_lv";
	static readonly string KEY_POTENTIAL_EXP = "potential_exp";
	static readonly string KEY_POTENTIAL_ID_1 = "potential_id_1";
	static readonly string KEY_POTENTIAL_ID_2 = "potential_id_2";
	static readonly string KEY_POTENTIAL_ID_3 = "potential_id_3";
	static readonly string KEY_POTENTIAL_ID_4 = "potential_id_4";
	static readonly string KEY_FAVORITE = "favorite"; //MCharに対する固有向上TPが設定されている場合、向上したTPで使用できる回数
	static readonly string KEY_BASE_HP = "base_hp";
	static readonly string KEY_BASE_ATTACK = "base_atk";
	static readonly string KEY_POTENTIAL_RATE_ATK = "potential_rate_atk";
	static readonly string KEY_POTENTIAL_RATE_HP = "potential_rate_hp";
	static readonly string KEY_POTENTIAL_FIXED_ATK = "potential_fixed_atk";
	static readonly string KEY_POTENTIAL_FIXED_HP = "potential_fixed_hp";
	
	/// <summary>
	/// Any shipId of 0 or below means the character is not placed.
	/// </summary>
	public bool Used { get { return (shipId > 0); } }
	public int CharId { get { return GetInt(KEY_CHAR_ID); } set { Data[KEY_CHAR_ID] = value; } }
	public int Rank { get { return GetInt(KEY_RANK); } set { Data[KEY_RANK] = value; } }
	public int Plus { get { return GetInt(KEY_PLUS); } set { Data[KEY_PLUS] = value; } }
	public int Lv { get { return GetInt(KEY_LV); } set { Data[KEY_LV] = value; } }
	public int QuestSkillLv { get { return GetInt(KEY_QUEST_SKILL_LV); } set { Data[KEY_QUEST_SKILL_LV] = value; } }
	public int GvGRegularSkillLv { get { return GetInt(KEY_GVG_REGULAR_SKILL_LV); } set { Data[KEY_GVG_REGULAR_SKILL_LV] = value; } }
	public int GvGSupportSkillLv { get { return GetInt(KEY_GVG_SUPPORT_SKILL_LV); } set { Data[KEY_GVG_SUPPORT_SKILL_LV] = value; } }
	/// <summary>
	/// Every master-derived property goes through this lookup, so all of them depend on CharId
	/// resolving in MCharList.
	/// </summary>
	public MChar MChar { 
		get { 
			var mChar = MasterDataManager.Instance.MCharList.Get( CharId );

			return mChar;
		}
	}

	public int BaseMaxLv { get { return MChar.BaseMaxLv; } }
	/// <summary>
	/// Each rank step adds 5 levels, counted for at most 4 steps: with BaseMaxLv 50, rank 2 gives
	/// 60 and rank 6 gives 70.
	/// </summary>
	public int NowMaxLv { get { return BaseMaxLv + Mathf.Min(4, Rank) * 5; } }
	public int LimitMaxLv { get { return MChar.LimitMaxLv; } }
	/// <summary>
	/// The stored value plus the bonus from Plus, so reading Hp after setting it returns more than
	/// was written whenever Plus is non-zero.
	/// </summary>
	public int Hp { get { return GetInt( KEY_HP ) + GetPlusHp(); } set { Data[KEY_HP] = value; } }
	public int Attack { get { return GetInt( KEY_ATTACK ) + GetPlusAttack(); } set { Data[KEY_ATTACK] = value; } }
	public int GvgAwakeningSkillId { get { return GetInt(KEY_GVG_AWAKENING_SKILL_ID); } set { Data[KEY_GVG_AWAKENING_SKILL_ID] = value; } }
	public int GvgAwakeningSkillLv { get { return GetInt(KEY_GVG_AWAKENING_SKILL_LV); } set { Data[KEY_GVG_AWAKENING_SKILL_LV] = value; } }
	public int PotentialLv { get { return GetInt(KEY_POTENTIAL_LV); } set { Data[KEY_POTENTIAL_LV] = value; } }
	public int PotentialExp { get { return GetInt(KEY_POTENTIAL_EXP); } set { Data[KEY_POTENTIAL_EXP] = value; } }
	public int PotentialSkillId1 { get { return GetInt(KEY_POTENTIAL_ID_1); } set { Data[KEY_POTENTIAL_ID_1] = value; } }
	public int PotentialSkillId2 { get { return GetInt(KEY_POTENTIAL_ID_2); } set { Data[KEY_POTENTIAL_ID_2] = value; } }
	public int PotentialSkillId3 { get { return GetInt(KEY_POTENTIAL_ID_3); } set { Data[KEY_POTENTIAL_ID_3] = value; } }
	public int PotentialSkillId4 { get { return GetInt(KEY_POTENTIAL_ID_4); } set { Data[KEY_POTENTIAL_ID_4] = value; } }
	public int Favorite {
		get {
			return GetInt( KEY_FAVORITE );
		}
		set {
			data[ KEY_FAVORITE ] = value;
		}
	}

	public int BaseHp {
		get {
			return GetInt( KEY_BASE_HP );
		}
		set {
			data[ KEY_BASE_HP ] = value;
		}
	}

	public int BaseAttack {
		get {
			return GetInt( KEY_BASE_ATTACK );
		}
		set {
			data[ KEY_BASE_ATTACK ] = value;
		}
	}

	public int PotentialRateHp {
		get {
			// The getter adds 100 to the stored value, so a stored 0 reads as 100 (no change) and
			// a stored 20 reads as 120.
			return GetInt( KEY_POTENTIAL_RATE_HP ) + 100;
		}
		set {
			data[ KEY_POTENTIAL_RATE_HP ] = value;
		}
	}
	public int PotentialRateAttack {
		get {
			return GetInt( KEY_POTENTIAL_RATE_ATK ) + 100;
		}
		set {
			data[ KEY_POTENTIAL_RATE_ATK ] = value;
		}
	}
	public int PotentialFixedValueHp {
		get {
			return GetInt( KEY_POTENTIAL_FIXED_HP );
		}
		set {
			data[ KEY_POTENTIAL_FIXED_HP ] = value;
		}
	}
	public int PotentialFixedValueAttack {
		get {
			return GetInt( KEY_POTENTIAL_FIXED_ATK );
		}
		set {
			data[ KEY_POTENTIAL_FIXED_ATK ] = value;
		}
	}

	private int GetPlusHp()
	{
		// Through the +100 offset, this branch is reached only when the stored rate is -100; it
		// then returns the plain bonus without any rate.
		if( PotentialRateHp == 0 )
		{
			// Worked case: Plus 10 and MinHp 500 give 10 * 500 / 50 = 100.
			return Plus * MChar.MinHp / 50;
		}
		// Integer arithmetic: the rate is applied before dividing by 100, so fractional rates count.
		// Example: Plus 10, MinHp 500, rate 150 gives 10*500/50*150/100 = 150.
		return Plus * MChar.MinHp / 50 * PotentialRateHp / 100;
	}

	/// <summary>
	/// Linear growth from MinHp at level 1 to MaxHp at LimitMaxLv, truncated to an int and then
	/// scaled by the potential rate. For example, MinHp 100, MaxHp 1000, LimitMaxLv 10 and lv 4
	/// give 100 + 900 / 9 * 3 = 400, and a rate of 120 turns that into 480.
	/// </summary>
	public int GetBuildUpHp( int lv )
	{
		if( PotentialRateHp == 0 )
		{
			return MChar.MinHp + (int)( ( MChar.MaxHp - MChar.MinHp ) / ( (float)LimitMaxLv - 1 ) * ( lv - 1 ) );
		}
		return (int)( MChar.MinHp + (int)( ( MChar.MaxHp - MChar.MinHp ) / ( (float)LimitMaxLv - 1 ) * ( lv - 1 ) ) * ( PotentialRateHp / 100f ) );
	}

	/// <summary>
	/// Same rule as GetPlusHp, using MinAttack and the attack potential rate.
	/// </summary>
	private int GetPlusAttack()
	{
		if( PotentialRateAttack == 0 )
		{
			return Plus * MChar.MinAttack / 50;
		}
		return Plus * MChar.MinAttack / 50 * PotentialRateAttack / 100;
	}

	/// <summary>
	/// Same interpolation and rate scaling as GetBuildUpHp, using the attack range.
	/// </summary>
	public int GetBuildUpAttack( int lv )
	{
		if( PotentialRateAttack == 0 )
		{
			return MChar.MinAttack + (int)( ( MChar.MaxAttack - MChar.MinAttack ) / ( (float)LimitMaxLv - 1 ) * ( lv - 1 ) );
		}
		return (int)( MChar.MinAttack + (int)( ( MChar.MaxAttack - MChar.MinAttack ) / ( (float)LimitMaxLv - 1 ) * ( lv - 1 ) ) * ( PotentialRateAttack / 100f ) );
	}

	public string Name { get { return MChar.Name; } }
	public string Description { get { return MChar.Description; } }
	public int Element { get { return MChar.Element; } }
	//属性の値
	public static class Elements {
		public const int Red = 1;
		public const int Green = 2;
		public const int Blue = 3;
	}
	//属性
	public string ElementInitial {
		get {
			switch ( MChar.Element ) {
			case 1:
				return "r";
			case 2:
				return "g";
			case 3:
				return "b";
			default:
				throw new UnityException( "something wrong in element code." );
			}
		}
	}
	public int Rarity { get { return MChar.Rarity; } }
	public int Cost { get { return MChar.Cost; } }
	
	//クエストスキルの有無
	public bool HasQuestSkill { get { return MChar.HasQuestSkill; } }
	//ギルド戦通常スキルの有無
	public bool HasGvGRegularSkill { get { return MChar.HasGvGRegularSkill; } }
	//ギルド戦補助スキルの有無
	public bool HasGvGSupportSkill { get { return MChar.HasGvGSupportSkill; } }

	//クエストスキル内容
	public MActiveSkillQuest QuestSkill { get { return MChar.QuestSkill; } }
	//ギルド戦通常スキル内容
	public MActiveSkillGuild GvGRegularSkill { get { return MChar.GvGRegularSkill; } }
	//ギルド戦補助スキル内容
	public MActiveSkillGuild GvGSupportSkill { get { return MChar.GvGSupportSkill; } }
	
	//Lv経験値
	public int NextExp { get { return MChar.MGrow.GetNextExp(Lv); } }
	/// <summary>
	/// Experience needed from the current level to lv, as computed by the master growth curve.
	/// </summary>
	public int NeedExp( int lv ) { return MChar.MGrow.GetNeedExp( Lv, lv ); }
	public int NeedExp( int now, int target ) { return MChar.MGrow.GetNeedExp( now, target ); }
	public int TotalExp( int lv ) { return MChar.MGrow.GetTotalExp( lv ); }
	
	//クエストスキルL経験値
	public int QuestSkillNextExp { get { return HasQuestSkill ? QuestSkill.MGrow.GetNextExp(QuestSkillLv) : 0; } }
	public int QuestSkillNeedExp( int lv ) { return HasQuestSkill ? QuestSkill.MGrow.GetNeedExp( QuestSkillLv, lv ) : 0; }
	public int QuestSkillNeedExp( int now, int target ) { return HasQuestSkill ? QuestSkill.MGrow.GetNeedExp( now, target ) : 0; }
	public int QuestSkillTotalExp( int lv ) { return HasQuestSkill ? QuestSkill.MGrow.GetTotalExp( lv ) : 0; }
	
	//ギルド戦通常スキルL経験値
	public int GvGRegularSkillNextExp { get { return HasGvGRegularSkill ? GvGRegularSkill.MGrow.GetNextExp(GvGRegularSkillLv) : 0; } }
	public int GvGRegularSkillNeedExp( int lv ) { return HasGvGRegularSkill ? GvGRegularSkill.MGrow.GetNeedExp( GvGRegularSkillLv, lv ) : 0; }
	public int GvGRegularSkillNeedExp( int now, int target ) { return HasGvGRegularSkill ? GvGRegularSkill.MGrow.GetNeedExp( now, target ) : 0; }
	public int GvGRegularSkillTotalExp( int lv ) { return HasGvGRegularSkill ? GvGRegularSkill.MGrow.GetTotalExp( lv ) : 0; }
	/// <summary>
	/// When lv is 0 or above the skill's MaxLevel, the stored regular-skill level is used; the same
	/// fallback applies to the use-TP and max-use helpers below.
	/// </summary>
	public string GvGRegularSkillLevelUpText( int lv = 0 ) { 
		if( HasGvGRegularSkill ) {
			if(lv == 0 || lv > GvGRegularSkill.MaxLevel ) { lv = GvGRegularSkillLv; }
			return GvGRegularSkill.GetLevelUpText( lv ) ;
		}
		return string.Empty;
	}
	public int GvGRegularSkillUseTP( int lv = 0 ) {
		if( HasGvGRegularSkill ) {
			if(lv == 0 || lv > GvGRegularSkill.MaxLevel ) { lv = GvGRegularSkillLv; }
			return GvGRegularSkill.GetUseTP( lv ) ;
		}
		return 0;
	}
	
	public int GvGRegularSkillMaxUseNum( int lv=0 ) {
		if ( HasGvGRegularSkill ) {
			if(lv == 0 || lv > GvGRegularSkill.MaxLevel ) { lv = GvGRegularSkillLv; }
			return GvGRegularSkill.GetMaxUseNum( lv ) ;
		}
		return 0;
	}

	//ギルド戦補助スキルL経験値
	public int GvGSupportSkillNeedExp( int lv ) { return HasGvGSupportSkill ? GvGSupportSkill.MGrow.GetNeedExp( GvGSupportSkillLv, lv ) : 0; }
	public int GvGSupportSkillNextExp { get { return HasGvGSupportSkill ? GvGSupportSkill.MGrow.GetNextExp(GvGSupportSkillLv) : 0; }}
	public int GvGSupportSkillNeedExp( int now, int target ) { return HasGvGSupportSkill ? GvGSupportSkill.MGrow.GetNeedExp( now, target ) : 0; }
	public int GvGSupportSkillTotalExp( int lv ) { return HasGvGSupportSkill ? GvGSupportSkill.MGrow.GetTotalExp( lv ) : 0; }
	/// <summary>
	/// Support-skill versions follow the same rules: an empty or zero result without the skill, and
	/// a fallback to the stored level for 0 or an out-of-range lv.
	/// </summary>
	public string GvGSupportSkillLevelUpText( int lv = 0 ) {
		if( HasGvGSupportSkill) {
			if(lv == 0 || lv > GvGSupportSkill.MaxLevel ) { lv = GvGSupportSkillLv; }
			return GvGSupportSkill.GetLevelUpText( lv ); 
		}
		return string.Empty;
	}
	public int GvGSupportSkillUseTP( int lv = 0 ) {
		if( HasGvGSupportSkill) {
			if(lv == 0 || lv > GvGSupportSkill.MaxLevel ) { lv = GvGSupportSkillLv; }
			return GvGSupportSkill.GetUseTP( lv ) ;
		}
		return 0;
	}
	public int GvGSupportSkillMaxUseNum( int lv = 0 ) {
		if( HasGvGSupportSkill) {
			if(lv == 0 || lv > GvGSupportSkill.MaxLevel ) { lv = GvGSupportSkillLv; }
			return GvGSupportSkill.GetMaxUseNum( lv );
		}
		return 0;
	}

	//キャラクター種別
	public int CharType { get { return MChar.CharType; } }
	//合成時キャラ換金値
	public float ComposeValue { get { return MChar.BaseComposeValue + ( MChar.BaseComposeValue * Rank ) + ( (float)MChar.BaseComposeValue * (float)Plus / 4f ); } }
	//合成成功確率
	public float ComposeSuccessedPercent( params TUserChar[] crew ) {
		float composeValueSum = 0f;
		foreach( TUserChar userChar in crew ) {
			composeValueSum += userChar.ComposeValue;
		}
		return (int)(composeValueSum * 1000 / (float)MChar.BaseComposeValue) / 10f;
	}
	//放出時CP
	public int RetirenessCP {
		get {
			float rarityBaseCp = 0f;
			switch ( Rarity ) {
			case 1:
				rarityBaseCp = 50f;
				break;
			case 2:
				rarityBaseCp = 100f;
				break;
			case 3:
				rarityBaseCp = 1000f;
				break;
			case 4:
				rarityBaseCp = 5000f;
				break;
			case 5:
				rarityBaseCp = 10000f;
				break;
			case 6:
				rarityBaseCp = 30000f;
				break;
			default:
				break;
			}
			float cp = ( rarityBaseCp * ( ( (float)Rank / 2f) + 1f ) * ( 1f + ((float)Plus / 50f) ) ) + ( (float)Lv / 10f );
			return (int)cp;
		}
	}
	
	//Lvが限界値に達してるか
	public bool IsMaxLv { get { return ( Lv == NowMaxLv ); } }
	//クエストが限界値に達してるか
	public bool IsMaxQuestSkill { get { return (QuestSkillLv == QuestSkill.MaxLevel); } }
	//ギルド戦スキルが限界値に達してるか
	public bool IsMaxRegularSkill { get { return (GvGRegularSkillLv == GvGRegularSkill.MaxLevel); } }
	//ギルド戦補助スキルが限界値に達してるか
	public bool IsMaxSupportSkill { get { return (GvGSupportSkillLv == GvGSupportSkill.MaxLevel); } }
	//すべててんこ盛りか
	public bool IsMaxAllLv {
		get {
			if( !IsMaxLv || !IsMaxQuestSkill ) {
				return false;
			}
			if( HasGvGRegularSkill && !IsMaxRegularSkill ) {
				return false;
			}
			if( HasGvGSupportSkill && !IsMaxSupportSkill ) {
				return false;
			}
			return true;
		}
	}
	

	/// <summary>
	/// ポジションID取得
	/// </summary>
	/// <value>1:前衛 2:後衛</value>
	public int SectionId  { get { return (positionId == 1 ? 1 : 2 ); }  }
	
	// Functions
	//リタイアする
	public void Retire() {
		UserDataManager.Instance.User.CP += RetirenessCP;
		UserDataManager.Instance.UserChars.Remove( CharId );
	}
	
	//経験値を上げられるか
	public bool HasBuildUpCP {
		get {
			var nowCP = UserDataManager.Instance.User.CP;
			if( nowCP >= this.NextExp || nowCP >= QuestSkillNextExp ) {
				return true;
			}
			if( HasGvGRegularSkill && nowCP >= GvGRegularSkillNextExp ) {
				return true;
			}
			if( HasGvGSupportSkill && nowCP >= GvGSupportSkillNextExp ) {
				return true;
			}
			return false;
		}
	}

	public TUserChar() {}
	/// <summary>
	/// Registers CharId with MCharList for loading, because nearly every derived property needs
	/// that master row.
	/// </summary>
	public TUserChar ( Dictionary<string, object> data) : base( data ) { 
		MasterDataManager.Instance.MCharList.AddLoadingId( CharId );
	}

	//ギルド戦バフスキル
	public MGvgAwakeningSkill GvgAwakeningSkill { get { return MChar.GvgAwakeningSkill; } }
	public bool HasGvgAwakeningSkill { get { return MChar.HasGvgAwakeningSkill; } }
	/// <summary>
	/// The lv fallback uses the awakening skill's MaxLv; this also holds for the effect-time and
	/// text helpers below. Without the skill, the result is 0 or an empty string.
	/// </summary>
	public int GetGvgAwakeningSkillExecuteTime( int lv ) {
		if( MChar.HasGvgAwakeningSkill ) {
			if( lv == 0 || lv > GvgAwakeningSkill.MaxLv ) {
				lv = GvgAwakeningSkillLv;
			}
			return GvgAwakeningSkill.GetExecuteTime( lv );
		}
		return 0;
	}
	public int GetGvgAwakeningSkillEffectedTime( int lv ) {
		if( MChar.HasGvgAwakeningSkill ) {
			if( lv == 0 || lv > GvgAwakeningSkill.MaxLv ) {
				lv = GvgAwakeningSkillLv;
			}
			return GvgAwakeningSkill.GetEffectedTime( lv );
		}
		return 0;
	}
	public string GvgAwakeningSkillLevelUpText( int lv = 0 ) {
		if( MChar.HasGvgAwakeningSkill ) {
			if( lv == 0 || lv > GvgAwakeningSkill.MaxLv ) { 
				lv = GvgAwakeningSkillLv;
			}
			return GvgAwakeningSkill.GetLevelUpText( lv );
		}
		return string.Empty;
	}

	//潜在覚醒系
	public MCharPotential CharPotential( int index ) {
		switch(index) {
		case 1:
			return MChar.CharPotential1;
		case 2:
			return MChar.CharPotential2;
		case 3:
			return MChar.CharPotential3;
		case 4:
			return MChar.CharPotential4;
		}
		throw new UnityException( "No such char potential" );
	}
	public bool HasCharPotential { get { return MChar.HasCharPotential; } }
	/// <summary>
	/// Returns the requirement for the level after the one given: level 3 asks the master data for
	/// level 4.
	/// </summary>
	public int GetNecessaryExpPotentialLv( int level ) {
		var nextLv = level + 1;
		return MChar.GetNecessaryExpPotentialLv( nextLv );
	}
}
