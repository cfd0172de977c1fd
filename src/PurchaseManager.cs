/*
 * Maps product IDs to item grants and connects to the EL_Purchase events; Initialize subscribes
 * before it starts the purchase system and sends it the product IDs. Purchase results queued in
 * EL_PurchaseManager are handled one at a time by DisplayInformation, which applies or reverses
 * the item counts, saves, tracks, notifies the GUI and shows a dialog. DisplayInformation runs
 * from Update, from the enqueue event and from OnFinishDialog, and it returns while a dialog is
 * up, so each queued result gets its own dialog.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PurchaseManager : EL_XMLImportSingleton<PurchaseManager> 
{
	public EZGUI_Dialog Dialog;

	public enum ProductType
	{
		WORMHOLE = 0,
		TRANSFORM,
		RARE_UP,
		REVIVAL,
		TICKET,
	}

	[Serializable]
	public class Product
	{
		public string ID;
		public string Name;
		public string SingleName;
		public ProductType Type;
		public int Count;
		public string Description;
	}
	public Product[] ProductList;
	private static Dictionary<string, Product> sProductMap = null;

	public static Product GetProduct(string iProductID)
	{
		if(sProductMap.ContainsKey(iProductID)) return sProductMap[iProductID];
		return null;
	}

	public static bool IsPayment()
	{
		return true;
	}

	/// <summary>
	/// Returns true while a purchase request is pending; by default it also tells the user with an
	/// OK dialog.
	/// </summary>
	public static bool IsPurchaseRequest(bool iIsDialog = true)
	{
		if(EL_Purchase.IsPurchaseRequest())
		{
			if(iIsDialog)
			{
				PurchaseManager aManager = EL_Singleton<PurchaseManager>.GetInstance();
				aManager.Dialog.SetMessage(GameStrings.GetString("Message_PurchaseRequesting"));
				aManager.Dialog.Boot(aManager.gameObject, EZGUI_Dialog.ButtonType.OK);
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Each item type is capped at 99 after the purchase, e.g. 95 owned plus a pack of 10 gives 105
	/// and fails; tickets are capped by the number of remaining gacha characters instead. A failed
	/// check shows the over-possession dialog before returning false.
	/// </summary>
	public static bool IsPossessable(string iProductID)
	{
		bool aIsPossessable = false;
		Product aProduct = GetProduct(iProductID);
		switch(aProduct.Type)
		{
		case ProductType.WORMHOLE:
			aIsPossessable = WormHoles.SpecialCrystalCount + aProduct.Count <= 99;
			break;
		case ProductType.TRANSFORM:
			aIsPossessable = Players.TransformationItemCount + aProduct.Count <= 99;
			break;
		case ProductType.RARE_UP:
			aIsPossessable = Enemies.RareUpItemCount + aProduct.Count <= 99;
			break;
		case ProductType.REVIVAL:
			aIsPossessable = Enemies.RestorItemCount + aProduct.Count <= 99;
			break;
		case ProductType.TICKET:
			aIsPossessable = Gacha.GetTicketCount() + aProduct.Count <= Gacha.GetRestCharacterCount();
			break;
		}

		if(!aIsPossessable)
		{
			PurchaseManager aManager = EL_Singleton<PurchaseManager>.GetInstance();
			aManager.Dialog.SetMessage(string.Format(GameStrings.GetString("Message_PossessOverFormat"), aProduct.Name));
			aManager.Dialog.Boot(aManager.gameObject, EZGUI_Dialog.ButtonType.OK);
		}

		return aIsPossessable;
	}
	
	protected override void Initialize()
	{
		sProductMap = new Dictionary<string, Product>();
		EL_Purchase.SetProductsSucceededEvent	+= OnSetProductsSucceeded;
		EL_Purchase.SetProductsFailedEvent		+= OnSetProductsFailed;
		// The handlers are attached before EL_Purchase is initialized so no product or queue event
		// is missed; OnDestroy detaches them in the same way.
		EL_PurchaseManager.EnqueuedInformationEvent	+= OnEnqueuedInformation;
		
		EL_Purchase.Initialize(GetKey());

		// Duplicate product IDs make Dictionary.Add throw, so each ID in ProductList must be
		// unique.
		foreach (Product aProduct in ProductList )
			sProductMap.Add(aProduct.ID, aProduct);

		string[] aProductIDs = new string[ProductList.Length];
		sProductMap.Keys.CopyTo(aProductIDs, 0);
		EL_Purchase.SetProducts(aProductIDs);
	}
	
	private void Update()
	{
		DisplayInformation();
	}
	
	private void OnDestroy()
	{
		EL_PurchaseManager.EnqueuedInformationEvent	-= OnEnqueuedInformation;
		
		EL_Purchase.SetProductsSucceededEvent	-= OnSetProductsSucceeded;
		EL_Purchase.SetProductsFailedEvent		-= OnSetProductsFailed;
	}
	
	private void OnSetProductsSucceeded()
	{
	}
	
	private void OnSetProductsFailed(string iMessage)
	{
	}
	
	private void OnEnqueuedInformation()
	{
		DisplayInformation();
	}
	
	/// <summary>
	/// Reruns DisplayInformation; because of the IsBoot check, only one queued result is taken per
	/// open dialog.
	/// </summary>
	private void OnFinishDialog()
	{
		DisplayInformation();
	}
	
	private void DisplayInformation()
	{
		if(Dialog.IsBoot()) return;
		
		EL_PurchaseInformation aInformation = EL_PurchaseManager.PeekInformation();
		// Peek leaves the item in the queue, and it is removed only after its counts are applied
		// below.
		if(aInformation == null) return;
		
		string aProductID = null;
		//	支払い完了
		if(aInformation.GetStatus() == EL_PurchaseInformation.STATUS_SUCCEEDED)
		{
			Product aProduct = GetProduct(aInformation.GetProductID());
			// Underscores are stripped for the tracking event only, e.g. "gem_10" becomes "gem10";
			// the ID stays null for any other status, so only successful purchases are tracked.
			aProductID = aInformation.GetProductID().Replace("_", string.Empty);
			switch(aProduct.Type)
			{
			case ProductType.WORMHOLE:
				WormHoles.AddSpecialCrystal(aProduct.Count);
				break;
			case ProductType.TRANSFORM:
				Players.AddTransformationItem(aProduct.Count);
				break;
			case ProductType.RARE_UP:
				Enemies.AddRareUpItem(aProduct.Count);
				break;
			case ProductType.REVIVAL:
				Enemies.AddRestorItem(aProduct.Count);
				break;
			case ProductType.TICKET:
				Gacha.AddTicketCount(aProduct.Count);
				break;
			}
		}
		//	支払い払い戻し
		else if(	aInformation.GetStatus() == EL_PurchaseInformation.STATUS_CANCEL_REFUNDED ||
		          	aInformation.GetStatus() == EL_PurchaseInformation.STATUS_REFUNDED)
		{
			// Refunds apply the same amounts as a grant but negated, and each Add method clamps
			// the result to its own range.
			Product aProduct = GetProduct(aInformation.GetProductID());
			if(aProduct != null)
			{
				switch(aProduct.Type)
				{
				case ProductType.WORMHOLE:
					WormHoles.AddSpecialCrystal(-aProduct.Count);
					break;
				case ProductType.TRANSFORM:
					Players.AddTransformationItem(-aProduct.Count);
					break;
				case ProductType.RARE_UP:
					Enemies.AddRareUpItem(-aProduct.Count);
					break;
				case ProductType.REVIVAL:
					Enemies.AddRestorItem(-aProduct.Count);
					break;
				case ProductType.TICKET:
					Gacha.AddTicketCount(-aProduct.Count);
					break;
				}
			}
		}

		// Every status is dequeued and saved, including cancelled and failed ones, which change no
		// counts.
		EL_PurchaseManager.DequeueInformation();
		//	データ書き込み
		GameData.Save();

		//	トラッキング
		if(aProductID != null)
		{
			Native.AdStoreTrackingEvent(aProductID);
		}

		//	星メニュー更新
		EL_Singleton<GUIManager>.GetInstance().gameObject.BroadcastMessage("OnPurchaseInformation", null, SendMessageOptions.DontRequireReceiver);

		//	ダイアログ
		string aMessageKey = null;
		// STATUS_CANCEL_REFUNDED reverses the counts above but has no case here, so it shows no
		// dialog.
		switch(aInformation.GetStatus())
		{
		case EL_PurchaseInformation.STATUS_SUCCEEDED:
			if(GetProduct(aInformation.GetProductID()) != null)
				aMessageKey = string.Format(GameStrings.GetString("Message_PurchaseSucceededFormat"),GetProduct(aInformation.GetProductID()).Name);
			break;
		case EL_PurchaseInformation.STATUS_CANCELLED:
			aMessageKey = GameStrings.GetString("Message_PurchaseCancelled");
			break;
		case EL_PurchaseInformation.STATUS_REFUNDED:
			if(GetProduct(aInformation.GetProductID()) != null)
				aMessageKey = string.Format(GameStrings.GetString("Message_PurchaseRefundedFormat"),GetProduct(aInformation.GetProductID()).Name);
			break;
		case EL_PurchaseInformation.STATUS_FAILED:
			aMessageKey = GameStrings.GetString("Message_PurchaseFailed");
			break;
		}
		if(aMessageKey != null)
		{
			Dialog.SetMessage(aMessageKey);
			Dialog.Boot(gameObject, EZGUI_Dialog.ButtonType.OK);
		}
	}

	private static string GetKey()
	{
		return "YOUR_BILLING_PUBLIC_KEY";
	}
}
