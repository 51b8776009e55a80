using System.Collections.Generic;

/// <summary>
/// An API reply handed to success callbacks: its raw text and, when it is a JSON object, the
/// parsed object.
/// </summary>
public class JsonWrapper
{
	public string Text;
	public Dictionary<string, object> Dic;
}
