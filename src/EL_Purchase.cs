/*
 * Static front end for in-app purchases that forwards calls to a platform implementation in
 * sPurchase and raises static events for the results. The singleton's Initialize clones the
 * Android manager prefab and creates the Android implementation. While sPurchase is null, the
 * forwarding methods return false or do nothing. Two flags track work in flight:
 * sIsPurchaseRequest, set when a purchase or test purchase starts, and
 * sIsTransactionRestoreRequest, set by RestoreTransactions. While either flag is set, no new
 * purchase or restore starts, and the On... callbacks clear the flags and fire the matching
 * events.
 */
using UnityEngine;

/// <summary>
/// アプリ内課金処理
/// </summary>
public class EL_Purchase : EL_Singleton<EL_Purchase>
{
  //------------------------------------------------------------------------------
  // 変数
  //------------------------------------------------------------------------------

  /// <summary>
  /// 注文状態正当性確認メソッド定義
  /// </summary>
  /// <param name="iNumber">決済ID（注文ID）</param>
  /// <param name="iStatus">状態（０：正当、１：不正）</param>
  /// <returns>結果(bool)</returns>
  public delegate bool IsUpdateOrderDelegate( string iNumber, int iStatus );
  
  /// <summary>
  /// Prefab cloned by Initialize; the clone's GameObject is kept in sManager and destroyed in
  /// OnDestroy.
  /// </summary>
  public IABAndroidManager AndroidManager;
  public StoreKitManager IOSMAnager;
  
  public static IsUpdateOrderDelegate IsUpdateOrder = null;
  
  //-------------------------------------------------------------------
  // イベント

  /// <summary>
  /// 商品情報取得完了時のSendMessageハンドラ
  /// </summary>
  public static event EL_Event SetProductsSucceededEvent = new EL_Event( () => {} );

  /// <summary>
  /// 商品情報取得失敗時のSendMessageハンドラ
  /// </summary>
  public static event EL_Event<string> SetProductsFailedEvent = new EL_Event<string>( ( i ) => {} );

  /// <summary>
  /// 購入処理完了時のSendMessageハンドラ
  /// </summary>
  public static event EL_Event<string> PurchaseSucceededEvent = new EL_Event<string>( ( i ) => {} );

  /// <summary>
  /// 購入処理キャンセル時のSendMessageハンドラ
  /// </summary>
  public static event EL_Event<string> PurchaseCancelledEvent = new EL_Event<string>( ( i ) => {} );

  /// <summary>
  /// 購入キャンセル返金完了時のSendMessageハンドラ
  /// </summary>
  public static event EL_Event<string> PurchaseCancelRefundedEvent = new EL_Event<string>( ( i ) => {} );
  
  /// <summary>
  /// 購入払い戻し処理完了時のSendMessageハンドラ
  /// </summary>
  public static event EL_Event<string> PurchaseRefundedEvent = new EL_Event<string>( ( i ) => {} );
  
  /// <summary>
  /// 購入処理失敗時のSendMessageハンドラ
  /// </summary>
  public static event EL_Event<string> PurchaseFailedEvent = new EL_Event<string>( ( i ) => {} );
  
  //------------------------------------------------------------------------------
  // フィールド
  //------------------------------------------------------------------------------

  private static GameObject sManager = null;

  /// <summary>
  /// Platform implementation; null means purchasing is unavailable, and every forwarding method
  /// checks this through Is().
  /// </summary>
  private static EL_IPurchase sPurchase = null;

  /// <summary>
  /// 購入処理中か否か
  /// </summary>
  private static bool sIsPurchaseRequest = false;

  /// <summary>
  /// 「購入の復元」リクエスト中か否か
  /// </summary>
  private static bool sIsTransactionRestoreRequest = false;
  
  //------------------------------------------------------------------------------
  // 公開関数
  //------------------------------------------------------------------------------

  /// <summary>
  /// 初期化
  /// </summary>
  /// <param name="iPublicKey">公開鍵</param>
  public static void Initialize( string iPublicKey )
  {
    // Does nothing until the singleton's own Initialize has created sPurchase, so it must be
    // called after that.
    if ( Is() )
    {
      // Initializeを呼び出す
      sPurchase.Initialize( iPublicKey );
    }
  }

  /// <summary>
  /// IAPインスタンスの有無確認
  /// 課金が利用不可能な端末の場合は、インスタンスがNULLになる
  /// </summary>
  /// <returns>True:利用可、False:利用不可</returns>
  public static bool Is()
  {
    return ( sPurchase != null );
  }

  /// <summary>
  /// 決済の利用可否確認
  /// </summary>
  /// <returns>結果</returns>
  public static bool IsPayment()
  {
    if( !Is() )
    {
      return false;
    }
    return sPurchase.IsPayment();
  }

  /// <summary>
  /// 商品情報を設定する
  /// </summary>
  /// <param name="iProductIDs">プロダクト（商品）ID配列</param>
  public static void SetProducts( string[] iProductIDs )
  {
    if( !Is() )
    {
      return ;
    }
    sPurchase.SetProducts( iProductIDs );
  }
  
  /// <summary>
  /// 商品情報利用可否確認
  /// </summary>
  /// <returns>True:利用可、False:利用不可</returns>
  public static bool IsProducts()
  {
    if( !Is() )
    {
      return false;
    }
    return sPurchase.IsProducts();
  }

  /// <summary>
  /// 通貨価格情報の有無確認
  /// </summary>
  /// <returns>True:取得済み、False:未取得</returns>
  public static bool IsProduct( string iProductID )
  {
    if( !Is() )
    {
      return false;
    }
    return sPurchase.IsProduct( iProductID );
  }
  
  /// <summary>
  /// 購入処理リクエスト中か
  /// </summary>
  /// <returns>結果</returns>
  public static bool IsPurchaseRequest()
  {
    return sIsPurchaseRequest;
  }

  /// <summary>
  /// 過去の購入状態復帰処理リクエスト中か
  /// Android版ではfalseしか返さない
  /// </summary>
  /// <returns>結果</returns>
  public static bool IsTransactionRestoreRequest()
  {
    return sIsTransactionRestoreRequest;
  }

  /// <summary>
  /// 購入処理。
  /// </summary>
  /// <param name="iProductID">プロダクト（商品）ID</param>
  /// <returns>結果（true:購入処理開始, false:購入処理に失敗）</returns>
  public static bool PurchaseProduct( string iProductID )
  {
    // 状態チェック
    if( !Is() ) { return false; }
    // The checks run from device support to product data, then refuse while a purchase or a
    // restore is pending, so only one request is in flight.
    if( !IsPayment() ) { return false; }
    if( !IsProducts() ) { return false; }
    if( !IsProduct( iProductID ) ) { return false; }
    if( IsPurchaseRequest() ) { return false; }
    if( IsTransactionRestoreRequest() ) { return false; }

    // アプリ内課金開始
    sIsPurchaseRequest = sPurchase.PurchaseProduct( iProductID );
    // The flag takes the platform's result, so a purchase that fails to start leaves nothing
    // pending and can be retried at once.
    return sIsPurchaseRequest;
  }

  /// <summary>
  /// 過去の購入状態復帰処理
  /// </summary>
  /// <returns>結果（true:開始, false:失敗）</returns>
  public static bool RestoreTransactions()
  {
		if( !Is() ) { return false; }
		
		// 「購入の復元」機能できる状態か判断
    if ( IsPurchaseRequest() ) { return false; }
    // A restore is refused while a purchase is pending, and a purchase is refused while a restore
    // is pending.
    if ( IsTransactionRestoreRequest() ) { return false; }
    
		// Set before the platform call and cleared only by OnTransactionsRestored or
		// OnTransactionRestoreFailed; the call's own outcome is not checked, so the method returns
		// true once the checks pass.
		sIsTransactionRestoreRequest = true;
    sPurchase.RestoreTransactions();
    return true;
  }
  
  /// <summary>
  /// テスト用：課金処理。
  /// ※クライアント側に必要であると思ったので追加
  /// </summary>
  /// <returns>結果（true:購入処理開始, false:購入処理に失敗）</returns>
  public static bool TestPurchaseProduct()
  {
    // リリースしても、ここは1回くらいは通ったほうがいい
    if( !Is() ) { return false; }

    // 購入中は、テスト購入できない
    if( IsPurchaseRequest() ) { return false;}
    if( IsTransactionRestoreRequest() ) { return false; }
    // Unlike PurchaseProduct, the flag is set without payment or product checks; the purchase
    // succeeded, cancelled and failed callbacks clear it.
    sIsPurchaseRequest = true;

    // テスト購入開始
    sPurchase.TestPurchaseProduct();
    return true;
  }

  /// <summary>
  /// テスト用：返金要求テスト
  /// </summary>
  /// <returns>結果（true:返金開始, false:返金失敗）</returns>
  public static bool TestRefundedProduct()
  {
    // リリースしても、ここは1回くらいは通ったほうがいい
    if( !Is() ) { return false; }

    // 返金アプリ内課金開始
    sPurchase.TestRefundedProduct();
    // Neither pending flag is read or set, so this can run while a purchase or restore is pending.
    return true;
  }
  
  //------------------------------------------------------------------------------
  // 継承関数
  //------------------------------------------------------------------------------
    
  /// <summary>
  /// 初期化
  /// </summary>
  protected override void  Initialize()
  {
    // The statics outlive any instance of this component, so they are reset before new ones are
    // created.
    sManager = null;
    sPurchase = null;
    sIsPurchaseRequest = false;
    sIsTransactionRestoreRequest = false;
    
    // Manager生成
    sManager = ( Instantiate( AndroidManager ) as IABAndroidManager ).gameObject;
    
    // インスタンス生成
    sPurchase = new EL_PurchaseAndroid();
  }

  /// <summary>
  /// 削除
  /// </summary>
  private void OnDestroy()
  {
    // When GetInstance returns a different object, this copy leaves the shared statics alone;
    // cleanup runs only for the registered instance or when none is registered.
    if ( EL_Singleton<EL_Purchase>.GetInstance() != null && EL_Singleton<EL_Purchase>.GetInstance() != this )
    {
      return;
    }
    
    if ( sPurchase != null )
    {
      sPurchase.Terminate();
      // Cleared after Terminate, so later Is() checks report purchasing as unavailable.
      sPurchase = null;
    }

    // Removes the manager object cloned in Initialize.
    Destroy( sManager );
    sManager = null;
  }

  //------------------------------------------------------------------------------
  // 公開関数(メッセージ送信用)
  //------------------------------------------------------------------------------

  /// <summary>
  /// 商品情報取得イベント
  /// </summary>
  public static void OnProductListReceived()
  {
    // Each event starts with a do-nothing handler, so invoking it without subscribers is a no-op.
    SetProductsSucceededEvent();
  }

  /// <summary>
  /// 商品情報取得失敗イベント
  /// </summary>
  /// <param name="iMessage">エラー情報</param>
  public static void OnProductListRequestFailed( string iMessage )
  {
    SetProductsFailedEvent(iMessage);
  }
  
  /// <summary>
  /// 購入処理完了イベント
  /// </summary>
  /// <param name="iProductID">プロダクト（商品）ID</param>
  public static void OnPurchaseSucceeded( string iProductID )
  {
    // The flag is cleared before the event fires, so a handler can start another purchase right
    // away.
    sIsPurchaseRequest = false;
    PurchaseSucceededEvent( iProductID );
  }

  /// <summary>
  /// 購入処理キャンセルイベント
  /// </summary>
  /// <param name="iProductID">プロダクト（商品）ID</param>
  public static void OnPurchaseCancelled( string iProductID )
  {
    sIsPurchaseRequest = false;
    PurchaseCancelledEvent( iProductID );
  }
  
  /// <summary>
  /// 購入キャンセル返金完了イベント
  /// </summary>
  /// <param name="iProductID">プロダクト（商品）ID</param>
  public static void OnPurchaseCancelRefunded( string iProductID )
  {
    // Refund notices leave the pending purchase flag untouched.
    PurchaseCancelRefundedEvent( iProductID );
  }
  
  
  /// <summary>
  /// 購入払い戻し処理完了イベント
  /// </summary>
  /// <param name="iProductID">プロダクト（商品）ID</param>
  public static void OnPurchaseRefunded( string iProductID )
  {
    PurchaseRefundedEvent( iProductID );
  }
  
  
  /// <summary>
  /// 購入処理失敗イベント
  /// </summary>
  /// <param name="iProductID">プロダクト（商品）ID</param>
  public static void OnPurchaseFailed( string iProductID )
  {
    // Cleared first, as in the success case, so a handler may retry at once.
    sIsPurchaseRequest = false;
    PurchaseFailedEvent( iProductID );
  }

  /// <summary>
  /// 「購入の復元」のリクエスト完了を通知してる模様
  /// </summary>
  public static void OnTransactionsRestored()
  {
    // The restore flag clears only here and in OnTransactionRestoreFailed; neither outcome raises
    // an event.
    sIsTransactionRestoreRequest = false;
  }
  
  public static void OnTransactionRestoreFailed( string iMessage )
  {
    // The message is not passed on; a failure only ends the pending restore.
    sIsTransactionRestoreRequest = false;
  }
}
