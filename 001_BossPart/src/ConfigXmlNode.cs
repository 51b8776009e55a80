/*
 * Writes and reads typed configuration values as XML elements, each tagged with a "_type"
 * attribute naming its type. The Add methods create an element under a parent, optionally preceded
 * by an XML comment node. The Get methods find the first descendant element with a given name.
 * They convert its text only when "_type" matches and otherwise return the caller's default.
 * Values written as "long" have no reader in this class, and GetIntNode returns its default for
 * them.
 */
using UnityEngine;
using System.Xml;
using System;

class ConfigXmlNode
{
	/// <summary>
	/// This creates an untyped container element and returns it, so callers can nest typed values
	/// under it.
	/// </summary>
	public static XmlNode AddNode(XmlDocument xmlDocument, XmlNode parent_node, string node_name)
	{
		XmlElement child_node = xmlDocument.CreateElement(node_name);
		parent_node.AppendChild(child_node);
		
		return child_node;
	}
	
	public static void AddCommentNode(XmlDocument xmlDocument, XmlNode parent_node, string comment)
	{
		// The name and namespace arguments are ignored for comment nodes, which carry only text.
		XmlNode commentNode = xmlDocument.CreateNode(XmlNodeType.Comment, string.Empty, string.Empty);
		commentNode.InnerText = comment;
		parent_node.AppendChild(commentNode);
	}
	
	// String
	public static void AddStringNode(XmlDocument xmlDocument, XmlNode parent_node, string elem_name, string value, string comment)
	{
		// An empty comment string writes no comment. Otherwise the comment becomes a sibling
		// placed just before the value element.
		if (comment != string.Empty)
		{
			AddCommentNode(xmlDocument, parent_node, comment);
		}

		XmlElement child_node = xmlDocument.CreateElement(elem_name);

		child_node.SetAttribute("_type", "string");
		child_node.InnerText = value;

		parent_node.AppendChild(child_node);
	}
	
	// Int
	public static void AddIntNode(XmlDocument xmlDocument, XmlNode parent_node, string elem_name, int value, string comment)
	{
		if (comment != string.Empty)
		{
			AddCommentNode(xmlDocument, parent_node, comment);
		}

		XmlElement child_node = xmlDocument.CreateElement(elem_name);

		child_node.SetAttribute("_type", "int");
		child_node.InnerText = Convert.ToString(value);

		parent_node.AppendChild(child_node);
	}
	
	// Long
	public static void AddIntNode(XmlDocument xmlDocument, XmlNode parent_node, string elem_name, Int64 value, string comment)
	{
		if (comment != string.Empty)
		{
			AddCommentNode(xmlDocument, parent_node, comment);
		}
		
		XmlElement child_node = xmlDocument.CreateElement(elem_name);
		
		child_node.SetAttribute("_type", "long");
		child_node.InnerText = Convert.ToString(value);
		
		parent_node.AppendChild(child_node);
	}
	
	// Bool
	public static void AddBoolNode(XmlDocument xmlDocument, XmlNode parent_node, string elem_name, bool value, string comment)
	{
		if (comment != string.Empty)
		{
			AddCommentNode(xmlDocument, parent_node, comment);
		}

		XmlElement child_node = xmlDocument.CreateElement(elem_name);

		child_node.SetAttribute("_type", "bool");
		// Booleans are written as "True" or "False", which Convert.ToBoolean in GetBoolNode reads
		// back case-insensitively.
		child_node.InnerText = Convert.ToString(value);

		parent_node.AppendChild(child_node);
	}
	
	// Float
	public static void AddFloatNode(XmlDocument xmlDocument, XmlNode parent_node, string elem_name, float value, string comment)
	{
		if (comment != string.Empty)
		{
			AddCommentNode(xmlDocument, parent_node, comment);
		}
		
		XmlElement child_node = xmlDocument.CreateElement(elem_name);

		child_node.SetAttribute("_type", "float");
		child_node.InnerText = value.ToString();
		
		parent_node.AppendChild(child_node);
	}

	// String
	public static string GetStringNode(XmlNode parent_node, string name, string default_string)
	{
		// GetElementsByTagName searches all descendants, not just direct children. Item(0) takes
		// the first match in document order, or null when there is none. The parent must be an
		// element for the cast.
		XmlNodeList nodelist_char = ((XmlElement)parent_node).GetElementsByTagName(name);
		XmlElement element = (XmlElement)nodelist_char.Item(0);
		if (element != null)
		{
			string type;
			type = element.GetAttribute("_type");
			// A type mismatch falls back to the default. For example, a "float" element read with
			// GetStringNode returns default_string.
			if (type == "string")
			{
				return element.InnerText;
			}
		}

		return default_string;
	}
	
	// Int
	public static int GetIntNode(XmlNode parent_node, string name, int default_value)
	{
		XmlNodeList nodelist_char = ((XmlElement)parent_node).GetElementsByTagName(name);
		XmlElement element = (XmlElement)nodelist_char.Item(0);
		if (element != null)
		{
			string type;
			type = element.GetAttribute("_type");
			if (type == "int")
			{
				// A matching type with non-numeric text throws FormatException rather than
				// returning the default.
				return Convert.ToInt32(element.InnerText);
			}
		}

		return default_value;
	}
	
	// bool
	public static bool GetBoolNode(XmlNode parent_node, string name, bool default_value)
	{
		XmlNodeList nodelist_char = ((XmlElement)parent_node).GetElementsByTagName(name);
		XmlElement element = (XmlElement)nodelist_char.Item(0);
		if (element != null)
		{
			string type;
			type = element.GetAttribute("_type");
			if (type == "bool")
			{
				return Convert.ToBoolean(element.InnerText);
			}
		}
		
		return default_value;
	}
	
	// float
	public static float GetFloatNode(XmlNode parent_node, string name, float default_value)
	{
		XmlNodeList nodelist_char = ((XmlElement)parent_node).GetElementsByTagName(name);
		XmlElement element = (XmlElement)nodelist_char.Item(0);
		if (element != null)
		{
			string type;
			type = element.GetAttribute("_type");
			if (type == "float")
			{
				// The text is parsed as a double and then narrowed to float.
				return (float)Convert.ToDouble(element.InnerText);
			}
		}
		
		return default_value;
	}

}
