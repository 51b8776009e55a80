/*
 * Turns parsed server JSON objects into the client's battle-field state. GvGFieldStatus holds
 * match times, truce data, both guilds' UI icons, the BGM value and a GuildStatus for each side.
 * Each GuildStatus owns a capital, an attack and a support combo counter, and a member list built
 * from MemberJson entries. The first snapshot comes from a join result. Later snapshots are built
 * from a skill result plus the previous GvGFieldStatus, which supplies fallback times and the own
 * guild ID used to decide which JSON side is ours. ItemData copies an ItemJson but sets the icon
 * ID and free-item flag itself.
 */
using System;
using System.Collections.Generic;

namespace GvG{
	/// <summary>
	/// Copies hp and maxHP from KingJson unchanged, so -1 here means the server omitted that key.
	/// </summary>
	public class CapitalStatus{
		public long hp;
		public long maxHP;

		public CapitalStatus(){
		}

		public CapitalStatus( KingJson json ){
			hp = json.hp;
			maxHP = json.maxHP;
		}
	}

	public class ComboStatus{
		public int comboCount;

		public ComboStatus(){
		}

		public ComboStatus( ComboJson json ){
			comboCount = json.comboCount;
		}
	}

	public class GuildStatus{
		public int guildID;
		public string guildName;
		public long gp;
		public long autoGP;
		public int stackWall;
		public int autoWall;
		public int autoAgain;
		public GvG.CapitalStatus capitalStatus;
		public ComboStatus attackComboStatus;
		public ComboStatus supportComboStatus;
		public List<MemberStatus> members = new List<MemberStatus>();

		/// <summary>
		/// Every member receives the caller's updateType and a fresh empty item list rather than
		/// items from the JSON.
		/// </summary>
		public GuildStatus( GuildJson guildJson, MemberStatus.MemberStatusUpdateType updateType){
			guildID = guildJson.guildID;
			guildName = guildJson.guildName;
			gp = guildJson.gp;
			// autoGP is copied only when positive, so a zero or negative server value leaves the
			// field at its default 0.
			if( 0L < guildJson.autoGP )
				autoGP = guildJson.autoGP;
			capitalStatus = new GvG.CapitalStatus(guildJson.king);
			attackComboStatus = new ComboStatus(guildJson.attackCombo);
			supportComboStatus = new ComboStatus(guildJson.supportCombo);
			foreach( MemberJson member in guildJson.members ){
				MemberStatus data = new MemberStatus(
					member.userID,
					member.userName,
					member.userStatus,
	                new List<ItemJson>(),
	                member.shipData,
					updateType );
				members.Add( data );
			}
			stackWall = guildJson.stackWall;
			autoWall = guildJson.autoWall;
			autoAgain = guildJson.autoAgain;
		}

		/// <summary>
		/// Role values matched against MemberStatus.role by the two getters below.
		/// </summary>
		public static readonly int REGULAR_ROLE_ID = 1;   //レギュラーメンバー
		public static readonly int SUPPORT_ROLE_ID = 2;   //サポートメンバー
		public static readonly int CAPITAL_ROLE_ID = 99;  //城


		/// <summary>
		/// Returns a new list of members whose role equals REGULAR_ROLE_ID, in member order, and an
		/// empty list rather than null when none match.
		/// </summary>
		public List<MemberStatus> GetRegularMembers(){
			List<MemberStatus> ret = new List<MemberStatus> ();
			foreach (MemberStatus member in members) {
				if( member.role == REGULAR_ROLE_ID){
					ret.Add (member);
				}
			}
			return ret;
		}

		/// <summary>
		/// Same filter as GetRegularMembers but for SUPPORT_ROLE_ID.
		/// </summary>
		public List<MemberStatus> GetSupportMembers(){
			List<MemberStatus> ret = new List<MemberStatus> ();
			foreach (MemberStatus member in members) {
				if( member.role == SUPPORT_ROLE_ID){
					ret.Add (member);
				}
			}
			return ret;
		}
	}

	public class GvGFieldStatus{
		public enum GuildType{
			Own,
			Rival,
		}

		public DateTime matchBeginTime;
		public DateTime matchEndTime;
		public TruceInfoData truceInfoData;
		public GuildStatus ownGuildStatus;
		public GuildStatus rivalGuildStatus;
		public SkillEffectInfo ui_icon_own;
		public SkillEffectInfo ui_icon_rival;
		public String bgm;

		/// <summary>
		/// First snapshot on joining the battle: own and rival come straight from the matching JSON
		/// sides.
		/// </summary>
		public GvGFieldStatus( BattleJoinResult result){
			matchBeginTime = result.matchBeginTime;
			matchEndTime = result.matchEndTime;
			truceInfoData = result.truceInfoData;
			bgm = result.bgm;
			ownGuildStatus = new GuildStatus( result.ownGuildJson, MemberStatus.MemberStatusUpdateType.Own);
			rivalGuildStatus = new GuildStatus( result.rivalGuildJson, MemberStatus.MemberStatusUpdateType.Own);
			ui_icon_own = result.ownGuildJson.ui_icon;
			ui_icon_rival = result.rivalGuildJson.ui_icon;
		}
		
		public GvGFieldStatus( SkillExeResult result, GvGFieldStatus fieldStatus ){
			// A zero DateTime from the server means no value, so the fallback keeps the
			// previous status's time.
			matchBeginTime = result.matchBeginTime==new DateTime(0)?fieldStatus.matchBeginTime:result.matchBeginTime;
			matchEndTime = result.matchEndTime==new DateTime(0)?fieldStatus.matchEndTime:result.matchEndTime;
			truceInfoData = result.truceInfoData;
			// If the result's ownGuildID matches the previous own guild, the JSON sides are used
			// as they are; otherwise they are swapped so ownGuildStatus keeps describing the same
			// guild. For example, with a previous own guild of 10 and a result ownGuildID of 20,
			// rivalGuildJson becomes ours, and members on both sides are tagged Rival.
			if (result.ownGuildID == fieldStatus.ownGuildStatus.guildID) {
				ownGuildStatus = new GuildStatus(result.ownGuildJson, MemberStatus.MemberStatusUpdateType.Own);
				rivalGuildStatus = new GuildStatus(result.rivalGuildJson, MemberStatus.MemberStatusUpdateType.Own);
				ui_icon_own = result.ownGuildJson.ui_icon;
				ui_icon_rival = result.rivalGuildJson.ui_icon;
            }
			else{
				ownGuildStatus = new GuildStatus(result.rivalGuildJson, MemberStatus.MemberStatusUpdateType.Rival);
				rivalGuildStatus = new GuildStatus(result.ownGuildJson, MemberStatus.MemberStatusUpdateType.Rival);
				ui_icon_own = result.rivalGuildJson.ui_icon;
				ui_icon_rival = result.ownGuildJson.ui_icon;
			}
		}

		/// <summary>
		/// Searches own members before rival members and returns the first ID match, or null when
		/// neither guild has it.
		/// </summary>
		public MemberStatus GetMemberStatusByUserID( int userID ){
			foreach (MemberStatus member in ownGuildStatus.members) {
				if( member.userID == userID )
					return member;
			}
			foreach (MemberStatus member in rivalGuildStatus.members) {
				if( member.userID == userID )
					return member;
			}
			return null;
		}

		/// <summary>
		/// Returns null only for a value outside the two enum members, such as a cast integer.
		/// </summary>
		public GuildStatus GetGuildStatus( GuildType guildType ){
			switch (guildType) {
			case GuildType.Own:
				return ownGuildStatus;
			case GuildType.Rival:
				return rivalGuildStatus;
			default:
				return null;
			}
		}
	}
} // GvG

public class ItemData{
	public int itemID;
	public string name;
	public string description;
	public int num;
	public int rest;
	public int iconID;
	public bool isFreeItem;

	public ItemData(){
	}

	/// <summary>
	/// iconID is always set to 2002 whatever json.iconID holds, and isFreeItem is true only for
	/// item ID 2001.
	/// </summary>
	public ItemData( ItemJson json ){
		itemID = json.itemID;
		name = json.name;
		description = json.description;
		num = json.num;
		rest = json.rest;
		iconID = 2002;
		isFreeItem = itemID == 2001;
	}

	/// <summary>
	/// A free item reports 1 whatever rest holds, so rest 0 still shows 1; other items return rest
	/// as it stands.
	/// </summary>
	public int GetRestUseNum(){
		// 無限回復アイテムは表示に制限をかける(サーバーが挙動を制御する)
		if (isFreeItem)
			return 1;

		return rest;
	}

	public override string ToString(){
		return "itemID=" + itemID + ", name=" + name + ", description=" + description + ", num=" + num + ", rest=" + rest + ", description=" + description
			+ ", iconID=" + iconID + ", isFreeItem=" + isFreeItem;
	}
}
