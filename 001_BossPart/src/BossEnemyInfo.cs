/*
 * Turns boss-battle JSON dictionaries into plain data objects. BossAlertInfo holds one set of
 * alert timing and chain-cut values. Its SetInfo fills them from JSON, and its default and
 * tutorial setters fill them with fixed numbers. BossEnemyInfo.SetInfo reads one enemy's stats and
 * applies fallbacks for the optional z_away and animation_name keys. It then builds alert_info
 * from the "alert" entry, which may arrive either as a JSON array or as a dictionary keyed by
 * index strings.
 */
using UnityEngine;
using System.Collections.Generic;
using MissionBattle.Boss;

/// <summary>
/// One alert entry; every field is overwritten as a whole by whichever setter runs last.
/// </summary>
public class BossAlertInfo
{
    public int lv_timing;
    public float attack_time;
    public int chain_cut_speed;
    public float chain_cut_interval;
    public int chain_cut_rate;
    public int sp_effect;
    public int effect_value;

    public BossAlertInfo()
    {
    }

    /// <summary>
    /// Reads all seven fields from one alert entry's dictionary; BossEnemyInfo.SetInfo calls it
    /// once per entry, not with the whole enemy dictionary.
    /// </summary>
    public void SetInfo(Dictionary<string, object> json)
    {
        lv_timing = json.GetObject<int>("lv_timing");
        attack_time = json.GetObject<float>("attack_time");
        DebugUtils.Log("SetInfo attack_time = " + attack_time);
        chain_cut_speed = json.GetObject<int>("chain_cut_speed");
        chain_cut_interval = json.GetObject<float>("chain_cut_interval");
        chain_cut_rate = json.GetObject<int>("chain_cut_rate");
        sp_effect = json.GetObject<int>("sp_effect");
        effect_value = json.GetObject<int>("effect_value");
    }

    // テスト用デフォルトデータを入れる.
    public void SetDefaultData()
    {
        //デフォルトは皆無で指定する
        lv_timing = 80;
        attack_time = 1500f;
        chain_cut_speed = 100;
        chain_cut_interval = 4f;
        chain_cut_rate = 50;
        sp_effect = 0;
        effect_value = 0;
    }

    /// <summary>
    /// チュートリアル用BOSSアラートデータセット
    /// </summary>
    public void SetTutorialBossData()
    {
        //デフォルトは皆無で指定する
        lv_timing = 0;
        attack_time = 2000f;
        DebugUtils.Log("SetTurorialBossData = " + attack_time);
        chain_cut_speed = 100;
        // chain_cut_interval is 800 here but 4 in SetDefaultData, so the field's scale depends on
        // which setter ran last.
        chain_cut_interval = 800f;
        chain_cut_rate = 100;
        sp_effect = 0;
        effect_value = 0;
    }

    /// <summary>
    /// Fixed values for tutorial minor enemies: attack_time and chain_cut_interval of 500, shorter
    /// than the tutorial boss set, with the same chain-cut speed and rate of 100.
    /// </summary>
    public void SetTutorialEnemyData()
    {
        //デフォルトは皆無で指定する
        lv_timing = 0;
        attack_time = 500f;
        chain_cut_speed = 100;
        chain_cut_interval = 500f;
        chain_cut_rate = 100;
        sp_effect = 0;
        effect_value = 0;
    }
}

/// <summary>
/// One boss-phase enemy; besides its stats it owns alert_info, which SetInfo appends to and never
/// clears.
/// </summary>
public class BossEnemyInfo
{
    public string id { get; set; }

    /// <summary>
    /// 機体のモデル番号
    /// </summary>
    public string model_code { get; set; }

    /// <summary>
    /// 属性
    /// </summary>
    public int element { get; set; }

    public int alert_id { get; set; }

    public string animationName;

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
    /// 倒した時に獲得できるスコア
    /// </summary>
    public int score { get; set; }

    /// <summary>
    /// 倒した時に獲得できる金
    /// </summary>
    public int get_gold { get; set; }

    /// <summary>
    /// 倒した時に獲得できるCP
    /// </summary>
    public int get_cp { get; set; }

    /// <summary>
    /// 主砲から機体へどのくらい離れた位置に移動するか
    /// </summary>
    public float z_away { get; set; }

    /// <summary>
    /// 機体の現在のHP
    /// </summary>
    public int current_hp { get; set; }

    /// <summary>
    /// Only set when "alert" arrives as a dictionary; otherwise it keeps its earlier value, 0 on a
    /// new object.
    /// </summary>
    public int attack_time { get; set; }

    public List<BossAlertInfo> alert_info = new List<BossAlertInfo>();

    public void SetInfo(Dictionary<string, object> json)
    {
        id = json.GetObject<string>("id");
        model_code = json.GetObject<string>("model_code");
        element = json.GetObject<int>("element");
        
        alert_id = json.GetObject<int>("alert_id");

        hp = json.GetObject<int>("hp");
        attack = json.GetObject<int>("attack");
        defense = json.GetObject<int>("defense");
        defense_type = json.GetObject<int>("defense_type");

        score = json.GetObject<int>("score");
        get_gold = json.GetObject<int>("get_gold");
        get_cp = json.GetObject<int>("get_cp");

        current_hp = json.GetObject<int>("current_hp");



        // When the key is absent, z_away stays -1.
        z_away = -1.0f;
        if (json.ContainsKey("z_away"))
        {
            z_away = json.GetObject<float>("z_away");
        }

        if (json.ContainsKey("animation_name"))
        {
            animationName = json.GetObject<string>("animation_name");
        }
        else
        {
            // Reset explicitly, so a reused object does not keep an animation name from an earlier
            // parse.
            animationName = null;
        }
        if (json.ContainsKey("alert"))
        {
            // Exact type comparison: only a List<object> takes the array path, and any other type
            // is treated as a dictionary keyed "0", "1", … plus attack_time.
            if (json["alert"].GetType() == typeof(List<object>))
            {
                // オブジェクトを取得.
                List<object> jsonAlert = json.GetObject<List<object>>("alert");

                for (int i = 0; i < jsonAlert.Count; i++)
                {
                    BossAlertInfo alert = new BossAlertInfo();

                    // Each array element is cast directly, so every element must be a dictionary.
                    alert.SetInfo((Dictionary<string, object>)jsonAlert[i]);

                    this.alert_info.Add(alert);
                }
            }
            else 
            {
                var dict = json.GetObject<Dictionary<string, object>>("alert");
                // The loop runs count − 1 times, reading keys "0" to count−2. For example, a
                // dictionary with keys 0, 1, 2 and attack_time (count 4) yields three alerts, and
                // attack_time is read separately below.
                for (int i = 0, count = dict.Count; i < count - 1; i++)
                {
                    BossAlertInfo alert = new BossAlertInfo();

                    alert.SetInfo(dict[i.ToString()] as Dictionary<string, object>);

                    this.alert_info.Add(alert);
                }
                // attack_time is set only on this dictionary path.
                attack_time = dict.GetObject<int>("attack_time");
            }
        }
    }
}
