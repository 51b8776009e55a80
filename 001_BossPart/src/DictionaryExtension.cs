// Most callers read these extensions without importing the namespace, a few import or name it.
global using CommonLogic;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace CommonLogic
{
	/// <summary>
	/// Typed reads from a parsed JSON object (numbers arrive as long or double, so they are
	/// converted to the asked type).
	/// </summary>
	public static class DictionaryExtension
	{
		/// <summary>
		/// The value under key converted to T, or T's default when the key is missing, the value
		/// is null or cannot be converted. With logMissing a missing key is logged.
		/// </summary>
		public static T GetObject<T>(this Dictionary<string, object> dic, string key, bool logMissing = false)
		{
			object value;
			if (dic == null || key == null || !dic.TryGetValue(key, out value) || value == null)
			{
				if (logMissing)
				{
					DebugUtils.LogWarning("DictionaryExtension: no value for " + key);
				}
				return default(T);
			}
			if (value is T)
			{
				return (T)value;
			}
			Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
			try
			{
				if (type == typeof(bool) && !(value is string))
				{
					return (T)(object)(Convert.ToDouble(value, CultureInfo.InvariantCulture) != 0);
				}
				if (type == typeof(bool) && (string)value == "1")
				{
					return (T)(object)true;
				}
				if (type == typeof(bool) && (string)value == "0")
				{
					return (T)(object)false;
				}
				if ((type == typeof(int) || type == typeof(long)) && value is string)
				{
					value = double.Parse((string)value, CultureInfo.InvariantCulture);
				}
				if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
				{
					return (T)Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
				}
			}
			catch (Exception)
			{
			}
			return default(T);
		}

		/// <summary>
		/// True when the key holds an object (a dictionary).
		/// </summary>
		public static bool IsDictionary(this Dictionary<string, object> dic, string key)
		{
			object value;
			return dic != null && dic.TryGetValue(key, out value) && value is Dictionary<string, object>;
		}

		/// <summary>
		/// True when the key is missing or holds null or an empty string.
		/// </summary>
		public static bool IsEmpty(this Dictionary<string, object> dic, string key)
		{
			object value;
			if (dic == null || !dic.TryGetValue(key, out value) || value == null)
			{
				return true;
			}
			return value is string && ((string)value).Length == 0;
		}
	}
}
