/*
 * Represents one row of the gacha detail table, keyed by gacha id and detail id and filled by
 * reflection over its column list like the other master models. When loaded from SQLite within its
 * date range, it registers its draw-rank and draw-table ids with the corresponding lists.
 */
using System;
using System.Collections.Generic;

[System.Serializable]
public class MGachaDetail : BaseMasterModel{
    public static readonly string TABLE_NAME = "m_gacha_detail";
    public static readonly string PRIMARY_KEY = "gacha_id";
    public static readonly string SUB_PRIMARY_KEY = "gacha_detail_id";
    /// <summary>
    /// Each name here must be a private field of this class for the reflection loops to fill it.
    /// </summary>
    public static readonly string SELECT_COLUMN = "gacha_id,gacha_detail_id,from_date,to_date,draw_rank_id,draw_table_id,image_path";
    public static readonly string QUERY = string.Format("SELECT {0} FROM {1}",SELECT_COLUMN,TABLE_NAME);

	//ガチャID
	                    private	int	gacha_id;
	//ガチャ詳細ID
	                    private	int	gacha_detail_id;
	//開始日
	                    private	string	from_date;
	//終了日
	                    private	string	to_date;
	//DrawRankID
	                    private	int	draw_rank_id;
	//DrawTableID
	                    private	int	draw_table_id;
	//画像パス
	                    private	string	image_path;
	
	public int GachaId { 
		get { 
			return gacha_id;
		}
	}
	public int GachaDetailId { 
		get { 
			return gacha_detail_id;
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
	public int DrawRankId { 
		get { 
			return draw_rank_id;
		}
	}
	public int DrawTableId { 
		get { 
			return draw_table_id;
		}
	}
	public string ImagePath { 
		get { 
			return image_path;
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

    string[] column_names = SELECT_COLUMN.Split(','); 

    public MGachaDetail() {
    }

    public MGachaDetail(SQLiteQuery qr) : base(qr)
    {
    }

    public MGachaDetail(Dictionary<string, object> data)
    {
        foreach(string name in column_names)
        {
            System.Reflection.FieldInfo info = this.GetType().GetField(name , System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            // Throws KeyNotFoundException when a listed column is absent from data.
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

        // Both ids are registered only when the row is in period; rows outside it add nothing to
        // the rank or table lists.
        if (Period)
        {
            MasterDataManager.Instance.MGachaDrawRankList.AddLoadingId(this.draw_rank_id);
            MasterDataManager.Instance.MGachaDrawTableList.AddLoadingId(this.DrawTableId);
        }
    }

    public override bool CheckId(int id)
    {
        // Matches on GachaId, not GachaDetailId, so every detail row of one gacha matches the same
        // id.
        return this.GachaId == id;
    }

    /// <summary>
    /// Unlike MGacha, there is no scene check. Both bounds are inclusive, so a row is in period at
    /// the exact from and to instants.
    /// </summary>
    public override bool Period
    {
        get
        {
            return FromDateDateTime <= BaseSingleton<UserDataManager>.Instance.Now 
                && BaseSingleton<UserDataManager>.Instance.Now <= ToDateDateTime;
        }
    }
}
