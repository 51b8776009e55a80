/*
 * Maps rows of an SQLite query, or JSON-style dictionaries, onto model objects, and keeps lists of
 * those objects that are searched by id. BaseMasterModelList.Init steps through the query and
 * creates one T per row with its parameterless constructor. It then lets that row's LoadSQLData
 * fill the object, usually through the SetSQLData helpers. Those helpers turn NULL columns into 0
 * or null; on a read error they log it, release the query and raise MasterDataManager's
 * LoadErrorFlag. Lookups match entries through each model's CheckId rather than by position in the
 * list.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;


public abstract class BaseMasterModel
{
	public static readonly string TABLE_NAME      = string.Empty;
	public static readonly string PRIMARY_KEY     = string.Empty;
	public static readonly string SUB_PRIMARY_KEY = string.Empty;
	public static readonly string SELECT_COLUMN   = string.Empty;

    public virtual string TableName   { get {return TABLE_NAME;} }
    public virtual string PrimaryKey  { get {return PRIMARY_KEY;} }
    public virtual string SelectColumn{ get {return SELECT_COLUMN;} }
    public virtual bool Period        { get {return true;} }

    public static string GetCheckQuery( string table_name )
    {
        // table_name is inserted verbatim into the statement, so it must already be a valid table
        // identifier.
        return  string.Format("SELECT * FROM {0}", table_name);
    }

    public static string[] GetColumnNames( string select_column )
    {
		// Splits on commas only and keeps surrounding spaces, so "id, name" gives "id" and "
		// name".
		return select_column.Split( ',' );
	}
	
    public BaseMasterModel()
    {
    }

	public BaseMasterModel( SQLiteQuery qr )
	{
		LoadSQLData( qr );
	}

	public BaseMasterModel( Dictionary<string, object> data )
	{
	}

    /// <summary>
    /// A NULL column yields 0; if reading throws, value is set to 0 and the shared error handling
    /// runs, which also releases qr.
    /// </summary>
    protected void SetSQLData( SQLiteQuery qr , string column , out int value )
    {
		try
		{
		    value = qr.IsNULL( column ) ? 0 : qr.GetInteger( column );
		}
		catch( System.Exception e )
		{
			value = 0;
			QueryErrorFunc(qr,e);
		}
	}

    /// <summary>
    /// A NULL column stays null; both &lt;br&gt; and &lt;br/&gt; become newlines, so
    /// "A&lt;br/&gt;B" is stored as "A", a newline, then "B".
    /// </summary>
    protected void SetSQLData( SQLiteQuery qr , string column , out string value )
    {
		try
		{
		    value = qr.IsNULL( column ) ? null : qr.GetString( column );
		    if (!string.IsNullOrEmpty(value))
		    {
		        value = value.Replace("<br>", "\n");
		        value = value.Replace("<br/>", "\n");
		    }
		}
		catch( System.Exception e )
		{
			value = null;
			QueryErrorFunc(qr,e);
		}
	}

    protected void SetSQLData( SQLiteQuery qr , string column , out float value )
    {
        try
        {
            value = qr.IsNULL( column ) ? 0 : (float)qr.GetDouble( column );
        }
		catch( System.Exception e )
		{
			value = 0f;
			QueryErrorFunc(qr,e);
		}
	}

	/// <summary>
	/// Chooses the reader from the field's declared type; fields of any other type are left
	/// untouched, and a read that throws assigns nothing.
	/// </summary>
	protected void SetSQLData( SQLiteQuery qr , string column , FieldInfo fi)
	{
		try
		{
			if (fi.FieldType == typeof(int) )
			{
			    int value = qr.IsNULL( column ) ? 0 : qr.GetInteger( column );
				fi.SetValue(this , value);
			}
			else if (fi.FieldType == typeof(float))
			{
			    float value = qr.IsNULL( column ) ? 0 : (float)qr.GetDouble( column );
				fi.SetValue(this , value);
			}
			else if (fi.FieldType == typeof(string))
			{
			    string value = qr.IsNULL( column ) ? null : qr.GetString( column );
			    if (!string.IsNullOrEmpty(value))
			    {
			        value = value.Replace("<br>", "\n");
			        value = value.Replace("<br/>", "\n");
			    }
				fi.SetValue(this , value);
			}
		}
		catch( System.Exception e )
		{
			QueryErrorFunc(qr,e);
		}
	}

    /// <summary>
    /// Besides logging, this releases the query and sets the manager-wide LoadErrorFlag, so one bad
    /// column marks the whole master load as failed.
    /// </summary>
    private void QueryErrorFunc( SQLiteQuery qr ,System.Exception ex )
	{
		DebugUtils.LogError(ex.Message);
		if( qr != null ){
			qr.Release();
		}
		MasterDataManager.Log("BaseMasterModel::QueryErrorFunc " + ex.Message,Color.red);
		MasterDataManager.Instance.LoadErrorFlag = true;
	}
	
	/// <summary>
	/// Converts a loosely typed value by field type: int goes through its string form, so "3"
	/// parses but 3.5 throws, and null gives 0. Convert turns null into 0 for float and into an
	/// empty string for string.
	/// </summary>
	protected void SetValueForMember( string column , object value , FieldInfo fi )
	{
		if (fi.FieldType == typeof(int))
		{
			int val = value != null ? int.Parse(value.ToString()) : 0;
			fi.SetValue(this, val);
		}
		else if (fi.FieldType == typeof(float))
		{
			float val = (float)System.Convert.ToDouble(value);
			fi.SetValue(this, val);
		}
		else if (fi.FieldType == typeof(string))
		{
			string val = System.Convert.ToString(value);
			fi.SetValue(this, val);
		}
    }
    public abstract void LoadSQLData( SQLiteQuery qr );
	public abstract bool CheckId(int id);
}

public class BaseMasterModelList< T >
where T : BaseMasterModel
{
	/// <summary>
	/// The value Step returns while a row is available, matching SQLite's row result code; any
	/// other result ends the loop in Init.
	/// </summary>
	private const int SQLITE_ROW = 100;

	/// <summary>
	/// Ids queued through AddLoadingId, without duplicates; a completed Init empties this list.
	/// </summary>
	protected List<int> id = new List<int>();
	protected List<T> data = new List<T>();

    public List<T> Data{ get { return data; } }

    public bool LoadComplete { get; set; }

    public BaseMasterModelList()
    {
	}


    /// <summary>
    /// If any row's LoadSQLData throws, the error is reported and the method returns at once,
    /// leaving LoadComplete false, the rows read so far in data and the id queue intact.
    /// </summary>
    public virtual void Init( SQLiteQuery qr , string primaryKey )
    {
        LoadComplete = false;
        data.Clear();

        while( qr.Step() == SQLITE_ROW ) {
            T obj = System.Activator.CreateInstance(typeof(T)) as T ;
			try
			{
           		obj.LoadSQLData( qr );
			}
 		   	catch( System.Exception e )
			{
				MasterDataManager.Exception("BaseMasterModelList::Init " + e.Message + " [" + typeof(T) + "]");
				return;
			}
            data.Add( obj );
        }
        id.Clear();

        LoadComplete = true;
    }

	public void AddLoadingId( int id )
	{
		this.id.AddItemIfNotExists( id );
	}

	/// <summary>
	/// The indexer looks up by id through CheckId, not by list position, and returns null when
	/// nothing matches.
	/// </summary>
	public T this[int id] { get { return Get(id); } }

    public T Get( int id )
	{
		return data.Find( obj => obj.CheckId(id) );
	}

	/// <summary>
	/// Collects every match, not just the first, and returns null rather than an empty array when
	/// there are none.
	/// </summary>
	public T[] Gets( int id )
	{
        var getList = data.FindAll( obj => obj.CheckId(id) );

        return getList.Count > 0 ? getList.ToArray() : null;
    }

	public bool HasData( int id )
	{
		return ( Get( id ) != null );
	}

	public int Count{ get{ return data.Count; } }

    public void UnLoadComplete()
    {
        LoadComplete = false;
        data.Clear();
    }

    /// <summary>
    /// Each element must be a Dictionary&lt;string, object&gt;; T is built through its constructor
    /// taking that dictionary, not through LoadSQLData.
    /// </summary>
    public void ClearAndLoadFromJsonData(List<object> data_list)
    {
        UnLoadComplete();

        data_list.Each((obj, i) =>
        {
            T registData = System.Activator.CreateInstance(typeof(T), (obj as Dictionary<string, object>)) as T;
            data.Add(registData);
        });

        LoadComplete = true;
    }
}
