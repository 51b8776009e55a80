/*
 * Converts between objects and JSON text using MiniJSON. Serialize passes dictionaries and lists
 * straight through. For any other object, it first turns the public, non-indexed properties into a
 * name-to-value dictionary. Deserialize returns a dictionary found in the parsed JSON, either at
 * the top level or as the first qualifying element of a top-level list. The other Deserialize
 * overloads build on it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using MiniJSON;

public class DataSerializer
{
	public static object Serialize(object data)
	{
		Type type = data.GetType();
		
		//Dictionary等の複数要素を持つクラスならば、そのままシリアライズしちゃう
		if (typeof(IDictionary)   .IsAssignableFrom(type) ||
			typeof(IList)   .IsAssignableFrom(type))
		{
			return Json.Serialize(data);
		}
		
		// GetProperties with no flags returns public instance and static properties. Values are
		// stored as they are, and nested objects are left to Json.Serialize.
		PropertyInfo[] properties = type.GetProperties();
		
		Dictionary<string, object> dic = new Dictionary<string, object>();
		
		foreach (PropertyInfo property in properties)
		{
			int argLength = property.GetIndexParameters().Length;
			// Indexed properties need index values and cannot be read as a single value, so they are skipped.
			if (argLength > 0)
			{
				continue;
			}
			// Only properties with no index parameters reach this point, so args is always
			// replaced by null below.
			object[] args = new object[]{argLength};
			
			//引数がない時はnullを渡す
			if (argLength == 0)
			{
				args = null;
			}
			
			dic[property.Name] = property.GetValue(data, args);
		}
		
		return Json.Serialize(dic);
	}
	
	public static Dictionary<string , object> Deserialize(object data)
	{
		// The input is turned into text with ToString, so a string is parsed as-is.
		object CurrentData = Json.Deserialize(data.ToString());
		
		Type type = CurrentData != null ? CurrentData.GetType() : typeof(object);
		
		if (typeof(IDictionary).IsAssignableFrom(type))
		{
			return (Dictionary<string, object>)(CurrentData);
		}
		
		if (typeof(IList).IsAssignableFrom(type))
		{
			// Elements are scanned in order. The first one that is a dictionary, or a string that
			// parses to one, is returned, and any others are skipped.
			foreach(object CurrentData2 in (List<object>)CurrentData)
			{
				if(typeof(IDictionary).IsAssignableFrom(CurrentData2.GetType()))
				{
					return (Dictionary<string, object>)CurrentData2;
				}
				else if(CurrentData2.GetType().Equals(typeof(string)))
				{
					object JSONData = Json.Deserialize(CurrentData2.ToString());
					if(JSONData != null && typeof(IDictionary).IsAssignableFrom(JSONData.GetType()))
					{
						return (Dictionary<string, object>)JSONData;
					}
				}
				
			}
		}
		
		DebugUtils.LogError("send data is not dictionary!!");
		// Null is returned after logging when no dictionary can be found.
		return null;
	}


	/// <summary>
	/// デシリアライズして、keyの値をtypeに変換して返す(無ければtypeの既定値)
	/// </summary>
	public static object Deserialize(object data, string key, Type type)
	{
		Dictionary<string, object> dic = Deserialize(data);
		// The default is the type's zero value for value types, for example 0 for int, and null
		// for reference types.
		object defaultValue = type.IsValueType ? Activator.CreateInstance(type) : null;
		if (dic == null || !dic.ContainsKey(key) || dic[key] == null)
		{
			return defaultValue;
		}
		// Conversion uses the invariant culture. For example, a long 5 with typeof(int) gives 5,
		// and "1.5" with typeof(double) gives 1.5. Incompatible values throw.
		return Convert.ChangeType(dic[key], type, System.Globalization.CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// デシリアライズ
	/// string -> TYPE
	/// </summary>
	public static T Deserialize<T>(object data)
	{
		// This is a direct cast, so T must match the type MiniJSON produces, such as
		// Dictionary<string, object> or List<object>.
		return (T)Json.Deserialize(data.ToString());
	}

}
