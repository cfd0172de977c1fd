/*
 * Holds the three-slot party as static state. Initialize maps LEFT/CENTER/RIGHT to locator
 * transforms and fills the player and controller dictionaries with null entries. It also creates a
 * transform-state array indexed by (int)PositionID - 1, so it must run before any static call. Set
 * and ResetCHR place and clear a slot. Activate picks the active slot, derives the same-element
 * and special flags, sets the current magic and broadcasts UpdateState. Each Update restores slots
 * whose transformation time has run out, then turns a tap on a locator collider into Activate.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// PC編成.
/// </summary>
public class PlayerParty : EL_Singleton<PlayerParty>
{
	/// <summary>
	/// ロケーターID.
	/// </summary>
	public enum PositionID
	{
		/// <summary>
		/// NONE is -1 and the real slots are 1 to 3, so (int)id - 1 gives array indices 0 to 2;
		/// NONE is never used as an index.
		/// </summary>
		NONE = -1,
		LEFT = 1,
		CENTER = 2,
		RIGHT = 3,
	}
	
	/// <summary>
	/// 変身ステート.
	/// </summary>
	public enum TransformState
	{
		/// <summary>
		/// NOMAL is a slot's normal state, and TRANSFORM is set when the transformation effect
		/// starts.
		/// </summary>
		NOMAL = 0,
		TRANSFORM,
	}
	
	/// <summary>
	/// 位置の総数.
	/// </summary>
	public static PositionID[] PartyPositions = new PositionID[]{
		PositionID.LEFT,
		PositionID.CENTER,
		PositionID.RIGHT,
	};
	/// <summary>
	/// Scene anchors for the left, center and right slots; party models are parented under these.
	/// </summary>
	public Transform LocatorLeft;
	public Transform LocatorCenter;
	public Transform LocatorRight;
	/// <summary>
	/// Effect prefab, copied into a static field at Initialize.
	/// </summary>
	public Transform TransformationEffectA;
	
	/// <summary>
	/// Kept in sync with the static ActivePosition on each Update.
	/// </summary>
	private PositionID mActivePosition;
	
	/// <summary>
	/// Gets the active position.
	/// </summary>
	/// <value>The active position.</value>
	public static PositionID ActivePosition { get; private set; }
	/// <summary>
	/// 同じ属性かどうか.
	/// </summary>
	/// <value><c>true</c> if this instance is same elements; otherwise, <c>false</c>.</value>
	public static bool IsSameElements { get; private set; }
	
	/// <summary>
	/// スペシャルかどうか.
	/// </summary>
	/// <value><c>true</c> if this instance is special party; otherwise, <c>false</c>.</value>
	public static bool IsSpecialParty { get; private set; }
	
	/// <summary>
	/// Gets the party players.
	/// </summary>
	/// <value>The party players.</value>
	public static Dictionary<PositionID, Player> PartyPlayers { get; private set; }
	/// <summary>
	/// Gets the party controllers.
	/// </summary>
	/// <value>The party controllers.</value>
	public static Dictionary<PositionID, PlayerController> PartyControllers { get; private set; }
	/// <summary>
	/// Contains only LEFT, CENTER and RIGHT, so a lookup with NONE throws KeyNotFoundException.
	/// </summary>
	static Dictionary<PositionID, Transform> sLocatorMap;
	static Transform sTransformationEffetA;
	static Transform sTransformationEffetB;
	/// <summary>
	/// The most recently spawned transformation effect; each new effect replaces this reference.
	/// </summary>
	static Transform sCurrentTransformationEffetA;
	
	/// <summary>
	/// Indexed by (int)PositionID - 1; for example, RIGHT (3) uses index 2.
	/// </summary>
	static TransformState[] sTrasformStateMap; // 暫定的処理、B状態で退場はおかしいので状態を持たせる
	
	/// <summary>
	/// IDをPositionIDに変換する.
	/// </summary>
	/// <returns>The identifier.</returns>
	/// <param name="iID">I I.</param>
	public static PositionID ConvertID(int iID)
	{
		// Uses the same numbers as the enum values, so 2 gives CENTER, and any other value (for
		// example 0 or 4) gives NONE.
		if(iID == -1)
		{
			return PositionID.NONE;
		}
		if(iID == 1)
		{
			return PositionID.LEFT;
		}
		if(iID == 2)
		{
			return PositionID.CENTER;
		}
		if(iID == 3)
		{
			return PositionID.RIGHT;
		}
		return PositionID.NONE;
	}
	
	/// <summary>
	/// 指定した位置にあるロケーターのポジションを取得する。
	/// </summary>
	/// <param name='iPositionID'>指定位置</param>
	public static Vector3 GetPartyLocatorPosition(PositionID iPositionID)
	{
		return sLocatorMap[iPositionID].position;
	}
	
	/// <summary>
	/// 水晶表示用ポジションを取得する.
	/// </summary>
	/// <param name='iPositionID'>指定位置</param>
	public static Vector3 GetCrystalLocator(PositionID iPositionID)
	{
		Vector3 lPosition = GetPartyLocatorPosition(iPositionID);
		// Moves one world unit from the locator toward the camera. For example, a locator at
		// (0,0,0) and a camera at (0,0,-10) give (0,0,-1).
		Vector3 lToCameraDirection = (EL_Singleton<GameManager>.GetInstance().GetMainCamera().transform.position - lPosition).normalized;
		return lPosition + lToCameraDirection;
	}
	
	/// <summary>
	/// アクティブなプレイヤーを取得する。
	/// </summary>
	/// <returns>アクティブなプレイヤー</returns>
	public static Player GetActivePlayer()
	{
		// Needs ActivePosition to be a slot key; it is only set by Activate.
		return PartyPlayers[ActivePosition];
	}
	
	/// <summary>
	/// アクティブなコントローラーを取得する。
	/// </summary>
	/// <returns>アクティブなコントローラ</returns>
	public static PlayerController GetActiveController()
	{
		return PartyControllers[ActivePosition];
	}
	
	/// <summary>
	/// 指定ポジションの人物のIDを取得する。
	/// </summary>
	/// <param name='iPositionID'>指定ポジション</param>
	/// <returns>人物ID</returns>
	public static int GetPlayerID(PositionID iPositionID)
	{
		// An empty slot gives -1.
		Player lPlayer = PartyPlayers[iPositionID];
		if(lPlayer != null)
		{
			return lPlayer.ID;
		}
		return -1;
	}
	
	/// <summary>
	/// プレイヤー情報から位置情報を取得する。
	/// </summary>
	/// <param name='iPlayer'>プレイヤー</param>
	/// <returns>位置情報</returns>
	public static PositionID GetPartyPosition(Player iPlayer)
	{
		// The quick reference check first rejects a player who is not in the party; the loop then
		// finds the slot by matching ID.
		if(!PartyPlayers.ContainsValue(iPlayer))
		{
			return PositionID.NONE;
		}
		foreach(PositionID lIter in PartyPositions)
		{
			if(PartyPlayers[lIter] != null && PartyPlayers[lIter].ID == iPlayer.ID)
			{
				return lIter;
			}
		}
		return PositionID.NONE;
	}
	
	/// <summary>
	// 変身しているか？
	/// </summary>
	/// <param name='iPositionID'>
	/// 編成位置
	/// </param>
	public static bool IsTransformedPlayer(PositionID iPositionID)
	{
		if(iPositionID == PositionID.NONE)
		{
			return false;
		}
		return sTrasformStateMap[(int)iPositionID-1] == TransformState.TRANSFORM;
	}
	
	/// <summary>
	// 編成変身しているものはいるか？
	/// </summary>
	public static bool IsExistTaransformedPlayer()
	{
		for(int i = 0; i < sTrasformStateMap.Length; i++)
		{
			if(sTrasformStateMap[i] == TransformState.TRANSFORM)
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	// 編成変身で、制限時間終了しているものがいるか？
	/// </summary>
	public static bool IsExistTaransformEndPlayer()
	{
		for(int i = 0; i < sTrasformStateMap.Length; i++)
		{
			// i + 1 converts the array index back to a position, and the slot counts only if its
			// time has run out.
			if(sTrasformStateMap[i] == TransformState.TRANSFORM && PartyPlayers[ConvertID(i+1)].GetCurrentTransformationSeconds() <= 0)
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// アクティベートする.
	/// </summary>
	/// <param name='iPositionID'>指定ポジション</param>
	public static void Activate(PositionID iPositionID)
	{
		// The active position changes even for an empty slot, but the flags, magic and broadcast
		// below are skipped in that case.
		ActivePosition = iPositionID;
		PlayerController lController = PartyControllers[iPositionID];
		if(lController == null)
		{
			return;
		}
		
		// 編成情報の初期化
		IsSameElements = false;
		IsSpecialParty = false;
		
		// 属性チェック
		int lViableCount = 0;
		foreach(Player lIter in PartyPlayers.Values)
		{
			if(lIter == null)
			{
				continue;
			}
			lViableCount++;
		}
		// The flags are computed only when all three slots are filled. Example: SuperRareIDs of 5,
		// 5, 5 make a special party, while 0 on LEFT never does.
		if(lViableCount == PartyPlayers.Count)
		{
			// スペシャルチェック
			int lSuperRareID = PartyPlayers[PositionID.LEFT].SuperRareID;
			if(lSuperRareID != 0
			&& lSuperRareID == PartyPlayers[PositionID.CENTER].SuperRareID
			&& lSuperRareID == PartyPlayers[PositionID.RIGHT].SuperRareID)
			{
				IsSpecialParty = true;
			}
			
			// 属性チェック
			ELEMENT_TYPE lElementType = PartyPlayers[PositionID.LEFT].Element;
			if(lElementType == PartyPlayers[PositionID.CENTER].Element
			&& lElementType == PartyPlayers[PositionID.RIGHT].Element)
			{
				IsSameElements = true;
			}
		}
		// The magic is updated before the broadcast, so receivers see the new flags and the
		// current magic.
		UpdateCurrentMagick();
		
		// 状態更新
		EL_Singleton<PlayerParty>.GetInstance().BroadcastMessage("UpdateState", SendMessageOptions.DontRequireReceiver);
		lController.ChangeState(PlayerState.ACTIVATE);
	}
	
	/// <summary>
	/// プレイヤー状況により現在の魔法を設定.
	/// </summary>
	public static void UpdateCurrentMagick()
	{
		Player lPlayer = PartyPlayers[ActivePosition];
		if(lPlayer == null)
		{
			return;
		}
		
		ELEMENT_RANK lRank = lPlayer.CurrentElementRank;
		// 変身中
		if(lPlayer.GetCurrentTransformationSeconds() > 0)
		{
			lRank = ELEMENT_RANK.SPECIAL;
		}
		// 同じ属性のチーム時は, チーム魔法に
		else if(IsSameElements)
		{
			lRank = ELEMENT_RANK.TEAM;
		}
		Magics.SetCurrentID(lPlayer.Element, lRank);
	}
	
	/// <summary>
	/// 指定ポジションにプレイヤーを設定する。
	/// </summary>
	/// <param name='iPositionID'>指定ポジション</param>
	/// <param name='iPlayerObject'>設定するプレイヤー</param>
	public static void Set(PositionID iPositionID, Transform iPlayerObject, Player iPlayer)
	{
		// The slot is always cleared first, so passing a null object or player simply empties it.
		ResetCHR(iPositionID);
		
		if(iPlayerObject == null || iPlayer == null)
		{
			return;
		}
		
		Transform lLocator = sLocatorMap[iPositionID];
		// Reparenting changes localScale to keep the world size, so the prior local scale is saved
		// and restored after the move.
		Vector3 lScale = iPlayerObject.localScale;
		iPlayerObject.parent = lLocator;
		iPlayerObject.localPosition = Vector3.zero;
		iPlayerObject.localRotation = Quaternion.identity;
		iPlayerObject.localScale = lScale;
		
		PartyPlayers[iPositionID] = iPlayer;
		PartyControllers[iPositionID] = iPlayerObject.GetComponent<PlayerController>();
	}
	
	/// <summary>
	/// 指定ポジションのロケーター情報を初期状態に戻す。
	/// </summary>
	/// <param name='iPositionID'>指定ポジション</param>
	public static void ResetCHR(PositionID iPositionID)
	{
		Transform lLocator = sLocatorMap[iPositionID];
		// 子を破棄
		GameManager.DestroyChild(lLocator);
		PartyPlayers[iPositionID] = null;
		PartyControllers[iPositionID] = null;
		// Clearing a slot also ends its transform state, so an empty slot never reads as
		// transformed.
		sTrasformStateMap[(int)iPositionID-1] = TransformState.NOMAL;
	}
	
	/// <summary>
	/// 変身演出開始
	/// </summary>
	public static void SetTransformEffect(PositionID iPositionID)
	{
		Transform lLocator = sLocatorMap[iPositionID];
		// A new effect is created on every call and placed at the locator's origin.
		sCurrentTransformationEffetA = (Transform)Instantiate(sTransformationEffetA, Vector3.zero, Quaternion.identity);
		sCurrentTransformationEffetA.parent = lLocator;
		sCurrentTransformationEffetA.localPosition = Vector3.zero;
		sCurrentTransformationEffetA.localRotation = Quaternion.identity;
		sTrasformStateMap[(int)iPositionID-1] = TransformState.TRANSFORM;
	}
	
	/// <summary>
	/// 変身終了
	/// </summary>
	/// <param name="iPositionID">終了位置</param>
	public static void EndTransformation(PositionID iPositionID)
	{
		// 変身モデルの作成
		sTrasformStateMap[(int)iPositionID-1] = TransformState.NOMAL;
		// The state is reset before the model is regenerated. The slot is then re-activated if it
		// is the active one, so the flags and magic are rebuilt.
		Players.Generate(iPositionID, GetPlayerID(iPositionID), false);
		// 一時的な処理ではあるが、変身終了時が、アクティベートだった場合の対策
		if(iPositionID == ActivePosition)
		{
			Activate(iPositionID);
		}
	}
	
	/// <summary>
	/// 全プレイヤーの破棄.
	/// </summary>
	public static void DestroyAllPlayer()
	{
		// Same clearing as ResetCHR for each slot, and the team flags are reset as well.
		foreach(PositionID lIter in PartyPositions)
		{
			Transform lLocator = sLocatorMap[lIter];
			// 子を破棄
			GameManager.DestroyChild(lLocator);
			// 参照を解除
			PartyPlayers[lIter] = null;
			PartyControllers[lIter] = null;
			sTrasformStateMap[(int)lIter-1] = TransformState.NOMAL;
		}
	
		// 編成情報の初期化
		IsSameElements = false;
		IsSpecialParty = false;
	}
	
	protected override void Initialize()
	{
		sLocatorMap = new Dictionary<PositionID, Transform>();
		sLocatorMap.Add(PositionID.LEFT, LocatorLeft);
		sLocatorMap.Add(PositionID.CENTER, LocatorCenter);
		sLocatorMap.Add(PositionID.RIGHT, LocatorRight);
		PartyPlayers = new Dictionary<PositionID, Player>();
		PartyControllers = new Dictionary<PositionID, PlayerController>();
		// One entry per party position, so three entries.
		sTrasformStateMap = new TransformState[PartyPositions.Length];
		foreach(PositionID lIter in PartyPositions)
		{
			PartyPlayers.Add(lIter, null);
			PartyControllers.Add(lIter, null);
			sTrasformStateMap[(int)lIter-1] = TransformState.NOMAL;
		}
		
		// エフェクト
		sTransformationEffetA = TransformationEffectA;
		
		IsSameElements = false;
		IsSpecialParty = false;
	}
	
	/// <summary>
	/// The loop runs only when some transformed slot has expired, and it ends each expired slot.
	/// </summary>
	private void Update()
	{
		// 時間終了している、変身者が居た場合の処理
		if(IsExistTaransformEndPlayer())
		{
			foreach(PositionID lIter in PartyPositions)
			{
				Player lPlayer = PartyPlayers[lIter];
				if(lPlayer == null)
				{
					continue;
				}
				
				// 変身が終わったものがいるか
				if(lPlayer.GetCurrentTransformationSeconds() <= 0
				&& sTrasformStateMap[(int)lIter-1] == TransformState.TRANSFORM)
				{
					// B状態から戻す
					EndTransformation(lIter);
				}
			}
		}
		
		// クリックチェック
		if(EL_Singleton<GameManager>.GetInstance().GetMainCamera() == null)
		{
			return;
		}
		if(mActivePosition != ActivePosition)
		{
			mActivePosition = ActivePosition;
		}
		
		EL_InputManager.Touch lTouch = default(EL_InputManager.Touch);
		// Reacts only to a touch's Began phase, and the ray is cast from Input.mousePosition.
		if(EL_InputManager.GetTouch(out lTouch) && (lTouch.phase == TouchPhase.Began))
		{
			// クリックポジション情報
			Ray lRay = EL_Singleton<GameManager>.GetInstance().GetMainCamera().ScreenPointToRay(Input.mousePosition);
			RaycastHit lRayHit;
			// The layer mask limits hits to party locator colliders; the Locator's ID decides
			// which slot is activated.
			if(Physics.Raycast(lRay, out lRayHit, Mathf.Infinity, Game.CreateLayerMask(Game.Layer.PC_LOCATOR)))
			{
				// クリック対象のゲームオブジェクトを取得
				GameObject lPick = lRayHit.collider.gameObject;
				// ロケーターでアクティベート可能
				Locator lLocator = lPick.GetComponent<Locator>();
				if(lLocator != null)
				{
					Activate(lLocator.ID);
				}
			}
		}
	}
}
