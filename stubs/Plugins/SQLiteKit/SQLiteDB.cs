// Stand-in for the SQLite kit: SQLiteDB, a database file opened through Microsoft.Data.Sqlite.
using Microsoft.Data.Sqlite;

public class SQLiteDB
{
	internal SqliteConnection Connection { get; private set; }
	public string Path { get; private set; }
	public bool IsOpen => Connection != null;

	/// <summary>Opens (creating if missing) the database file at path.</summary>
	public void Open(string path)
	{
		Close();
		var c = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path, Pooling = false }.ToString());
		c.Open();
		Connection = c;
		Path = path;
	}

	/// <summary>Passes the key on as PRAGMA key; the bundled SQLite build has no cipher and ignores it.</summary>
	public void Key(string key)
	{
		using var cmd = Connection.CreateCommand();
		cmd.CommandText = "PRAGMA key = '" + (key ?? "").Replace("'", "''") + "'";
		cmd.ExecuteNonQuery();
	}

	public void Close()
	{
		if (Connection == null) return;
		Connection.Dispose();
		Connection = null;
	}
}
