/*
 * Singleton form of EL_XMLImport. Import fills the subclass's public fields from the assigned XML
 * asset, and Export does nothing.
 */
using UnityEngine;

public abstract class EL_XMLImportSingleton<T> : EL_Singleton<T>, EL_IXMLImport where T : EL_XMLImportSingleton<T>
{
    public TextAsset XML;

    public void Import()
    {
        EL_XMLImportUtility.Import(this, XML.text);
    }

    public void Export()
    {
    }
}
