/*
 * Holds one row of the m_item table and exposes its values through read-only properties. Each
 * column named in SELECT_COLUMN is copied by reflection into the private field of the same name,
 * either from a SQLite row in LoadSQLData or from a dictionary in the third constructor.
 */
using UnityEngine;
using System.Reflection;

public class MItem : BaseMasterModel {
	public static readonly string TABLE_NAME    = "m_item";
	public static readonly string PRIMARY_KEY   = "id";
	public static readonly string SELECT_COLUMN = "id,name,description,type,value";
	public static readonly string QUERY = string.Format("SELECT {0} FROM {1}", SELECT_COLUMN, TABLE_NAME);
	
	private int id;
	private string name;
	private string description;
	private int type;
	private int value;

    private string[] column_names = SELECT_COLUMN.Split(',');

    public MItem() : base() { }
    public MItem(SQLiteQuery qr) : base(qr) { }
    /// <summary>
    /// Every name in SELECT_COLUMN must be a key in data, because the indexer throws on a missing
    /// key.
    /// </summary>
    public MItem(System.Collections.Generic.Dictionary<string, object> data)
    {
        foreach (string name in column_names)
        {
            // SQLを一つ一つ展開して自クラスのフィールド名と同じであれば、初期化を行う
            FieldInfo field = GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
            SetValueForMember(name, data[name], field);
        }
    }

	public int Id			   { get{return id;}}
	public string Name		   { get{return name;}}
	public string Description  { get{return description;}}
	public int Type			   { get{return type;}}
	public int Value 	 	   { get{return value;}}
    
	public override void LoadSQLData( SQLiteQuery qr ){
        foreach (string name in column_names)
        {
            // SQLを一つ一つ展開して自クラスのフィールド名と同じであれば、初期化を行う
            FieldInfo field = GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
            SetSQLData(qr, name, field);
        }
	}
	/// <summary>
	/// Matches on the item id alone.
	/// </summary>
	public override bool CheckId( int id ){
		return Id == id;
	}
}
