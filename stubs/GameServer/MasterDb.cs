// Stand-in for the game's servers: the master database, built at start from schema.sql and seed.sql.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Data.Sqlite;

namespace GameServerStandIn;

public class MasterDb
{
	public readonly byte[] FileBytes;
	public readonly string UpdatedAt;
	public readonly string DataVersion;
	private readonly string path;

	public MasterDb()
	{
		path = Path.Combine(Path.GetTempPath(), "gameserver_master_" + Guid.NewGuid().ToString("N") + ".db");
		using (var con = new SqliteConnection("Data Source=" + path + ";Pooling=False"))
		{
			con.Open();
			foreach (string file in new[] { "schema.sql", "seed.sql" })
			{
				using var tx = con.BeginTransaction();
				using var cmd = con.CreateCommand();
				cmd.Transaction = tx;
				using var stream = typeof(MasterDb).Assembly.GetManifestResourceStream(file);
				cmd.CommandText = new StreamReader(stream).ReadToEnd();
				cmd.ExecuteNonQuery();
				tx.Commit();
			}
		}
		FileBytes = File.ReadAllBytes(path);
		// The version follows the content: the same schema and seed give the same version.
		uint hash = 2166136261;
		foreach (byte b in FileBytes) { hash = (hash ^ b) * 16777619; }
		DataVersion = (hash % 900000 + 100000).ToString();
		UpdatedAt = new DateTime(2000, 1, 1).AddSeconds(hash % 100000000).ToString("yyyy-MM-dd HH:mm:ss");
	}

	public void Delete()
	{
		try { File.Delete(path); } catch (IOException) { }
	}

	public List<string> Tables()
	{
		var list = new List<string>();
		using var con = new SqliteConnection("Data Source=" + path + ";Mode=ReadOnly;Pooling=False");
		con.Open();
		using var cmd = con.CreateCommand();
		cmd.CommandText = "SELECT name FROM sqlite_master WHERE type = 'table' ORDER BY name";
		using var r = cmd.ExecuteReader();
		while (r.Read()) { list.Add(r.GetString(0)); }
		return list;
	}

	/// <summary>All rows of one table as column-name dictionaries (integers as long, reals as double).</summary>
	public List<Dictionary<string, object>> Rows(string table, string where = null, params (string, object)[] args)
	{
		var list = new List<Dictionary<string, object>>();
		using var con = new SqliteConnection("Data Source=" + path + ";Mode=ReadOnly;Pooling=False");
		con.Open();
		using var check = con.CreateCommand();
		check.CommandText = "SELECT count(*) FROM sqlite_master WHERE type = 'table' AND name = $t";
		check.Parameters.AddWithValue("$t", table);
		if ((long)check.ExecuteScalar() == 0) { return list; }
		using var cmd = con.CreateCommand();
		cmd.CommandText = "SELECT * FROM \"" + table + "\"" + (where != null ? " WHERE " + where : "");
		foreach (var (name, value) in args) { cmd.Parameters.AddWithValue(name, value); }
		using var r = cmd.ExecuteReader();
		while (r.Read())
		{
			var row = new Dictionary<string, object>();
			for (int i = 0; i < r.FieldCount; i++) { row[r.GetName(i)] = r.IsDBNull(i) ? null : r.GetValue(i); }
			list.Add(row);
		}
		return list;
	}

	public Dictionary<string, object> Row(string table, string key, long id)
	{
		var rows = Rows(table, key + " = $id", ("$id", id));
		return rows.Count > 0 ? rows[0] : null;
	}
}
