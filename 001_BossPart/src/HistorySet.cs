/*
 * Keeps URL navigation history on a stack, newest on top. Add skips a URL equal to the current
 * top, BackAndPeek discards the top and returns the one beneath it, and getHistoryJson joins all
 * entries with commas.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class HistorySet
{
    //***********************************
    //遷移履歴クラス（URLをスタックで管理する）

    //URL履歴を管理するスタック
    private Stack<string> url_history = new Stack<string>();

    public string CurrentUrl
    {
        get { return url_history.Count > 0 ? url_history.Peek() : string.Empty; }
    }

    public int Count
    {
        get { return url_history.Count(); }
    }

    public void Add(string url)
    {
        DebugUtils.Log("■Add=");
        // Repeats of the top are collapsed: adding a, a, b stores two entries, b above a.
        if (string.IsNullOrEmpty(CurrentUrl) || !CurrentUrl.Equals(url))
        {
            DebugUtils.Log("■Add="+url);
            url_history.Push(url);
        }
    }

    public string BackAndPeek()
    {
        DebugUtils.Log("■BackAndPeek");
        // Needs at least one entry, as Stack.Pop throws when the stack is empty; popping the last
        // entry returns an empty string.
        url_history.Pop();

        string url = string.Empty;
        if(url_history.Count > 0)
        {
            url = url_history.Peek();
            DebugUtils.Log("■BackAndPeek Peek url:" + url);
        }
        return url;
    }

    /// <summary>
    /// CurrentUrlを取得してPopしないやつ
    /// </summary>
    /// <returns></returns>
    public string Peek()
    {
        string url = url_history.Peek();
        DebugUtils.Log("■HistorySet : Peek : " + url);

        return url;
    }

    public string getHistoryJson()
    {
        string result = string.Empty;
        // Stack enumeration runs newest first, so pushing a then b yields "b,a,".
        foreach (var item in url_history)
        {
            result = result + item + ",";
        }
        return result;
    }
}
