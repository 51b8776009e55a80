/*
 * Keeps one member's battle state and merges server updates into it. UpdateUserStatus copies
 * numeric fields from UserStatusJson, treating -1 as unchanged, and only for an Own update also
 * merges character skills, replaces awake and ship skills and stores counters; UpdateItems
 * likewise rebuilds the item list only for Own. Lookups scan these lists linearly by IDs.
 * SkillData, in the same file, holds one skill, merges partial updates the same -1 way, and
 * derives its colors and remaining uses.
 */
using GvG;
using System.Collections.Generic;
using UnityEngine;

namespace GvG
{
	/// <summary>
	/// メンバーのステータス。
	/// </summary>
	public class MemberStatus
	{
		/// <summary>
		/// A field equal to -1 in incoming data means no change, so the current value is kept.
		/// </summary>
		private const int DUMMY_DATA_NUM = -1;

		public int userID;
		public string userName;
		public long hp;
		public long maxHP;
		public long tp;
		public long maxTP;
		public int leaderID;
		public int role;
		public int entry;
		public int online;
		public long gp;
		public long offense;
		public long increaseOffense;
		public int killNum;
		public int firstLogin;
		public bool recover;
		public int twitterCalled;
		public int stunRestTime;
		public CommonShipData shipData;
		public int user_usage_num;
		/// <summary>
		/// Lists start empty rather than null, so lookups and merges work on a freshly built
		/// instance.
		/// </summary>
		public List<SkillData> charAttackSkills = new List<SkillData>();
		public List<SkillData> charSupportSkills = new List<SkillData>();
		public List<SkillData> charAwakeSkills = new List<SkillData>();
		public List<SkillData> shipSkills = new List<SkillData>();
		public List<ItemData> items = new List<ItemData>();

		/// <summary>
		/// 更新種別。
		/// </summary>
		public enum MemberStatusUpdateType
		{
			/// <summary>
			/// Own updates touch skills, items and counters; Rival updates touch only the shared
			/// numeric fields and stun time.
			/// </summary>
			Own = 0,
			Rival = 1,
		}

		/// <summary>
		/// デフォルトコンストラクタ。
		/// </summary>
		public MemberStatus()
		{
		}

		/// <summary>
		/// コンストラクタ。
		/// </summary>
		public MemberStatus(int userID, string userName, UserStatusJson userStatusJson, List<ItemJson> itemsJson, CommonShipData shipData, MemberStatusUpdateType updateType)
		{
			this.userID = userID;
			this.userName = userName;
			// Must run before UpdateItems, which reads twitterCalled, and that field is set here
			// for Own updates.
			UpdateUserStatus(userStatusJson, updateType);
			UpdateItems(itemsJson, updateType);
			this.shipData = shipData;
		}

		/// <summary>
		/// キャラクターIDとスキルIDからスキルデータを取得します。
		/// </summary>
		/// <returns>スキルデータ</returns>
		public SkillData GetSkillDataByID(int characterID, int skillID)
		{
			// Searches attack, then support, then awake skills and returns the first match on both
			// IDs; ship skills are not searched, and null means no match.
			DebugUtils.Log("characterID=" + characterID + ", skillID=" + skillID);
			foreach (SkillData skill in charAttackSkills) {
				if (skill.characterID == characterID && skill.skillID == skillID) {
					return skill;
				}
			}
			foreach (SkillData skill in charSupportSkills) {
				if (skill.characterID == characterID && skill.skillID == skillID) {
					return skill;
				}
			}
			foreach (SkillData skill in charAwakeSkills) {
				if (skill.characterID == characterID && skill.skillID == skillID) {
					return skill;
				}
			}
			return null;
		}

		/// <summary>
		/// アイテムIDからアイテムデータを取得します。
		/// </summary>
		/// <returns>アイテムデータ</returns>
		public ItemData GetItemDataByItemID(int itemID)
		{
			// Returns the first item with this ID; the free item added by UpdateItems has ID 0, so
			// asking for 0 can find it.
			foreach (ItemData item in items) {
				if (item.itemID == itemID) {
					return item;
				}
			}
			return null;
		}

		/// <summary>
		/// ユーザーステータスを更新します。
		/// </summary>
		public void UpdateUserStatus(UserStatusJson userStatusJson, MemberStatusUpdateType updateType)
		{
			// Example: an incoming hp of -1 keeps a current 500, while 300 replaces it; recover
			// below is always overwritten.
			leaderID = userStatusJson.leaderID == DUMMY_DATA_NUM ? leaderID : userStatusJson.leaderID;
			hp = userStatusJson.hp == DUMMY_DATA_NUM ? hp : userStatusJson.hp;
			maxHP = userStatusJson.maxHP == DUMMY_DATA_NUM ? maxHP : userStatusJson.maxHP;
			tp = userStatusJson.tp == DUMMY_DATA_NUM ? tp : userStatusJson.tp;
			maxTP = userStatusJson.maxTP == DUMMY_DATA_NUM ? maxTP : userStatusJson.maxTP;
			role = userStatusJson.role == DUMMY_DATA_NUM ? role : userStatusJson.role;
			entry = userStatusJson.entry == DUMMY_DATA_NUM ? entry : userStatusJson.entry;
			online = userStatusJson.online == DUMMY_DATA_NUM ? online : userStatusJson.online;
			gp = userStatusJson.gp == DUMMY_DATA_NUM ? gp : userStatusJson.gp;
			offense = userStatusJson.offense == DUMMY_DATA_NUM ? offense : userStatusJson.offense;
			increaseOffense = userStatusJson.increaseOffense == DUMMY_DATA_NUM ? increaseOffense : userStatusJson.increaseOffense;
			killNum = userStatusJson.killNum == DUMMY_DATA_NUM ? killNum : userStatusJson.killNum;
			firstLogin = userStatusJson.firstLogin == DUMMY_DATA_NUM ? firstLogin : userStatusJson.firstLogin;
			recover = userStatusJson.IsRecover();

			// Skill lists, usage count and twitterCalled change only on Own updates.
			if (updateType == MemberStatusUpdateType.Own) {
				foreach (SkillJson skillJson in userStatusJson.charSkills) {
					switch (skillJson.listCategory) {
					// Category 1 goes to attack skills, 2 and 3 to support skills, and any other
					// category is ignored; an empty name marks a partial update of the entry with
					// the same character and skill IDs.
					case 1:
						if (skillJson.name == null || skillJson.name == string.Empty) {
							foreach (SkillData skill in charAttackSkills) {
								if (skill.characterID == skillJson.characterID && skill.skillID == skillJson.skillID) {
									// An unnamed entry with no matching skill changes nothing.
									skill.UpdateDate(skillJson);
								}
							}
						} else {
							// A named entry is appended even if a skill with the same IDs is
							// already listed, and lookups then return the earlier one.
							charAttackSkills.Add(new SkillData(skillJson));
						}
						break;
					case 2:
					case 3:
						if (skillJson.name == null || skillJson.name == string.Empty) {
							foreach (SkillData skill in charSupportSkills) {
								if (skill.characterID == skillJson.characterID && skill.skillID == skillJson.skillID) {
									skill.UpdateDate(skillJson);
								}
							}
						} else {
							charSupportSkills.Add(new SkillData(skillJson));
						}
						break;
					}
				}

				// Awake and ship skills are replaced wholesale on each Own update, unlike
				// character skills, which are merged.
				charAwakeSkills.Clear();
				foreach (SkillJson awakeSkillJson in userStatusJson.awakeSkills) {
					charAwakeSkills.Add(new SkillData(awakeSkillJson));
				}
				user_usage_num = userStatusJson.user_usage_num;

				shipSkills.Clear();
				foreach (SkillJson shipSkillJson in userStatusJson.shipSkills) {
					shipSkills.Add(new SkillData(shipSkillJson));
				}
				twitterCalled = userStatusJson.twitterCalled;
			}

			// Stun time changes only when stunInfo is present, for either update type; otherwise
			// the previous value stays.
			if (userStatusJson.stunInfo != null) {
				stunRestTime = userStatusJson.stunInfo.restTime;
			}
		}

		/// <summary>
		/// 他のメンバーステータスからステータスを更新します。
		/// </summary>
		public void UpdateUserStatus(MemberStatus memberStatus, MemberStatusUpdateType updateType)
		{
			// Copies every listed field with no -1 check and ignores updateType; names, skills,
			// items, recover and firstLogin are left untouched.
			leaderID = memberStatus.leaderID;
			hp = memberStatus.hp;
			maxHP = memberStatus.maxHP;
			tp = memberStatus.tp;
			maxTP = memberStatus.maxTP;
			role = memberStatus.role;
			entry = memberStatus.entry;
			online = memberStatus.online;
			gp = memberStatus.gp;
			offense = memberStatus.offense;
			increaseOffense = memberStatus.increaseOffense;
			killNum = memberStatus.killNum;
			stunRestTime = memberStatus.stunRestTime;
		}

		/// <summary>
		/// アイテムを更新します。
		/// </summary>
		public void UpdateItems(List<ItemJson> itemsJson, MemberStatusUpdateType updateType)
		{
			// Rival updates leave the item list unchanged.
			if (updateType == MemberStatusUpdateType.Own) {
				items.Clear();
				foreach (ItemJson itemJson in itemsJson) {
					items.Add(new ItemData(itemJson));
				}
				// When twitterCalled is 0, a free recovery item with ID 0 and one use is appended
				// after the server's items.
				if (twitterCalled == 0) {
					ItemData freeItem = new ItemData();
					freeItem.itemID = 0;
					freeItem.name = GvGStrings.RecoveryFreeItemName;
					freeItem.description = GvGStrings.RecoveryFreeItemDescription;
					freeItem.num = 1;
					freeItem.rest = 1;
					freeItem.isFreeItem = true;
					freeItem.iconID = 2002;
					items.Add(freeItem);
				}
				// Needs GvGManager.instance and its uiManager in place whenever an Own item update
				// runs, including from the constructor.
				GvGManager.instance.uiManager.itemButtonCount.UpdateGvgItemLabel(items);
			}
		}
	}
}

/// <summary>
/// スキルデータ。
/// </summary>
public class SkillData
{
	/// <summary>
	/// Same -1 means unchanged rule, applied by UpdateDate.
	/// </summary>
	private const int DUMMY_DATA_NUM = -1;

	public int characterID;
	public int skillID;
	public string name;
	public string description;
	public int useNum;
	public int maxUseNum;
	public int element;
	public int targetType;
	public int targetNum;
	public int tp;
	public int skillLevel;
	public int listCategory;
	public string effectID;
	public int iconID;
	public bool enabled = true;
	/// <summary>
	/// Fixed skill IDs that IsSpecialSkill treats as having unlimited uses.
	/// </summary>
	public static readonly int RegularAttackID = 10000;
	public static readonly int SupportAttackID = 20000;
	public static readonly int TempRepairID = 10100;

	/// <summary>
	/// デフォルトコンストラクタ。
	/// </summary>
	public SkillData()
	{
	}

	/// <summary>
	/// コンストラクタ。
	/// </summary>
	public SkillData(SkillJson json) {
		// Copies every field from the JSON; enabled keeps its default of true.
		characterID = json.characterID;
		skillID = json.skillID;
		name = json.name;
		description = json.description;
		useNum = json.useNum;
		maxUseNum = json.maxUseNum;
		element = json.element;
		targetType = json.targetType;
		targetNum = json.targetNum;
		tp = json.tp;
		skillLevel = json.skillLevel;
		listCategory = json.listCategory;
		effectID = json.effectID;
		iconID = json.iconID;
	}

	/// <summary>
	/// 属性に応じたカラーを返します。
	/// </summary>
	/// <returns>属性カラー</returns>
	public Color GetColor()
	{
		// Elements 1 to 3 map to their background colors; 0 and any other value give opaque white.
		switch (element) {
		case 0:
			return new Color(1.0f, 1.0f, 1.0f, 1.0f); // Color.white;
		case 1:
			return ColorDefine.GvGSkillBackgroundColorRed;
		case 2:
			return ColorDefine.GvGSkillBackgroundColorGreen;
		case 3:
			return ColorDefine.GvGSkillBackgroundColorBlue;
		default:
			return new Color(1.0f, 1.0f, 1.0f, 1.0f); // Color.white;
		}
	}

	/// <summary>
	/// 属性に応じたカラーを返します(アイコン用)。
	/// </summary>
	/// <returns>属性カラー</returns>
	public Color GetIconColor()
	{
		// Same mapping as GetColor but with icon colors; unknown elements also give opaque white.
		switch (element) {
		case 0:
			return new Color(1.0f, 1.0f, 1.0f, 1.0f); ;
		case 1:
			return ColorDefine.GvGSkillIconColorRed;
		case 2:
			return ColorDefine.GvGSkillIconColorGreen;
		case 3:
			return ColorDefine.GvGSkillIconColorBlue;
		default:
			return new Color(1.0f, 1.0f, 1.0f, 1.0f);
		}
	}

	/// <summary>
	/// スキルデータを更新します。
	/// </summary>
	/// <param name="json"></param>
	public void UpdateDate(SkillJson json)
	{
		// IDs are always overwritten; name and description only when non-empty, effectID only when
		// non-null, and each number unless it is -1, e.g. useNum -1 keeps 2.
		characterID = json.characterID;
		skillID = json.skillID;
		if (json.name != null && json.name != string.Empty) {
			name = json.name;
		}
		if (json.description != null && json.description != string.Empty) {
			description = json.description;
		}
		useNum = json.useNum == DUMMY_DATA_NUM ? useNum : json.useNum;
		maxUseNum = json.maxUseNum == DUMMY_DATA_NUM ? maxUseNum : json.maxUseNum;
		element = json.element == DUMMY_DATA_NUM ? element : json.element;
		targetType = json.targetType == DUMMY_DATA_NUM ? targetType : json.targetType;
		targetNum = json.targetNum == DUMMY_DATA_NUM ? targetNum : json.targetNum;
		tp = json.tp == DUMMY_DATA_NUM ? tp : json.tp;
		skillLevel = json.skillLevel == DUMMY_DATA_NUM ? skillLevel : json.skillLevel;
		listCategory = json.listCategory == DUMMY_DATA_NUM ? listCategory : json.listCategory;
		effectID = json.effectID == null ? effectID : json.effectID;
		iconID = json.iconID == DUMMY_DATA_NUM ? iconID : json.iconID;
	}

	/// <summary>
	/// 固定スキルかどうか
	/// </summary>
	/// <returns></returns>
	public bool IsSpecialSkill()
	{
		if( skillID == SkillData.RegularAttackID ||
		   	skillID == SkillData.SupportAttackID ||
		   	skillID == SkillData.TempRepairID ) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// 残り回数を取得します
	/// </summary>
	/// <returns>残り回数</returns>
	public int GetRestUseNum()
	{
		// Special skills report int.MaxValue; others give maxUseNum minus useNum clamped at zero,
		// e.g. 3 and 1 give 2, 3 and 5 give 0.
		if (IsSpecialSkill()) {
			return int.MaxValue;
		} else {
			int remainNum = maxUseNum - useNum;
			if (remainNum < 0) {
				remainNum = 0;
			}
			return remainNum;
		}
	}

	/// <summary>
	/// Lists every field except enabled, for log output such as GetSkillDataByID's.
	/// </summary>
	public override string ToString()
	{
		return "characterID=" + characterID +
			", skillID=" + skillID +
			", name=" + name +
			", description=" + description +
			", useNum=" + useNum +
			", maxUseNum=" + maxUseNum +
			", element=" + element +
			", targetType=" + targetType +
			", targetNum=" + targetNum +
			", tp=" + tp +
			", skillLevel=" + skillLevel +
			", listCategory=" + listCategory +
			", effectID=" + effectID +
			", iconID=" + iconID;
	}
}
