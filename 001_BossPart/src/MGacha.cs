/*
 * Represents one row of the gacha master table, loaded either from a SQLite query or from a
 * dictionary by copying each listed column into the private field of the same name through
 * reflection. After a SQLite load, a gacha whose period is current registers its id with the
 * gacha-detail list. This starts a chain in which detail rows in turn register draw-rank and
 * draw-table ids. Period counts only while the loaded scene's name contains Gacha.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class MGacha : BaseMasterModel{
    public static readonly string TABLE_NAME = "m_gacha";
    public static readonly string PRIMARY_KEY = "gacha_id";
    public static readonly string SELECT_COLUMN = "gacha_id,gacha_group,gacha_type,price,from_date,to_date,max_gacha_num,gacha_bonus_id,first_price,first_price_reset_by_daily";
    /// <summary>
    /// This column list also drives reflection, so every name must match a private field exactly.
    /// </summary>
    public static readonly string QUERY = string.Format("SELECT {0} FROM {1}",SELECT_COLUMN,TABLE_NAME);

	//ガチャID
	                    private	int	gacha_id;
	//ガチャグループ
	                    private	int	gacha_group;
	//ガチャタイプ
	                    private	int	gacha_type;
	//値段
	                    private	int	price;
	//開始日
	                    private	string	from_date;
	//終了日
	                    private	string	to_date;
	//1日の最大回数
	                    private	int	max_gacha_num;
	//ボーナスID
	                    private	int	gacha_bonus_id;
	//初価格
	                    private	int	first_price;
	//日替わり価格利用
	                    private	int	first_price_reset_by_daily;
	
	public int GachaId { 
		get { 
			return gacha_id;
		}
	}
	public int GachaGroup { 
		get { 
			return gacha_group;
		}
	}
	public int GachaType { 
		get { 
			return gacha_type;
		}
	}
	public int Price { 
		get { 
			return price;
		}
	}
	public string FromDate { 
		get { 
			return from_date;
		}
	}
	public string ToDate { 
		get { 
			return to_date;
		}
	}
	public int MaxGachaNum { 
		get { 
			return max_gacha_num;
		}
	}
	public int GachaBonusId { 
		get { 
			return gacha_bonus_id;
		}
	}
	public int FirstPrice { 
		get { 
			return first_price;
		}
	}
	public int FirstPriceResetByDaily { 
		get { 
			return first_price_reset_by_daily;
		}
	}

    public DateTime FromDateDateTime
    {
        get
        {
            return DateTime.Parse(FromDate);
        }
    }

    public DateTime ToDateDateTime
    {
        get
        {
            return DateTime.Parse(ToDate);
        }
    }

    /// <summary>
    /// Instance field initializers run before the base constructor, so this array is ready even if
    /// base(qr) calls back into LoadSQLData.
    /// </summary>
    string[] column_names = SELECT_COLUMN.Split(','); 

    public MGacha() {
    }

    public MGacha(SQLiteQuery qr) : base(qr)
    {
    }

    public MGacha(Dictionary<string, object> data)
    {
        foreach(string name in column_names)
        {
            System.Reflection.FieldInfo info = this.GetType().GetField(name , System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            // Indexing data by each column name throws KeyNotFoundException if any column is
            // missing from the dictionary.
            this.SetValueForMember(name, data[name], info);
        }
    }

    public override void LoadSQLData(SQLiteQuery qr)
    {
        foreach(string name in column_names)
        {
            System.Reflection.FieldInfo info = this.GetType().GetField(name , System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            this.SetSQLData(qr, name, info);
        }

        // Only SQLite loads register the id with the detail list; the dictionary constructor does
        // not.
        if (Period)
        {
            MasterDataManager.Instance.MGachaDetailList.AddLoadingId(this.GachaId);
        }
    }

    public override bool CheckId(int id)
    {
        return this.GachaId == id;
    }

    public override bool Period
    {
        get
        {
            // Outside a scene whose name contains Gacha, every row counts as out of period. Inside
            // such a scene, both bounds are inclusive, and DateTime.Parse throws on an unparsable
            // date.
            if (!Application.loadedLevelName.Contains("Gacha")) return false;

            return FromDateDateTime <= BaseSingleton<UserDataManager>.Instance.Now 
                && BaseSingleton<UserDataManager>.Instance.Now <= ToDateDateTime;
        }
    }
}
