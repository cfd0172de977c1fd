/// <summary>
/// Store of one platform, called by EL_Purchase.
/// </summary>
public interface EL_IPurchase
{
  void Initialize( string iPublicKey );
  void Terminate();
  bool IsPayment();
  void SetProducts( string[] iProductIDs );
  bool IsProducts();
  bool IsProduct( string iProductID );
  bool PurchaseProduct( string iProductID );
  void RestoreTransactions();
  void TestPurchaseProduct();
  void TestRefundedProduct();
}
