/*
 * Holds the appearance and revive rules for a boss phase's minor enemies, parsed from one JSON
 * dictionary by SetInfo. The four base conditions are always read. The revive turn and count for
 * enemies 2 and 3 are read only when their turn key exists, and the is_exist_enemy flags record
 * whether that happened.
 */
using UnityEngine;
using System.Collections.Generic;

public class BossLesserEnemyInfo
{
    public int enemy_enter_condition; //子機が出現する
    public int enemy_revive_condition; //子機が復活する
    public int main_gun_revive_count; //復活時の主砲の回復ターン
    public int battle_end_condition;
    public int enemy_id2_revive_turn; //子機が復活する
    public int enemy_id2_revive_cnt; //子機が復活する
    public int enemy_id3_revive_turn; //子機が復活する
    public int enemy_id3_revive_cnt; //子機が復活する

    public bool is_exist_enemy_2 { get; private set; }
    public bool is_exist_enemy_3 { get; private set; }

    public void SetInfo(Dictionary<string, object> json)
    {
        enemy_enter_condition = json.GetObject<int>("enemy_enter_condition");
        enemy_revive_condition = json.GetObject<int>("enemy_revive_condition");
        main_gun_revive_count = json.GetObject<int>("main_gun_revive_count");
        battle_end_condition = json.GetObject<int>("battle_end_condition");

        // Cleared first so a repeated parse cannot leave the flag true from an earlier dictionary.
        // The id2 fields themselves are not cleared and keep older values when the key is missing.
        is_exist_enemy_2 = false;
        if (json.ContainsKey("enemy_id2_revive_turn"))
        {
            enemy_id2_revive_turn = json.GetObject<int>("enemy_id2_revive_turn");
            // The count is read only when the turn key is present; its own presence is not
            // checked.
            enemy_id2_revive_cnt = json.GetObject<int>("enemy_id2_revive_cnt");

            is_exist_enemy_2 = true;
        }

        is_exist_enemy_3 = false;
        if (json.ContainsKey("enemy_id3_revive_turn"))
        {
            enemy_id3_revive_turn = json.GetObject<int>("enemy_id3_revive_turn");
            enemy_id3_revive_cnt = json.GetObject<int>("enemy_id3_revive_cnt");

            is_exist_enemy_3 = true;
        }
    }
}
