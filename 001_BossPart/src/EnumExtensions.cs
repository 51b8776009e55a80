using System;

/// <summary>
/// Helpers over enum values.
/// </summary>
public static class EnumExtensions
{
	public static int ToInt(this Enum value)
	{
		return Convert.ToInt32(value);
	}
}
