using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Brings the master database's tables up to date with the server: CreateRequestData asks which
/// of the local tables changed, UpdateStart downloads those tables and rewrites them.
/// </summary>
public class MasterDataUpdater
{
	private static MasterDataUpdater instance;

	public static MasterDataUpdater Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new MasterDataUpdater();
			}
			return instance;
		}
	}

	private List<string> updateTables = new List<string>();
	private int writtenCount = 0;

	public bool IsUpdateFinish { get; private set; }

	/// <summary>
	/// True when the last update downloaded tables from the server.
	/// </summary>
	public bool IsExistGetMasterData { get; private set; }

	/// <summary>
	/// Asks the server which tables changed; onComplete gets whether any did, and an error message
	/// or null.
	/// </summary>
	public void CreateRequestData(Action<bool, string> onComplete)
	{
		string tables = DataSerializer.Serialize(LocalTables()).ToString();
		BaseSingleton<GameApiManager>.Instance.GetMasterDataUpdateListApi(tables, result =>
		{
			updateTables.Clear();
			List<object> list = ((JsonWrapper)result).Dic.GetObject<List<object>>("update_list");
			if (list != null)
			{
				foreach (object table in list)
				{
					updateTables.Add(table.ToString());
				}
			}
			if (onComplete != null)
			{
				onComplete(updateTables.Count > 0, null);
			}
		}, error =>
		{
			if (onComplete != null)
			{
				onComplete(false, string.IsNullOrEmpty(error) ? "update list error" : error);
			}
		});
	}

	/// <summary>
	/// Downloads the changed tables and rewrites them in the database; IsUpdateFinish tells when
	/// it is done.
	/// </summary>
	public void UpdateStart()
	{
		IsUpdateFinish = false;
		writtenCount = 0;
		IsExistGetMasterData = updateTables.Count > 0;
		if (!IsExistGetMasterData)
		{
			IsUpdateFinish = true;
			return;
		}
		string tables = DataSerializer.Serialize(updateTables).ToString();
		BaseSingleton<GameApiManager>.Instance.GetMasterDataApi(tables, result =>
		{
			Dictionary<string, object> data = ((JsonWrapper)result).Dic;
			SQLiteDB db = MasterDB.Instance.Open();
			foreach (string table in updateTables)
			{
				List<object> rows = data.GetObject<List<object>>(table);
				if (rows != null)
				{
					WriteTable(db, table, rows);
					MasterDataManager.Instance.UnLoad(table);
				}
				writtenCount++;
			}
			updateTables.Clear();
			IsUpdateFinish = true;
		}, error =>
		{
			DebugUtils.LogError("MasterDataUpdater: " + error);
			IsUpdateFinish = true;
		});
	}

	/// <summary>
	/// How much of the update is done, 0 to 1.
	/// </summary>
	public float LoadUpdateLate()
	{
		if (IsUpdateFinish || updateTables.Count == 0)
		{
			return 1f;
		}
		return (float)writtenCount / updateTables.Count;
	}

	private static List<string> LocalTables()
	{
		List<string> tables = new List<string>();
		SQLiteQuery query = new SQLiteQuery(MasterDB.Instance.Open());
		if (query.Execute("SELECT name FROM sqlite_master WHERE type='table' AND name LIKE 'm\\_%' ESCAPE '\\'"))
		{
			while (query.Step())
			{
				tables.Add(query.GetString("name"));
			}
		}
		query.Release();
		return tables;
	}

	private static void WriteTable(SQLiteDB db, string table, List<object> rows)
	{
		SQLiteQuery query = new SQLiteQuery(db);
		Run(query, "BEGIN");
		Run(query, "DELETE FROM " + table);
		foreach (object row in rows)
		{
			Dictionary<string, object> columns = row as Dictionary<string, object>;
			if (columns == null || columns.Count == 0)
			{
				continue;
			}
			List<string> values = new List<string>();
			foreach (object value in columns.Values)
			{
				values.Add(Literal(value));
			}
			Run(query, "INSERT INTO " + table + " (" + string.Join(",", columns.Keys) + ") VALUES (" + string.Join(",", values) + ")");
		}
		Run(query, "COMMIT");
		query.Release();
	}

	private static void Run(SQLiteQuery query, string sql)
	{
		if (!query.Execute(sql))
		{
			DebugUtils.LogError("MasterDataUpdater: failed " + sql);
		}
		query.Release();
	}

	private static string Literal(object value)
	{
		if (value == null)
		{
			return "NULL";
		}
		if (value is bool)
		{
			return (bool)value ? "1" : "0";
		}
		if (value is long || value is int || value is double || value is float)
		{
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}
		return "'" + value.ToString().Replace("'", "''") + "'";
	}
}
