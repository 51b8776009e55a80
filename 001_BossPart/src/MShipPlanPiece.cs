/*
 * Holds one row of the ship plan piece table, with its plan id, piece number and name. It is
 * filled by reflection from a SQLite query or from a dictionary whose keys equal the private field
 * names.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// 船の建造情報
public class MShipPlanPiece : BaseMasterModel {
	public static readonly string TABLE_NAME = "m_ship_plan_piece";
	public static readonly string PRIMARY_KEY = "id";
	/// <summary>
	/// piece_no is declared as a second key, but CheckId below compares only id.
	/// </summary>
	public static readonly string SUB_PRIMARY_KEY = "piece_no";
	

	public static readonly string SELECT_COLUMN =
		"id,plan_id,piece_no,name";
		
	public static readonly string QUERY = string.Format("SELECT {0} FROM {1}", SELECT_COLUMN, TABLE_NAME);
	
	private int id;
	public int Id { get { return id; } }
	
	private int plan_id;
	public int PlanId { get { return plan_id; } }
	
	private int piece_no;
	public int PieceNo { get { return piece_no; } }
	
	private string name;
	public string Name { get { return name; } }

	
	private string[] column_names = SELECT_COLUMN.Split(',');

	public MShipPlanPiece() {}
	public MShipPlanPiece(SQLiteQuery qr) : base(qr) {}
	
	// 作成
	public MShipPlanPiece(Dictionary<string, System.Object> data){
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
		return Id == id;
	}
}
