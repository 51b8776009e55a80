/*
 * Parses one boss phase from JSON: the boss flag, ship_num enemies stored under index keys, an
 * optional lesser-enemy rule set and an optional drop list. Enemies and drops are appended to
 * their lists. HasDropList is kept parallel to drop_list, so index i tells whether drop i carried
 * real data.
 */
using UnityEngine;
using System.Collections.Generic;

public class BossPhaseInfo
{
    /// <summary>
    /// ボス戦であるか
    /// </summary>
    public bool is_boss { get; set; }

    /// <summary>
    /// 出現する敵機の数
    /// </summary>
    public int ship_num { get; set; }

    /// <summary>
    /// 撃墜したときのドロップ情報リスト
    /// </summary>
    public List<MissionDropInfo> drop_list = new List<MissionDropInfo>();

    /// <summary>
    /// ドロップ情報があるか
    /// </summary>
    public List<bool> HasDropList = new List<bool>();

    public int EnemyCount
    {
        get { return enemy_list.Count; }
    }

    public int DropCount
    {
        get { return drop_list.Count; }
    }


    public BossLesserEnemyInfo lesser_enemy_info = new BossLesserEnemyInfo();
    public bool HasLesserEnemy { get; private set; }

    /// <summary>
    /// 出現する敵機情報リスト
    /// </summary>
    public List<BossEnemyInfo> enemy_list = new List<BossEnemyInfo>();

    public void SetInfo(Dictionary<string, object> json)
    {
        int isBoss = json.GetObject<int>("is_boss");
        // Any nonzero value counts as a boss battle; for example, 2 gives true.
        is_boss = (isBoss == 0 ? false : true);

        ship_num = json.GetObject<int>("ship_num");

        // Enemies are looked up under keys "0" through ship_num−1. A ship_num of 0 or less adds
        // none, and EnemyCount then reports only what was appended.
        for (int i = 0; i < ship_num; i++)
        {
            string key = i.ToString();

            // 敵機情報を取得.
            BossEnemyInfo embattleEnemy = new BossEnemyInfo();
            embattleEnemy.SetInfo(json.GetObject<Dictionary<string, object>>(key, true));
            enemy_list.Add(embattleEnemy);
        }

        this.HasLesserEnemy = false;
        // Taken only when lesserEnemy is a dictionary; an array form leaves HasLesserEnemy false.
        if (json.ContainsKey("lesserEnemy") && !json["lesserEnemy"].GetType().Equals(typeof(List<object>)))
        {
            Dictionary<string, object> lesserJson = json.GetObject<Dictionary<string, object>>("lesserEnemy");

            //残念ながら配列に "0" が入っているデータもあるのでそういうデータはスルー
            if (lesserJson.ContainsKey("1") && !lesserJson["1"].GetType().Equals(typeof(List<object>)))
            {
                // Only the entry under key "1" is used; any other key in lesserEnemy is ignored.
                Dictionary<string, object> lesserEnemyJson = lesserJson.GetObject<Dictionary<string, object>>("1", true);
                this.lesser_enemy_info.SetInfo(lesserEnemyJson);
                this.HasLesserEnemy = true;
            }
        }

        // ドロップ情報取得.
        if (json.ContainsKey("drop"))
        {
            var dropJson = json.GetObject<List<object>>("drop", true);
            for (int i = 0; i < dropJson.Count; i++)
            {
                MissionDropInfo drop = new MissionDropInfo();

                // A false slot is added before the type check, so HasDropList stays the same
                // length as drop_list even for skipped entries.
                HasDropList.Add(false); //とりあえず false 格納
                // Array-typed entries are skipped but still add an unfilled MissionDropInfo, so
                // drop indexes keep matching the JSON positions.
                if (!dropJson[i].GetType().Equals(typeof(List<object>)))
                {
                    drop.SetInfo((Dictionary<string, object>)dropJson[i]);
                    HasDropList[i] = true;
                }
                drop_list.Add(drop);
            }
        }
    }
}
