/*
 * Loads one ship record from the t_user_ship CSV in Resources on construction: line index 1 is
 * split into nine fields, seven parsed as ints plus two timestamp strings. A missing asset leaves
 * ints at 0 and timestamps empty.
 */
using UnityEngine;

/// <summary>
/// ゲーム上のユーザーデータを扱うクラス
/// プレイヤーのデータのみ
/// </summary>
public class UserShip
{
    public UserShip()
    {
        this.request();
    }

    public int user_id { get; set; }
    public int ship_id { get; set; }
    public int lv { get; set; }
    public int max_lv { get; set; }
    public int hp_correction { get; set; }
    public int attack_correction { get; set; }
    public int exp { get; set; }
    public string created_at { get; set; }
    public string updated_at { get; set; }

    //データをロードする
    public void request()
    {
        TextAsset csv = (TextAsset)Resources.Load("Table/t_user_ship", typeof(TextAsset));

        if(csv != null)
        {
            string[] csvlines = csv.text.Split('\n');

            string[] data = csvlines[1].Split(',');

            // int.Parse throws on a non-numeric cell, and a line with fewer than nine fields
            // throws on indexing, leaving earlier properties set.
            user_id = int.Parse(data[0]);
            ship_id = int.Parse(data[1]);
            lv = int.Parse(data[2]);
            max_lv = int.Parse(data[3]);
            hp_correction = int.Parse(data[4]);
            attack_correction = int.Parse(data[5]);
            exp = int.Parse(data[6]);
            created_at = data[7];
            updated_at = data[8];
        }
        else
        {
            created_at = string.Empty;
            updated_at = string.Empty;
        }
    }
}
