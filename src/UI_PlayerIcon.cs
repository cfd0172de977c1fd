/*
 * Shows a party slot's player image and, when the slot is locked, a lock overlay. Each is a prefab
 * loaded from Resources and parented under this object. Both carry a UIButton wired to OnPressed,
 * which passes the press to CallbackTarget by SendMessage with this icon as the argument. The
 * enabled flag is kept in mEnable so that buttons built later pick it up.
 */
using UnityEngine;

public class UI_PlayerIcon : MonoBehaviour
{
	public const string		PLAYER_UI_PATH_PREFIX = "Objects/PlayerUIs/PlayerUI_{0:000}_";
	public const string		PLAYER_LOCK_UI_PATH = "Objects/PlayerUIs/PlayerUI_Lock";

	public GameObject		CallbackTarget;
	public string			CallbackFunction;

	public PlayerParty.PositionID	PositionID = PlayerParty.PositionID.NONE;

	private GameObject		mPlayerUI;
	private GameObject		mLockUI;
	private bool			mEnable;
	public int PlayerID
	{
		get;
		private set;
	}
	public bool	IsNone
	{
		get;
		private set;
	}
	public void SetPlayerID(int iID, string iTransformState)
	{
		GameManager.DestroyChild( this.transform );

		if( mPlayerUI != null )
		{
			Destroy( mPlayerUI );
			mPlayerUI = null;
		}
		IsNone = true;

		// IDs of zero or below show nothing and leave IsNone true. For example, ID 7 with state
		// "A" loads "Objects/PlayerUIs/PlayerUI_007_A".
		if( iID > 0 )
		{
			string		path = string.Format( PLAYER_UI_PATH_PREFIX + iTransformState, iID );
			Transform	uiPrefab = (Transform)Resources.Load( path, typeof(Transform) );
			if( uiPrefab != null )
			{
				Transform	ui = (Transform)Instantiate( uiPrefab );
				ui.parent = this.transform;
				ui.localPosition = Vector3.zero;
				ui.localRotation = Quaternion.identity;
				// Scale is copied from the prefab because assigning Transform.parent keeps the
				// world scale and would change the local one.
				ui.localScale = uiPrefab.localScale;

				mPlayerUI = ui.gameObject;

				// TOUCH すると、PressEvent を通知する.
				UIButton	button = mPlayerUI.GetComponent<UIButton>();
				button.scriptWithMethodToInvoke = this;
				button.methodToInvoke = "OnPressed";
				button.controlIsEnabled = mEnable;

				IsNone = false;
			}
		}

		// PlayerID is updated even when the prefab fails to load; IsNone then stays true.
		PlayerID = iID;
	}
	public void SetEnable(bool iEnable)
	{
		mEnable = iEnable;
		if( mPlayerUI != null )
		{
			UIButton	button = mPlayerUI.GetComponent<UIButton>();
			button.controlIsEnabled = mEnable;
		}
		if( mLockUI != null )
		{
			UIButton	button = mLockUI.GetComponent<UIButton>();
			button.controlIsEnabled = mEnable;
		}
	}
	/// <summary>
	/// Unlocking removes the overlay. Locking always destroys any existing overlay and builds a
	/// fresh one from PLAYER_LOCK_UI_PATH.
	/// </summary>
	public void SetUnlocked(bool iIsUnlocked)
	{
		if( iIsUnlocked == true )
		{
			if( mLockUI != null )
			{
				Destroy( mLockUI );
				mLockUI = null;
			}
		}
		else
		{
			if( mLockUI != null )
			{
				Destroy( mLockUI );
				mLockUI = null;
			}

			if( mLockUI == null )
			{
				Transform	uiPrefab = (Transform)Resources.Load( PLAYER_LOCK_UI_PATH, typeof(Transform) );
				if( uiPrefab != null )
				{
					Transform	ui = (Transform)Instantiate( uiPrefab );
					ui.parent = this.transform;
					// The overlay sits one unit along -z from this object, apart from the player
					// image at the local origin.
					ui.localPosition = Vector3.back;
					ui.localRotation = Quaternion.identity;
					ui.localScale = uiPrefab.localScale;

					mLockUI = ui.gameObject;

					// TOUCH すると、PressEvent を通知する.
					UIButton	button = mLockUI.GetComponent<UIButton>();
					button.scriptWithMethodToInvoke = this;
					button.methodToInvoke = "OnPressed";
					button.controlIsEnabled = mEnable;
				}
			}
		}
	}

	/// <summary>
	/// Before any SetPlayerID call, PlayerID is -1 and IsNone is true, and new buttons start
	/// enabled.
	/// </summary>
	private void Awake()
	{
		PlayerID = -1;
		IsNone = true;
		mPlayerUI = null;
		mLockUI = null;
		mEnable = true;
	}

	private void OnPressed()
	{
		if( CallbackTarget != null )
			CallbackTarget.SendMessage( CallbackFunction, this );
	}
}
