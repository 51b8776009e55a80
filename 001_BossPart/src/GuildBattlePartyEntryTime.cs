/*
 * Reads a party's entry time and support flag from a parsed dictionary. A missing "entry_time"
 * leaves the time empty, and a missing "is_support" leaves the flag false.
 */
using System.Collections.Generic;

/// <summary>
/// ギルドバトルの pvp_history_party.xml
/// </summary>
public class GuildBattlePartyEntryTime
{
    private bool isSupport = false;
    private string entryTime = string.Empty;

    /// <summary>
    /// 入力文字列
    /// </summary>
    public string EntryTime { get { return entryTime; } }

    /// <summary>
    /// 他鯖に救援要請をしていたか？
    /// </summary>
    public bool IsSupport { get { return isSupport; } }

    /// <summary>
    /// 入力文字列のパース
    /// </summary>
    public GuildBattlePartyEntryTime(Dictionary<string, object> data)
    {
        entryTime = string.Empty;
        if (data.ContainsKey("entry_time")) {
            entryTime = data.GetObject<string>("entry_time");
        }

        isSupport = false;
        if (data.ContainsKey("is_support")) {
            // Only the exact value 1 counts as true; 0, 2 or any other integer gives false.
            isSupport = data.GetObject<int>("is_support") == 1;
        }
    }
}
