/*
 * Holds one airspace row from m_mission_airspace, filled by reflection from a SQLite row or from a
 * dictionary in which missing keys are skipped. Only the name can be changed after loading,
 * through Airspace_Name's setter; the other values are read-only.
 */
using System;
using System.Reflection;

public class MMissionAirspace : BaseMasterModel {
	#region ID・変数宣言
	public static readonly string TABLE_NAME    = "m_mission_airspace";
	public static readonly string PRIMARY_KEY   = "id";
	public static readonly string SELECT_COLUMN = "id,space_no,name,description";
	public static readonly string QUERY = string.Format("SELECT {0} FROM {1}", SELECT_COLUMN, TABLE_NAME);

	private int id;
	private string space_no;
	private string name;
	private string description;
	private string unlock_id;

    private string[] column_names = SELECT_COLUMN.Split(',');

    public MMissionAirspace() : base() { }
    public MMissionAirspace(SQLiteQuery qr) : base(qr) { }
    public MMissionAirspace(System.Collections.Generic.Dictionary<string, object> data)
    {
        foreach (string name in column_names)
        {
            // SQLを一つ一つ展開して自クラスのフィールド名と同じであれば、初期化を行う
            FieldInfo field = GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
            object val;
            // Keys absent from data leave the matching field at its default instead of throwing.
            if (data.TryGetValue(name, out val))
            {
                SetValueForMember(name, data[name], field);
            }
        }
    }

    #region プロパティ
	public int Id{ get {  return id; } }
	public string Airspace_No{ get { return space_no; } }
    /// <summary>
    /// This is the only writable property, so the displayed name can be replaced after loading
    /// while the other fields stay as loaded.
    /// </summary>
    public string Airspace_Name
    {
        get 
        {  
            return name; 
        }
        set
        {
            name = value;
        }
    }
	public string Airspace_Description{ get {  return description; } }
	public string Airspace_Unlock_Id { get {  return unlock_id;} }
	#endregion

	#region メソッド
	public override void LoadSQLData( SQLiteQuery qr )
    {
        foreach (string name in column_names)
        {
            // SQLを一つ一つ展開して自クラスのフィールド名と同じであれば、初期化を行う
            FieldInfo field = GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
            SetSQLData(qr, name, field);
        }
	}
	/// <summary>
	/// Matches on id only.
	/// </summary>
	public override bool CheckId( int id ) {
		return Id == id;
	}
	#endregion
	#endregion

}
