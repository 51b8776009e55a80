// Stand-in for the web view plug-ins' page engine: a plain browser that fetches pages through WWW and reads their text and links (scripts are kept, not run).
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class WebBrowser
{
	static readonly Regex LinkTag = new Regex("<a\\b[^>]*?\\bhref\\s*=\\s*(?:\"([^\"]*)\"|'([^']*)')[^>]*>(.*?)</a\\s*>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
	static readonly Regex Hidden = new Regex("<(script|style|head)\\b.*?</\\1\\s*>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
	static readonly Regex LineBreak = new Regex("<br\\b[^>]*>|</(p|li|h\\d|tr|div|ul|ol|table|title)\\s*>", RegexOptions.IgnoreCase);
	static readonly Regex Tag = new Regex("<[^>]*>");

	WWW www;

	public string Url { get; private set; }
	/// <summary>The page's HTML as the server sent it (null while loading).</summary>
	public string Text { get; private set; }
	public string Error { get; private set; }
	/// <summary>The pages before this one, oldest first.</summary>
	public List<string> History { get; } = new List<string>();
	public bool IsLoading => www != null;
	/// <summary>Called with the URL when a page has loaded.</summary>
	public Action<string> Loaded;

	public void LoadURL(string url)
	{
		if (Url != null) History.Add(Url);
		Fetch(url);
	}

	public void GoBack()
	{
		if (History.Count == 0) return;
		string url = History[History.Count - 1];
		History.RemoveAt(History.Count - 1);
		Fetch(url);
	}

	public void Reload()
	{
		if (Url != null) Fetch(Url);
	}

	void Fetch(string url)
	{
		www?.Dispose();
		Url = url;
		Text = Error = null;
		var headers = new Dictionary<string, string> { ["Accept"] = "text/html", ["User-Agent"] = WebViewObject.UserAgent };
		www = new WWW(url, null, headers);
	}

	/// <summary>Takes in the page once its request has finished (each frame).</summary>
	public void Poll()
	{
		if (www == null || !www.isDone) return;
		Text = www.text;
		Error = www.error;
		www.Dispose();
		www = null;
		Loaded?.Invoke(Url);
	}

	/// <summary>The page's links in order: their text and their address (relative ones made absolute).</summary>
	public List<KeyValuePair<string, string>> Links
	{
		get
		{
			var links = new List<KeyValuePair<string, string>>();
			if (Text == null) return links;
			foreach (Match m in LinkTag.Matches(Text))
			{
				string href = System.Net.WebUtility.HtmlDecode(m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value).Trim();
				links.Add(new KeyValuePair<string, string>(Plain(m.Groups[3].Value), Resolve(href)));
			}
			return links;
		}
	}

	string Resolve(string href)
	{
		if (href.StartsWith("unity:", StringComparison.OrdinalIgnoreCase) || Url == null) return href;
		return Uri.TryCreate(new Uri(Url), href, out Uri u) ? u.AbsoluteUri : href;
	}

	/// <summary>The link whose text is TEXT, or else the first whose text contains it (case aside); null when none.</summary>
	public KeyValuePair<string, string>? FindLink(string text)
	{
		KeyValuePair<string, string>? found = null;
		foreach (var link in Links)
		{
			if (link.Key.Equals(text, StringComparison.OrdinalIgnoreCase)) return link;
			if (found == null && link.Key.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0) found = link;
		}
		return found;
	}

	/// <summary>The page as a reader sees it: its text a block a line, each link's text in brackets.</summary>
	public string PageText()
	{
		if (Text == null) return "";
		string s = Hidden.Replace(Text, "");
		s = LinkTag.Replace(s, m => "[" + Plain(m.Groups[3].Value) + "]");
		s = LineBreak.Replace(s, "\n");
		var lines = new List<string>();
		foreach (string line in System.Net.WebUtility.HtmlDecode(Tag.Replace(s, " ")).Split('\n'))
		{
			string t = Regex.Replace(line, "\\s+", " ").Trim();
			if (t.Length > 0) lines.Add(t);
		}
		return string.Join("\n", lines);
	}

	static string Plain(string html) => Regex.Replace(System.Net.WebUtility.HtmlDecode(Tag.Replace(html, " ")), "\\s+", " ").Trim();
}
