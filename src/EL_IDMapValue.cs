/// <summary>
/// Value of EL_IDMap, keyed by its ID.
/// </summary>
public interface EL_IDMapValue<T_ID>
{
  T_ID GetID();
}
