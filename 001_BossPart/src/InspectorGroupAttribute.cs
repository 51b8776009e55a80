using System;

/// <summary>
/// Tells the editor's inspector how to group a behaviour's fields; it changes nothing at run time.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class InspectorGroupAttribute : Attribute
{
	public enum GroupingType
	{
		Alphabet
	}

	public InspectorGroupAttribute(GroupingType grouping)
	{
	}
}
