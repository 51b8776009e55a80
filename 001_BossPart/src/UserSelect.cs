/*
 * Loads one selection record from the t_user_select CSV in Resources on construction, reading five
 * comma-separated fields from line index 1; a missing asset leaves ints at 0 and timestamps empty.
 */
using UnityEngine;

/// <summary>
/// ゲーム上のユーザーデータを扱うクラス
/// プレイヤーのデータのみ
/// </summary>
public class UserSelect
{
    public UserSelect()
    {
        this.request();
    }

    public int user_id { get; set; }
    public int type { get; set; }
    public int select_id { get; set; }
    public string created_at { get; set; }
    public string updated_at { get; set; }

    //データをロードする
    public void request()
    {
        TextAsset csv = (TextAsset)Resources.Load("Table/t_user_select", typeof(TextAsset));

        if(csv != null)
        {
            // Splitting on '\n' only, so a CRLF file leaves '\r' at the end of updated_at.
            string[] csvlines = csv.text.Split('\n');

            string[] data = csvlines[1].Split(',');

            user_id = int.Parse(data[0]);
            type = int.Parse(data[1]);
            select_id = int.Parse(data[2]);
            created_at = data[3];
            updated_at = data[4];
        }
        else
        {
            created_at = string.Empty;
            updated_at = string.Empty;
        }
    }
}
