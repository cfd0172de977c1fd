/*
 * Turns purchase events from EL_Purchase into a persistent queue of EL_PurchaseInformation
 * records. The game reads the queue through PeekInformation and DequeueInformation, and
 * EnqueuedInformationEvent is raised after each addition. A 128-slot ring of order numbers with
 * their last status backs the IsUpdateOrder delegate, which the platform layer uses to drop
 * repeated orders. The ring and the queue are static and shared by all callers. They are written
 * to PlayerPrefs after every change and on pause, quit and destroy. Initialize must run before any
 * static accessor, because the collections are created there.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class EL_PurchaseManager : EL_Singleton<EL_PurchaseManager>
{
	/// <summary>
	/// One ring slot. A null Number with Status -1 marks an empty slot.
	/// </summary>
	private class OrderState
	{
		public string	Number;
		public int      Status;
	}
	
	/// <summary>
	/// INFORMATION_MAX limits how many queued records Load reads back and how far Save clears stale
	/// keys.
	/// </summary>
	private const int ORDER_MAX       = 128;
	private const int INFORMATION_MAX = 128;
	
	private const string KEY_NEXT_ORDER_INDEX = "EL_PurchaseNextOrderIndex";
	/// <summary>
	/// Each prefix carries a three-digit index. For example, slot 5 gives EL_PurchaseOrder_005_,
	/// followed by Number or Status.
	/// </summary>
	private const string KEY_ORDER_PREFIX_FORMAT = "EL_PurchaseOrder_{0:000}_";
	private const string KEY_INFORMATION_PREFIX_FORMAT = "EL_PurchaseInformation_{0:000}_";
	private const string KEY_NUMBER     = "Number";
	private const string KEY_PRODUCT_ID = "ProductID";
	private const string KEY_STATUS     = "Status";
	
	/// <summary>
	/// Slot that the next unknown order number is written to. It wraps at ORDER_MAX and is saved
	/// along with the slots.
	/// </summary>
	static int				sNextOrderIndex = 0;
	static OrderState[]		sOrderStates = null;
	static Queue<EL_PurchaseInformation>    sInformationQueue = null;

	/// <summary>
	/// Starts as an empty delegate, so it can be raised without a null check.
	/// </summary>
	public static event EL_Event EnqueuedInformationEvent = delegate {};
	
	protected virtual string GetPublicKey() { return null; }
	protected virtual string[] GetProducts() { return null; }
	
	
	
	/// <summary>
	/// Reads the static queue, so it throws if called before Initialize has created the queue.
	/// </summary>
	public static int GetCount()
	{
		return sInformationQueue.Count;
	}
	
	public static EL_PurchaseInformation PeekInformation()
	{
		Queue<EL_PurchaseInformation> lInformationQueue = sInformationQueue;

		if (lInformationQueue.Count == 0)
			return null;
		
		return lInformationQueue.Peek();
	}
	
	/// <summary>
	/// The removal is saved at once, so a dequeued record does not reappear after a restart. Save
	/// truncates the stored queue to the new length.
	/// </summary>
	public static EL_PurchaseInformation DequeueInformation()
	{
		Queue<EL_PurchaseInformation> lInformationQueue = sInformationQueue;

		if (lInformationQueue.Count == 0)
			return null;
		
		EL_PurchaseInformation lInformation = lInformationQueue.Dequeue();
		
		GetInstance().Save();
		
		return lInformation;
	}
	
	/// <summary>
	/// Saved state is loaded before the delegate and handlers are attached. This way the first
	/// IsUpdateOrder call already sees the recorded orders.
	/// </summary>
	protected override void Initialize()
	{
		sOrderStates = new OrderState[ORDER_MAX];
		sInformationQueue = new Queue<EL_PurchaseInformation>();
		
		for (int lData = 0; lData < ORDER_MAX; lData++)
		{
			sOrderStates[lData] = new OrderState();
			sOrderStates[lData].Number = null;
			sOrderStates[lData].Status = -1;
		}
		
		Load();
		
		EL_Purchase.IsUpdateOrder            = IsUpdateOrder;
		EL_Purchase.PurchaseSucceededEvent      += OnPurchaseSucceeded;
		EL_Purchase.PurchaseCancelledEvent      += OnPurchaseCancelled;
		EL_Purchase.PurchaseCancelRefundedEvent += OnPurchaseCancelRefunded;
        EL_Purchase.PurchaseRefundedEvent       += OnPurchaseRefunded;
        EL_Purchase.PurchaseFailedEvent         += OnPurchaseFailed;

	}

	private void OnDestroy()
	{
		Save();
		EL_Purchase.PurchaseSucceededEvent      -= OnPurchaseSucceeded;
		EL_Purchase.PurchaseCancelledEvent      -= OnPurchaseCancelled;
		EL_Purchase.PurchaseCancelRefundedEvent -= OnPurchaseCancelRefunded;
        EL_Purchase.PurchaseRefundedEvent       -= OnPurchaseRefunded;
        EL_Purchase.PurchaseFailedEvent         -= OnPurchaseFailed;
	}
	
	private void OnApplicationPause(bool iPause)
	{
		if (iPause)
			Save();
	}
	
	private void OnApplicationQuit()
	{
		Save();
	}

	/// <summary>
	/// Scans from slot 0 and stops at the first empty slot. A known order returns whether its
	/// status changed and stores the new status. An unknown order goes into slot sNextOrderIndex
	/// and returns true. For example, order X seen with 0, then 0 again, then 2 returns true,
	/// false, true.
	/// </summary>
	private bool IsUpdateOrder(string iNumber, int iStatus)
	{
		for (int lIndex = 0; lIndex < ORDER_MAX; lIndex++)
		{
			if (sOrderStates[lIndex].Number == null)
				break;
			
			if (sOrderStates[lIndex].Number == iNumber)
			{
				bool lResult = sOrderStates[lIndex].Status != iStatus;
				
				sOrderStates[lIndex].Status = iStatus;
				
				Save();
				
				return lResult;
			}
		}
		
		// Once the ring has wrapped, this overwrites the entry written ORDER_MAX insertions
		// earlier.
		sOrderStates[sNextOrderIndex].Number = iNumber;
		sOrderStates[sNextOrderIndex].Status = iStatus;
		sNextOrderIndex = (sNextOrderIndex + 1) % ORDER_MAX;
		
		Save();
				
		return true;
	}

	private void OnPurchaseSucceeded(string iProductID)
	{
		EnqueueInformation(iProductID, EL_PurchaseInformation.STATUS_SUCCEEDED);
	}

	private void OnPurchaseCancelled(string iProductID)
	{
		EnqueueInformation(iProductID, EL_PurchaseInformation.STATUS_CANCELLED);
	}

	private void OnPurchaseCancelRefunded(string iProductID)
	{
		EnqueueInformation(iProductID, EL_PurchaseInformation.STATUS_CANCEL_REFUNDED);
	}

	private void OnPurchaseRefunded(string iProductID)
	{
		EnqueueInformation(iProductID, EL_PurchaseInformation.STATUS_REFUNDED);
	}

	private void OnPurchaseFailed(string iProductID)
	{
		EnqueueInformation(iProductID, EL_PurchaseInformation.STATUS_FAILED);
	}

    /// <summary>
    /// Saves before raising the event, so the record is already stored when listeners run.
    /// </summary>
    private void EnqueueInformation(string iProductID, int iStatus)
    {
	    sInformationQueue.Enqueue(new EL_PurchaseInformation(iProductID, iStatus));
	    Save();
		EnqueuedInformationEvent();
    }
    
	/// <summary>
	/// Rewrites every ring slot and then the queue in its current order. It then deletes the queue
	/// keys from the queue's length up to INFORMATION_MAX, so a shorter queue leaves no stale
	/// records for Load to read back.
	/// </summary>
	private void Save()
	{
		PlayerPrefs.SetInt(KEY_NEXT_ORDER_INDEX, sNextOrderIndex);
		
		for (int lIndex = 0; lIndex < ORDER_MAX; lIndex++)
		{
			string lKeyPrefix      = GetOrderKeyPrefix(lIndex);
			string lKeyNumber      = lKeyPrefix + KEY_NUMBER;
			string lKeyStatus      = lKeyPrefix + KEY_STATUS;
			
			PlayerPrefs.SetString(lKeyNumber, sOrderStates[lIndex].Number);
			PlayerPrefs.SetInt(lKeyStatus, sOrderStates[lIndex].Status);
		}

		int lData = 0;
		foreach (EL_PurchaseInformation lInformation in sInformationQueue)
		{
			string lKeyPrefix      = GetInformationKeyPrefix(lData);
			string lKeyProductID   = lKeyPrefix + KEY_PRODUCT_ID;
			string lKeyStatus      = lKeyPrefix + KEY_STATUS;

			PlayerPrefs.SetString(lKeyProductID, lInformation.GetProductID());
			PlayerPrefs.SetInt(lKeyStatus, lInformation.GetStatus());
			lData++;
		}
		
		for (; lData < INFORMATION_MAX; lData++)
		{
			string lKeyPrefix      = GetInformationKeyPrefix(lData);
			string lKeyProductID   = lKeyPrefix + KEY_PRODUCT_ID;
			string lKeyStatus      = lKeyPrefix + KEY_STATUS;
		
			if (PlayerPrefs.HasKey(lKeyProductID))
				PlayerPrefs.DeleteKey(lKeyProductID);
			if (PlayerPrefs.HasKey(lKeyStatus))
				PlayerPrefs.DeleteKey(lKeyStatus);
		}
		
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Rebuilds the queue in order from index 0. It stops at the first index missing either key, so
	/// only a gap-free run of records is restored.
	/// </summary>
	private void Load()
	{
		sNextOrderIndex = PlayerPrefs.GetInt(KEY_NEXT_ORDER_INDEX, 0);
		
		for (int lIndex = 0; lIndex < ORDER_MAX; lIndex++)
		{
			string lKeyPrefix      = GetOrderKeyPrefix(lIndex);
			string lKeyNumber      = lKeyPrefix + KEY_NUMBER;
			string lKeyStatus      = lKeyPrefix + KEY_STATUS;
		
			sOrderStates[lIndex].Number = PlayerPrefs.GetString(lKeyNumber, null);
			sOrderStates[lIndex].Status = PlayerPrefs.GetInt(lKeyStatus, -1);
		}
		
		sInformationQueue.Clear();

		for (int lData = 0; lData < INFORMATION_MAX; lData++)
		{
			string lKeyPrefix      = GetInformationKeyPrefix(lData);
			string lKeyProductID   = lKeyPrefix + KEY_PRODUCT_ID;
			string lKeyStatus      = lKeyPrefix + KEY_STATUS;
			
			if (!PlayerPrefs.HasKey(lKeyProductID) || !PlayerPrefs.HasKey(lKeyStatus))
				break;
		
		    sInformationQueue.Enqueue(new EL_PurchaseInformation(PlayerPrefs.GetString(lKeyProductID), PlayerPrefs.GetInt(lKeyStatus)));
		}
	}
	
	private string GetOrderKeyPrefix(int iIndex)
	{
		return string.Format(KEY_ORDER_PREFIX_FORMAT, iIndex);
	}
	
	private string GetInformationKeyPrefix(int iIndex)
	{
		return string.Format(KEY_INFORMATION_PREFIX_FORMAT, iIndex);
	}
}
