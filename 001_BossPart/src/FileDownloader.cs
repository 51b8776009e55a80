using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Downloads one file to a path, polled by its owner each frame.
/// </summary>
public class FileDownloader : IDisposable
{
	private WWW www;
	private readonly string savePath;
	private DateTime lastUpdate = DateTime.Now;
	private float lastProgress = -1f;
	private bool saved = false;

	public FileDownloader(string url, string savePath)
	{
		this.savePath = savePath;
		www = new WWW(url);
	}

	/// <summary>
	/// Milliseconds since the download last moved on.
	/// </summary>
	public double TimeFromUpdate
	{
		get
		{
			if (www != null && www.progress != lastProgress)
			{
				lastProgress = www.progress;
				lastUpdate = DateTime.Now;
			}
			return (DateTime.Now - lastUpdate).TotalMilliseconds;
		}
	}

	/// <summary>
	/// True while bytes are arriving.
	/// </summary>
	public bool IsDownloaded
	{
		get { return www != null && !www.isDone && www.progress > 0f; }
	}

	/// <summary>
	/// True once the file is saved (or the download failed: then DownloadByte is 0).
	/// </summary>
	public bool IsFinished
	{
		get
		{
			if (www == null || !www.isDone)
			{
				return false;
			}
			if (!saved && string.IsNullOrEmpty(www.error))
			{
				File.WriteAllBytes(savePath, www.bytes);
				saved = true;
			}
			return true;
		}
	}

	public long DownloadByte
	{
		get
		{
			if (www == null)
			{
				return 0;
			}
			if (www.isDone)
			{
				return string.IsNullOrEmpty(www.error) ? www.bytes.Length : 0;
			}
			return (long)www.bytesDownloaded;
		}
	}

	public void Dispose()
	{
		if (www != null)
		{
			www.Dispose();
			www = null;
		}
	}
}
