/*
 * Two party-slot models share the same four keys: TUserParty for quest battles and TUserPartyGvg
 * for guild battles. Each reads its party, character, section and position ids from the dictionary
 * and resolves the character through MCharList. Keeping them as separate types keeps the quest and
 * guild-battle formations in different instances, even though their code is the same.
 */
using UnityEngine;
using System.Collections.Generic;
using CommonLogic;
/// <summary>
/// クエストバトルの編成情報を扱うクラス
/// </summary>
public class TUserParty : BaseModel
{
	static readonly string KEY_PARTY_ID    = "party_id";
	static readonly string KEY_CHAR_ID     = "char_id";
	static readonly string KEY_SECTION_ID  = "section_id";
	static readonly string KEY_POSITION_ID = "position_id";

	/// <summary>
	/// 編成情報の番号
	/// </summary>
	/// <value>1~編成できる数</value>
	public int PartyId { get { return GetInt( KEY_PARTY_ID ); } }

	/// <summary>
	/// BattleBackendに対応するキャラクターの情報
	/// </summary>
	/// <value>1~キャラクターの数</value>
	public int CharId { get { return GetInt(KEY_CHAR_ID); } }

	/// <summary>
	/// 前衛,後衛の情報
	/// </summary>
	/// <value>0:前衛 1:後衛</value>
	public int SectionId { get { return GetInt(KEY_SECTION_ID); } }

	/// <summary>
	/// 座席の情報
	/// </summary>
	/// <value><c>0</c>の場合前で、<c>1</c>の場合後</value>
	public int PositionId { get { return GetInt(KEY_POSITION_ID); } }

	/// <summary>
	/// Looks up the master character by CharId each time it is read.
	/// </summary>
	public MChar Char { get { return MasterDataManager.Instance.MCharList.Get( CharId ); } }

	public TUserParty() {}
	public TUserParty( Dictionary<string, object> data) : base( data ) {}
}
/// <summary>
/// ギルド戦中の編成情報を扱うクラス(クエストとはインスタンスを分ける）
/// </summary>
public class TUserPartyGvg : BaseModel
{
	static readonly string KEY_PARTY_ID    = "party_id";
	static readonly string KEY_CHAR_ID     = "char_id";
	static readonly string KEY_SECTION_ID  = "section_id";
	static readonly string KEY_POSITION_ID = "position_id";

	/// <summary>
	/// 編成情報の番号
	/// </summary>
	/// <value>1~編成できる数</value>
	public int PartyId { get { return GetInt( KEY_PARTY_ID ); } }

	/// <summary>
	/// BattleBackendに対応するキャラクターの情報
	/// </summary>
	/// <value>1~キャラクターの数</value>
	public int CharId { get { return GetInt(KEY_CHAR_ID); } }

	/// <summary>
	/// 前衛,後衛の情報
	/// </summary>
	/// <value>0:前衛 1:後衛</value>
	public int SectionId { get { return GetInt(KEY_SECTION_ID); } }

	/// <summary>
	/// 座席の情報
	/// </summary>
	/// <value><c>0</c>の場合前で、<c>1</c>の場合後</value>
	public int PositionId { get { return GetInt(KEY_POSITION_ID); } }

	/// <summary>
	/// Same lookup as in TUserParty, for the guild-battle slot.
	/// </summary>
	public MChar Char { get { return MasterDataManager.Instance.MCharList.Get( CharId ); } }

	public TUserPartyGvg() {}
	public TUserPartyGvg( Dictionary<string, object> data) : base( data ) {}
}
