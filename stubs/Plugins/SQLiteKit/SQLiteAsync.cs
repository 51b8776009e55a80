// Stand-in for the SQLite kit: SQLiteAsync, the asynchronous front of SQLiteDB (callbacks come in a later frame).
using System;

public class SQLiteAsync
{
	readonly SQLiteDB db = new SQLiteDB();
	ThreadQueue queue;

	public bool IsOpen => db.IsOpen;

	void Run(Action job)
	{
		if (queue == null) queue = ThreadQueue.Create();
		queue.Add(job);
	}

	/// <summary>Opens path at once and returns the database this object works on.</summary>
	public SQLiteDB Open(string path)
	{
		if (!db.IsOpen || db.Path != path) db.Open(path);
		return db;
	}

	/// <summary>Opens path in a later frame, then calls callback(succeeded, state).</summary>
	public void Open(string path, Action<bool, object> callback, object state)
	{
		Run(() =>
		{
			bool ok;
			try { Open(path); ok = true; }
			catch (Exception e) { UnityEngine.Debug.LogError("SQLiteAsync.Open: " + e.Message); ok = false; }
			callback?.Invoke(ok, state);
		});
	}

	/// <summary>Runs sql in a later frame and calls callback(query, state) with the query before its first Step,
	/// or with null if it failed; the query is released after the callback.</summary>
	public void Query(string sql, Action<SQLiteQuery, object> callback, object state)
	{
		Run(() =>
		{
			var qr = new SQLiteQuery(db);
			bool ok = qr.Execute(sql);
			if (!ok) UnityEngine.Debug.LogError("SQLiteAsync.Query failed: " + sql);
			try { callback?.Invoke(ok ? qr : null, state); }
			finally { qr.Release(); }
		});
	}

	/// <summary>Closes in a later frame, then calls callback(state).</summary>
	public void Close(Action<object> callback = null, object state = null)
	{
		Run(() =>
		{
			db.Close();
			callback?.Invoke(state);
		});
	}
}
