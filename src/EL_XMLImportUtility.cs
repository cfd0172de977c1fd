using UnityEngine;
using System;
using System.Collections.Generic;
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

			XmlAttributeOverrides lOverrides = new XmlAttributeOverrides();
			IgnoreReadOnlyProperties(lField.FieldType, lOverrides, new HashSet<Type>());
			XmlSerializer lSerializer = new XmlSerializer(lField.FieldType, lOverrides, null, new XmlRootAttribute(lNode.Name), null);
			using (XmlNodeReader lReader = new XmlNodeReader(lNode))
			{
				lField.SetValue(iObject, lSerializer.Deserialize(lReader));
			}
		}
	}
	
	/// <summary>
	/// Public properties without a public setter (runtime state such as a player's experience) are not data:
	/// the serializer is told to skip them, in the type and in every type its fields hold.
	/// </summary>
	private static void IgnoreReadOnlyProperties(Type iType, XmlAttributeOverrides iOverrides, HashSet<Type> iVisited)
	{
		if (iType.IsArray)
			iType = iType.GetElementType();
		if (iType.IsPrimitive || iType == typeof(string) || !iVisited.Add(iType))
			return;

		foreach (PropertyInfo lProperty in iType.GetProperties(BindingFlags.Instance | BindingFlags.Public))
		{
			if (lProperty.GetSetMethod() == null)
				iOverrides.Add(iType, lProperty.Name, new XmlAttributes { XmlIgnore = true });
		}
		foreach (FieldInfo lField in iType.GetFields(BindingFlags.Instance | BindingFlags.Public))
			IgnoreReadOnlyProperties(lField.FieldType, iOverrides, iVisited);
	}
	
	public static void Export(object iObject)
	{
	}
}
