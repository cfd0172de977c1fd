using UnityEngine;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;

/// <summary>
/// Static hooks for XML import and export on any object.
/// </summary>
public static class EL_XMLImportUtility
{
	public static void Import(object iObject, string iXML)
	{
		XmlDocument lDocument = new XmlDocument();
		lDocument.LoadXml(iXML);
		Import(iObject, lDocument);
	}
	
	/// <summary>
	/// Each child element of the root that names a public field is deserialized into that field's type;
	/// other elements are left alone.
	/// </summary>
	public static void Import(object iObject, XmlDocument iDocument)
	{
		foreach (XmlNode lNode in iDocument.DocumentElement.ChildNodes)
		{
			if (lNode.NodeType != XmlNodeType.Element)
				continue;

			FieldInfo lField = iObject.GetType().GetField(lNode.Name, BindingFlags.Instance | BindingFlags.Public);
			if (lField == null)
				continue;

			XmlSerializer lSerializer = new XmlSerializer(lField.FieldType, new XmlRootAttribute(lNode.Name));
			using (XmlNodeReader lReader = new XmlNodeReader(lNode))
			{
				lField.SetValue(iObject, lSerializer.Deserialize(lReader));
			}
		}
	}
	
	public static void Export(object iObject)
	{
	}
}
