using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Escort enemy parsed from server data; every key is read as required.
/// </summary>
public class FollowerEnemyInfo
{
    /// <summary>
    /// 機体のモデル番号
    /// </summary>
    public string model_code { get; set; }

    /// <summary>
    /// 属性
    /// </summary>
    public int element { get; set; }

    /// <summary>
    /// 体力
    /// </summary>
    public int hp { get; set; }

    /// <summary>
    /// 攻撃力
    /// </summary>
    public int attack { get; set; }

    /// <summary>
    /// 防御力
    /// </summary>
    public int defense { get; set; }

    /// <summary>
    /// 防御タイプ
    /// </summary>
    public int defense_type { get; set; }

    /// <summary>
    /// フィーバータイムの時に画面に表示してもらえる時間(秒数)
    /// </summary>
    public float target_disp_time { get; set; }

    /// <summary>
    /// インターバル
    /// </summary>
    public float attack_time { get; set; }

    /// <summary>
    /// 倒した時に獲得できるスコア
    /// </summary>
    public int score { get; set; }

    /// <summary>
    /// スキルポイント(未使用)
    /// </summary>
    public int skill_point { get; set; }

    /// <summary>
    /// 倒した時に獲得できる金
    /// </summary>
    public int get_gold { get; set; }

    /// <summary>
    /// 倒した時に獲得できるCP
    /// </summary>
    public int get_cp { get; set; }

    /// <summary>
    /// 成功効果を受けれるタイミングの体力割合
    /// </summary>
    public int comp_timing_per { get; set; }

    /// <summary>
    /// タイミング成功後の上昇値の下限
    /// </summary>
    public int minus_for_min_per { get; set; }

    /// <summary>
    /// タイミング成功後の上昇値の制限
    /// </summary>
    public int limit_per { get; set; }

    public int current_hp { get; set; }

    public void SetInfo(Dictionary<string, object> json)
    {
        // 機体のモデル番号を取得.
        model_code = json.GetObject<string>("model_code");

        // 属性を取得.
        element = json.GetObject<int>("element");

        // フィーバータイム.
        hp = json.GetObject<int>("hp");
        attack = json.GetObject<int>("attack");
        defense = json.GetObject<int>("defense");
        defense_type = json.GetObject<int>("defense_type");
        target_disp_time = json.GetObject<float>("target_disp_time");

        // インターバル.
        attack_time = json.GetObject<float>("attack_time");

        // リソース.
        score = json.GetObject<int>("score");
        // skill_point is read although marked unused, so the key must still be present.
        skill_point = json.GetObject<int>("skill_point");
        get_gold = json.GetObject<int>("get_gold");
        get_cp = json.GetObject<int>("get_cp");

        // レアリティ係数.
        comp_timing_per = json.GetObject<int>("comp_timing_per");
        minus_for_min_per = json.GetObject<int>("minus_for_min_per");
        limit_per = json.GetObject<int>("limit_per");

        current_hp = json.GetObject<int>("current_hp");

    }
}
