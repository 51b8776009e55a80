// Stand-in for the SQLite kit: SQLiteQuery, a statement stepped row by row over Microsoft.Data.Sqlite.
using System;
using Microsoft.Data.Sqlite;

public class SQLiteQuery
{
	public const int SQLITE_OK = 0, SQLITE_ERROR = 1, SQLITE_ROW = 100, SQLITE_DONE = 101;
	public const int SQLITE_INTEGER = 1, SQLITE_FLOAT = 2, SQLITE_TEXT = 3, SQLITE_BLOB = 4, SQLITE_NULL = 5;

	/// <summary>Result of Step: SQLite's result code as an int, or true when a row is ready.</summary>
	public struct StepResult
	{
		public readonly int Code;
		public StepResult(int code) { Code = code; }
		public static implicit operator int(StepResult r) => r.Code;
		public static implicit operator bool(StepResult r) => r.Code == SQLITE_ROW;
		public override string ToString() => Code.ToString();
	}

	readonly SQLiteDB db;
	SqliteCommand cmd;
	SqliteDataReader reader;
	bool hasRow;

	public SQLiteQuery(SQLiteDB db) { this.db = db; }

	/// <summary>Prepares sql at once; throws SqliteException if it does not compile.</summary>
	public SQLiteQuery(SQLiteDB db, string sql) : this(db) { Prepare(sql); }

	/// <summary>Column names of the result, or null before a statement ran.</summary>
	public string[] Names { get; private set; }

	/// <summary>Prepares and starts sql; false if it fails.</summary>
	public bool Execute(string sql)
	{
		try { Prepare(sql); return true; }
		catch (Exception e) when (e is SqliteException || e is InvalidOperationException)
		{
			Release();
			return false;
		}
	}

	void Prepare(string sql)
	{
		Release();
		if (db == null || !db.IsOpen) throw new InvalidOperationException("SQLiteQuery: database is not open");
		cmd = db.Connection.CreateCommand();
		cmd.CommandText = sql;
		reader = cmd.ExecuteReader();
		var names = new string[reader.FieldCount];
		for (int i = 0; i < names.Length; i++) names[i] = reader.GetName(i);
		Names = names;
	}

	/// <summary>Moves to the next row: SQLITE_ROW, SQLITE_DONE, or the error code.</summary>
	public StepResult Step()
	{
		if (reader == null) return new StepResult(SQLITE_ERROR);
		try
		{
			hasRow = reader.Read();
			return new StepResult(hasRow ? SQLITE_ROW : SQLITE_DONE);
		}
		catch (SqliteException e)
		{
			hasRow = false;
			return new StepResult(e.SqliteErrorCode);
		}
	}

	/// <summary>True for the codes a successful step gives (OK, ROW, DONE).</summary>
	public bool CodeCheck(int code) => code == SQLITE_OK || code == SQLITE_ROW || code == SQLITE_DONE;

	int Col(string column)
	{
		if (!hasRow) throw new InvalidOperationException("SQLiteQuery: no current row");
		return reader.GetOrdinal(column);
	}

	public bool IsNULL(string column) => reader.IsDBNull(Col(column));
	public int GetInteger(string column) => reader.GetInt32(Col(column));
	public double GetDouble(string column) => reader.GetDouble(Col(column));
	public string GetString(string column) => reader.GetString(Col(column));

	/// <summary>SQLite's storage class of the column in the current row (SQLITE_INTEGER ... SQLITE_NULL).</summary>
	public int GetFieldType(string column)
	{
		int i = Col(column);
		if (reader.IsDBNull(i)) return SQLITE_NULL;
		Type t = reader.GetFieldType(i);
		if (t == typeof(long)) return SQLITE_INTEGER;
		if (t == typeof(double)) return SQLITE_FLOAT;
		if (t == typeof(string)) return SQLITE_TEXT;
		return SQLITE_BLOB;
	}

	public void Release()
	{
		reader?.Dispose();
		cmd?.Dispose();
		reader = null;
		cmd = null;
		hasRow = false;
	}
}
