/**
 * @file   DebugConfig.cs
 * @brief  システム、ベースワーク、共通シーンの設定
 * @version 1.0
 */

using System;
using UnityEngine;
using System.Xml;

/**
 * デバッグ設定を記述したファイルを読み書きする
 * 読み込んだ場合はそのデータで設定を更新する
 * @version 1.0
 */
class DebugConfig : ConfigXmlNode
{
    /** 設定ファイルパス */
    private const string config_path = "DebugConfig.xml";
    /** デフォルトのサーバーアドレス */
    private const string DEFAULT_SERVER_ADDR = "127.0.0.1";
    /** デフォルトのサーバーポート番号 */
    private const int DEFAULT_SERVER_PORT = 8888;

    /** システム設定を有効にするかどうか */
    public static bool is_active_system_setting = false;
    /** ロビー設定を有効にするかどうか */
    public static bool is_active_lobby_setting = false;

    /** UUID */
    public static string uuid = "testuser0003";
    /** CommunicationSceneの次のシーン名 */
    public static string next_next_scene = "QuestBattle";
    /** ローカルダミーサーバーを使用するか */
    public static bool is_use_local_server = false;
    /** ロビーサーバーアドレス */
    public static string lobby_server_addr = DEFAULT_SERVER_ADDR;
    /** ロビーサーバーサーバーポート */
    public static int lobby_server_port = DEFAULT_SERVER_PORT;

    /**
     * 初期化
     */
    public void Init()
    {
    }

    

    /**
     * 設定を書き込む
     */
    void Write()
    {
        // Builds a new document on every call with one "root" element. Each Write*Setting helper
        // below appends one section under that root, in the same order that Read handles them. The
        // saved file therefore reflects the current static fields and GameWork values at the
        // moment of the call.
        XmlDocument doc = new XmlDocument();
        XmlElement root = doc.CreateElement("root");
        doc.AppendChild(root);

        //-----------------------------------------------------
        //　システム設定
        //-----------------------------------------------------
        WriteSystemSetting( doc , root );

        //-----------------------------------------------------
        //　ロビー設定
        //-----------------------------------------------------
        WriteLobbySetting( doc , root );

        //-----------------------------------------------------
        //  バトル設定
        //-----------------------------------------------------
        WriteBattleSetting( doc , root );

        //-----------------------------------------------------
        //  ギルド対戦設定
        //-----------------------------------------------------
        WriteGuildBattleSetting( doc , root );

        //-----------------------------------------------------
        //  アセットバンドル設定
        //-----------------------------------------------------
        WriteAssetBundleSetting( doc , root );

        //-----------------------------------------------------
        //  通信設定
        //-----------------------------------------------------
        WriteCommunicationSetting( doc , root );

        //-----------------------------------------------------
        //  ドック設定
        //-----------------------------------------------------
        WriteDockSetting( doc , root );

        // Saves to the relative path "DebugConfig.xml", replacing any file already there. The path
        // is resolved against the process working directory, which is the same location Read loads
        // from.
        doc.Save(config_path);
    }


    /**
     * 設定を読みこむ
     */
    void Read()
    {
        // Loads the file that Write produces and passes its document element to one reader per
        // section. Each reader looks up only its own child element and returns quietly when that
        // element is absent, so a file holding only some sections changes only those settings.
        XmlDocument doc = new XmlDocument();
        // With no resolver set, Load does not fetch external resources such as referenced DTDs or
        // entities. Parsing therefore depends only on the file's own content.
        doc.XmlResolver = null;
        doc.Load(config_path);
        XmlElement root = doc.DocumentElement;
        // Guards against a document that has no root element. In that case no section reader runs
        // and every setting keeps its current value.
        if (root == null) { return; }

        //-----------------------------------------------------
        //　システム設定
        //-----------------------------------------------------
        ReadSystemSetting( root );

        //-----------------------------------------------------
        //　ロビー設定
        //-----------------------------------------------------
        ReadLobbySetting( root );

        //-----------------------------------------------------
        //　バトル設定
        //-----------------------------------------------------
        ReadBattleSetting( root );

        //-----------------------------------------------------
        //　ギルド対戦設定
        //-----------------------------------------------------
        ReadGuildBattleSetting( root );

        //-----------------------------------------------------
        //　アセットバンドル設定
        //-----------------------------------------------------
        ReadAssetBundleSetting( root );

        //-----------------------------------------------------
        //　通信設定
        //-----------------------------------------------------
        ReadCommunicationSetting( root );

        //-----------------------------------------------------
        //　ドック設定
        //-----------------------------------------------------
        ReadDockSetting( root );
    }

    /**
     * システム設定XMLデータ作成
     */
    void WriteSystemSetting( XmlDocument doc , XmlNode parent_node )
    {
        // The section is a "system_setting" element holding the active flag and the two values it
        // gates. The last argument of each Add call is a description string passed along with the
        // value.
        XmlNode node = AddNode( doc , parent_node , "system_setting" );

        AddBoolNode( doc, node, "active", is_active_system_setting, "システム設定を有効にするかどうか");
        AddStringNode(doc, node, "uuid", uuid, "通信に使用するユーザーUUID");
        AddStringNode( doc, node, "next_next_scene", next_next_scene, "CommunicationSceneの次のシーン名");
    }

    /**
     * システム設定XMLデータ読み込み
     */
    void ReadSystemSetting( XmlNode parent_node )
    {
        // A missing section leaves even the active flag untouched. A present section without
        // "active" reads as false, which switches the section off.
        XmlNode node = parent_node.SelectSingleNode("system_setting");
        if ( node == null) { return; }
        is_active_system_setting = GetBoolNode( node, "active", false);
        // When the section is off, uuid and next_next_scene are not read and keep their existing
        // values; on first load these are the field initialisers.
        if (!is_active_system_setting ) { return; }

        // The current values are passed as fallbacks, so a missing uuid or next_next_scene element
        // leaves that field as it was instead of replacing it.
        uuid = GetStringNode(node, "uuid", uuid);
        next_next_scene = GetStringNode(node, "next_next_scene", next_next_scene);
    }


    /**
     * ロビー設定XMLデータ作成
     */
    void WriteLobbySetting( XmlDocument doc , XmlNode parent_node )
    {
        XmlNode node = AddNode( doc , parent_node , "lobby_setting" );

        AddBoolNode( doc, node, "active", is_active_lobby_setting, "ロビー設定を有効にするかどうか");
        AddBoolNode( doc, node, "is_use_local_server", is_use_local_server, "ローカルダミーサーバーを使うかどうか" );
        // The candidate addresses and ports are added only as comment nodes. They show up in the
        // file as alternatives to copy by hand into lobby_server_addr or lobby_server_port, and
        // ReadLobbySetting never reads them back.
        AddCommentNode( doc, node, "ロビーサーバーアドレス候補" );
        AddCommentNode( doc, node, DEFAULT_SERVER_ADDR );
        AddCommentNode( doc, node, "203.0.113.83" );
        AddCommentNode( doc, node, "dev.lobby.example" );
        AddStringNode( doc, node, "lobby_server_addr", lobby_server_addr, "ロビーサーバーアドレス");
        AddCommentNode( doc, node, "ロビーサーバーポート候補" );
        AddCommentNode( doc, node, DEFAULT_SERVER_PORT.ToString() );
        AddCommentNode( doc, node, "18082" );
        AddIntNode( doc, node, "lobby_server_port", lobby_server_port, "ロビーサーバーポート番号");
    }

    /**
     * ロビー設定XMLデータ読み込み
     */
    void ReadLobbySetting( XmlNode parent_node )
    {
        XmlNode node = parent_node.SelectSingleNode("lobby_setting");
        if ( node == null) { return; }
        is_active_lobby_setting = GetBoolNode( node, "active", false);
        // Switching the lobby section off also skips is_use_local_server, so the local-server
        // choice from the file applies only when "active" is true.
        if (!is_active_lobby_setting ) { return; }

        is_use_local_server = GetBoolNode( node , "is_use_local_server" , false );
        // Unlike the system section, missing values here fall back to fixed defaults rather than
        // to the current ones. For example, an active section with no lobby_server_port element
        // sets the port to 8888, even if code had changed it, and is_use_local_server falls back
        // to false.
        lobby_server_addr = GetStringNode( node , "lobby_server_addr" , DEFAULT_SERVER_ADDR );
        lobby_server_port = GetIntNode( node , "lobby_server_port" , DEFAULT_SERVER_PORT );
    }

    /**
     * アセットバンドル設定XMLデータ作成
     */
    private void WriteAssetBundleSetting( XmlDocument doc , XmlNode parent_node )
    {
        XmlNode node = AddNode( doc , parent_node , "asset_bundle_setting" );

        // is_use_local_path has no initialiser, so before any read it is written as false.
        AddBoolNode( doc, node, "active", AssetBundleSetting.is_active_asset_bundle_setting, "アセットバンドル設定を有効にするかどうか");
        AddBoolNode( doc , node , "is_use_local_path" , AssetBundleSetting.is_use_local_path , "ローカルのアセットパスを使用する" );
    }

    /**
     * 通信設定XMLデータ作成
     */
    void WriteCommunicationSetting( XmlDocument doc , XmlNode parent_node )
    {
        XmlNode node = AddNode( doc , parent_node , "communication_setting" );

        // Only quest_tutorial_type of the three tutorial fields is written.
        // ReadCommunicationSetting also reads gvg_tutorial_type and dock_tutorial_type, so those
        // two exist in the file only if someone adds them by hand.
        AddBoolNode( doc, node, "active", CommunicationSetting.is_active_setting, "通信画面設定を有効にするかどうか");
        AddStringNode( doc, node, "quest_party_id", CommunicationSetting.quest_party_id, "quest_party_id");
        AddStringNode( doc, node, "quest_stage_id", CommunicationSetting.quest_stage_id, "quest_stage_id");
        AddStringNode( doc, node, "quest_area_id", CommunicationSetting.quest_area_id, "quest_area_id");
        AddIntNode( doc, node, "quest_tutorial_type", CommunicationSetting.quest_tutorial_type, "チュートリアルタイプ 0-2");
    }

    /**
     * ドック設定XMLデータ作成
     */
    void WriteDockSetting( XmlDocument doc , XmlNode parent_node )
    {
        XmlNode node = AddNode( doc , parent_node , "dock_setting" );

        AddBoolNode( doc, node, "active", DockSetting.is_active_dock_setting, "ドック設定を有効にするかどうか");

        // The dock tutorial mode is stored on GameWork.Instance rather than in DockSetting. It is
        // written as its enum's integer value, and ReadDockSetting casts it back.
        GameWork work = GameWork.Instance;
        AddIntNode( doc , node , "tutorial_type" , (int)work.dock_work.tutorial_type , "チュートリアルモード" );
    }

    /**
     * GvGシーン設定XMLデータ作成
     */
    void WriteGuildBattleSetting( XmlDocument doc , XmlNode parent_node )
    {
        // The guild battle values go under "gvg_setting", the element name that
        // ReadGuildBattleSetting looks up.
        XmlNode node = AddNode( doc , parent_node , "gvg_setting" );

        AddBoolNode( doc, node, "active", GuildBattleSetting.is_active_gvg_setting, "GvGシーン設定を有効にするかどうか");
        AddBoolNode( doc , node , "is_valid_network" , GuildBattleSetting.is_valid_network , "ネットワークに接続するかどうか" );
        AddIntNode( doc , node , "guild_ship_now_hp" , GuildBattleSetting.guild_ship_now_hp , "船の現在HP" );
        AddIntNode( doc , node , "guild_ship_max_hp" , GuildBattleSetting.guild_ship_max_hp , "船の最大HP" );
        AddIntNode( doc , node , "guild_capital_now_hp" , GuildBattleSetting.guild_capital_now_hp , "拠点の現在HP" );
        AddIntNode( doc , node , "guild_capital_max_hp" , GuildBattleSetting.guild_capital_max_hp , "拠点の最大HP" );
        AddIntNode( doc , node , "damage_normal_attack" , GuildBattleSetting.damage_normal_attack , "単体攻撃ダメージ" );
        AddIntNode( doc , node , "damage_all_attack" , GuildBattleSetting.damage_all_attack , "全体攻撃ダメージ" );
        AddIntNode( doc , node , "recover_hp" , GuildBattleSetting.recover_hp , "HP回復量" );
        AddBoolNode( doc , node , "is_disp_skill_test_button" , GuildBattleSetting.is_disp_skill_test_button , "スキルテストボタンの表示" );
        AddIntNode( doc , node , "skill_test_no" , GuildBattleSetting.skill_test_no , "デバッグ再生するスキル番号" );
        AddBoolNode( doc , node , "is_disp_self_chat" , GuildBattleSetting.is_disp_self_chat , "自分の発言をログに出す" );
        AddBoolNode( doc , node , "is_capture_screen" , GuildBattleSetting.is_capture_screen , "画面のキャプチャーをする" );

        GameWork work = GameWork.Instance;
        // The guild tutorial mode is written as an integer from the live GameWork state. On read
        // it falls back to 0, not to this value, when the element is missing.
        AddIntNode( doc , node , "tutorial_type" , (int)work.guild_battle_work.tutorial_type , "チュートリアルモード" );
    }

    /**
     * バトルシーン設定XMLデータ作成
     */
    void WriteBattleSetting( XmlDocument doc , XmlNode parent_node )
    {
        // The battle section holds the scalar flags, the tutorial mode, a party_data block with
        // one child per party slot, and a parts_skill block.
        XmlNode node = AddNode( doc , parent_node , "battle_setting" );

        AddBoolNode( doc, node, "active", QuestBattleSetting.is_active_battle_setting, "戦闘シーン設定を有効にするかどうか");
        AddBoolNode( doc , node , "is_combine_texture_material" , QuestBattleSetting.is_combine_texture_material , "テクスチャーとマテリアルを統合するか" );
        AddBoolNode( doc , node , "is_disp_combine_texture" , QuestBattleSetting.is_disp_combine_texture , "結合したテクスチャーを表示するか" );
        AddBoolNode( doc , node , "is_stage_proceed" , QuestBattleSetting.is_stage_proceed , "ステージを進めるか" );
        AddBoolNode( doc , node , "is_boss_loop" , QuestBattleSetting.is_boss_loop , "ボス戦だけをループ" );
        AddIntNode( doc , node , "my_ship_max_hp" , QuestBattleSetting.my_ship_max_hp , "自分の船のHP" );
        AddIntNode( doc , node , "boss_max_hp" , QuestBattleSetting.boss_max_hp , "デバッグ用ボスHP" );
        AddIntNode( doc , node , "enemy_max_hp" , QuestBattleSetting.enemy_max_hp , "デバッグ用雑魚HP" );
        AddFloatNode( doc , node , "player_attack_time" , QuestBattleSetting.player_attack_time , "プレイヤー攻撃時間" );
        AddStringNode( doc , node , "sky_path" , QuestBattleSetting.sky_path , "空のリソースパス" );
        AddBoolNode( doc , node , "is_quest_loop" , QuestBattleSetting.is_quest_loop , "クエストシーンをループ" );
        AddBoolNode( doc , node , "is_create_dummy_battle_info" , QuestBattleSetting.is_create_dummy_battle_info , "デバッグ用にダミーのバトル情報を作成するか" );
        AddBoolNode( doc , node , "is_appear_effect_cut" , QuestBattleSetting.is_appear_effect_cut , "自艦の登場演出をカットする" );
        AddIntNode( doc , node , "init_fever_point" , QuestBattleSetting.init_fever_point , "初期フィーバーポイント" );
        AddIntNode( doc , node , "init_skill_point" , QuestBattleSetting.init_skill_point , "初期スキルポイント" );
        AddBoolNode( doc , node , "reset_skill_point" , QuestBattleSetting.reset_skill_point , "スキルを使用した際にポイントをリセットする" );
        AddBoolNode( doc , node , "is_capture_screen" , QuestBattleSetting.is_capture_screen , "画面のキャプチャーをする" );

        GameWork work = GameWork.Instance;
        AddIntNode( doc , node , "tutorial_type" , (int)work.quest_battle_work.tutorial_type , "チュートリアルモード" );

        XmlNode child = AddNode( doc , node , "party_data" );
        // Writes one member_data_NN child for each element of battle_party_data, with the index
        // padded to two digits, so slot 3 becomes "member_data_03". The reader always looks up
        // exactly five such children.
        for ( int i = 0; i < work.quest_battle_work.battle_party_data.Length; ++i )
        {
            BattlePartyData party_data = work.quest_battle_work.battle_party_data[i];
            XmlNode member = AddNode( doc, child, "member_data_" + i.ToString("d2"));
            // An empty slot is replaced by a local placeholder only for output. The placeholder is
            // never stored in battle_party_data, so that array slot stays null.
            if ( party_data == null )
            {
                party_data = new BattlePartyData();

                // These placeholder numbers match the fallbacks ReadBattleSetting uses for a
                // missing chara_id, skill_id, total_attack, total_hp and skill_point. An empty
                // slot that is written and then read back therefore gets the same values.
                party_data.CharaId = 11001;
                party_data.SkillId = 100101;
                party_data.TotalAttack = 10;
                party_data.TotalHP = 2000;
                party_data.SkillPoint = 100;
            }

            AddIntNode( doc, member, "chara_id", party_data.CharaId , "chara_id ex:11001" );
            AddIntNode( doc, member, "skill_id", party_data.SkillId , "skill_id ex:100101" );
            AddIntNode( doc, member, "element", party_data.Element , "element(1-3)" );
            AddIntNode( doc, member, "total_attack", (int)party_data.TotalAttack, "total_attack" );
            AddIntNode( doc, member, "total_hp", (int)party_data.TotalHP, "total_hp" );
            AddIntNode( doc, member, "skill_point", party_data.SkillPoint, "skill_point" );

            BattlePartyData.QuestSkillData skill_data = party_data.quest_skill_data;
            // When a real slot has no skill data, an empty QuestSkillData is created and attached
            // to that slot, so Write also changes the live party data. For a placeholder slot, the
            // attached object is discarded along with it.
            if ( skill_data == null )
            {
                skill_data = new BattlePartyData.QuestSkillData();
                party_data.quest_skill_data = skill_data;
            }

            AddStringNode( doc , member , "skill_name" , skill_data.skill_name , "スキル名" );
            AddStringNode( doc , member , "description" , skill_data.description , "つらつらとスキル説明を。。。" );
            AddIntNode( doc , member , "skill_category_id" , (int)skill_data.skill_category_id , "skill_category_id" );
            AddIntNode( doc , member , "value_1" , skill_data.value_1 , "効果量1" );
            AddIntNode( doc , member , "value_2" , skill_data.value_2 , "効果量2" );
            AddIntNode( doc , member , "value_3" , skill_data.value_3 , "効果量3" );
            AddIntNode( doc , member , "value_4" , skill_data.value_4 , "効果量4" );
            // This second "element" child of the same member holds the skill's element. It comes
            // after the member's own element written above, which is why the reader selects the
            // second match by index.
            AddIntNode( doc , member , "element" , skill_data.element  , "属性" );
            AddIntNode( doc , member , "target_type" , (int)skill_data.target_type , "対象１" );
            AddIntNode( doc , member , "target_num" , skill_data.target_num , "対象数１" );
            AddIntNode( doc , member , "target_type_2" , (int)skill_data.target_type_2 , "対象２" );
            AddIntNode( doc , member , "target_num_2" , skill_data.target_num_2 , "対象数２" );
            AddIntNode( doc , member , "condition_id" , skill_data.condition_id  , "条件ID" );
            AddIntNode( doc , member , "condition_value" , skill_data.condition_value , "条件値" );
            AddStringNode( doc , member , "effect_id" , skill_data.effect_id  , "エフェクト名" );
        }

        // The parts skill entries sit under their own "parts_skill" child of the battle section,
        // and ReadBattleSetting looks that child up by this name.
        XmlNode skill_data_parent = AddNode( doc, node, "parts_skill" );
        WritePartsSkillInfo( doc , skill_data_parent );
    }

    /**
     * パーツスキル設定作成
     */
    void WritePartsSkillInfo( XmlDocument doc , XmlNode parent_node )
    {
        GameWork work = GameWork.Instance;

        int count = work.quest_battle_work.parts_skill_info_list.Count;
        // When the live list is empty, three default-constructed entries are written
        // (parts_skill_00 through parts_skill_02) so the file contains a template to edit.
        // Otherwise one entry is written per list item.
        if ( count == 0 ) { count = 3; }

        for ( int i = 0; i < count; ++i )
        {
            XmlNode member = AddNode( doc , parent_node , "parts_skill_" + i.ToString("d2") );

            PartsSkillInfo info;

            // An index past the list end only happens in the empty-list case, when count was
            // raised to 3.
            if ( i < work.quest_battle_work.parts_skill_info_list.Count )
            {
                info = work.quest_battle_work.parts_skill_info_list[i];
            }
            else
            {
                info= new PartsSkillInfo();
            }
            
            AddIntNode( doc, member, "skill_category_id", info.skill_category_id , "スキルカテゴリー" );
            // The field fire_rate is stored under the key "fire_rate_1", and ReadPartsSkillInfo
            // reads that key back into fire_rate.
            AddIntNode( doc, member, "fire_rate_1", info.fire_rate, "発動率" );
            AddIntNode( doc, member, "fire_rate_2", info.fire_rate_2 , "発動率" );
            AddIntNode( doc, member, "skill_rate_1", info.skill_rate_1 , "効果量1");
            AddIntNode( doc, member, "skill_rate_2", info.skill_rate_2 , "効果量2");
            AddIntNode( doc, member, "skill_rate_3", info.skill_rate_3 , "効果量3");
            AddIntNode( doc, member, "skill_rate_4", info.skill_rate_4 , "効果量4");
            AddIntNode( doc, member, "condition_id", info.condition_id , "条件ID");
            AddIntNode( doc, member, "condition_value", info.condition_value , "条件値");
        }
    }
    /**
     * 船モデルプレハブ名読み込み処理
     * @param parent_node 戦闘全体の親
     * @param bsi 船情報
     */
    private void ReadShipPrefabName(XmlNode parent_node, BattleShipInfo bsi)
    {
        // Every part's fallback prefab name is built from this base path plus a location suffix
        // and a two-digit index.
        string default_ship_path = "Ships/ship000/ship000";

        //-----------------------------------------------------
        //　船モデル
        //-----------------------------------------------------
        bsi.ClearPrefabPartsName();
        // Clears the previous names first, then stores the body at index 0. If "prf_ship_name" is
        // missing, the body gets the base path itself.
        bsi.SetPrefabPartsName(ShipPartsLocation.BODY, 0, GetStringNode(parent_node, "prf_ship_name", default_ship_path));

        // Each location loops over its own row of PrfName, so the array length decides how many
        // parts are read, not the file. For i = 1 the head key is "prf_name_head_01" and its
        // fallback is "Ships/ship000/ship000_HEADP01".
        for (int i = 0; i < bsi.PrfName[(int)ShipPartsLocation.HEAD].Length; ++i)
        {
            bsi.SetPrefabPartsName(ShipPartsLocation.HEAD, i, GetStringNode(parent_node, "prf_name_head_" + i.ToString("d2"), default_ship_path + "_HEADP"+i.ToString("d2")));
        }
        for (int i = 0; i < bsi.PrfName[(int)ShipPartsLocation.TOP].Length; ++i)
        {
            bsi.SetPrefabPartsName(ShipPartsLocation.TOP, i, GetStringNode(parent_node, "prf_name_top_" + i.ToString("d2"), default_ship_path + "_TOPP"+i.ToString("d2")));
        }
        for (int i = 0; i < bsi.PrfName[(int)ShipPartsLocation.BOT].Length; ++i)
        {
            bsi.SetPrefabPartsName(ShipPartsLocation.BOT, i, GetStringNode(parent_node, "prf_name_bot_" + i.ToString("d2"), default_ship_path + "_BOTP"+i.ToString("d2")));
        }
        for (int i = 0; i < bsi.PrfName[(int)ShipPartsLocation.TAIL].Length; ++i)
        {
            bsi.SetPrefabPartsName(ShipPartsLocation.TAIL, i, GetStringNode(parent_node, "prf_name_tail_" + i.ToString("d2"), default_ship_path + "_TAILP"+i.ToString("d2")));
        }
        for (int i = 0; i < bsi.PrfName[(int)ShipPartsLocation.SIDE_L].Length; ++i)
        {
            // The SIDE_L names use the key prefix "prf_name_side_" and the fallback suffix
            // "_SIDEP". SIDE_L is the only side location filled by this loop.
            bsi.SetPrefabPartsName(ShipPartsLocation.SIDE_L, i, GetStringNode(parent_node, "prf_name_side_" + i.ToString("d2"), default_ship_path + "_SIDEP"+i.ToString("d2")));
        }
    }

    /**
     * アセットバンドル設定読み込み
     * @param parent_node XMLの親ノード
     */
    private void ReadAssetBundleSetting( XmlNode parent_node )
    {
        XmlNode node = parent_node.SelectSingleNode("asset_bundle_setting");
        if ( node == null) { return; }
        // As in the other sections, a section without "active" turns the flag off, and the option
        // below is then left as it was.
        AssetBundleSetting.is_active_asset_bundle_setting = GetBoolNode( node, "active", false);
        if ( AssetBundleSetting.is_active_asset_bundle_setting == false ) { return; }

        // The current value is the fallback, so before any read a missing element keeps false, the
        // field's default.
        AssetBundleSetting.is_use_local_path    = GetBoolNode( node , "is_use_local_path" , AssetBundleSetting.is_use_local_path );
    }

    /**
     * 通信設定読み込み
     * @param parent_node XMLの親ノード
     */
    private void ReadCommunicationSetting( XmlNode parent_node )
    {
        XmlNode node = parent_node.SelectSingleNode("communication_setting");
        if ( node == null) { return; }
        // When the section is active, each field falls back to its current value. The gvg and dock
        // tutorial types are read here as plain integers, separately from the enum-typed modes
        // held in GameWork.
        CommunicationSetting.is_active_setting = GetBoolNode( node, "active", false);
        if ( CommunicationSetting.is_active_setting == false ) { return; }

        CommunicationSetting.quest_party_id     = GetStringNode( node , "quest_party_id" , CommunicationSetting.quest_party_id );
        CommunicationSetting.quest_stage_id     = GetStringNode( node , "quest_stage_id" , CommunicationSetting.quest_stage_id );
        CommunicationSetting.quest_area_id      = GetStringNode( node , "quest_area_id" , CommunicationSetting.quest_area_id );
        CommunicationSetting.quest_tutorial_type    = GetIntNode( node , "quest_tutorial_type" , CommunicationSetting.quest_tutorial_type );
        // Neither this key nor dock_tutorial_type is produced by WriteCommunicationSetting, so
        // both keep their current values unless someone adds them to the file.
        CommunicationSetting.gvg_tutorial_type      = GetIntNode( node , "gvg_tutorial_type" , CommunicationSetting.gvg_tutorial_type );
        CommunicationSetting.dock_tutorial_type     = GetIntNode( node , "dock_tutorial_type" , CommunicationSetting.dock_tutorial_type );
    }

    /**
     * ドック設定読み込み
     * @param parent_node XMLの親ノード
     */
    private void ReadDockSetting( XmlNode parent_node )
    {
        XmlNode node = parent_node.SelectSingleNode("dock_setting");
        if ( node == null) { return; }
        // Only the dock tutorial mode depends on this flag. It is read straight into
        // GameWork.Instance.dock_work.
        DockSetting.is_active_dock_setting = GetBoolNode( node, "active", false);
        if ( DockSetting.is_active_dock_setting == false ) { return; }

        GameWork work = GameWork.Instance;
        // The current mode, cast to int, is the fallback, so an active section without
        // "tutorial_type" leaves the dock mode unchanged.
        work.dock_work.tutorial_type = (DockWork.TUTORIAL_TYPE)GetIntNode( node , "tutorial_type" , (int)work.dock_work.tutorial_type );
    }

    /**
     * GvG設定読み込み
     * @param parent_node XMLの親ノード
     */
    private void ReadGuildBattleSetting( XmlNode parent_node )
    {
        XmlNode node = parent_node.SelectSingleNode("gvg_setting");
        if ( node == null) { return; }
        GuildBattleSetting.is_active_gvg_setting = GetBoolNode( node, "active", false);
        if ( GuildBattleSetting.is_active_gvg_setting == false ) { return; }

        GameWork work = GameWork.Instance;
        // Every DebugConfig-side guild value falls back to its current static value, so missing
        // elements keep the class initialisers or earlier reads.
        GuildBattleSetting.is_valid_network = GetBoolNode( node, "is_valid_network", GuildBattleSetting.is_valid_network );
        GuildBattleSetting.guild_ship_now_hp = GetIntNode( node , "guild_ship_now_hp" , GuildBattleSetting.guild_ship_now_hp );
        GuildBattleSetting.guild_ship_max_hp = GetIntNode( node , "guild_ship_max_hp" , GuildBattleSetting.guild_ship_max_hp );
        GuildBattleSetting.guild_capital_now_hp = GetIntNode( node , "guild_capital_now_hp" , GuildBattleSetting.guild_capital_now_hp );
        GuildBattleSetting.guild_capital_max_hp = GetIntNode( node , "guild_capital_max_hp" , GuildBattleSetting.guild_capital_max_hp );
        GuildBattleSetting.damage_normal_attack = GetIntNode( node , "damage_normal_attack" , GuildBattleSetting.damage_normal_attack );
        GuildBattleSetting.damage_all_attack = GetIntNode( node , "damage_all_attack" , GuildBattleSetting.damage_all_attack );
        GuildBattleSetting.recover_hp = GetIntNode( node , "recover_hp" , GuildBattleSetting.recover_hp );
        GuildBattleSetting.is_disp_skill_test_button = GetBoolNode( node , "is_disp_skill_test_button" , GuildBattleSetting.is_disp_skill_test_button );
        GuildBattleSetting.skill_test_no = GetIntNode( node , "skill_test_no" , GuildBattleSetting.skill_test_no );
        GuildBattleSetting.is_disp_self_chat = GetBoolNode( node , "is_disp_self_chat" , GuildBattleSetting.is_disp_self_chat );
        GuildBattleSetting.is_capture_screen = GetBoolNode( node , "is_capture_screen" , GuildBattleSetting.is_capture_screen );
        // Unlike the fields above, the tutorial mode falls back to 0 rather than its current
        // value. An active section without "tutorial_type" therefore resets the guild mode to the
        // enum value 0.
        work.guild_battle_work.tutorial_type = (GuildBattleWork.TUTORIAL_TYPE)GetIntNode( node , "tutorial_type" , 0 );
    }

    /**
     * バトル設定読み込み
     * @param parent_node XMLの親ノード
     */
    private void ReadBattleSetting( XmlNode parent_node )
    {
        XmlNode node = parent_node.SelectSingleNode("battle_setting");
        if ( node == null) { return; }
        QuestBattleSetting.is_active_battle_setting = GetBoolNode( node, "active", false);
        // When the battle section is off, nothing below runs: ship prefab names, party slots and
        // parts skills all keep their current state.
        if ( QuestBattleSetting.is_active_battle_setting == false ) { return; }

        // Each scalar falls back to its current static value, so only the elements present in the
        // file change the QuestBattleSetting defaults.
        QuestBattleSetting.is_combine_texture_material  = GetBoolNode( node , "is_combine_texture_material" , QuestBattleSetting.is_combine_texture_material);
        QuestBattleSetting.is_disp_combine_texture      = GetBoolNode( node , "is_disp_combine_texture" , QuestBattleSetting.is_disp_combine_texture );
        QuestBattleSetting.is_stage_proceed             = GetBoolNode( node , "is_stage_proceed" , QuestBattleSetting.is_stage_proceed );
        QuestBattleSetting.is_boss_loop                 = GetBoolNode( node , "is_boss_loop" , QuestBattleSetting.is_boss_loop );
        QuestBattleSetting.my_ship_max_hp               = GetIntNode( node , "my_ship_max_hp" , QuestBattleSetting.my_ship_max_hp );
        QuestBattleSetting.boss_max_hp                  = GetIntNode( node , "boss_max_hp" , QuestBattleSetting.boss_max_hp );
        QuestBattleSetting.enemy_max_hp                 = GetIntNode( node , "enemy_max_hp" , QuestBattleSetting.enemy_max_hp );
        QuestBattleSetting.player_attack_time           = GetFloatNode( node , "player_attack_time" , QuestBattleSetting.player_attack_time );
        QuestBattleSetting.sky_path                     = GetStringNode( node , "sky_path" , QuestBattleSetting.sky_path );
        QuestBattleSetting.is_quest_loop                = GetBoolNode( node , "is_quest_loop" , QuestBattleSetting.is_quest_loop );
        QuestBattleSetting.is_create_dummy_battle_info  = GetBoolNode( node , "is_create_dummy_battle_info" , QuestBattleSetting.is_create_dummy_battle_info );
        QuestBattleSetting.is_appear_effect_cut         = GetBoolNode( node , "is_appear_effect_cut" , QuestBattleSetting.is_appear_effect_cut );
        QuestBattleSetting.init_fever_point             = GetIntNode( node , "init_fever_point" , QuestBattleSetting.init_fever_point );
        QuestBattleSetting.init_skill_point             = GetIntNode( node , "init_skill_point" , QuestBattleSetting.init_skill_point );
        QuestBattleSetting.reset_skill_point            = GetBoolNode( node , "reset_skill_point" , QuestBattleSetting.reset_skill_point );
        QuestBattleSetting.is_capture_screen            = GetBoolNode( node ,"is_capture_screen" , QuestBattleSetting.is_capture_screen );

        GameWork work = GameWork.Instance;
        var info = work.my_ship_info;
        // The player ship's prefab names come from a "my_ship" child of the battle section.
        // WriteBattleSetting does not produce "my_ship" or "rival_ship", so these children come
        // only from hand edits.
        XmlNode my_ship_parent_node = node.SelectSingleNode("my_ship");
        ReadShipPrefabName(my_ship_parent_node, info);

        XmlNode party = node.SelectSingleNode("party_data");
        // Always walks five slots, however long battle_party_data is, looking up member_data_00
        // through member_data_04.
        for ( int i = 0; i < 5; ++i )
        {
            XmlNode member =party.SelectSingleNode("member_data_" + i.ToString("d2"));

            // An existing slot object is updated in place. A new object is created for a null slot
            // and stored only when the iteration finishes.
            BattlePartyData data = work.quest_battle_work.battle_party_data[i];
            if ( data == null )
            {
                data = new BattlePartyData();
            }

            data.CharaId = GetIntNode( member, "chara_id", 11001 );
            // A chara_id of 0 skips the rest of the slot. An existing object keeps its other
            // fields but now has CharaId 0, while a newly created one is dropped and the slot
            // stays null.
            if ( data.CharaId == 0 ) { continue; }

            data.SkillId    = GetIntNode( member, "skill_id", 100101 );
            data.Element    = GetIntNode( member, "element", 1 );
            data.TotalAttack= GetIntNode( member, "total_attack", 10 );
            data.TotalHP    = GetIntNode( member, "total_hp", 2000 );
            data.SkillPoint = GetIntNode( member, "skill_point" , 100 );

            // A fresh QuestSkillData replaces any previous skill data, so skill fields missing
            // from the file get the literal defaults here instead of their earlier values.
            BattlePartyData.QuestSkillData skill_data = new BattlePartyData.QuestSkillData();
            skill_data.skill_name           = GetStringNode( member , "skill_name" , "スキル名" );
            skill_data.description          = GetStringNode( member , "description" , "スキル説明文" );
            skill_data.skill_category_id    = (BattlePartyData.QuestSkillData.SKILL_CATEGORY_ID)GetIntNode( member , "skill_category_id" , 1 );
            skill_data.value_1              = GetIntNode( member , "value_1" , 0 );
            skill_data.value_2              = GetIntNode( member , "value_2" , 0 );
            skill_data.value_3              = GetIntNode( member , "value_3" , 0 );
            skill_data.value_4              = GetIntNode( member , "value_4" , 0 );
            // The skill's element shares the tag name "element" with the member's and is written
            // after it, so it is read from the second "element" node of the member node.
            XmlElement skill_element        = (XmlElement)((XmlElement)member).GetElementsByTagName( "element" ).Item( 1 );
            // Falls back to 1 when the member has fewer than two "element" elements, or when the
            // second one has no "_type" attribute equal to "int". Otherwise its text is converted
            // directly, and non-numeric text makes Convert.ToInt32 throw FormatException.
            skill_data.element              = ( skill_element != null && skill_element.GetAttribute( "_type" ) == "int" ) ? Convert.ToInt32( skill_element.InnerText ) : 1;
            skill_data.target_type          = (BattlePartyData.QuestSkillData.TARGET_TYPE)GetIntNode( member , "target_type" , 0 );
            skill_data.target_num           = GetIntNode( member , "target_num" , 0 );
            skill_data.target_type_2        = (BattlePartyData.QuestSkillData.TARGET_TYPE)GetIntNode( member , "target_type_2" , 0 );
            skill_data.target_num_2         = GetIntNode( member , "target_num_2" , 0 );
            skill_data.condition_id         = GetIntNode( member , "condition_id" , 0 );
            skill_data.condition_value      = GetIntNode( member , "condition_value" , 0 );
            skill_data.effect_id            = GetStringNode( member , "effect_id" , "skill_" );
            data.quest_skill_data = skill_data;

            // Storing the slot here is what makes a newly created object visible. For an existing
            // object the assignment is redundant but harmless.
            work.quest_battle_work.battle_party_data[i] = data;
        }

        // Like the guild section, the battle tutorial mode falls back to 0 instead of its current
        // value.
        work.quest_battle_work.tutorial_type = (QuestBattleWork.TUTORIAL_TYPE)GetIntNode( node , "tutorial_type" , 0 );

        XmlNode parts_skill_parent_node = node.SelectSingleNode("parts_skill");
        // Parts skills are read after the party slots and appended to the live list by
        // ReadPartsSkillInfo.
        ReadPartsSkillInfo( parts_skill_parent_node );

        info = work.rival_ship_info;
        XmlNode rival_ship_parent_node = node.SelectSingleNode("rival_ship");
        // The rival ship's names use the same reader and fallbacks as the player ship, from a
        // separate "rival_ship" child.
        ReadShipPrefabName(rival_ship_parent_node, info);
    }

    /// <summary>
    /// Reads up to five parts_skill_NN children, skipping indices that are absent, and appends one
    /// new PartsSkillInfo per child found. The list is not cleared, so existing entries stay in
    /// front. For example, reading a file written from an empty list appends three default entries.
    /// </summary>
    void ReadPartsSkillInfo( XmlNode parent_node )
    {
        GameWork work = GameWork.Instance;

        for ( int i = 0; i < 5; ++i )
        {
            XmlNode member = parent_node.SelectSingleNode("parts_skill_" + i.ToString("d2"));
            if ( member == null ) { continue; }
            PartsSkillInfo info;

            info = new PartsSkillInfo();

            info.skill_category_id      = GetIntNode( member, "skill_category_id" , 0 );
            // fire_rate falls back to 100, while every other field falls back to 0.
            info.fire_rate              = GetIntNode( member, "fire_rate_1", 100 );
            info.fire_rate_2            = GetIntNode( member, "fire_rate_2" , 0 );
            info.skill_rate_1           = GetIntNode( member, "skill_rate_1" , 0 );
            info.skill_rate_2           = GetIntNode( member, "skill_rate_2" , 0 );
            info.skill_rate_3           = GetIntNode( member, "skill_rate_3" , 0 );
            info.skill_rate_4           = GetIntNode( member, "skill_rate_4" , 0 );
            info.condition_id           = GetIntNode( member, "condition_id" , 0 );
            info.condition_value        = GetIntNode( member, "condition_value" , 0 );

            work.quest_battle_work.parts_skill_info_list.Add(info);
        }
    }

    /**
     * バトルシーンデバッグ設定
     */
    public class QuestBattleSetting
    {
        /** バトル設定を有効にするかどうか */
        public static bool is_active_battle_setting = false;
        /** テクスチャーとマテリアルを結合するかどうか */
        public static bool is_combine_texture_material = true;
        /** 結合後のテクスチャーを出すかどうか */
        public static bool is_disp_combine_texture = false;
        /** ステージを進めるか */
        public static bool is_stage_proceed = true;
        /** ボス戦を繰り返すかどうか */
        public static bool is_boss_loop = false;
        /** 自分の船のHP */
        public static int my_ship_max_hp = 10000;
        /** デバッグ用のボスHP */
        public static int boss_max_hp = 40000;
        /** デバッグ用の雑魚HP */
        public static int enemy_max_hp = 5000;
        /** 空のリソースパス */
        public static string sky_path = "Sky/Blue/BLUE000/SKY_BLUE000";
        /** プレイヤーの攻撃時間 */
        public static float player_attack_time = 15.0f;

        /** クエストシーンをループするかどうか */
        public static bool is_quest_loop = false;

        /** スキルを使用した際にポイントをリセットする */
        public static bool reset_skill_point = true;

        /** デバッグ用にダミーのバトル情報を作成するか */
        public static bool is_create_dummy_battle_info = false;

        /** 自艦の登場演出をカットする */
        public static bool is_appear_effect_cut = false;

        /** 初期フィーバーポイント */
        public static int init_fever_point = 0;
        /** 初期スキルポイント */
        public static int init_skill_point = 0;

        /** 画面のキャプチャーの有効かどうか */
        public static bool is_capture_screen = false;
    };

    /// <summary>
    /// These initialisers are the values Write emits, and the fallbacks Read uses, until an active
    /// gvg_setting section overwrites them.
    /// </summary>
    public class GuildBattleSetting
    {
        /** GvG設定を有効にするかどうか */
        public static bool is_active_gvg_setting = false;
        /** ネットワークを有効にするかどうか */
        public static bool is_valid_network = true;
        /** 船の現在HP */
        public static int guild_ship_now_hp = 3000;
        /** 船の最大HP */
        public static int guild_ship_max_hp = 3000;
        /** 拠点の現在HP */
        public static int guild_capital_now_hp = 3000;
        /** 拠点の最大HP */
        public static int guild_capital_max_hp = 3000;
        /** 単体攻撃ダメージ */
        public static int damage_normal_attack = 567;
        /** 全体攻撃ダメージ */
        public static int damage_all_attack = 1234;
        /** HP回復量 */
        public static int recover_hp = 1111;
        /** テストプレイボタン表示 */
        public static bool is_disp_skill_test_button = false;
        /** テストプレイするスキルNo */
        public static int skill_test_no = 0;
        /** 自分の発言をログに出す */
        public static bool is_disp_self_chat = false;
        /** 画面のキャプチャーの有効かどうか */
        public static bool is_capture_screen = false;
    }

    /**
     * ドックシーンデバッグ設定
     */
    public class DockSetting
    {
        /** ドックシーン設定を有効にするかどうか */
        public static bool is_active_dock_setting = false;
    }

    /**
     * アセットバンドルデバッグ設定
     */
    public class AssetBundleSetting
    {
        /** アセットバンドル設定を有効にするかどうか */
        public static bool is_active_asset_bundle_setting = false;
        /** ローカルのアセットパスを使用するか */
        public static bool is_use_local_path;
    }

    /**
     * 通信設定
     */
    public class CommunicationSetting
    {
        /** 通信シーン設定を有効にするかどうか */
        public static bool is_active_setting = false;

        /** quest_party_id */
        public static string quest_party_id = "1001";

        /** quest_stage_id */
        public static string quest_stage_id = "1001";

        /** quest_area_id */
        public static string quest_area_id = "10011";

        /** チュートリアルタイプ */
        public static int quest_tutorial_type;

        /** ギルド対戦チュートリアルタイプ */
        public static int gvg_tutorial_type;

        /** ドックチュートリアルタイプ */
        public static int dock_tutorial_type;
    };
}
