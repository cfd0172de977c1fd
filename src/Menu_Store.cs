/*
 * Runs the shop menu, routing each button press by its name prefix. A submenu name boots the
 * matching child menu. A product name looks up the product and builds a confirmation message, and
 * checks decide whether Yes/No are offered. Yes starts a coroutine that frees unused assets, sends
 * the purchase request and clears the selection. Every state change ends in UpdateStatus, which
 * switches between three display layouts and refreshes each product button's count text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ショップメニュー.
/// </summary>
public class Menu_Store : EZGUI_Menu
{
	/// <summary>
	/// サブメニューオブジェクトの接頭語(大文字小文字、最後のアンダーバー含め厳密に取る)
	/// </summary>
	private const string SUBMENU_PREFIX = "SubMenu_";
	private const string PRODUCT_PREFIX = "Product_";
	
	public EZGUI_Menu[] SubMenus;
	
	public GameObject SelectItemMessage;
	public GameObject BuyYes;
	public GameObject BuyNo;
	public GameObject BuyMessage;
	public string MultiplyString;

	/// <summary>
	/// Product chosen and awaiting Yes/No; null means nothing is selected, and UpdateStatus shows
	/// the select prompt.
	/// </summary>
	private string mSelectProductID;
	/// <summary>
	/// True from the Yes press until the purchase coroutine finishes; while set, shop buttons are
	/// not handled here.
	/// </summary>
	private bool mPurchaseProcessing;
	/// <summary>
	/// Whether the selected product may be bought; it controls whether Yes and No are shown.
	/// </summary>
	private bool mIsPurchase;
	private string mBuyMessage;

	/// <summary>
	/// 初期化処理.
	/// </summary>
	/// <param name='iResumeObject'>サブメニューから復帰した場合の遷移元メニュー</param>
	public override void Boot(GameObject iResumeObject)
	{
		base.Boot(iResumeObject);
		mSelectProductID = null;
		mPurchaseProcessing = false;
		mIsPurchase = false;
		mBuyMessage = null;
		UpdateStatus();
	}

	/// <summary>
	/// 終了処理.
	/// </summary>
	public override void Terminate()
	{
		mSelectProductID = null;
		base.Terminate();
	}
	
	/// <summary>
	/// ボタンを押された.
	/// </summary>
	/// <param name='iButton'>押されたボタン</param>
	public override void OnButtonPressed(EZGUI_Button iButton)
	{
		// While the purchase coroutine runs, product, submenu and Yes/No handling is skipped, so
		// repeated presses cannot queue a second purchase.
		if(mPurchaseProcessing)
		{
			base.OnButtonPressed(iButton);
			return;
		}
		
		// 接頭語からサブメニューなのか確認しサブメニューへ遷移
		string lValue = GetValueFromPrefix(iButton.name, SUBMENU_PREFIX);
		if(lValue != null)
		{
			// Submenus are matched by GameObject name; if none matches, nothing is booted but the
			// press is still consumed.
			foreach(EZGUI_Menu lIter in SubMenus)
			{
				if(lIter.name == lValue)
				{
					BootChild(lIter);
					break;
				}
			}
			return;
		}

		lValue = GetValueFromPrefix(iButton.name, PRODUCT_PREFIX);
		if(lValue != null)
		{
			// lValueをプロダクトIDとみなし情報を取得
			PurchaseManager.Product lProduct = PurchaseManager.GetProduct(lValue);
			// An unknown product ID leaves the current selection and display unchanged.
			if(lProduct == null)
			{
				 return;
			}
			
			// プロダクトの取得に成功したので、作業状態に
			mSelectProductID = lValue;
			// Buying starts out allowed, and each failing check clears it. The checks run in a
			// fixed order (payment permission, a pending request, the possession limit), so only
			// the first failure's message is shown.
			mIsPurchase = true;
			if(!PurchaseManager.IsPayment())
			{
				 // 購入不許可
				 mBuyMessage = GameStrings.GetString("Message_PurchaseLimited");
				 mIsPurchase = false;
			}
			else if(PurchaseManager.IsPurchaseRequest(true))
			{
				// 購入確認中
				mBuyMessage = GameStrings.GetString("Message_PurchaseRequesting");
				mIsPurchase = false;
			}
			else if(!PurchaseManager.IsPossessable(lValue))
			{
				// 購入上限以上の所持
				mBuyMessage = string.Format(GameStrings.GetString("Message_PossessOverFormat"), lProduct.Name);
				mIsPurchase = false;
			}
			else
			{
				mBuyMessage = string.Format(GameStrings.GetString("Message_PurchaseProductFormat"), lProduct.Description);
			}
			UpdateStatus();
			return;
		}
		
		// 商品選択状態で、YesかNoが押された場合の処理
		if(mSelectProductID != null)
		{
			if(iButton.name == "Yes")
			{
				// The flag is set before the coroutine starts, so presses during the asset unload
				// are already treated as busy.
				mPurchaseProcessing = true;
				StartCoroutine(PurchaseProcessing());
			}
			if(iButton.name == "No")
			{
				mSelectProductID = null;
			}
			// Only a No press clears the selection and is consumed here; Yes and other buttons
			// fall through to the base handler.
			if(mSelectProductID == null)
			{
				UpdateStatus();
				return;	
			}
		}
		
		base.OnButtonPressed(iButton);		
	}
	
	/// <summary>
	/// 購入処理.
	/// </summary>
	IEnumerator PurchaseProcessing()
	{
		// アセットアンロード.
		yield return Resources.UnloadUnusedAssets();
		// Runs only after the asset unload has completed, because the yield waits for it.
		GC.Collect();
		
		// 購入要求を飛ばす
		EL_Purchase.PurchaseProduct(mSelectProductID);

		// The selection and busy flag are reset only after the request has been issued, then the
		// display is rebuilt.
		mSelectProductID = null;
		mPurchaseProcessing = false;
		UpdateStatus();
	}

	/// <summary>
	/// 購入情報を受け取った.
	/// </summary>
	private void OnPurchaseInformation()
	{
		UpdateStatus();
	}

	/// <summary>
	/// ステータス更新.
	/// </summary>
	private void UpdateStatus()
	{
		// There are three layouts: busy or request pending (only the requesting message is shown),
		// no selection (the select prompt), and a selection (the message, with Yes/No shown only
		// when mIsPurchase is true).
		if(mPurchaseProcessing || PurchaseManager.IsPurchaseRequest(false))
		{
			if(SelectItemMessage != null)
			{
				SelectItemMessage.SetActiveRecursively(false);
			}
			if(BuyYes != null)
			{
				BuyYes.SetActiveRecursively(false);
			}
			if(BuyNo != null)
			{
				BuyNo.SetActiveRecursively(false);
			}
			if(BuyMessage != null)
			{
				BuyMessage.SetActiveRecursively(true);
				BuyMessage.GetComponent<SpriteText>().Text = GameStrings.GetString("Message_PurchaseRequesting");
			}
		}
		else if(mSelectProductID == null)
		{
			if(SelectItemMessage != null)
			{
				SelectItemMessage.SetActiveRecursively(true);
			}
			if(BuyYes != null)
			{
				BuyYes.SetActiveRecursively(false);
			}
			if(BuyNo != null)
			{
				BuyNo.SetActiveRecursively(false);
			}
			if(BuyMessage != null)
			{
				BuyMessage.SetActiveRecursively(false);
			}
		}
		else
		{
			if(SelectItemMessage != null)
			{
				SelectItemMessage.SetActiveRecursively(false);
			}
			if(BuyYes != null)
			{
				BuyYes.SetActiveRecursively(mIsPurchase);
			}
			if(BuyNo != null)
			{
				BuyNo.SetActiveRecursively(mIsPurchase);
			}
			if(BuyMessage != null)
			{
				BuyMessage.SetActiveRecursively(true);
				BuyMessage.GetComponent<SpriteText>().Text = mBuyMessage;
			}
		}
		
		// プロダクトを一つ一つ回り、テキストを更新
		EZGUI_Button[] lButtonList = GetComponentsInChildren<EZGUI_Button>();
		foreach(EZGUI_Button lIter in lButtonList)
		{
			string lValue = GetValueFromPrefix(lIter.name, PRODUCT_PREFIX);
			if(lValue == null)
			{ 
				continue;
			}
			
			PurchaseManager.Product lProduct = PurchaseManager.GetProduct(lValue);
			if(lProduct == null)
			{
				continue;
			}
			
			// Prefixes the count with MultiplyString; for example, "x" and a Count of 3 would show
			// "x3".
			lIter.GetComponentInChildren<SpriteText>().Text = MultiplyString + lProduct.Count.ToString();
		}
	}
}
