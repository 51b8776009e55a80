/*
 * Loads one party-slot record from the t_user_party CSV in Resources on construction: line index 1
 * is split on commas into seven fields, five parsed as ints. Without the asset, ints stay 0 and
 * timestamps are empty.
 */
using UnityEngine;

/// <summary>
/// ゲーム上のユーザーデータを扱うクラス
/// プレイヤーのデータのみ
/// </summary>
public class UserParty
{
    public UserParty()
    {
        this.request();
    }

    public int user_id { get; set; }
    public int party_id { get; set; }
    public int char_id { get; set; }
    public int section_id { get; set; }
    public int position_id { get; set; }
    public string created_at { get; set; }
    public string updated_at { get; set; }

    //データをロードする
    public void request()
    {
        TextAsset csv = (TextAsset)Resources.Load("Table/t_user_party", typeof(TextAsset));

        if(csv != null)
        {
            string[] csvlines = csv.text.Split('\n');

            string[] data = csvlines[1].Split(',');

            // Parsing stops with an exception at the first non-numeric cell, keeping the
            // properties set before it.
            user_id = int.Parse(data[0]);
            party_id = int.Parse(data[1]);
            char_id = int.Parse(data[2]);
            section_id = int.Parse(data[3]);
            position_id = int.Parse(data[4]);
            created_at = data[5];
            updated_at = data[6];
        }
        else
        {
            created_at = string.Empty;
            updated_at = string.Empty;
        }
    }
}
