/*
 * Holds one user level row: the level, the total experience for it, and the maximum AP and cost.
 * It is filled by reflection from a SQLite query or from a dictionary.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// ユーザレベル情報
public class MUserLv : BaseMasterModel {
	public static readonly string TABLE_NAME = "m_user_lv";
	/// <summary>
	/// The level itself is the key, so CheckId compares lv with the given id.
	/// </summary>
	public static readonly string PRIMARY_KEY = "lv";
	public static readonly string SELECT_COLUMN =
		"lv,total_exp,max_ap,max_cost";
		
	public static readonly string QUERY = string.Format("SELECT {0} FROM {1}", SELECT_COLUMN, TABLE_NAME);
	
	private int lv = default(int);
	public int Lv { get { return lv; } }
	
	private int total_exp = default(int);
	public int TotalExp { get { return total_exp; } }
	
	private int max_ap = default(int);
	public int MaxAp { get { return max_ap; } }
	
	private int max_cost = default(int);
	public int MaxCost { get { return max_cost; } }

	private string[] column_names = SELECT_COLUMN.Split(',');
	
	public MUserLv() {}
	public MUserLv(SQLiteQuery qr) : base(qr) {}
	
	// 作成
	public MUserLv(Dictionary<string, System.Object> data){
		foreach(string column in column_names){
			FieldInfo info = GetType().GetField(column, BindingFlags.Instance | BindingFlags.NonPublic);
			// The dictionary indexer throws if data lacks any of the four selected columns.
			SetValueForMember(column, data[column], info);
		}
	}
	
	// SQLからデータを取ってくる
	public override void LoadSQLData(SQLiteQuery qr) {
		foreach(string column in column_names){
			FieldInfo info = GetType().GetField(column, BindingFlags.Instance | BindingFlags.NonPublic);
			SetSQLData(qr, column, info);
		}
	}
	
	// IDが一致したらtrue
	public override bool CheckId(int id){
		return lv == id;
	}
}
