/*
 * Builds the login bonus display data from a parsed response dictionary. SetData checks each
 * nested block with IsDicErrorCheck before reading it, then stores the total login days and the
 * beginner flag. It turns the bonus total into Card[0] and the view entries into the following
 * Card slots through SetCardData. The same total block then supplies the bonus word, its name and
 * the description. Fields whose keys are absent keep their earlier values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ログインボーナスモデル
/// </summary>
public class LoginBonusModel
{
    public LoginBonusModel()
    {
        // Four card slots: index 0 holds the cumulative reward and indexes 1 to 3 hold the view
        // entries.
        Card = new CardData[4];
        toDayCardIndex = 0;
    }
    public string Description { get; private set; }
    public int loginDays { get; private set; }
    public string Word { get; private set; }
    public string WordName { get; private set; }
    /// <summary>
    /// Set to 0 here; SetData does not change it.
    /// </summary>
    public int toDayCardIndex { get; set; }
    public CardData[] Card { get; private set; }

    /// <summary>
    /// Read from the top level of data rather than from bonus, but only when bonus passes its
    /// check.
    /// </summary>
    public int IsBeginnerSP { get; private set; }

    /// <summary>
    /// ログインボーナスデータ取得・設定
    /// </summary>
    public void SetData(Dictionary<string, object> data)
    {
        if (!IsDicErrorCheck(data, "bonus"))
        {
            var Bonus = data.GetObject<Dictionary<string, object>>("bonus");

            // 連続ログイン日数
            if (!IsDicErrorCheck(Bonus, "days"))
            {
                var Days = Bonus.GetObject<Dictionary<string, object>>("days");
                if (Days.ContainsKey("total"))
                {
                    this.loginDays = Days.GetObject<int>("total");
                }
            }

            if (data.ContainsKey("is_beginner_sp"))
            {
                this.IsBeginnerSP = data.GetObject<int>("is_beginner_sp");
            }

            //累計獲得アイテム
            if (!IsDicErrorCheck(Bonus, "total"))
            {
                // Card[0] may end up null, because SetCardData returns null when the entry has no
                // usable word block.
                this.Card[0] = SetCardData((Dictionary<string,object>)Bonus["total"]);
            }

            //当日獲得アイテム
            if (!IsDicErrorCheck(Bonus, "view"))
            {
                var list = Bonus.GetObject<List<object>>("view");
                // The loop starts at 1 so the view entries land after the total card. With two
                // entries, list[0] goes to Card[1] and list[1] to Card[2], leaving Card[3] as it
                // was. A view list longer than three would index past the four-slot array and
                // throw.
                for (int i = 1; i <= list.Count; i++)
                {
                    this.Card[i] = SetCardData((Dictionary<string,object>)list[i-1]);
                }
            }
            // total is checked again here to read its word and detail parts for the text fields,
            // separately from the card built from it above.
            if (!IsDicErrorCheck(Bonus, "total"))
            {
                var total = Bonus.GetObject<Dictionary<string, object>>("total");
                if (!IsDicErrorCheck(total, "word"))
                {
                    var Word_ = total.GetObject<Dictionary<string, object>>("word");
                    if (Word_.ContainsKey("word"))
                    {
                        this.Word = Word_.GetObject<string>("word");
                    }
                    if (Word_.ContainsKey("name"))
                    {
                        this.WordName = Word_.GetObject<string>("name");
                    }
                }
                if (!IsDicErrorCheck(total, "detail"))
                {
                    var Detail = total.GetObject<Dictionary<string, object>>("detail");
                    if (Detail.ContainsKey("description"))
                    {
                        this.Description = Detail.GetObject<string>("description");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Converts one reward dictionary into a CardData. Category, id and count default to 0 when
    /// missing. Rank, name, value and image path are read only inside the word branch, and without
    /// a usable word dictionary the method returns null instead of a card.
    /// </summary>
    private CardData SetCardData(Dictionary<string, object> dataDic)
    {
        var itemCategory = 0;
        var id = 0;
        var num = 0;
        var name = string.Empty;
        var rank = 0;
        var texPass = string.Empty;
        var values = 0;

        if (dataDic.ContainsKey("item_category"))
        {
            itemCategory = dataDic.GetObject<int>("item_category");
        }
        if (dataDic.ContainsKey("item_id"))
        {
            id = dataDic.GetObject<int>("item_id");
        }
        if (dataDic.ContainsKey("item_num"))
        {
            num = dataDic.GetObject<int>("item_num");
        }
        if (!IsDicErrorCheck(dataDic, "word"))
        {
            var Word = dataDic.GetObject<Dictionary<string, object>>("word");
            if (Word.ContainsKey("rank"))
            {
                rank = Word.GetObject<int>("rank");
            }
            // detail and img_path are looked up on the reward dictionary itself, not inside word.
            if (!IsDicErrorCheck(dataDic, "detail"))
            {
                var Detail = dataDic.GetObject<Dictionary<string, object>>("detail");
                if (Detail.ContainsKey("name"))
                {
                    name = Detail.GetObject<string>("name");
                }
                if (Detail.ContainsKey("value"))
                {
                    values = Detail.GetObject<int>("value");
                }

            }
            if (dataDic.ContainsKey("img_path"))
            {
                texPass = dataDic.GetObject<string>("img_path");
            }

            var getData = new CardData(itemCategory, id, name, rank, num, texPass, values);
            return getData;
        }
        return null;
    }

    /// <summary>
    /// Returns true when the key cannot be used: it is missing, its value is null, or its value is
    /// an empty list. A dictionary passes because its ToString type name contains "Dic", and a
    /// non-empty list passes after the cast. A value that is neither reaches the cast to
    /// List&lt;object&gt; and throws InvalidCastException.
    /// </summary>
    bool IsDicErrorCheck(Dictionary<string, object> dic, string key)
    {
        if (!dic.ContainsKey(key))
            return true;

        var Object = dic.GetObject<object>(key);

        if (Object == null)
            return true;

        var objectString = Object.ToString();
        if (objectString != null && objectString.Contains("Dic"))
            return false;

        var objectList = (List<object>)Object;
        if (objectList != null && objectList.Count > 0)
            return false;

        return true;
    }
    /// <summary>
    /// A reward record whose properties are all set once by the constructor and are read-only from
    /// outside.
    /// </summary>
    public class CardData
    {
        public CardData(int itemCategory,int id, string name, int rank, int num,string texPass,int values)
        {
            this.ItemCategory = itemCategory;
            this.ItemId = id;
            this.ItemName = name;
            this.ItemValue = values;
            this.Rank = rank;
            this.Num = num;
            this.TexPass = texPass;
        }
        //入手アイテムカテゴリ
        public int ItemCategory
        {
            get;
            private set;
        }
        //入手アイテムID
        public int ItemId
        {
            get;
            private set;
        }
        //入手アイテム名前
        public string ItemName
        {
            get;
            private set;
        }
        //入手アイテムレアリティ
        public int Rank
        {
            get;
            private set;
        }
        //入手種類数
        public int Num
        {
            get;
            private set;
        }
        //入手アイテム画像
        public string TexPass
        {
            get;
            private set;
        }
        //入手アイテムの値
        public int ItemValue
        {
            get;
            private set;
        }
    }
}
