/// <summary>
/// Object whose public fields are filled from XML.
/// </summary>
public interface EL_IXMLImport
{
  void Import();
  void Export();
}
