/*
 * Shared gacha constants and one helper: the rarity range 1 to 6, item ids where the gacha point
 * and crystal currencies use negative values and TICKET_3 to TICKET_6 use 3001 to 3004, popup
 * names for each kind of gacha result, and a mapping from element codes to single letters.
 */
using UnityEngine;
namespace GachaUtil
{
    public class Rarity
    {
        //最小レアリティ
        public const int MIN_RARITY = 1;
        //最大レアリティ
        public const int MAX_RARITY = 6;
    }

    /// <summary>
    /// The negative currency ids cannot collide with the positive ids used for the ticket items.
    /// </summary>
    public class Item
    {
        //ガチャポイント
        public const int GACHA_POINT = -1;
        //クリスタル
        public const int CRYSTAL = -2;
        public const int TICKET_3 = 3001;
        public const int TICKET_4 = 3002;
        public const int TICKET_5 = 3003;
        public const int TICKET_6 = 3004;
    }

    public class PopUp
    {
        //ポイントガチャの通常結果を表示するポップアップ
        public const string Normal = "PopUp_BonusDetail";
        //クリスタルガチャの通常結果を表示するポップアップ
        public const string Crystal = "PopUp_Crystal";
        //ポイントガチャの単発結果を表示するポップアップ
        public const string GachaPoint = "PopUp_Normal";
        public const string Ticket = "PopUp_Ticket";
        //チケットガチャの結果を表示するポップアップ
        public const string TicketMulti = "PopUp_TicketMulti";
    }

    public class Utility
    {
        public static string ElementInitial(int element)
        {
            // Codes 1, 2 and 3 map to "r", "g" and "b". Any other code, such as 0 or 4, throws a
            // UnityException instead of returning a default.
            switch(element)
            {
                case 1:
                    return "r";
                case 2:
                    return "g";
                case 3:
                    return "b";
                default:
                    throw new UnityException("something wrong in element code.");
            }
        }
    }
}
