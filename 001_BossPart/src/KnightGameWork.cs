/*
 * Holds shared game state: GameWork is a singleton component whose Awake creates the per-screen
 * work objects (quest, guild battle, my page, dock, char) and two BattleShipInfo components on its
 * own GameObject, so those fields stay null until Awake has run. The per-screen classes are plain
 * data holders with public fields that other code reads and writes directly, each with its own
 * nested TUTORIAL_TYPE enum. DockWork also carries an embedded JSON literal that GameWork.Awake
 * turns into a DockJson. The two Clear methods reset quest data between battles: one destroys the
 * enemy ship components and empties their list, the other nulls the party slots. The static
 * RemoveLocalDB and CacheClear wipe the locally stored database, its PlayerPrefs markers and
 * several caches, with CacheClear calling RemoveLocalDB first.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Dock screen state: a tutorial mode plus a DockJson built from the static jsonString below.
/// GameWork.Awake creates the instance and fills dockJson right after, so a DockWork constructed
/// anywhere else has dockJson null until it is assigned.
/// </summary>
public class DockWork
{
	// チュートリアルパターン
	public enum TUTORIAL_TYPE
	{
		/// <summary>
		/// NORMAL is 0, so a tutorial_type field that is never assigned reads as NORMAL.
		/// </summary>
		NORMAL,
		/// <summary>
		/// TUTORIAL is 1. This enum is its own type, distinct from the same-named enums in the
		/// other work classes, so values cannot pass between them without a cast through int.
		/// </summary>
		TUTORIAL,
	}

    // 本番用データ用受け入れ
    public TUTORIAL_TYPE tutorial_type;

	// ダミーデータ保持用 ======================================
	static public string jsonString = @"
	{
		""data_version"": ""2792506"",
		""my_ship"": {
			""1001"": {
				""attack_correction"": ""0"", 
				""body"": ""ship000"", 
				""bonus_attack_correction"": ""0"", 
				""bonus_hp_correction"": ""0"", 
				""bot"": [
					null
				], 
				""code"": ""ship000"", 
				""description"": ""ship000の説明"", 
				""display_from"": ""2014-02-10 00:00:00"", 
				""exp"": ""100"", 
				""get_condition_id"": ""0"", 
				""get_condition_type"": ""0"", 
				""grow_type"": ""30101"", 
				""gvg_skill_id"": ""0"", 
				""head"": [
					null
				], 
				""hp_correction"": ""0"", 
				""id"": ""1001"", 
				""is_get"": true, 
				""lv"": ""1"", 
				""max_lv"": ""20"", 
				""name"": ""イスパリオ"", 
				""next_exp"": ""250"", 
				""next_total_exp"": ""250"", 
				""quest_skill_id"": ""0"", 
				""rarity"": ""1"", 
				""side"": [
					null, 
					null, 
					null
				], 
				""tail"": [
					null
				], 
				""top"": [
					null
				], 
				""updated_at"": ""2013-11-13 19:16:52""
			}, 
			""1002"": {
				""bonus_attack_correction"": ""5"", 
				""bonus_hp_correction"": ""15"", 
				""code"": ""ship001"", 
				""description"": ""ship001の説明"", 
				""display_from"": ""2014-02-10 00:00:00"", 
				""get_condition_id"": ""0"", 
				""get_condition_type"": ""3"", 
				""grow_type"": ""30101"", 
				""gvg_skill_id"": ""0"", 
				""id"": ""1002"", 
				""is_get"": false, 
				""max_lv"": ""20"", 
				""message"": ""ミッションをクリアする"", 
				""name"": ""アニオス"", 
				""quest_skill_id"": ""20101"", 
				""rarity"": ""1"", 
				""updated_at"": ""2014-11-28 20:55:00""
			}, 
			""1003"": {
				""bonus_attack_correction"": ""15"", 
				""bonus_hp_correction"": ""5"", 
				""code"": ""ship010"", 
				""description"": ""ship010の説明"", 
				""display_from"": ""2014-02-10 00:00:00"", 
				""get_condition_id"": ""0"", 
				""get_condition_type"": ""3"", 
				""grow_type"": ""30101"", 
				""gvg_skill_id"": ""40101"", 
				""id"": ""1003"", 
				""is_get"": false, 
				""max_lv"": ""20"", 
				""message"": ""ミッションをクリアする"", 
				""name"": ""ズーク"", 
				""quest_skill_id"": ""0"", 
				""rarity"": ""1"", 
				""updated_at"": ""2014-11-28 20:55:00""
			}, 
			""1004"": {
				""bonus_attack_correction"": ""10"", 
				""bonus_hp_correction"": ""10"", 
				""code"": ""ship009"", 
				""description"": ""ship009の説明"", 
				""display_from"": ""2014-02-10 00:00:00"", 
				""get_condition_id"": ""0"", 
				""get_condition_type"": ""3"", 
				""grow_type"": ""30101"", 
				""gvg_skill_id"": ""0"", 
				""id"": ""1004"", 
				""is_get"": false, 
				""max_lv"": ""20"", 
				""message"": ""ミッションをクリアする"", 
				""name"": ""ミミー"", 
				""quest_skill_id"": ""40101"", 
				""rarity"": ""1"", 
				""updated_at"": ""2014-11-28 20:55:00""
			}, 
			""1005"": {
				""bonus_attack_correction"": ""0"", 
				""bonus_hp_correction"": ""20"", 
				""code"": ""ship002"", 
				""description"": ""ship002の説明"", 
				""display_from"": ""2014-02-10 00:00:00"", 
				""get_condition_id"": ""0"", 
				""get_condition_type"": ""3"", 
				""grow_type"": ""30101"", 
				""gvg_skill_id"": ""0"", 
				""id"": ""1005"", 
				""is_get"": false, 
				""max_lv"": ""20"", 
				""message"": ""ミッションをクリアする"", 
				""name"": ""オラージュ"", 
				""quest_skill_id"": ""10501"", 
				""rarity"": ""1"", 
				""updated_at"": ""2014-11-28 20:55:00""
			}, 
			""1006"": {
				""bonus_attack_correction"": ""20"", 
				""bonus_hp_correction"": ""0"", 
				""code"": ""ship003"", 
				""description"": ""ship003の説明"", 
				""display_from"": ""2014-02-10 00:00:00"", 
				""get_condition_id"": ""0"", 
				""get_condition_type"": ""3"", 
				""grow_type"": ""30101"", 
				""gvg_skill_id"": ""0"", 
				""id"": ""1006"", 
				""is_get"": false, 
				""max_lv"": ""20"", 
				""message"": ""ミッションをクリアする"", 
				""name"": ""ガルーダ"", 
				""quest_skill_id"": ""10507"", 
				""rarity"": ""1"", 
				""updated_at"": ""2014-11-28 20:55:00""
			}, 
			""1007"": {
				""bonus_attack_correction"": ""5"", 
				""bonus_hp_correction"": ""15"", 
				""code"": ""ship007"", 
				""description"": ""ship007の説明"", 
				""display_from"": ""2014-02-10 00:00:00"", 
				""get_condition_id"": ""0"", 
				""get_condition_type"": ""3"", 
				""grow_type"": ""30101"", 
				""gvg_skill_id"": ""0"", 
				""id"": ""1007"", 
				""is_get"": false, 
				""max_lv"": ""20"", 
				""message"": ""ミッションをクリアする"", 
				""name"": ""ポポ"", 
				""quest_skill_id"": ""40201"", 
				""rarity"": ""1"", 
				""updated_at"": ""2014-11-28 20:55:00""
			}, 
			""2001"": {
				""bonus_attack_correction"": ""30"", 
				""bonus_hp_correction"": ""0"", 
				""code"": ""ship005"", 
				""description"": ""ship005の説明"", 
				""display_from"": ""2014-02-10 00:00:00"", 
				""get_condition_id"": ""0"", 
				""get_condition_type"": ""3"", 
				""grow_type"": ""30201"", 
				""gvg_skill_id"": ""0"", 
				""id"": ""2001"", 
				""is_get"": false, 
				""max_lv"": ""20"", 
				""message"": ""ミッションをクリアする"", 
				""name"": ""カミリアード"", 
				""quest_skill_id"": ""10201"", 
				""rarity"": ""2"", 
				""updated_at"": ""2014-11-28 20:55:00""
			}, 
			""2002"": {
				""bonus_attack_correction"": ""15"", 
				""bonus_hp_correction"": ""15"", 
				""code"": ""ship006"", 
				""description"": ""ship006の説明"", 
				""display_from"": ""2014-02-10 00:00:00"", 
				""get_condition_id"": ""0"", 
				""get_condition_type"": ""3"", 
				""grow_type"": ""30201"", 
				""gvg_skill_id"": ""20301"", 
				""id"": ""2002"", 
				""is_get"": false, 
				""max_lv"": ""20"", 
				""message"": ""ミッションをクリアする"", 
				""name"": ""インペリウム"", 
				""quest_skill_id"": ""0"", 
				""rarity"": ""2"", 
				""updated_at"": ""2014-11-28 20:55:00""
			}, 
			""2003"": {
				""bonus_attack_correction"": ""0"", 
				""bonus_hp_correction"": ""30"", 
				""code"": ""ship012"", 
				""description"": ""ship012の説明"", 
				""display_from"": ""2014-02-10 00:00:00"", 
				""get_condition_id"": ""0"", 
				""get_condition_type"": ""3"", 
				""grow_type"": ""30201"", 
				""gvg_skill_id"": ""40803"", 
				""id"": ""2003"", 
				""is_get"": false, 
				""max_lv"": ""20"", 
				""message"": ""ミッションをクリアする"", 
				""name"": ""クムハール"", 
				""quest_skill_id"": ""40502"", 
				""rarity"": ""2"", 
				""updated_at"": ""2014-11-28 20:55:00""
			}, 
			""2004"": {
				""bonus_attack_correction"": ""20"", 
				""bonus_hp_correction"": ""10"", 
				""code"": ""ship004"", 
				""description"": ""ship004の説明"", 
				""display_from"": ""2014-02-10 00:00:00"", 
				""get_condition_id"": ""11101"", 
				""get_condition_type"": ""1"", 
				""grow_type"": ""30201"", 
				""gvg_skill_id"": ""20101"", 
				""id"": ""2004"", 
				""is_get"": false, 
				""max_lv"": ""20"", 
				""message"": ""実績解除する"", 
				""name"": ""プロテウス"", 
				""quest_skill_id"": ""20201"", 
				""rarity"": ""2"", 
				""trophy"": {
					""desc"": ""船【イスパリオ】【アニオス】のLvを20にする"", 
					""end_at"": null, 
					""invalid_flag"": ""0"", 
					""name"": ""船開放【プロテウス】"", 
					""order_id"": ""11101"", 
					""rank"": ""2"", 
					""trophy_id"": ""11101"", 
					""updated_at"": ""2014-11-11 12:55:24""
				}, 
				""updated_at"": ""2014-11-28 20:55:00""
			}, 
			""2005"": {
				""bonus_attack_correction"": ""10"", 
				""bonus_hp_correction"": ""20"", 
				""code"": ""ship013"", 
				""description"": ""ship013の説明"", 
				""display_from"": ""2014-02-10 00:00:00"", 
				""get_condition_id"": ""11102"", 
				""get_condition_type"": ""1"", 
				""grow_type"": ""30201"", 
				""gvg_skill_id"": ""40803"", 
				""id"": ""2005"", 
				""is_get"": false, 
				""max_lv"": ""20"", 
				""message"": ""実績解除する"", 
				""name"": ""アルツェバロア"", 
				""quest_skill_id"": ""0"", 
				""rarity"": ""2"", 
				""trophy"": {
					""desc"": ""船【ズーク】【ミミー】のLvを20にする"", 
					""end_at"": null, 
					""invalid_flag"": ""0"", 
					""name"": ""船開放【アルツェバロア】"", 
					""order_id"": ""11102"", 
					""rank"": ""2"", 
					""trophy_id"": ""11102"", 
					""updated_at"": ""2014-11-11 12:55:24""
				}, 
				""updated_at"": ""2014-11-28 20:55:00""
			}, 
			""2006"": {
				""bonus_attack_correction"": ""30"", 
				""bonus_hp_correction"": ""0"", 
				""code"": ""ship023"", 
				""description"": ""ship023の説明"", 
				""display_from"": ""2014-03-27 17:00:00"", 
				""get_condition_id"": ""0"", 
				""get_condition_type"": ""3"", 
				""grow_type"": ""30101"", 
				""gvg_skill_id"": ""12101"", 
				""id"": ""2006"", 
				""is_get"": false, 
				""max_lv"": ""20"", 
				""message"": ""ミッションをクリアする"", 
				""name"": ""ダエイラ"", 
				""quest_skill_id"": ""11801"", 
				""rarity"": ""2"", 
				""updated_at"": ""2014-11-28 20:55:00""
			}, 
			""2007"": {
				""bonus_attack_correction"": ""15"", 
				""bonus_hp_correction"": ""15"", 
				""code"": ""ship025"", 
				""description"": ""ship025の説明"", 
				""display_from"": ""2014-03-27 17:00:00"", 
				""get_condition_id"": ""0"", 
				""get_condition_type"": ""3"", 
				""grow_type"": ""30101"", 
				""gvg_skill_id"": ""10515"", 
				""id"": ""2007"", 
				""is_get"": false, 
				""max_lv"": ""20"", 
				""message"": ""ミッションをクリアする"", 
				""name"": ""ブリッツ"", 
				""quest_skill_id"": ""10515"", 
				""rarity"": ""2"", 
				""updated_at"": ""2014-11-28 20:55:00""
			}, 
			""2008"": {
				""bonus_attack_correction"": ""30"", 
				""bonus_hp_correction"": ""0"", 
				""code"": ""ship024"", 
				""description"": ""ship024の説明"", 
				""display_from"": ""2014-11-21 00:00:00"", 
				""get_condition_id"": ""0"", 
				""get_condition_type"": ""2"", 
				""grow_type"": ""30101"", 
				""gvg_skill_id"": ""20203"", 
				""id"": ""2008"", 
				""is_get"": false, 
				""max_lv"": ""20"", 
				""message"": ""設計図を入手する"", 
				""name"": ""チト"", 
				""quest_skill_id"": ""20403"", 
				""rarity"": ""2"", 
				""ship_plan"": [
					{
						""count"": 0, 
						""id"": ""40021"", 
						""name"": ""チト設計図1"", 
						""piece_no"": ""1"", 
						""plan_id"": ""2008"", 
						""updated_at"": ""2014-11-19 18:03:38""
					}, 
					{
						""count"": 0, 
						""id"": ""40022"", 
						""name"": ""チト設計図2"", 
						""piece_no"": ""2"", 
						""plan_id"": ""2008"", 
						""updated_at"": ""2014-11-19 18:03:38""
					}, 
					{
						""count"": 0, 
						""id"": ""40023"", 
						""name"": ""チト設計図3"", 
						""piece_no"": ""3"", 
						""plan_id"": ""2008"", 
						""updated_at"": ""2014-11-19 18:03:38""
					}, 
					{
						""count"": 0, 
						""id"": ""40024"", 
						""name"": ""チト設計図4"", 
						""piece_no"": ""4"", 
						""plan_id"": ""2008"", 
						""updated_at"": ""2014-11-19 18:03:38""
					}, 
					{
						""count"": 0, 
						""id"": ""40025"", 
						""name"": ""チト設計図5"", 
						""piece_no"": ""5"", 
						""plan_id"": ""2008"", 
						""updated_at"": ""2014-11-19 18:03:38""
					}, 
					{
						""count"": 0, 
						""id"": ""40026"", 
						""name"": ""チト設計図6"", 
						""piece_no"": ""6"", 
						""plan_id"": ""2008"", 
						""updated_at"": ""2014-11-19 18:03:38""
					}
				], 
				""updated_at"": ""2014-11-28 20:55:00""
			}, 
			""2009"": {
				""bonus_attack_correction"": ""5"", 
				""bonus_hp_correction"": ""5"", 
				""code"": ""ship029"", 
				""description"": ""ship029の説明"", 
				""display_from"": ""2014-05-16 13:00:00"", 
				""get_condition_id"": ""0"", 
				""get_condition_type"": ""2"", 
				""grow_type"": ""30201"", 
				""gvg_skill_id"": ""40506"", 
				""id"": ""2009"", 
				""is_get"": false, 
				""max_lv"": ""20"", 
				""message"": ""設計図を入手する"", 
				""name"": ""ザムリララム"", 
				""quest_skill_id"": ""0"", 
				""rarity"": ""2"", 
				""ship_plan"": [
					{
						""count"": 0, 
						""id"": ""40051"", 
						""name"": ""ザムリララム設計図1"", 
						""piece_no"": ""1"", 
						""plan_id"": ""2009"", 
						""updated_at"": ""2014-11-19 18:03:38""
					}, 
					{
						""count"": 0, 
						""id"": ""40052"", 
						""name"": ""ザムリララム設計図2"", 
						""piece_no"": ""2"", 
						""plan_id"": ""2009"", 
						""updated_at"": ""2014-11-19 18:03:38""
					}, 
					{
						""count"": 0, 
						""id"": ""40053"", 
						""name"": ""ザムリララム設計図3"", 
						""piece_no"": ""3"", 
						""plan_id"": ""2009"", 
						""updated_at"": ""2014-11-19 18:03:38""
					}, 
					{
						""count"": 0, 
						""id"": ""40054"", 
						""name"": ""ザムリララム設計図4"", 
						""piece_no"": ""4"", 
						""plan_id"": ""2009"", 
						""updated_at"": ""2014-11-19 18:03:38""
					}, 
					{
						""count"": 0, 
						""id"": ""40055"", 
						""name"": ""ザムリララム設計図5"", 
						""piece_no"": ""5"", 
						""plan_id"": ""2009"", 
						""updated_at"": ""2014-11-19 18:03:38""
					}, 
					{
						""count"": 0, 
						""id"": ""40056"", 
						""name"": ""ザムリララム設計図6"", 
						""piece_no"": ""6"", 
						""plan_id"": ""2009"", 
						""updated_at"": ""2014-11-19 18:03:38""
					}
				], 
				""updated_at"": ""2014-11-28 20:55:00""
			}, 
			""2010"": {
				""bonus_attack_correction"": ""5"", 
				""bonus_hp_correction"": ""15"", 
				""code"": ""ship011"", 
				""description"": ""ship011の説明"", 
				""display_from"": ""2014-06-27 17:00:00"", 
				""get_condition_id"": ""0"", 
				""get_condition_type"": ""3"", 
				""grow_type"": ""30201"", 
				""gvg_skill_id"": ""40502"", 
				""id"": ""2010"", 
				""is_get"": false, 
				""max_lv"": ""20"", 
				""message"": ""ミッションをクリアする"", 
				""name"": ""ステルラ"", 
				""quest_skill_id"": ""0"", 
				""rarity"": ""2"", 
				""updated_at"": ""2014-11-28 20:55:00""
			}, 
			""2012"": {
				""bonus_attack_correction"": ""10"", 
				""bonus_hp_correction"": ""10"", 
				""code"": ""ship018"", 
				""description"": ""ship018の説明"", 
				""display_from"": ""2014-06-27 17:00:00"", 
				""get_condition_id"": ""0"", 
				""get_condition_type"": ""3"", 
				""grow_type"": ""30201"", 
				""gvg_skill_id"": ""40602"", 
				""id"": ""2012"", 
				""is_get"": false, 
				""max_lv"": ""20"", 
				""message"": ""ミッションをクリアする"", 
				""name"": ""ベルテクス"", 
				""quest_skill_id"": ""0"", 
				""rarity"": ""2"", 
				""updated_at"": ""2014-11-28 20:55:00""
			}, 
			""2013"": {
				""bonus_attack_correction"": ""0"", 
				""bonus_hp_correction"": ""30"", 
				""code"": ""ship020"", 
				""description"": ""ship020の説明"", 
				""display_from"": ""2014-03-27 17:00:00"", 
				""get_condition_id"": ""0"", 
				""get_condition_type"": ""3"", 
				""grow_type"": ""30101"", 
				""gvg_skill_id"": ""40409"", 
				""id"": ""2013"", 
				""is_get"": false, 
				""max_lv"": ""20"", 
				""message"": ""ミッションをクリアする"", 
				""name"": ""ギガント"", 
				""quest_skill_id"": ""0"", 
				""rarity"": ""2"", 
				""updated_at"": ""2014-11-28 20:55:00""
			}, 
			""2015"": {
				""bonus_attack_correction"": ""20"", 
				""bonus_hp_correction"": ""0"", 
				""code"": ""ship026"", 
				""description"": ""ship026の説明"", 
				""display_from"": ""2014-06-27 17:00:00"", 
				""get_condition_id"": ""0"", 
				""get_condition_type"": ""3"", 
				""grow_type"": ""30201"", 
				""gvg_skill_id"": ""12102"", 
				""id"": ""2015"", 
				""is_get"": false, 
				""max_lv"": ""20"", 
				""message"": ""ミッションをクリアする"", 
				""name"": ""グーンナーガ"", 
				""quest_skill_id"": ""11802"", 
				""rarity"": ""2"", 
				""updated_at"": ""2014-11-28 20:55:00""
			}, 
			""3001"": {
				""bonus_attack_correction"": ""20"", 
				""bonus_hp_correction"": ""20"", 
				""code"": ""ship022"", 
				""description"": ""ship022の説明"", 
				""display_from"": ""2014-02-10 00:00:00"", 
				""get_condition_id"": ""11103"", 
				""get_condition_type"": ""1"", 
				""grow_type"": ""30301"", 
				""gvg_skill_id"": ""40503"", 
				""id"": ""3001"", 
				""is_get"": false, 
				""max_lv"": ""20"", 
				""message"": ""実績解除する"", 
				""name"": ""ペナルダン"", 
				""quest_skill_id"": ""10409"", 
				""rarity"": ""3"", 
				""trophy"": {
					""desc"": ""船【プロテウス】【アルツェバロア】のLvを20にする"", 
					""end_at"": null, 
					""invalid_flag"": ""0"", 
					""name"": ""船開放【ペナルダン】"", 
					""order_id"": ""11103"", 
					""rank"": ""3"", 
					""trophy_id"": ""11103"", 
					""updated_at"": ""2014-11-11 12:55:24""
				}, 
				""updated_at"": ""2014-11-28 20:55:00""
			}, 
			""3002"": {
				""bonus_attack_correction"": ""30"", 
				""bonus_hp_correction"": ""10"", 
				""code"": ""ship016"", 
				""description"": ""ship016の説明"", 
				""display_from"": ""2014-02-10 00:00:00"", 
				""get_condition_id"": ""11104"", 
				""get_condition_type"": ""1"", 
				""grow_type"": ""30301"", 
				""gvg_skill_id"": ""11701"", 
				""id"": ""3002"", 
				""is_get"": false, 
				""max_lv"": ""20"", 
				""message"": ""実績解除する"", 
				""name"": ""エクリプス"", 
				""quest_skill_id"": ""10503"", 
				""rarity"": ""3"", 
				""trophy"": {
					""desc"": ""船【オラージュ】【ガルーダ】【カミリアード】のLvを20にする"", 
					""end_at"": null, 
					""invalid_flag"": ""0"", 
					""name"": ""船開放【エクリプス】"", 
					""order_id"": ""11104"", 
					""rank"": ""3"", 
					""trophy_id"": ""11104"", 
					""updated_at"": ""2014-11-11 12:55:24""
				}, 
				""updated_at"": ""2014-11-28 20:55:00""
			}, 
			""3003"": {
				""bonus_attack_correction"": ""10"", 
				""bonus_hp_correction"": ""30"", 
				""code"": ""ship019"", 
				""description"": ""ship019の説明"", 
				""display_from"": ""2014-02-10 00:00:00"", 
				""get_condition_id"": ""11105"", 
				""get_condition_type"": ""1"", 
				""grow_type"": ""30301"", 
				""gvg_skill_id"": ""40411"", 
				""id"": ""3003"", 
				""is_get"": false, 
				""max_lv"": ""20"", 
				""message"": ""実績解除する"", 
				""name"": ""アグライア"", 
				""quest_skill_id"": ""20101"", 
				""rarity"": ""3"", 
				""trophy"": {
					""desc"": ""船【インペリウム】【ポポ】【クムハール】のLvを20にする"", 
					""end_at"": null, 
					""invalid_flag"": ""0"", 
					""name"": ""船開放【アグライア】"", 
					""order_id"": ""11105"", 
					""rank"": ""3"", 
					""trophy_id"": ""11105"", 
					""updated_at"": ""2014-11-11 12:55:24""
				}, 
				""updated_at"": ""2014-11-28 20:55:00""
			}, 
			""3004"": {
				""bonus_attack_correction"": ""0"", 
				""bonus_hp_correction"": ""20"", 
				""code"": ""ship027"", 
				""description"": ""ship027の説明"", 
				""display_from"": ""2014-05-16 13:00:00"", 
				""get_condition_id"": ""11106"", 
				""get_condition_type"": ""1"", 
				""grow_type"": ""30301"", 
				""gvg_skill_id"": ""20401"", 
				""id"": ""3004"", 
				""is_get"": false, 
				""max_lv"": ""20"", 
				""message"": ""実績解除する"", 
				""name"": ""ザムリア"", 
				""quest_skill_id"": ""20303"", 
				""rarity"": ""3"", 
				""trophy"": {
					""desc"": ""船【ザムリララム】のLvを20にする"", 
					""end_at"": null, 
					""invalid_flag"": ""0"", 
					""name"": ""船開放【ザムリア】"", 
					""order_id"": ""11106"", 
					""rank"": ""3"", 
					""trophy_id"": ""11106"", 
					""updated_at"": ""2014-11-11 12:55:24""
				}, 
				""updated_at"": ""2014-11-28 20:55:00""
			}, 
			""3005"": {
				""bonus_attack_correction"": ""0"", 
				""bonus_hp_correction"": ""20"", 
				""code"": ""ship036"", 
				""description"": """", 
				""display_from"": ""2014-09-26 13:00:00"", 
				""get_condition_id"": ""0"", 
				""get_condition_type"": ""2"", 
				""grow_type"": ""30301"", 
				""gvg_skill_id"": ""10410"", 
				""id"": ""3005"", 
				""is_get"": false, 
				""max_lv"": ""20"", 
				""message"": ""設計図を入手する"", 
				""name"": ""バザルト"", 
				""quest_skill_id"": ""10409"", 
				""rarity"": ""3"", 
				""ship_plan"": [
					{
						""count"": 0, 
						""id"": ""40081"", 
						""name"": ""バザルト設計図1"", 
						""piece_no"": ""1"", 
						""plan_id"": ""3005"", 
						""updated_at"": ""2014-11-19 18:03:38""
					}, 
					{
						""count"": 0, 
						""id"": ""40082"", 
						""name"": ""バザルト設計図2"", 
						""piece_no"": ""2"", 
						""plan_id"": ""3005"", 
						""updated_at"": ""2014-11-19 18:03:38""
					}, 
					{
						""count"": 0, 
						""id"": ""40083"", 
						""name"": ""バザルト設計図3"", 
						""piece_no"": ""3"", 
						""plan_id"": ""3005"", 
						""updated_at"": ""2014-11-19 18:03:38""
					}, 
					{
						""count"": 0, 
						""id"": ""40084"", 
						""name"": ""バザルト設計図4"", 
						""piece_no"": ""4"", 
						""plan_id"": ""3005"", 
						""updated_at"": ""2014-11-19 18:03:38""
					}, 
					{
						""count"": 0, 
						""id"": ""40085"", 
						""name"": ""バザルト設計図5"", 
						""piece_no"": ""5"", 
						""plan_id"": ""3005"", 
						""updated_at"": ""2014-11-19 18:03:38""
					}, 
					{
						""count"": 0, 
						""id"": ""40086"", 
						""name"": ""バザルト設計図6"", 
						""piece_no"": ""6"", 
						""plan_id"": ""3005"", 
						""updated_at"": ""2014-11-19 18:03:38""
					}
				], 
				""updated_at"": ""2014-11-28 20:55:00""
			}
		}, 
		""next_scene"": ""DockScene"", 
		""parts"": {
			""top"": [
				""211006""
			]
		}, 
		""parts_info"": {
			""211006"": {
				""code"": ""ship000_TOPP00"", 
				""condition"": null, 
				""count"": ""0"", 
				""gvg_skill"": null, 
				""m_parts_id"": ""211006"", 
				""name"": ""イスパリオ軽ブリッジ"", 
				""private_ship_id"": null, 
				""quest_skill"": {
					""action_type"": ""11"", 
					""condition_id"": ""1"", 
					""condition_value"": ""0"", 
					""description"": ""ボスパートで赤属性からのダメージを微軽減"", 
					""fire_rate"": ""100"", 
					""fire_rate_2"": ""0"", 
					""name"": ""ボスパートで赤属性からのダメージを微軽減"", 
					""skill_category_id"": ""101"", 
					""skill_id"": ""20101"", 
					""skill_rate"": ""3"", 
					""skill_rate_2"": ""1"", 
					""skill_rate_3"": ""0"", 
					""skill_rate_4"": ""0"", 
					""updated_at"": ""2013-12-13 19:52:30""
				}, 
				""rarity"": ""1"", 
				""rest"": ""1""
			}
		}, 
		""set_ship"": ""ship000"", 
		""tutorial_type"": ""1""
	}
	";

	// =======================================================
	public DockJson dockJson;
}

/// <summary>
/// ゲーム内共通情報
/// </summary>
public class GameWork : BaseSingleton<GameWork>
{
	// 簡易WebViewが表示された状態でのフラグ
	public bool simple_webview_visivility = true;
	// 簡易WebViewのURL
	public string simple_webview_url;
	// グーグルアカウント
	public string google_account_hash;
	// 各要素のデータ受け渡しワーク
	public QuestBattleWork quest_battle_work;
	/// <summary>
	/// Created in Awake; it carries only a tutorial mode, unlike quest_battle_work which holds the
	/// full quest setup.
	/// </summary>
	public GuildBattleWork guild_battle_work;
	/// <summary>
	/// Created in Awake; holds which my-page tutorial step, if any, is active.
	/// </summary>
	public MyPageWork      mypage_work;
	/// <summary>
	/// Created in Awake, where its dockJson is built from DockWork.jsonString immediately after
	/// construction.
	/// </summary>
	public DockWork        dock_work;
	/// <summary>
	/// Created in Awake, with charJson built from CharWork.jsonString in the same
	/// construct-then-assign order as dock_work.
	/// </summary>
	public CharWork         char_work;
	// デバイスの固有ID
	public string uuid;
	// WebView用デバイスの固有ID
	public string uuid_hash;
	// WebView用User Agent
	public string userAgent;
	// バージョン情報、比較用、起動時にローカルから取得
	public string data_version  = "99999999" ;
	// バージョン情報、比較用、アップデートが完了したら最新のものに変更
	public string latest_data_version = "99999999";
	//Scene後に移動するシーン準備用
	public string next_next_scene;
    //マイページやギルドなど、途中で自分をデータ取得するもの用
    public string show_ship_user_id;

    /// <summary>
    /// Not assigned anywhere here, so it starts false until other code sets it.
    /// </summary>
    public bool isShowShopModel;

    // 自分の船の情報
    public BattleShipInfo my_ship_info;
	// 相手の船の情報
	public BattleShipInfo rival_ship_info;

	/// <summary>
	/// Initialised at declaration, so it is an empty list rather than null even before Awake runs.
	/// </summary>
	public List<string>  tips_list = new List<string>();//tips表示用情報

    /// <summary>
    /// Stored as a decimal string of bytes: 1200000000 is 1.2 × 10^9 bytes, which is below
    /// int.MaxValue (2147483647), so it parses into an int as well as a long. Because it is a
    /// string, any size comparison has to parse it first.
    /// </summary>
    public string limit_size = "1200000000";//1.2GByte

	/// <summary>
	/// Static, so it can be read without the singleton instance; each read goes back to
	/// EnvironmentConfig.MyPageURL instead of keeping a copy.
	/// </summary>
	public static string my_page{
		// Awake reads this once to seed simple_webview_url; later changes to the config are not
		// copied into that field.
		get{ return EnvironmentConfig.MyPageURL; }
	}

	/// <summary>
	/// Plain getter for next_next_scene, which is also public; it returns whatever was last stored
	/// there, or null if nothing was.
	/// </summary>
	public string GetNextNextScene(){
		return next_next_scene;
	}

	/// <summary>
	/// Unity calls Awake when the component is initialised. Every per-screen work object and both
	/// ship-info components are created here, so code that reads these fields before Awake has run
	/// gets null.
	/// </summary>
	protected override void Awake()
	{
		// Runs the BaseSingleton setup before this class fills in its own fields.
		base.Awake();

		// Overwrites any value the field got from the Inspector with the configured my-page URL,
		// so the simple WebView always starts from that page after Awake.
		simple_webview_url = my_page;

		// AddComponent attaches a new BattleShipInfo to this same GameObject. The two calls make
		// two separate components, one for the player's ship and one for the opponent's, and both
		// live as long as this GameObject.
		my_ship_info = gameObject.AddComponent<BattleShipInfo>();
		// Separate from my_ship_info even though both sit on the same GameObject;
		// GetComponent<BattleShipInfo> on it would return only one of them, so these fields are
		// the way to tell them apart.
		rival_ship_info = gameObject.AddComponent<BattleShipInfo>();

		// The new QuestBattleWork starts with empty enemy and phase lists, five null party slots
		// and NORMAL tutorial mode, all from its own field initialisers.
		quest_battle_work = new QuestBattleWork();
		guild_battle_work = new GuildBattleWork();
		mypage_work       = new MyPageWork();
		// dock_work has to exist before the next line assigns its dockJson.
		dock_work         = new DockWork();
		// Hands the raw static JSON string to the DockJson constructor once per Awake; every
		// GameWork instance gets its own DockJson from the same literal.
		dock_work.dockJson = new DockJson (DockWork.jsonString);
		char_work = new CharWork();
		// Same pattern as dock_work: the CharJson is built from the static string on CharWork.
		char_work.charJson = new CharJson(CharWork.jsonString);
	}

	//参戦してる敵船情報の削除
	public void ClearQuestEnemyShipList()
	{
		// Each entry is a BattleShipInfo component. If this runs before Awake has created
		// quest_battle_work, the access throws a NullReferenceException.
		foreach(var a in quest_battle_work.enemy_ship_list)
		{
			// Destroy on a component removes only that component, not its GameObject, and Unity
			// performs it at the end of the current frame, so the objects still exist for the rest
			// of this frame.
			GameObject.Destroy(a);
		}

		//綺麗にしておく
		quest_battle_work.enemy_ship_list.Clear();
	}

	//クエストで使用した船情報を掃除する
	public void ClearQuestBattlePartyData() {
		// The array is created with five slots in QuestBattleWork and is only emptied here, never
		// replaced, so length is 5 unless other code swaps in a different array.
		int length = quest_battle_work.battle_party_data.Length;

		// Nulls slots 0 to 4 one by one and keeps the same array object, so any code holding a
		// reference to the array sees the cleared slots.
		for(int index = 0; index < length; ++index) {
			// Drops the reference only; the BattlePartyData objects themselves are not otherwise
			// released here.
			quest_battle_work.battle_party_data[index] = null;
		}
	}

	/// <summary>
	/// Static, so it runs without a GameWork instance. It removes the db_version key, the database
	/// file and the MasterDataUpdateAt key, in that order.
	/// </summary>
	public static void RemoveLocalDB () {
		//db_versionがゲーム起動ごとにDBの最新版をDLしているかを判定するので削除必須
		PlayerPrefs.DeleteKey("db_version");

		//DB本体
		string file_path = Application.persistentDataPath + "/"+ AssetBundleDef.DB_FIlE_NAME;
		// The path is Application.persistentDataPath + "/" + AssetBundleDef.DB_FIlE_NAME. The file
		// is deleted only when it is present, while both PlayerPrefs keys are removed either way.
		if (System.IO.File.Exists(file_path)){
			System.IO.File.Delete(file_path);
		}

		// サーバーのマスタデータ更新時間(次回更新の判定に使用)
		PlayerPrefs.DeleteKey("MasterDataUpdateAt");
	}

	/**キャッシュ、DBクリア*/
	public static void CacheClear(){
		//DB関係
		RemoveLocalDB ();
		//Bundle関係
		BundleResources.ClearAssetBundlecache ();
		//アプリ内Chache関係
		Caching.CleanCache ();
		//テクスチャ周り
		CacheTextureManager.CacheClearAll ();
	}
}

/// <summary>
/// ギルドバトル画面用情報
/// </summary>
public class GuildBattleWork
{
	// チュートリアルパターン
	public enum TUTORIAL_TYPE
	{
		/// <summary>
		/// NORMAL is 0, the value an unassigned tutorial_type holds.
		/// </summary>
		NORMAL,
		TUTORIAL,
	}

	/// <summary>
	/// The only field of this class. It is not set in GameWork.Awake, so it stays NORMAL until
	/// other code assigns it.
	/// </summary>
	public TUTORIAL_TYPE tutorial_type;
}

/// <summary>
/// マイページ画面用情報
/// </summary>
public class MyPageWork
{
	// チュートリアルパターン
	public enum TUTORIAL_TYPE
	{
		/// <summary>
		/// Values follow declaration order: NORMAL 0, INTRODUCTION 1, TUTORIAL_MYPAGE1 to
		/// TUTORIAL_MYPAGE5 are 2 to 6, TRIAL 7. Code that casts to or from int, or compares with
		/// &lt; or &gt;, depends on this order.
		/// </summary>
		NORMAL,
		INTRODUCTION,
		TUTORIAL_MYPAGE1,
		TUTORIAL_MYPAGE2,
		TUTORIAL_MYPAGE3,
		TUTORIAL_MYPAGE4,
		TUTORIAL_MYPAGE5,
		TRIAL,
	}

	/// <summary>
	/// Starts as NORMAL because enum fields default to 0.
	/// </summary>
	public TUTORIAL_TYPE tutorial_type;
}

/// <summary>
/// クエスト画面用情報
/// </summary>
public class QuestBattleWork
{
	// チュートリアルパターン
	public enum TUTORIAL_TYPE
	{
		/// <summary>
		/// NORMAL is 0, SCENE_1 is 1 and SCENE_2 is 2.
		/// </summary>
		NORMAL,
		SCENE_1,
		SCENE_2,
	}

	/// <summary>
	/// Holds NORMAL when GameWork.Awake builds a new QuestBattleWork, until other code picks a
	/// tutorial scene.
	/// </summary>
	public TUTORIAL_TYPE							tutorial_type;

	// クエスト受付で決まった値
	// 選択パーティID
	public string							party_id;
	// ステージID
	public string							stage_id;
	// エリアID
	public string							area_id;
	// ユーザーボスID
	public string							user_boss_id;
	// クエスト名
	public string							quest_name;
	// ステージ名
	public string							stage_name;

	// 敵船情報
	public List<BattleShipInfo>				enemy_ship_list = new List<BattleShipInfo>();
	// 出現情報
	public List<BattlePhase>				battle_phase_list = new List<BattlePhase>();

	// プレイヤー関係 
	// パーティユーザー情報配列
	public BattlePartyData[]                      battle_party_data = new BattlePartyData[5];

	// パーティ情報
	public PlayerShipInfo                         player_ship_info = new PlayerShipInfo();

	// 使用して船情報
	public List<PartsSkillInfo>                   parts_skill_info_list = new List<PartsSkillInfo>();

	// その他
	// 時間弾発射時間
	public int                       				attack_timer;

    // クリスタル数
    public int                                      crystal_num = 0;    //!< 選択したボスに対する、クリスタルのレート数

	// エリア情報
	public AreaInfo                                 area_info = new AreaInfo();

	// ステージ情報
	public StageInfo                                stage_info = new StageInfo();
}
