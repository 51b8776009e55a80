/*
 * Flattens a guild response dictionary into properties. SetData first runs Init, which resets only
 * memberList, Entry and RateRank; every other property keeps its previous value unless the
 * response supplies it. A response with status 2 and a url stores only Url and returns. Otherwise
 * SetData reads the rank-change and display flags, the master's id and role, the nested "guild"
 * object with its "title" and "rank_point" parts, the "members" array, top-level counters and the
 * nested "data" object. IsDicErrorCheck is used to skip nested objects that are missing, null or
 * empty. GetSupportCount and GetRegularCount count over the member list built here.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
//ギルドTOPの情報
public class GuildDataModel
{
	/// <summary>
	/// Created in Init, so it is null until SetData has run once. Each SetData call replaces it
	/// with a fresh list.
	/// </summary>
	public List<MemberData> memberList;
	//ギルドTOPのHPバーURL
	public string Url { get; private set; }
	public int GuildId { get; private set; }
	public int MasterRole { get; private set; }
	public int MasterId { get; private set; }
	public string MasterName { get; private set; }
	public int SubMasterId { get; private set; }
	public string GuildName { get; private set; }
	public int GuildLv { get; private set; }
	public int GuildExp { get; private set; }
	public int GuildGold { get; private set; }
	public int MaxMemberNum { get; private set; }
	public int MemberNum { get; private set; }
	public int GuildRank { get; private set; }
	
	public int KingHp { get; private set; }
	public int WinCount { get; private set; }
	public int LoseCount { get; private set; }
	public string MaxGp { get; private set; }
	/// <summary>
	/// 現在GUILDポイント，ギルドミッションの取得ポインと
	/// </summary>
	public int Wins{ get; private set; }
	public string GuildComment { get; private set; }
	public List<string> Entry { get; private set; }
	public int LeaderCharaID { get; private set; }
	/// <summary>
	/// 特務提督の潜在開放レベル
	/// </summary>
	public int LeaderCharaPotentialLv { get; private set; }
	/// <summary>
	/// アニメュレーションを行うか
	/// [Note] 0：アニメュレーションを行わない 1：アニメュレーションを行う
	/// </summary>
	public int DoRankAnimeFlg { get; set; }
	/// <summary>
	/// 変動前のギルドレート
	/// </summary>
	public string BeforeRank { get; set; }
	/// <summary>
	/// 変動後のギルドレート
	/// </summary>
	public string AfterRank { get; set; }
	/// <summary>
	/// ギルドレートを表示するかどうか
	/// 0:非表示 1:表示
	/// </summary>
	public int IsDispRank { get; set; }
	/// <summary>
	/// ギルドレート
	/// </summary>
	public string RateRank { get; set; }
	/// <summary>
	/// ギルレ情報の有無
	/// </summary>
	public bool IsRankPoint { get; set; }
	/// <summary>
	/// ギルレ前のランクアイコン名
	/// </summary>
	public string PrevRankIcon { get; set; }
	/// <summary>
	/// 次のギルレランクアイコン名
	/// </summary>
	public string NextRankIcon { get; set; }
	/// <summary>
	/// 次のギルレランクまでに必要なギルレポイント
	/// </summary>
	public int NextRankPoint { get; set; }
	/// <summary>
	/// 現在のギルレポイント
	/// </summary>
	public int CurrentRankPoint { get; set; }
	/// <summary>
	/// 現在のギルレポイントのメッセージ
	/// </summary>
	public string RankPointMessage { get; set; }
	/// <summary>
	/// 支援可能回数
	/// </summary>
	public int MaxSupportNum { get; set; }

	//title
	public int TitleId { get; private set; }
	public string TitleName { get; private set; }
	public string TitleDescription { get; private set; }
	public int TitleRank { get; private set; }
	public int RestExp { get; private set; }
	
	//お知らせの未読件数
	public string UnReadCount { get; private set; }
	//1:イベント開催中
	public bool IsMove { get; private set; }
	//1:運営更新イベント開催中
	public bool isMoveEvent { get; private set; }
	//運営更新シーズン中で，終了した場合の表示文章
	public string regulationMsg { get; private set; }

	public int GuildTitleNum { get; private set; }
	public int GuildRoleNum { get; private set; }
	public string GuildCreateAt { get; private set; }

	public bool IsMyGuild { get; private set; }
	public int RequestCnt { get; private set; }
	public int CanRequest { get; private set; }
	public int IsAutoJoinRequest { get; private set; }
	public int IsJoinRequest { get; private set; }
	public string Token { get; private set; }

	public string InfoCount { get; private set; }

	/// <summary>
	/// Counts members whose isSupport flag at index is set; index is a GuildSupportCheck value
	/// below MAX, the array size. For 5 members of whom 2 have the FIRST flag, this returns 2 and
	/// GetRegularCount returns 3.
	/// </summary>
	public int GetSupportCount( int index )
	{
		int supportCount = 0;
		for( int i= 0; i < memberList.Count; i++ )
		{
			if( memberList[i].isSupport[index] )
			{
				supportCount++;
			}
		}
		return supportCount;
	}
	public int GetRegularCount( int index )
	{
		return memberList.Count - GetSupportCount( index );
	}

	public class MemberData
	{
		public int userId { get; set; }
		public string name { get; set; }
		public int charaId { get; set; }
		public int totalHp { get; set; }
		public int totalHpRank { get; set; }
		public int totalAtk { get; set; }
		public int totalAtkRank { get; set; }
		public bool my_user { get; set; }
		/// <summary>
		/// Indexed by GuildSupportCheck. SetData sizes it to GuildSupportCheck.MAX and fills only
		/// FIRST and SECOND.
		/// </summary>
		public bool[] isSupport { get; set; }
	}

	/// <summary>
	/// Only these three are reset per call. Counters, names, flags and the role keep earlier values
	/// when a later response omits their keys.
	/// </summary>
	private void Init()
	{
		//ギルレのクリア
		this.RateRank = string.Empty;

		//メンバー情報のクリア
		this.memberList = new List<MemberData>();
		//エントリー情報のクリア
		this.Entry = new List<string>();
	}

	public void SetData ( Dictionary<string, object> data )
	{
		Init();
		// ギルド未加入の場合、遷移
		if ( data.ContainsKey( "status" )
			&& DictionaryExtension.GetObject< int >( data, "status" ) == 2
			&& data.ContainsKey( "url" ) )
		{
			// With status 2 and a url, only Url changes. memberList and Entry stay empty from
			// Init, and all other properties keep their earlier values.
			Url = DictionaryExtension.GetObject< string >( data, "url" );
			return;
		}

		// ギルレランク変動
		if(data.ContainsKey("do_rankup_flag"))
		{
			// When do_rankup_flag is present but 0, BeforeRank and AfterRank are not touched and
			// keep earlier values. Only a missing flag clears them.
			DoRankAnimeFlg = DictionaryExtension.GetObject<int>( data, "do_rankup_flag" );
			if(DoRankAnimeFlg > 0)
			{
				BeforeRank = DictionaryExtension.GetObject< string >( data, "before_rank" );
				AfterRank = DictionaryExtension.GetObject< string >( data, "after_rank" );
			}
		}
		else
		{
			DoRankAnimeFlg = 0;
			BeforeRank = string.Empty;
			AfterRank = string.Empty;
		}

		// ギルレランク表示判定
		IsDispRank = ( data.ContainsKey( "is_disp_rank" ) ) ? DictionaryExtension.GetObject< int >( data, "is_disp_rank" ) : 0;

		// ギルドマスター情報
		if ( !IsDicErrorCheck( data, "guildMaster" ) )
		{
			// When both are present, guild.master_id, read later, overwrites the MasterId taken
			// from here.
			var dic = DictionaryExtension.GetObject< Dictionary<string, object> >( data, "guildMaster" );
			if ( dic.ContainsKey( "user_id" ) )
			{
				MasterId = DictionaryExtension.GetObject< int >( dic, "user_id" );
			}
			if ( dic.ContainsKey( "name" ) )
			{
				MasterName = DictionaryExtension.GetObject< string >( dic, "name" );
			}
		}
		// ギルドマスタ判断
		if ( data.ContainsKey( "isMaster" ) )
		{
			// A missing isMaster key keeps the earlier MasterRole, since Init does not reset it.
			MasterRole = DictionaryExtension.GetObject< int >( data, "isMaster" );
		}
		// サブマスタか調べてマスターの権限を持たせる
		if(data.ContainsKey("isSubMaster") && MasterRole == 0)
		{
			// Sub-master applies only when isMaster left the role at 0. isMaster=0 with
			// isSubMaster=1 gives (int)GuildRoleType.SUB_MASTER, isSubMaster=0 gives 0, and
			// isMaster=1 ignores isSubMaster.
			MasterRole = DictionaryExtension.GetObject< int >( data, "isSubMaster" ) == 0 ? 0 : (int)GuildRoleType.SUB_MASTER;
		}
		// ギルド情報
		if ( !IsDicErrorCheck( data, "guild" ) )
		{
			var dic = DictionaryExtension.GetObject< Dictionary<string, object> >( data, "guild" );
			if ( dic.ContainsKey( "id" ) )
			{
				GuildId = DictionaryExtension.GetObject< int >( dic, "id" );
			}
			if ( dic.ContainsKey( "name" ) )
			{
				GuildName = DictionaryExtension.GetObject< string >( dic, "name" );
			}
			if ( dic.ContainsKey( "lv" ) )
			{
				GuildLv = DictionaryExtension.GetObject< int >( dic, "lv" );
			}
			if ( dic.ContainsKey( "exp" ) )
			{
				GuildExp = DictionaryExtension.GetObject< int >( dic, "exp" );
			}
			if ( dic.ContainsKey( "point" ) )
			{
				GuildGold = DictionaryExtension.GetObject< int >( dic, "point" );
			}
			
			if ( dic.ContainsKey( "master_id" ) )
			{
				MasterId = DictionaryExtension.GetObject< int >( dic, "master_id" );
			}
			if ( dic.ContainsKey( "sub_master_id" ) )
			{
				SubMasterId = DictionaryExtension.GetObject< int >( dic, "sub_master_id" );
			}
			if ( dic.ContainsKey( "max_member" ) )
			{
				MaxMemberNum = DictionaryExtension.GetObject< int >( dic, "max_member" );
			}
			if ( dic.ContainsKey( "member" ) )
			{
				MemberNum = DictionaryExtension.GetObject< int >( dic, "member" );
			}

			if ( dic.ContainsKey( "guildRank" ) )
			{
				GuildRank = DictionaryExtension.GetObject< int >( dic, "guildRank" );
			}
			if( dic.ContainsKey( "auto_join" ) )
			{
				IsAutoJoinRequest = DictionaryExtension.GetObject< int >( dic, "auto_join" );
			}
			
			if ( dic.ContainsKey( "king_hp" ) )
			{
				KingHp = DictionaryExtension.GetObject< int >( dic, "king_hp" );
			}
			if ( dic.ContainsKey( "win_count" ) )
			{
				WinCount = DictionaryExtension.GetObject< int >( dic, "win_count" );
			}
			if ( dic.ContainsKey( "lose_count" ) )
			{
				LoseCount = DictionaryExtension.GetObject< int >( dic, "lose_count" );
			}
			if ( dic.ContainsKey( "max_gp" ) )
			{
				MaxGp = DictionaryExtension.GetObject< string >( dic, "max_gp" );
			}
			
			if ( dic.ContainsKey( "wins" ) )
			{
				Wins = DictionaryExtension.GetObject< int >( dic, "wins" );
			}
			if ( dic.ContainsKey( "comment" ) )
			{
				GuildComment = DictionaryExtension.GetObject< string >( dic, "comment" );
			}
			if ( dic.ContainsKey( "entry" ) )
			{
				// Null elements are skipped and the rest are cast to string, in response order.
				var list = DictionaryExtension.GetObject< List<object> >( dic, "entry" );
				for ( int i = 0; i < list.Count; i++ )
				{
					if ( list[i] == null )
					{
						continue;
					}
					Entry.Add( (string)list[i] );
				}
			}

			if (dic.ContainsKey( "max_support_num" ) )
			{
				this.MaxSupportNum = DictionaryExtension.GetObject< int >( dic, "max_support_num" );
			}

			this.LeaderCharaID = DictionaryExtension.GetObject< int >( dic, "leader_char_id" );
			// Reset to 0 when absent, so a level from an earlier response is not carried over.
			if(dic.ContainsKey("leader_char_potential_lv"))
			{
				this.LeaderCharaPotentialLv = DictionaryExtension.GetObject< int >( dic, "leader_char_potential_lv");
			}
			else
			{
				this.LeaderCharaPotentialLv = 0;
			}

			// 称号情報
			if ( !IsDicErrorCheck( dic, "title" ) )
			{
				// Reached only when "title" inside "guild" holds a dictionary or non-empty list.
				// Otherwise the title properties keep their earlier values.
				var title = DictionaryExtension.GetObject< Dictionary<string, object> >( dic, "title" );
				if ( title.ContainsKey( "id" ) )
				{
					TitleId = DictionaryExtension.GetObject< int >( title, "id" );
				}
				if ( title.ContainsKey( "name" ) )
				{
					TitleName = DictionaryExtension.GetObject< string >( title, "name" );
				}
				if ( title.ContainsKey( "description" ) )
				{
					TitleDescription = DictionaryExtension.GetObject< string >( title, "description" );
				}
				if ( title.ContainsKey( "rank" ) )
				{
					TitleRank = DictionaryExtension.GetObject< int >( title, "rank" );
				}
			}

			// ギルレ情報
			if( dic.ContainsKey( "rank_point" ) )
			{
				// IsRankPoint records whether "rank_point" exists. When it does not, the four rank
				// values and the message are not cleared, so IsRankPoint is what tells whether
				// they belong to this response.
				this.IsRankPoint = true;
				var rank_point = DictionaryExtension.GetObject< Dictionary<string,object> >( dic, "rank_point" );
				this.NextRankPoint = DictionaryExtension.GetObject< int >( rank_point, "next_rank_point" );
				this.CurrentRankPoint = DictionaryExtension.GetObject< int >( rank_point, "rank_point" );
				this.NextRankIcon = DictionaryExtension.GetObject< string >( rank_point, "next_rank" );
				this.PrevRankIcon = DictionaryExtension.GetObject< string >( rank_point, "prev_rank" );
				
				if(rank_point.ContainsKey("note"))
				{
					this.RankPointMessage = DictionaryExtension.GetObject< string >( rank_point, "note" );
				}
				else
				{
					this.RankPointMessage = null;
				}
			}
			else
			{
				this.IsRankPoint = false;
			}

			RestExp = DictionaryExtension.GetObject< int >( dic, "restExp" );
			GuildTitleNum = DictionaryExtension.GetObject< int >( dic, "title_count" );
			GuildRoleNum = DictionaryExtension.GetObject< int >( dic, "role_count" );
			GuildCreateAt = DictionaryExtension.GetObject< string >( dic, "guild_start_date" );
			// Empty unless IsDispRank is 1 and "rate_rank" exists. Init has already cleared it, so
			// a response without a usable "guild" also leaves it empty.
			RateRank = ( IsDispRank == 1 && dic.ContainsKey( "rate_rank" ) ) ? DictionaryExtension.GetObject< string >( dic, "rate_rank" ) : string.Empty;
		}
		//メンバー情報
		if( data.ContainsKey( "members" ) )
		{
			// Each element must be a string-keyed dictionary, since it is cast directly. my_user
			// and the two support flags are true only for the value 1.
			var list = DictionaryExtension.GetObject< List<object> >( data, "members" );
			for ( int i = 0; i < list.Count; i++ )
			{
				MemberData mb = new MemberData();
				var dic = ( Dictionary<string, object> )list[ i ];
				mb.userId = DictionaryExtension.GetObject< int >( dic, "user_id" );
				mb.name = DictionaryExtension.GetObject< string >( dic, "name" );
				mb.charaId = DictionaryExtension.GetObject< int >( dic, "leader_char_id" );
				mb.totalHp = DictionaryExtension.GetObject< int >( dic, "total_hp" );
				mb.totalHpRank = DictionaryExtension.GetObject< int >( dic, "rank_hp" );
				mb.totalAtk = DictionaryExtension.GetObject< int >( dic, "total_attack" );
				mb.totalAtkRank = DictionaryExtension.GetObject< int >( dic, "rank_attack" );
				mb.my_user = DictionaryExtension.GetObject< int >( dic, "my_user" ) == 1;
				// Sized by GuildSupportCheck.MAX so GetSupportCount can index any defined support
				// slot. Slots other than FIRST and SECOND stay false.
				mb.isSupport = new bool[(int)GuildSupportCheck.MAX];
				mb.isSupport[(int)GuildSupportCheck.FIRST] = DictionaryExtension.GetObject< int >( dic, "is_first_support" ) == 1;
				mb.isSupport[(int)GuildSupportCheck.SECOND] = DictionaryExtension.GetObject< int >( dic, "is_second_support" ) == 1;
				memberList.Add(mb);
			}
		}

		// These top-level keys are read without ContainsKey checks and overwritten on every call
		// that does not take the status-2 return. IsMove and IsMyGuild are true only for 1.
		UnReadCount = DictionaryExtension.GetObject< string >( data, "unReadCount" );
		IsMove = DictionaryExtension.GetObject< int >( data, "isMove" ) == 1;
		IsMyGuild = DictionaryExtension.GetObject< int >( data, "isMyGuild" ) == 1;
		RequestCnt = DictionaryExtension.GetObject< int >( data, "request_cnt" );
		CanRequest = DictionaryExtension.GetObject< int >( data, "canRequest" );
		IsJoinRequest = DictionaryExtension.GetObject< int >( data, "isJoinRequest" );

		// isMoveEvent and regulationMsg change only when "data" holds a dictionary or non-empty
		// list.
		if ( !IsDicErrorCheck( data, "data" ) )
		{
			var dic = DictionaryExtension.GetObject< Dictionary<string, object> >( data, "data" );
			this.isMoveEvent = DictionaryExtension.GetObject< int >( dic, "isMoveEvent" ) == 1;
			this.regulationMsg = DictionaryExtension.GetObject< string >( dic, "regulationMsg" );
		}

		Token = DictionaryExtension.GetObject< string >( data, "token" );
		InfoCount = DictionaryExtension.GetObject< string >( data, "infoCount" );
	}
	
	
	/// <summary>
	/// Returns true, meaning skip, when the key is missing, its value is null or it is an empty
	/// List&lt;object&gt;. Returns false when the value is a Dictionary, whose ToString type name
	/// contains "Dic", or a non-empty list. For example, "guild": {} gives false and "guild": []
	/// gives true.
	/// </summary>
	private bool IsDicErrorCheck( Dictionary<string, object> dic, string key )
	{
		if ( !dic.ContainsKey( key ) )
		{
			return true;
		};
		
		var obj = DictionaryExtension.GetObject< object >( dic,key);
		if ( obj == null )
		{
			return true;
		}
		
		string str = obj.ToString();
		if ( str != null && str.Contains( "Dic" ) )
		{
			return false;
		}
		var list = (List<object>)obj;
		if ( list != null && list.Count > 0 )
		{
			return false;
		}
		return true;
	}
	
}
