/*
 * Represents one recommended object for the gacha screens, identified by category and id, with a
 * from_date to to_date window and an intro_view flag. It is filled by reflection like the other
 * master models. A SQLite-loaded row that is in period registers its object id with the character
 * list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class MGachaRecommendation : BaseMasterModel{
    public static readonly string TABLE_NAME = "m_gacha_recommendation";
    public static readonly string PRIMARY_KEY = "id";
    public static readonly string SELECT_COLUMN = "id,object_category,object_id,from_date,to_date,intro_view";
    public static readonly string QUERY = string.Format("SELECT {0} FROM {1}",SELECT_COLUMN,TABLE_NAME);

	//ID
	                    private	int	id;
	//対象カテゴリ
	                    private	int	object_category;
	//対象オブジェクト
	                    private	int	object_id;
	//開始日時
	                    private	string	from_date;
	//終了日時
	                    private	string	to_date;
	//アニメフラグ
	                    private	int	intro_view;
	
	public int Id { 
		get { 
			return id;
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
	public int IntroView { 
		get { 
			return intro_view;
		}
	}

    public DateTime FromDateDateTime
    {
        get
        {
            // DateTime.Parse throws on a null or unparsable from_date.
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

    public MGachaRecommendation() {
    }

    public MGachaRecommendation(SQLiteQuery qr) : base(qr)
    {
    }

    public MGachaRecommendation(Dictionary<string, object> data)
    {
        foreach(string name in column_names)
        {
            System.Reflection.FieldInfo info = this.GetType().GetField(name , System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            // Any listed column missing from data throws KeyNotFoundException from the indexer.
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

        // Registration happens only inside a scene whose name contains Gacha, because Period
        // returns false elsewhere.
        if (Period)
        {
            MasterDataManager.Instance.MCharList.AddLoadingId(this.ObjectId);
        }
    }

    public override bool CheckId(int id)
    {
        // Matches on the single id primary key.
        return this.Id == id;
    }
    
    public override bool Period
    {
        get
        {
            // Same rule as MGacha: the scene check comes first, then an inclusive range check, so
            // DateTime.Parse runs only in a Gacha scene.
            if (!Application.loadedLevelName.Contains("Gacha")) return false;

            return FromDateDateTime <= BaseSingleton<UserDataManager>.Instance.Now 
                && BaseSingleton<UserDataManager>.Instance.Now <= ToDateDateTime;
        }
    }
}
