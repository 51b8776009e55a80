/*
 * TUser exposes the player's account record as typed properties read by key from the dictionary
 * held by BaseModel. Level and experience figures come from the MUserLvList master table, and AP
 * and the selected guild-battle party are read from the UserDataManager singleton rather than from
 * this record. Only CP and Crystal can be written back; the selected party number and Name live on
 * the object itself and are not stored in the dictionary. Building from a dictionary also queues
 * the nearby level rows of the master table for loading.
 */
using UnityEngine;
using System.Collections.Generic;
using CommonLogic;

public class TUser : BaseModel
{
	static readonly string KEY_USER_ID = "user_id";

	static readonly string KEY_LV = "lv";
	static readonly string KEY_EXP = "exp";
	
	static readonly string KEY_CP = "cp";
	static readonly string KEY_GOLD = "gold";
	static readonly string KEY_GACHA_P = "gacha_p";
	static readonly string KEY_EMBLEM = "emblem";
	static readonly string KEY_CRYSTAL = "crystal";
	static readonly string KEY_CRYSTAL_CHARGE = "crystal_charge";
	static readonly string KEY_CRYSTAL_FREE = "crystal_free";

	static readonly string KEY_MAX_AP = "max_ap";
	static readonly string KEY_MAX_FRIEND = "max_friend";
	static readonly string KEY_COST = "cost";
	static readonly string KEY_MAX_PARTS_COUNT = "max_parts_count";
	static readonly string KEY_SAME_PARTS_MAKE_COUNT = "same_parts_make_count";

	static readonly string KEY_LEADER_CHAR_ID = "leader_char_id";
	
	static readonly string KEY_LAST_LOGIN = "last_login";
	static readonly string KEY_COMMENT = "comment";

	static readonly string KEY_TROPHY_ID = "trophy_id";

	static readonly string KEY_IS_ADULT = "is_adult";

	public int UserId { get { return GetInt( KEY_USER_ID ); } }
	// 選択中のギルド戦部隊(1から)
	public int SelectedGvGPartyId { get; set; } = 1;
	/// <summary>
	/// Looks up the guild-battle party whose key is SelectedGvGPartyId; when no entry matches, the
	/// out value is returned as TryGetValue leaves it.
	/// </summary>
	public TUserPartyGvgInfo CurrentSelectedParty {
		get {
			TUserPartyGvgInfo info;
			BaseSingleton<UserDataManager>.Instance.UserGvgPartyInfos.TryGetValue( SelectedGvGPartyId, out info );
			return info;
		}
	}
	public int Lv { get { return GetInt( KEY_LV ); } }
	public int Exp { get { return GetInt( KEY_EXP ); } }
	public int CP { get { return GetInt( KEY_CP ); } set { data[KEY_CP] = value; } }
	public int Gold { get { return GetInt( KEY_GOLD ); } }
	public int GachaPoint { get { return GetInt( KEY_GACHA_P ); } }
	public int Emblem { get { return GetInt( KEY_EMBLEM ); } }
	public int Crystal { get { return GetInt( KEY_CRYSTAL ); } set { this.Data[KEY_CRYSTAL] = value; } }
	public int CrystalCharge { get { return GetInt( KEY_CRYSTAL_CHARGE ); } }
	public int CrystalFree { get { return GetInt( KEY_CRYSTAL_FREE ); } }
	public int MaxAP { get { return GetInt(KEY_MAX_AP); } }
	public int MaxFriend { get { return GetInt(KEY_MAX_FRIEND); } }
	public int Cost { get { return GetInt( KEY_COST ); } }
	public int MaxPartsCount { get { return GetInt( KEY_MAX_PARTS_COUNT ); } }
	public int SamePartsMakeCount { get { return GetInt( KEY_SAME_PARTS_MAKE_COUNT ); } }
	public int LeaderCharIf { get { return GetInt( KEY_LEADER_CHAR_ID ); } }
	public string LastLogin { get { return GetString( KEY_LAST_LOGIN ); } }
	public string Comment { get { return GetString( KEY_COMMENT ); } }
	public int TrophyId { get { return GetInt( KEY_TROPHY_ID ); } }
	/// <summary>
	/// True only when the stored value is exactly 1; 0, 2 or a missing key all give false.
	/// </summary>
	public bool IsAdult { get { return GetInt( KEY_IS_ADULT ) == 1; } }

	public string Name { get; set; }

	/// <summary>
	/// Cumulative experience at the start of the current level, read by indexing MUserLvList with
	/// the level value itself.
	/// </summary>
	public int BaseExp { get { return MasterDataManager.Instance.MUserLvList[Lv].TotalExp; } }
	public int NextExp { get { return GetNeedExp( Lv + 1 ); } }
	/// <summary>
	/// Taken from UserDataManager, not from this record's dictionary, so it reflects whatever that
	/// manager currently holds.
	/// </summary>
	public int AP { get { return UserDataManager.Instance.Ap; } }

	public int RoleHpCorrection { get { return GetInt( "role_hp_correction" ); } }
	public int RoleAttackCorrection { get { return GetInt( "role_attack_correction" ); } }

	/// <summary>
	/// Experience still missing to reach the target level: that level's cumulative total minus the
	/// current Exp. For example, a target total of 1200 with Exp 1000 gives 200; the result is
	/// negative if the level is already passed.
	/// </summary>
	public int GetNeedExp( int target )
	{
		return MasterDataManager.Instance.MUserLvList[target].TotalExp - Exp;
	}

	/// <summary>
	/// Width of one level band: the cumulative total of target+1 minus that of target, such as 1500
	/// - 1000 = 500; both rows must exist in the table.
	/// </summary>
	public int GetNextMaxExp( int target ) 
	{
		MUserLv nowMUserLv = MasterDataManager.Instance.MUserLvList[target];
		MUserLv nextMUserLv = MasterDataManager.Instance.MUserLvList[target + 1];
		return nextMUserLv.TotalExp - nowMUserLv.TotalExp;
	}

	/// <summary>
	/// Walks the table by position in pairs and returns the Lv of the first row whose range
	/// [TotalExp, next TotalExp) holds exp. With totals 0, 100 and 250 for levels 1 to 3, exp 120
	/// gives 2, while exp 300 (past the last row) or a table of fewer than two rows gives 0.
	/// </summary>
	public int ExpToLevel( int exp )
	{
		for( int i = 0; i + 1 < MasterDataManager.Instance.MUserLvList.Count; i++ ) {
			MUserLv mUserLv = MasterDataManager.Instance.MUserLvList.Data[ i + 0 ];
			MUserLv nextMUserLv = MasterDataManager.Instance.MUserLvList.Data[ i + 1 ];
			if( exp >= mUserLv.TotalExp && exp < nextMUserLv.TotalExp )	{
				return mUserLv.Lv;
			}
		}

		return 0;
	}

	public TUser()
	{
	}

	public TUser( Dictionary<string, object> data)
		: base( data )
	{
		// Queues twenty level ids, from Lv-10 up to Lv+9; for Lv 5 this is -5 through 14.
		for (var i = this.Lv - 10; i < this.Lv + 10; i++ )
		{
			MasterDataManager.Instance.MUserLvList.AddLoadingId(i);
		}
	}

	public bool CheckLeaderChar( int charId )
	{
		return ( charId == LeaderCharIf );
	}
}
