/// <summary>
/// Limits for showing long server texts.
/// </summary>
public static class LongMessageDialog
{
	public const int MAX_MESSAGE_SIZE = 1000;

	/// <summary>
	/// At most length characters of text from start (fewer when the text is shorter).
	/// </summary>
	public static string Span(this string text, int start, int length)
	{
		if (string.IsNullOrEmpty(text) || start >= text.Length)
		{
			return string.Empty;
		}
		return text.Substring(start, System.Math.Min(length, text.Length - start));
	}
}
