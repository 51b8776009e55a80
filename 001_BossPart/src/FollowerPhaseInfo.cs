/*
 * Parses one follower phase from JSON: the appearance type, group count, and sally and grouping
 * intervals. It then reads one FollowerEnemyInfo per group from keys "0" through ship_num−1 and
 * appends each to enemy_list. enemyType is not assigned in SetInfo.
 */
using UnityEngine;
using System.Collections.Generic;
using MissionBattle.Follower;

public class FollowerPhaseInfo
{
    /// <summary>
    /// 出撃タイプ
    /// </summary>
    public int appear_type;

    /// <summary>
    /// グループの数
    /// </summary>
    public int ship_num;

    /// <summary>
    /// 敵が次の行動へ移る間隔
    /// </summary>
    public float sally_interval;

    /// <summary>
    /// 同時に出撃する間隔
    /// </summary>
    public float grouping_interval;

    /// <summary>
    /// 出現する敵機情報リスト
    /// </summary>
    public List<FollowerEnemyInfo> enemy_list = new List<FollowerEnemyInfo>();

    /// <summary>
    /// 護衛.
    /// </summary>
    public FollowerStageData.EnemyType enemyType;

    public int EnemyCount
    {
        get { return enemy_list.Count; }
    }

    public void SetInfo(Dictionary<string, object> json)
    {
        // グループの数.
        this.ship_num = json.GetObject<int>("ship_num");

        // 出撃タイプを取得.
        this.appear_type = json.GetObject<int>("appear_type");

        //インターバルを取得
        this.sally_interval = json.GetObject<float>("sally_interval");

        //出撃間隔を取得
        this.grouping_interval = json.GetObject<float>("grouping_interval");

        // ship_num is read first because it sets how many index keys are looked up; for example, 3
        // reads "0", "1" and "2".
        for (int i = 0; i < this.ship_num; i++)
        {
            string key = i.ToString();

            // 敵機情報を取得.
            FollowerEnemyInfo embattleEnemy = new FollowerEnemyInfo();
            embattleEnemy.SetInfo(json.GetObject<Dictionary<string, object>>(key, true));
            enemy_list.Add(embattleEnemy);
        }
    }
}
