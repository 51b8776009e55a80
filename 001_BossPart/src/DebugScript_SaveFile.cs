using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;

public class DebugScript_SaveFile
{
	private string fileName = string.Empty;
	
	private Dictionary<string, string> values = new Dictionary<string, string>();
	
	
	/// <summary>
	/// セーブデータをfileNameの名前で作成する。
	/// </summary>
	/// <param name="fileName"></param>
	public DebugScript_SaveFile(string fileName)
	{
		values.Clear();
		
		this.fileName = fileName;
		
		if (File.Exists(FilePath))
		{
			
			string fileData = File.ReadAllText(FilePath);
			
			
			// Entries split on commas and then on '=', so a key or value containing either
			// character cannot round-trip through the file.
			string[] keys = fileData.Split(',');
			
			
			for (int i = 0; i < keys.Length; i++)
			{
				string[] keyAndValue = keys[i].Split('=');
				// An entry with no '=' or more than one is skipped; this also drops the trailing
				// empty entry left by the final comma SaveFile writes.
				if (keyAndValue.Length != 2)
				{
					continue;
				}
				
				
				string key = keyAndValue[0].Trim();
				string value = keyAndValue[1].Trim();
				
				
				// Empty keys or values after trimming are dropped here, matching the filter in
				// SaveFile.
				if (!string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(value))
				{
					
					// A key repeated in the file keeps the last value read.
					SetValue(key, value);
				}
			}
		}
	}
	
	
	/// <summary>
	/// セーブデータを保存するディレクトリ。
	/// </summary>
	/// <value>The save directory.</value>
	private static string SaveDirectory
	{
		get { return Application.persistentDataPath + "/"; }
	}
	
	
	
	/// <summary>
	///  ファイルの名前。
	/// </summary>
	/// <value>The name of the file.</value>
	public string FileName
	{
		get { return fileName; }
	}
	
	
	/// <summary>
	/// ファイルのパス。
	/// </summary>
	/// <value>The file path.</value>
	public string FilePath
	{
		get { return SaveDirectory + FileName + ".txt"; }
	}
	
	
	
	/// <summary>
	/// セーブデータから、keyで指定したデータを取得する(存在しない場合はdefault( T))。
	/// </summary>
	/// <returns>The value.</returns>
	/// <param name="key">Key.</param>
	/// <typeparam name="T">The 1st type parameter.</typeparam>
	public T GetValue<T>(string key)
	{
		return GetValue<T>(key, default(T));
	}
	
	
	/// <summary>
	/// セーブデータから、keyで指定したデータを取得する(存在しない場合はdefaultValueの値)。
	/// </summary>
	/// <returns>The value.</returns>
	/// <param name="key">Key.</param>
	/// <param name="defaultValue">Default value.</param>
	/// <typeparam name="T">The 1st type parameter.</typeparam>
	public T GetValue<T>(string key, T defaultValue)
	{
		if (values.ContainsKey(key) == false)
		{
			return defaultValue;
		}
		
		// Only existing keys reach the conversion; defaultValue is returned just for a missing
		// key, not for a value that fails to convert.
		return TypeConverter.Convert<T>(values[key]);
	}
	
	
	
	/// <summary>
	/// セーブデータ上で、keyで指定したデータをvalueに変更する。
	/// 即座にファイルの書き込みをしない場合は、SaveFileで別途書き込む必要があります。
	/// </summary>
	/// <param name="key">Key.</param>
	/// <param name="value">Value.</param>
	public void SetValue(string key, string value, bool isSaveNow = false)
	{
		values[key] = value;
		
		if (isSaveNow == true)
		{
			SaveFile();
		}
	}
	
	
	
	
	/// <summary>
	/// セーブデータをファイルに書き込む。
	/// SetValueで isSaveNow を falseにしている場合などは、一度まとめてこちらで保存する。
	/// </summary>
	public void SaveFile()
	{
		string fileData = string.Empty;
		
		foreach (KeyValuePair<string, string> item in values)
		{
			if (string.IsNullOrEmpty(item.Key) == true || string.IsNullOrEmpty(item.Value) == true)
			{
				continue;
			}
			
			
			// Each entry ends with ",\n"; the loader splits on commas and trims, which removes the
			// newline again.
			fileData += item.Key + "=" + item.Value + "," + "\n";
		}
		
		
		// The whole file is rewritten from memory each time, so entries removed from values
		// disappear from disk.
		File.WriteAllText(FilePath, fileData);
	}
}
