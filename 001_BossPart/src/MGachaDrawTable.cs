/*
 * Represents one entry of a draw table: for a draw_table_id and rank, an object identified by
 * category and id, with its rate, a NEW flag and optional start_at and end_at times. Rows are
 * filled by reflection over the column list. A SQLite-loaded row whose start_at to end_at window
 * contains the current time registers its object id with the character list.
 */
using System;
using System.Collections.Generic;

[System.Serializable]
public class MGachaDrawTable : BaseMasterModel{
    public static readonly string TABLE_NAME = "m_gacha_draw_table";
    public static readonly string PRIMARY_KEY = "draw_table_id";
    public static readonly string SUB_PRIMARY_KEY_1 = "rank";
    public static readonly string SUB_PRIMARY_KEY_2 = "object_category";
    public static readonly string SUB_PRIMARY_KEY_3 = "object_id";
    /// <summary>
    /// Primary and sub keys together name the columns identifying a row: table id, rank, category
    /// and object id.
    /// </summary>
    public static readonly string SELECT_COLUMN = "draw_table_id,rank,object_category,object_id,rate,is_new,start_at,end_at";
    public static readonly string QUERY = string.Format("SELECT {0} FROM {1}",SELECT_COLUMN,TABLE_NAME);

	//DrawTableId
	                    private	int	draw_table_id;
	//ランク
	                    private	int	rank;
	//対象カテゴリ
	                    private	int	object_category;
	//対象オブジェクト
	                    private	int	object_id;
	//レア度別個別抽出率
	                    private	int	rate;
	//NEW表示フラグ
	                    private	int	is_new;
	//NEW表示開始日
	                    private	string	start_at;
	//NEW表示終了日
	                    private	string	end_at;
	
	public int DrawTableId { 
		get { 
			return draw_table_id;
		}
	}
	public int Rank { 
		get { 
			return rank;
		}
	}
	public int ObjectCategory { 
		get { 
			return object_category;
		}
	}
	public int ObjectId { 
		get { 
			return object_id;
		}
	}
	public int Rate { 
		get { 
			return rate;
		}
	}
	public int IsNew { 
		get { 
			return is_new;
		}
	}
	public string StartAt { 
		get { 
			return start_at;
		}
	}
	public string EndAt { 
		get { 
			return end_at;
		}
	}
    public DateTime StartAtDateTime
    {
        get
        {
            // Parses StartAt as is; Period calls it only after checking that the string is not
            // empty.
            return DateTime.Parse(StartAt);
        }
    }

    public DateTime EndAtDateTime
    {
        get
        {
            return DateTime.Parse(EndAt);
        }
    }



    string[] column_names = SELECT_COLUMN.Split(','); 

    public MGachaDrawTable() {
    }

    public MGachaDrawTable(SQLiteQuery qr) : base(qr)
    {
    }

    public MGachaDrawTable(Dictionary<string, object> data)
    {
        foreach(string name in column_names)
        {
            System.Reflection.FieldInfo info = this.GetType().GetField(name , System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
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

        // Only rows in period add their ObjectId to MCharList.
        if (Period)
        {
            MasterDataManager.Instance.MCharList.AddLoadingId(this.ObjectId);
        }
    }

    public override bool CheckId(int id)
    {
        // Matches by DrawTableId only, so every entry of one table matches.
        return this.DrawTableId == id;
    }

    public override bool Period
    {
        get
        {
            // An empty or null bound is open: with StartAt empty only EndAt is tested, and with
            // both empty the row is always in period. Only a start after Now or an end before Now
            // returns false, so both bounds are inclusive.
            if (!string.IsNullOrEmpty(StartAt) && StartAtDateTime > BaseSingleton<UserDataManager>.Instance.Now)
            {
                return false;
            }

            if (!string.IsNullOrEmpty(EndAt) && EndAtDateTime < BaseSingleton<UserDataManager>.Instance.Now)
            {
                return false;
            }
            return true;
        }
    }
}
