using System.Collections.Generic;

/// <summary>
/// The web view's page history: sets of page paths (under the server's base URL), the newest set
/// last; going back walks the newest set and then the older ones.
/// </summary>
public class WebViewHistory
{
	private static WebViewHistory instance;

	public static WebViewHistory Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new WebViewHistory();
			}
			return instance;
		}
	}

	/// <summary>
	/// True from a step back until the next page is recorded.
	/// </summary>
	public static bool IsBack { get; private set; }

	public List<HistorySet> history_set_list = new List<HistorySet>();

	public void AddNewHistorySet()
	{
		history_set_list.Add(new HistorySet());
	}

	public void Add(string url)
	{
		IsBack = false;
		if (string.IsNullOrEmpty(url))
		{
			return;
		}
		if (url.StartsWith(EnvironmentConfig.BaseURL))
		{
			url = url.Substring(EnvironmentConfig.BaseURL.Length);
		}
		if (!url.StartsWith("/"))
		{
			url = "/" + url;
		}
		if (history_set_list.Count == 0)
		{
			AddNewHistorySet();
		}
		history_set_list[history_set_list.Count - 1].Add(url);
	}

	/// <summary>
	/// Drops the newest set of pages, so the set before it is the current one.
	/// </summary>
	public void HistorySetPop()
	{
		DropEmptySets();
		if (history_set_list.Count > 0)
		{
			history_set_list.RemoveAt(history_set_list.Count - 1);
		}
	}

	public void RemoveCurrentHistorySet()
	{
		HistorySetPop();
	}

	/// <summary>
	/// Drops the current page and returns the one before it (empty when there is none).
	/// </summary>
	public string BackAndPeek()
	{
		IsBack = true;
		DropEmptySets();
		if (history_set_list.Count == 0)
		{
			return string.Empty;
		}
		string url = history_set_list[history_set_list.Count - 1].BackAndPeek();
		if (string.IsNullOrEmpty(url))
		{
			DropEmptySets();
			url = Peek();
		}
		return url;
	}

	/// <summary>
	/// The current page, kept in the history (empty when there is none).
	/// </summary>
	public string Peek()
	{
		DropEmptySets();
		return history_set_list.Count > 0 ? history_set_list[history_set_list.Count - 1].CurrentUrl : string.Empty;
	}

	private void DropEmptySets()
	{
		while (history_set_list.Count > 0 && history_set_list[history_set_list.Count - 1].Count == 0)
		{
			history_set_list.RemoveAt(history_set_list.Count - 1);
		}
	}
}
