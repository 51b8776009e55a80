/*
 * Keeps a path-keyed record of asset bundle files with version, size, last-write ticks and hash,
 * and reads and writes it as a text file. Records are colon-terminated lines of
 * version,path,size,updateTime,hash; WriteFile emits them sorted highest version first and Parse
 * adds them back in that order. The NewVersion queries walk entries from the start and stop at the
 * first version not above the given one, so they depend on entries having been added newest first.
 * A size above zero marks a file to fetch, and zero or below (Remove sets -1) marks one to delete.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.IO;

public class AssetBundleFileInfo
{
	class BundleFileInfo
	{
		public string	filePath		= string.Empty;
		public long		version			= 0;
		public long		updateTime		= 0;
		public long		fileSize		= 0;
		public string	hash			= string.Empty;
	}

	Dictionary<string, BundleFileInfo> infoDict	= new Dictionary<string, BundleFileInfo>();

	public static AssetBundleFileInfo Parse(string text)
	{
		AssetBundleFileInfo infoFile = new AssetBundleFileInfo();
		
		// Each record ends in a colon; the newline WriteFile puts after it is removed by Trim, and
		// blank pieces such as the one after the last colon are skipped.
		string[] lines = text.Split(':');
		
		for (int i = 0; i < lines.Length; ++i)
		{
			lines[i] = lines[i].Trim();
			if (lines[i].Length == 0)
				continue;
			
			string[] param = lines[i].Split(',');
			
			// Fields are version, path, size, updateTime, hash; for example
			// "5,Textures/x,2048,100,ff00" adds path Textures/x at version 5 with size 2048 and
			// update time 100. Fewer than five fields or a non-numeric number throws.
			infoFile.Add(param[1], long.Parse(param[0]), long.Parse(param[2]), long.Parse(param[3]), param[4]);
		}
		
		return infoFile;
	}
	
	public static AssetBundleFileInfo ParseFile(string filePath)
	{
		AssetBundleFileInfo infoFile = new AssetBundleFileInfo();
		
		if (!File.Exists(filePath))
		{
			// A missing file gives an empty set rather than an error.
			return infoFile;
		}
		
		string fileText = File.ReadAllText(filePath);
		
		return Parse(fileText);
	}

	public void Add(string filePath, long version)
	{
		BundleFileInfo info = new BundleFileInfo();
		
		// Backslashes become slashes so that keys match the form GetBundleInfo looks up.
		info.filePath = filePath.Replace("\\", "/");
		info.version = version;
		info.hash = BundleResources.FileToMD5(info.filePath);
		
		long updateLocally = 0;
		
		if (File.Exists(info.filePath + ".meta"))
		{
			updateLocally = File.GetLastWriteTime(info.filePath + ".meta").Ticks;
			// When a .meta file sits beside the asset its MD5 is appended, giving a 64-character
			// hash, and the newer of the two write times becomes updateTime, so a change to either
			// file is seen.
			info.hash += BundleResources.FileToMD5(info.filePath + ".meta");
		}
		
		long updateFile = File.GetLastWriteTime(info.filePath).Ticks;
		
		info.updateTime = (updateLocally < updateFile) ? updateFile : updateLocally;
		info.fileSize = 0;
		
		// Dictionary.Add throws if the path is already present; the five-argument Add updates an
		// existing entry in place instead.
		infoDict.Add(info.filePath, info);
	}
	
	public void Remove(string filePath)
	{
		BundleFileInfo info = GetBundleInfo(filePath);
		
		info.fileSize = -1;
	}

	public void Add(string filePath, long version, long fileSize, long updateTime, string hash)
	{
		bool add = false;
		BundleFileInfo info = GetBundleInfo(filePath);
		
		if (info == null)
		{
			add = true;
			info = new BundleFileInfo();
		}
		
		info.filePath = filePath.Replace("\\", "/");
		info.version = version;
		info.updateTime = updateTime;
		info.hash = hash;
		info.fileSize = fileSize;
		
		if (add)
		{
			infoDict.Add(info.filePath, info);
		}
	}
	
	public void Clear()
	{
		infoDict.Clear();
	}

	BundleFileInfo[] GetBundleFileInfoFromNewVersion(long version)
	{
		List<BundleFileInfo> list = new List<BundleFileInfo>();
		
		foreach (KeyValuePair<string, BundleFileInfo> pair in infoDict)
		{
			// Stops at the first entry not newer than version, so only the leading run of newer
			// entries is returned.
			if (pair.Value.version <= version)
			{
				break;
			}
			
			list.Add(pair.Value);
		}
		
		return list.ToArray();
	}
	
	public string[] GetFilePathFromNewVersion(long  version)
	{
		BundleFileInfo[] bundleList = GetBundleFileInfoFromNewVersion(version);
		
		List<string> pathList = new List<string>();
		for (int i = 0; i < bundleList.Length; ++i)
		{
			if (bundleList[i].fileSize > 0)
			{
				pathList.Add(bundleList[i].filePath);
			}
		}
		
		return pathList.ToArray();
	}
	
	public long GetFileSizeFromNewVersion(long version)
	{
		BundleFileInfo[] bundleList = GetBundleFileInfoFromNewVersion(version);
		
		long fileSize = 0;
		for (int i = 0; i < bundleList.Length; ++i)
		{
			if (bundleList[i].fileSize > 0)
			{
				fileSize += bundleList[i].fileSize;
			}
		}
		
		return fileSize;
	}
	
	public string[] GetDeleteFileFromNewVersion(long version)
	{
		BundleFileInfo[] bundleList = GetBundleFileInfoFromNewVersion(version);
		
		List<string> pathList = new List<string>();
		for (int i = 0; i < bundleList.Length; ++i)
		{
			if (bundleList[i].fileSize <= 0)
			{
				pathList.Add(bundleList[i].filePath);
			}
		}
		
		return pathList.ToArray();
	}

	BundleFileInfo GetBundleInfo(string filePath)
	{
		filePath = filePath.Replace("\\", "/");
		
		if (infoDict.ContainsKey(filePath))
		{
			return infoDict[filePath];
		}
		else
		{
			return null;
		}
	}
	
	public string[] GetFilePaths()
	{
		string[] filePaths = new string[this.infoDict.Keys.Count];
		this.infoDict.Keys.CopyTo(filePaths, 0);
		
		return filePaths;
	}
	
	public bool ContainsFile(string filePath)
	{
		BundleFileInfo info = GetBundleInfo(filePath);
		
		if (info != null)
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	
	public long GetUpdateTime(string filePath)
	{
		BundleFileInfo info = GetBundleInfo(filePath);
		
		if (info == null)
		{
			return -1;
		}
		
		return info.updateTime;
	}
	
	public long GetVersion(string filePath)
	{
		BundleFileInfo info = GetBundleInfo(filePath);;
		
		if (info == null)
		{
			return -1;
		}
		
		return info.version;
	}
	
	public void SetVersion(string filePath, long version)
	{
		BundleFileInfo info = GetBundleInfo(filePath);;
		
		if (info == null)
		{
			return;
		}

		info.version = version;
	}
	
	public string GetHash(string filePath)
	{
		BundleFileInfo info = GetBundleInfo(filePath);;
		
		if (info == null)
		{
			return null;
		}
		
		return info.hash;
	}
	
	public long GetFileSize(string filePath)
	{
		BundleFileInfo info = GetBundleInfo(filePath);
		
		if (info == null)
		{
			return -1;
		}
		
		return info.fileSize;
	}
	
	/// <summary>
	/// Sums the first fileCount entries in enumeration order, negative sizes included.
	/// </summary>
	public long GetFileSize(int fileCount)
	{
		long fileSize = 0;
		
		int count = 0;
		
		foreach (KeyValuePair<string, BundleFileInfo> pair in infoDict)
		{
			if (count >= fileCount)
				break;
			
			fileSize += pair.Value.fileSize;
			
			++count;
		}
		
		return fileSize;
	}
	
	public void SetFileSize(string filePath, long fileSize)
	{
		BundleFileInfo info = GetBundleInfo(filePath);
		
		if (info == null)
		{
			return;
		}
		
		info.fileSize = fileSize;
	}

	
	
	public void WriteFile(string path)
	{
		List<KeyValuePair<string, BundleFileInfo>> list = new List<KeyValuePair<string, BundleFileInfo>>(infoDict);
		
		// Orders by version, highest first, then by string.Compare on the path within the same
		// version.
		list.Sort(delegate(KeyValuePair<string, BundleFileInfo> kvp1, KeyValuePair<string, BundleFileInfo> kvp2)
		          {
			if (kvp1.Value.version > kvp2.Value.version)
			{
				return -1;
			}
			
			if (kvp1.Value.version < kvp2.Value.version)
			{
				return 1;
			}
			
			return string.Compare(kvp1.Value.filePath, kvp2.Value.filePath);
		});
		
		string fileText = string.Empty;
		
		for (int i = 0; i < list.Count; ++i)
		{
			try
			{
				BundleFileInfo info;
				info = list[i].Value;
				
				fileText += info.version + "," + info.filePath + "," + info.fileSize + "," + info.updateTime + "," + info.hash + ":\n";
			}
			catch
			{
				// A record that fails to format is logged by its key and left out of the file.
				Debug.LogError(list[i].Key);
			}
		}
		
		File.WriteAllText(path, fileText);
	}
}
