/*
 * Import fills this component's public fields from the assigned XML asset. Export does nothing.
 */
using UnityEngine;

public class EL_XMLImport : MonoBehaviour, EL_IXMLImport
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
