/*
 * Represents one rank entry in a draw-rank set: for a draw_rank_id, the rate attached to each
 * rank. It fills its three fields by reflection from either a SQLite query or a dictionary. Unlike
 * the other gacha tables, it registers no further ids after loading.
 */
using System;
using System.Collections.Generic;

[System.Serializable]
public class MGachaDrawRank : BaseMasterModel{
    public static readonly string TABLE_NAME = "m_gacha_draw_rank";
    public static readonly string PRIMARY_KEY = "draw_rank_id";
    public static readonly string SUB_PRIMARY_KEY = "rank";
    public static readonly string SELECT_COLUMN = "draw_rank_id,rank,rate";
    public static readonly string QUERY = string.Format("SELECT {0} FROM {1}",SELECT_COLUMN,TABLE_NAME);

	//DrawRankId
	                    private	int	draw_rank_id;
	//レア度
	                    private	int	rank;
	//レア度抽出率
	                    private	int	rate;
	
	public int DrawRankId { 
		get { 
			return draw_rank_id;
		}
	}
	public int Rank { 
		get { 
			return rank;
		}
	}
	public int Rate { 
		get { 
			return rate;
		}
	}

    string[] column_names = SELECT_COLUMN.Split(','); 

    public MGachaDrawRank() {
    }

    public MGachaDrawRank(SQLiteQuery qr) : base(qr)
    {
    }

    public MGachaDrawRank(Dictionary<string, object> data)
    {
        foreach(string name in column_names)
        {
            System.Reflection.FieldInfo info = this.GetType().GetField(name , System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            // data must hold all three column names, or the indexer throws KeyNotFoundException.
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
    }

    public override bool CheckId(int id)
    {
        // Matches by DrawRankId only, so every rank row of a set matches the same id.
        return this.DrawRankId == id;
    }
}
