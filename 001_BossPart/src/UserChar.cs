/*
 * Loads one player character record from the t_user_char CSV in Resources. The constructor calls
 * request, which reads line index 1, splits it on commas and parses its 25 columns in order into
 * the properties. If the asset is missing, the numeric fields stay 0 and both timestamps become
 * empty strings.
 */
using UnityEngine;

/// <summary>
/// ゲーム上のユーザーデータを扱うクラス
/// プレイヤーのデータのみ
/// </summary>
public class UserChar
{
    public UserChar()
    {
        this.request();
    }

    public int t_user_char_id { get; set; }
    public int user_id { get; set; }
    public int char_id { get; set; }
    public int element { get; set; }
    public int rarity { get; set; }
    public int rank { get; set; }
    public int plus { get; set; }
    public int hp { get; set; }
    public int attack { get; set; }
    public int exp { get; set; }
    public int lv { get; set; }
    public int max_lv { get; set; }
    public int cost { get; set; }
    public int ship_skill_p { get; set; }
    public int quest_skill_id { get; set; }
    public int quest_skill_exp { get; set; }
    public int quest_skill_lv { get; set; }
    public int gvg_regular_skill_id { get; set; }
    public int gvg_regular_skill_exp { get; set; }
    public int gvg_regular_skill_lv { get; set; }
    public int gvg_support_skill_id { get; set; }
    public int gvg_support_skill_exp { get; set; }
    public int gvg_support_skill_lv { get; set; }
    public string created_at { get; set; }
    public string updated_at { get; set; }

    //データをロードする
    public void request()
    {

        // Resources.Load returns null when no asset exists at this path, which selects the else
        // branch.
        TextAsset csv = (TextAsset)Resources.Load("Table/t_user_char", typeof(TextAsset));

        if(csv != null)
        {
            // Splitting on '\n' alone leaves any '\r' from CRLF line endings on the final field,
            // updated_at.
            string[] csvlines = csv.text.Split('\n');

            // Only line index 1 is read; the first line and any later rows are ignored.
            string[] data = csvlines[1].Split(',');

            // int.Parse throws on any non-numeric cell, and a row with fewer than 25 fields throws
            // on indexing, leaving earlier properties already set.
            t_user_char_id = int.Parse(data[0]);
            user_id = int.Parse(data[1]);
            char_id = int.Parse(data[2]);
            element = int.Parse(data[3]);
            rarity = int.Parse(data[4]);
            rank = int.Parse(data[5]);
            plus = int.Parse(data[6]);
            hp = int.Parse(data[7]);
            attack = int.Parse(data[8]);
            exp = int.Parse(data[9]);
            lv = int.Parse(data[10]);
            max_lv = int.Parse(data[11]);
            cost = int.Parse(data[12]);
            ship_skill_p = int.Parse(data[13]);
            quest_skill_id = int.Parse(data[14]);
            quest_skill_exp = int.Parse(data[15]);
            quest_skill_lv = int.Parse(data[16]);
            gvg_regular_skill_id = int.Parse(data[17]);
            gvg_regular_skill_exp = int.Parse(data[18]);
            gvg_regular_skill_lv = int.Parse(data[19]);
            gvg_support_skill_id = int.Parse(data[20]);
            gvg_support_skill_exp = int.Parse(data[21]);
            gvg_support_skill_lv = int.Parse(data[22]);
            created_at = data[23];
            updated_at = data[24];
        }
        else
        {
            created_at = string.Empty;
            updated_at = string.Empty;
        }
    }
}
