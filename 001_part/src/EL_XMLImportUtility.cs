using UnityEngine;
using System.Xml;

/// <summary>
/// Static hooks for XML import and export on any object.
/// </summary>
public static class EL_XMLImportUtility
{
	public static void Import(object iObject, string iXML)
	{
	}
	
	public static void Import(object iObject, XmlDocument iDocument)
	{
	}
	
	public static void Export(object iObject)
	{
	}
}
