/*
 * Describes a growth curve: a base amount and two coefficients that give the total experience for
 * each level. The column base cannot be a field name because it is a C# keyword, so both loaders
 * map it to _base while passing the column name unchanged. GetTotalExp computes the cumulative
 * total, and the other methods take differences of it.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

using System.Reflection;

public class MGrow : BaseMasterModel
{
	public static readonly string TABLE_NAME = "m_grow";
	public static readonly string PRIMARY_KEY = "id";
	public static readonly string SELECT_COLUMN = "id,calc_type,base,coefficient1,coefficient2";
	public static readonly string QUERY = string.Format ("SELECT {0} FROM {1}", SELECT_COLUMN, TABLE_NAME);

	private int id;
	private int calc_type;
	private int _base;
	private float coefficient1;
	private float coefficient2;

	public int Id {get{return id;}}
	public int CalcType {get{ return calc_type; }}
	public int Base {get { return _base; }}
	public float Coefficient1 {get { return coefficient1; }}
	public float Coefficient2 {get { return coefficient2; }}

	//data取得名->クラス変数名
	private string[] column_names = SELECT_COLUMN.Split(',');

	public MGrow() {}
	public MGrow(SQLiteQuery qr) : base(qr) {}
	public MGrow(Dictionary<string, object> data)
	{
		foreach (string col in column_names)
		{
			
			// Only this column needs remapping; every other column uses its own name as the field
			// name.
			if(col.Equals("base"))
			{
				FieldInfo field = this.GetType().GetField("_base",BindingFlags.Instance | BindingFlags.NonPublic);
				SetValueForMember(col, data[col], field);
			}
			else
			{
				FieldInfo field = this.GetType().GetField(col,BindingFlags.Instance | BindingFlags.NonPublic);
				SetValueForMember(col, data[col], field);
			}
		}
	}

	public override void LoadSQLData(SQLiteQuery qr)
	{
		foreach (string col in column_names)
		{
			
			if(col.Equals("base"))
			{
				FieldInfo field = this.GetType().GetField("_base",BindingFlags.Instance | BindingFlags.NonPublic);
				SetSQLData(qr, col, field);
			}
			else
			{
				FieldInfo field = this.GetType().GetField(col,BindingFlags.Instance | BindingFlags.NonPublic);
				SetSQLData(qr, col, field);
			}
		}
	}

	public override bool CheckId(int id)
	{
		return Id == id;
	}

	public int GetTotalExp(int lv)
	{
		// The total to reach lv is Base × (lv − 1) plus the power term, truncated to int before
		// scaling by coefficient2. With Base 100, coefficient1 2 and coefficient2 1.5: lv 3 gives
		// 200 + 4 × 1.5 = 206, lv 2 gives (int)101.5 = 101, and lv 1 gives 0 when coefficient1 is
		// positive.
		return (int)(Base * (lv - 1) + (int)Mathf.Pow((lv - 1), Coefficient1) * Coefficient2);
	}

	public int GetNeedExp(int nowLv, int targetLv)
	{
		return GetTotalExp(targetLv) - GetTotalExp(nowLv);
	}

	public int GetNextExp(int lv)
	{
		// From level 2 on the example curve this is 206 − 101 = 105.
		return GetNeedExp(lv, lv + 1);
	}

	public int GetNextMaxExp(int lv)
	{
		// Gives the same result as GetNextExp, computed directly without going through GetNeedExp.
		return GetTotalExp(lv + 1) - GetTotalExp(lv);
	}
}
