/// <summary>
/// How CopyComponent puts a component on its target: as a new one, over the existing one, or
/// over the existing one when there is one.
/// </summary>
public enum CopyComponentType
{
	Auto,
	Add,
	Overwrite
}
