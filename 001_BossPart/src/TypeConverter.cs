using System;
using System.Globalization;

/// <summary>
/// Converts a saved value (text or a number) to the asked type; default(T) when it cannot.
/// </summary>
public static class TypeConverter
{
	public static T Convert<T>(object value)
	{
		if (value is T)
		{
			return (T)value;
		}
		if (value == null)
		{
			return default(T);
		}
		Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
		try
		{
			if (type.IsEnum)
			{
				return (T)Enum.Parse(type, value.ToString());
			}
			return (T)System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}
		catch (Exception)
		{
			return default(T);
		}
	}
}
