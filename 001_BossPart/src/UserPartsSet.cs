/*
 * Loads one parts-set record from the t_user_parts_set CSV in Resources when constructed, parsing
 * the eight comma-separated fields of line index 1; a missing asset leaves the numbers at 0 and
 * the timestamps empty.
 */
using UnityEngine;

/// <summary>
/// ゲーム上のユーザーデータを扱うクラス
/// プレイヤーのデータのみ
/// </summary>
public class UserPartsSet
{
    public UserPartsSet()
    {
        this.request();
    }

    public int user_id { get; set; }
    public int ship_id { get; set; }
    public int parts_id { get; set; }
    public int m_parts_id { get; set; }
    public int place { get; set; }
    public int position { get; set; }
    public string created_at { get; set; }
    public string updated_at { get; set; }

    //データをロードする
    public void request()
    {
        TextAsset csv = (TextAsset)Resources.Load("Table/t_user_parts_set", typeof(TextAsset));

        if(csv != null)
        {
            string[] csvlines = csv.text.Split('\n');

            // Only line index 1 is used; parsing throws if a numeric cell is malformed or fewer
            // than eight fields exist.
            string[] data = csvlines[1].Split(',');

            user_id = int.Parse(data[0]);
            ship_id = int.Parse(data[1]);
            parts_id = int.Parse(data[2]);
            m_parts_id = int.Parse(data[3]);
            place = int.Parse(data[4]);
            position = int.Parse(data[5]);
            created_at = data[6];
            updated_at = data[7];
        }
        else
        {
            created_at = string.Empty;
            updated_at = string.Empty;
        }
    }
}
