/*
 * Master row for a character: stats, rarity, growth curve, skill ids for quests and guild battles,
 * an awakening skill and four potential slots. Fields load by reflection from the columns.
 * LoadSQLData then checks Period and, only for characters already visible by display date, hands
 * each linked skill and potential id to its master list. Properties such as QuestSkill,
 * GvGRegularSkill and CharPotential1 resolve those ids through MasterDataManager on each access.
 * Level caps, compose value and potential experience are derived from rarity and limit break
 * count.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;

public class MChar : BaseMasterModel
{
	public static readonly string TABLE_NAME = "m_char";
	public static readonly string PRIMARY_KEY = "id";
	/// <summary>
	/// The order here drives the reflection loop. Each name must equal a private field exactly,
	/// including gvg_awakeing_skill_id as spelled.
	/// </summary>
	public static readonly string SELECT_COLUMN = "id,name,description,element,rarity,cost,min_hp,min_attack,max_hp,max_attack,limit_break_count,ship_skill_p,char_type,quest_skill_id,gvg_regular_skill_id,gvg_support_skill_id,grow_type,display_from,interval_time,gvg_awakeing_skill_id,potential_id_1,potential_id_2,potential_id_3,potential_id_4";
	public static readonly string QUERY = string.Format("SELECT {0} FROM {1}", SELECT_COLUMN, TABLE_NAME);

	private int id;
	private string    name;
	private string    description;
	private int       element;
	private int       rarity;
	private int       cost;
	private int       min_hp;
	private int       min_attack;
	private int       max_hp;
	private int       max_attack;
	private int       limit_break_count;
	private int       ship_skill_p;
	private int       char_type;
	private int       quest_skill_id;
	private int       gvg_regular_skill_id;
	private int       gvg_support_skill_id;
	private int       grow_type;
	private string    display_from;
	private int       interval_time;

// 2014/07/24 *** 追加ここから ***
	private int		gvg_awakeing_skill_id;
// 2014/07/24 *** 追加ここまで ***
// 2014/08/13 *** 追加ここから ***
	private int		potential_id_1;
	private int		potential_id_2;
	private int		potential_id_3;
	private int		potential_id_4;
// 2014/08/13 *** 追加ここまで ***

	public int Id { get { return id; } }
	public string Name { get { return name; } }
	public string Description { get { return description; } }
	public int Element { get { return element; } }
	public int Rarity { get { return rarity; } }
	public int Cost { get { return cost; } }
	public int MinHp { get { return min_hp; } }
	public int MinAttack { get { return min_attack; } }
	public int MaxHp { get { return max_hp; } }
	public int MaxAttack { get { return max_attack; } }

	/// <summary>
	/// Feeds LimitMaxLv at five extra levels per break.
	/// </summary>
	public int LimitBreakCount { get { return limit_break_count; } }

	public int ShipSkillP { get { return ship_skill_p; } }

	public int QuestSkillId { get { return quest_skill_id; } }

	public int GvGRegularSkillId { get { return gvg_regular_skill_id; } }

	public int GvGSupportSkillId { get { return gvg_support_skill_id; } }

	public int CharType { get { return char_type; } }

// 2014/07/24 *** 追加ここから ***
	public int GvgAwakeningSkillId { get { return gvg_awakeing_skill_id; } }
// 2014/07/24 *** 追加ここまで ***
// 2014/08/13 *** 追加ここから ***
	public int CharPotentialId1 { get { return potential_id_1; } }
	public int CharPotentialId2 { get { return potential_id_2; } }
	public int CharPotentialId3 { get { return potential_id_3; } }
	public int CharPotentialId4 { get { return potential_id_4; } }

	/// <summary>
	/// Built new on each access, in slot order 1 to 4.
	/// </summary>
	public int[] CharPotentialIds { get { return new int[]{CharPotentialId1, CharPotentialId2, CharPotentialId3, CharPotentialId4}; } }
// 2014/08/13 *** 追加ここまで ***

	public MActiveSkillQuest QuestSkill
	{
		// Looked up on each access, whether or not HasQuestSkill is true.
		get	{ return MasterDataManager.Instance.MActiveSkillQuestList.Get(quest_skill_id);	}
	}

	public MActiveSkillGuild GvGRegularSkill
	{
		get	{ return MasterDataManager.Instance.MActiveSkillGuildList.Get(gvg_regular_skill_id);	}
	}

	public MActiveSkillGuild GvGSupportSkill
	{
		get	{ return MasterDataManager.Instance.MActiveSkillGuildList.Get(gvg_support_skill_id);	}
	}

	public MGrow MGrow
	{
		get { return MasterDataManager.Instance.MGrowList.Get(grow_type); }
	}

// 2014/07/24 *** 追加ここから ***
	public MGvgAwakeningSkill GvgAwakeningSkill { 
		get { return MasterDataManager.Instance.MGvgAwakeningSkillList.Get(gvg_awakeing_skill_id); }
	}
// 2014/07/24 *** 追加ここまで ***
// 2014/08/13 *** 追加ここから ***
	public MCharPotential CharPotential1 { get { return MasterDataManager.Instance.MCharPotentialList.Get(potential_id_1); } }
	public MCharPotential CharPotential2 { get { return MasterDataManager.Instance.MCharPotentialList.Get(potential_id_2); } }
	public MCharPotential CharPotential3 { get { return MasterDataManager.Instance.MCharPotentialList.Get(potential_id_3); } }
	public MCharPotential CharPotential4 { get { return MasterDataManager.Instance.MCharPotentialList.Get(potential_id_4); } }

	/// <summary>
	/// Uses the same slot order as CharPotentialIds; each entry is a separate lookup made on every
	/// access.
	/// </summary>
	public MCharPotential[] CharPotentials { get { return new MCharPotential[]{ CharPotential1, CharPotential2, CharPotential3, CharPotential4 }; } }
// 2014/08/13 *** 追加ここまで ***

	public string DisplayFrom { get { return display_from; }}
	public int Interval_Time { get { return interval_time; } }

	public DateTime DisplayFromDateTime
	{
		get
		{
			try
			{
				// Any parse failure, including a null string, is rethrown as FormatException with
				// the character id in the message, so the error names the row with the bad date.
				return DateTime.Parse(DisplayFrom);
			}
			catch
			{
				throw new FormatException("[ff3333]キャラマスタの日付が異常値です。該当IDは" + Id + "[-]");
			}

		}

	}

// 2014/08/22 *** 追加ここから ***
	public Dictionary<int, MPotentialExp> potentialExpList;

	/// <summary>
	/// Keyed by potential level and built on first access from the experience rows that share this
	/// character's rarity, then cached in the public field above. If two rows share a level, the
	/// later one wins.
	/// </summary>
	public Dictionary<int, MPotentialExp> PotentialExpList {
		get {
			if (potentialExpList == null)
			{
				potentialExpList = new Dictionary<int, MPotentialExp>();
				foreach (MPotentialExp m in MasterDataManager.Instance.MPotentialExpList.Gets(rarity))
				{
					potentialExpList[m.PotentialLv] = m;
				}
			}
			return potentialExpList;
		}
	}
// 2014/08/22 *** 追加ここまで ***

	private string[] column_names = SELECT_COLUMN.Split(',');
	public MChar() {}
	public MChar(SQLiteQuery qr) : base(qr) {}
	public MChar(Dictionary<string, object> data)
	{
		foreach (string col in column_names)
		{
			// Each column must be a key in data, or the indexer throws KeyNotFoundException.
			FieldInfo field = this.GetType().GetField(col, BindingFlags.Instance | BindingFlags.NonPublic);
			SetValueForMember(col, data[col], field);
		}
	}

	public override void LoadSQLData(SQLiteQuery qr)
	{
		foreach (string col in column_names)
		{
			FieldInfo field = this.GetType().GetField(col, BindingFlags.Instance | BindingFlags.NonPublic);
			SetSQLData(qr, col, field);
		}
		
		// Period is checked after the loop so display_from is set. A character whose display date
		// is still ahead registers no related ids here.
		if (Period)
		{
			//クエスト関係の情報
			MasterDataManager.Instance.MActiveSkillQuestList.AddLoadingId(QuestSkillId);
			
			MasterDataManager.Instance.MActiveSkillGuildList.AddLoadingId(GvGRegularSkillId);
			MasterDataManager.Instance.MActiveSkillGuildList.AddLoadingId(GvGSupportSkillId);
			// Guild skill ids go to both the skill list and the level list, because
			// MActiveSkillGuild.LevelUpText later reads level rows by the same skill id.
			MasterDataManager.Instance.MActiveSkillGuildLevelList.AddLoadingId(GvGRegularSkillId);
			MasterDataManager.Instance.MActiveSkillGuildLevelList.AddLoadingId(GvGSupportSkillId);
			
// 2014/07/29 *** 追加ここから ***
			MasterDataManager.Instance.MGvgAwakeningSkillList.AddLoadingId(GvgAwakeningSkillId);
			// The awakening skill id is likewise registered with its level list, under the same
			// id.
			MasterDataManager.Instance.MGvgAwakeningSkillLvList.AddLoadingId(GvgAwakeningSkillId);
// 2014/07/29 *** 追加ここまで ***
// 2014/08/13 *** 追加ここから ***
			MasterDataManager.Instance.MCharPotentialList.AddLoadingId(CharPotentialId1);
			MasterDataManager.Instance.MCharPotentialList.AddLoadingId(CharPotentialId2);
			MasterDataManager.Instance.MCharPotentialList.AddLoadingId(CharPotentialId3);
			MasterDataManager.Instance.MCharPotentialList.AddLoadingId(CharPotentialId4);
// 2014/08/13 *** 追加ここまで ***
		}
	}

	public override bool CheckId(int id)
	{
		return Id == id;
	}

	/// <summary>
	/// An id of 0 or below means no skill in that slot.
	/// </summary>
	public bool HasQuestSkill{get{return QuestSkillId > 0;}}
	public bool HasGvGRegularSkill{get{return GvGRegularSkillId > 0;}}
	public bool HasGvGSupportSkill{get{return GvGSupportSkillId > 0;}}

	//限界突破前の最大Lv
	public int BaseMaxLv
	{
		get{
			// Rarity times ten, with a floor of 20: rarity 1 or 2 gives 20, and rarity 5 gives 50.
			return Mathf.Max(Rarity * 10, 20);
		}
	}
	//限界突破改造の最大Lv
public int LimitMaxLv
	{
		get{
			// Adds five levels per allowed limit break: rarity 5 with limit_break_count 3 gives 50
			// + 15 = 65.
			return BaseMaxLv + LimitBreakCount * 5;
		}
	}

	
	//同じキャラ時の合成値
	public int BaseComposeValue
	{
		get
		{
			// Any rarity outside 1 to 7 returns 0.
			switch(Rarity)
			{
			case 1:
				return 2;
			case 2:
				return 3;
			case 3:
				return 20;
			case 4:
				return 100;
			case 5:
				return 200;
			case 6:
				return 400;
			case 7:
				return 800;
			default:
				return 0;
			}
		}
	}
	/// <summary>
	/// 該当キャラ現在の表示範囲にいるかどうか
	/// </summary>
	/// <value><c>true</c> if period; otherwise, <c>false</c>.</value>
override public bool Period{
		get{
			// A null or empty display_from means the character is always shown. Otherwise it
			// becomes visible once Now reaches the date, with the boundary itself included.
			if (!string.IsNullOrEmpty (DisplayFrom) && DisplayFromDateTime > UserDataManager.Instance.Now)
			{
				return false;
			}
			return true;
		}
	}

	/// <summary>
	/// 該当キャラのギルド闘技場用アビリティがあるかどうか。
	/// 表示文字データがないときは無いとみなす。
	/// </summary>
	/// <value><c>true</c> if has gvg awakening skill; otherwise, <c>false</c>.</value>
	public bool HasGvgAwakeningSkill { get { return GvgAwakeningSkillId > 0 && GvgAwakeningSkill != null; } }

	/// <summary>
	/// 潜在能力が開放されているかどうか？
	/// </summary>
	/// <value><c>true</c> if has char potential; otherwise, <c>false</c>.</value>
	public bool HasCharPotential { get { return CharPotentialId1 > 0 && CharPotential1 != null; } }

	public int GetNecessaryExpPotentialLv(int level)
	{
		// Returns 0 for a level with no row, for example one above the highest level in this
		// rarity's table.
		if (PotentialExpList.ContainsKey(level))
		{
			return PotentialExpList[level].Exp;
		}
		return 0;
	}
}
