using UnityEngine;
using System.Collections.Generic;

public class GetParamKeyValueConvert : MonoBehaviour {


	/// <summary>
	/// Keyにパラメータ名、Valueに値を入れたDictionaryを
	/// ?name=value&...の形式に書き換えて文字列を返す
	/// </summary>
	/// <returns>?name=value&...の形式の文字列</returns>
	public static string BuildQueryParameterFromKeyValue(Dictionary<string, string> args_param)
	{
		//クエリパラメータにいれる値のリスト
		var param_list = new List<string>();
		
		//dictionaryの中身を順に見ていく
		args_param.Each((pair, i)=> 
		                {
							//nameとvalueを変数に入れて
							param_list.Add(pair.Key + "=" + pair.Value);
		                });

		//先頭に？を入れて
		return "?" + string.Join ("&",param_list.ToArray());
	}

	/// <summary>
	/// 引数Urlから、GET引数の文字列を切り出し、Keyにパラメータ名、Valueに値を格納した
	/// Dictionaryを返す
	/// </summary>
	/// <param name="url">the url query string</param>
	/// <returns>Dictionary<string, string>の形式の結果,
	/// EX: "http://hoge/?hoge=moge" => Dictionary<string, string>{hoge, moge}
	/// </returns>
	public static Dictionary<string, string> BuildKeyValueFromUrl(string url)
	{
		//返すためのDictionary
		var resultDictionary = new Dictionary<string, string>();

		//nullを参照するとあれなので
		if (url == null || url.Equals(string.Empty))
		{
			// Null or empty input gives an empty dictionary rather than an exception.
			return resultDictionary;
		}

		//urlを?で切って
		var query_string = url.Split(new [] {'?'});

		//2つじゃなきゃ不明なURLだと思うので空のDictionaryを返す
		if (query_string.Length < 2)
		{
			// No '?' in the URL means there is no query, so the result is empty.
			return resultDictionary;
		}

		//クエリパラメータをチェック
		var param_pairs = query_string[1].Split(new [] {'&'});

		//パラメータの文字列が不正だった場合は空のDictionaryを返す
		if (param_pairs.Length < 1)
		{
			return resultDictionary;
		}

		//セットされてるKVペアの数だけ
		foreach (var keyvalue in param_pairs)
		{
			//KVペアは=で区切られてるので
			var nameAndValue = keyvalue.Split(new [] {'='});

			//不正だったら途中のDictionaryを返しちゃう
			if (nameAndValue.Length < 2)
			{
				// Parsing stops at the first segment without '='; pairs already added are kept,
				// e.g. "?a=1&b&c=3" gives only {a:1}.
				break;
			}

			//名前と値をDictionaryに追加。名前と値が==連続してたとかだったら怖いので無視
			resultDictionary[nameAndValue[0]] = nameAndValue[1];
		}

		return resultDictionary;
	}
}
