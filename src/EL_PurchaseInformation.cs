/// <summary>
/// Read-only record pairing a product ID with one of the STATUS_ codes. EL_PurchaseManager queues
/// these records and saves them to PlayerPrefs as their two fields.
/// </summary>
public class EL_PurchaseInformation
{
	public const int STATUS_SUCCEEDED      = 0;
	public const int STATUS_CANCELLED      = 1;
	public const int STATUS_CANCEL_REFUNDED= 2;
	public const int STATUS_REFUNDED       = 3;
	public const int STATUS_FAILED         = 4;
	
    private string mProductID;
    private int    mStatus;
    
    
    public EL_PurchaseInformation(string iProductID, int iStatus)
    {
        mProductID = iProductID;
        mStatus    = iStatus;
    }
    
    public string GetProductID()
    {
        return mProductID;
    }

    public int GetStatus()
    {
        return mStatus;
    }
}
