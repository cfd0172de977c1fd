/*
 * Keeps the player roster and the shared transformation state in static fields that are filled by
 * Initialize, so the static lookups work only after Initialize has run. Generate loads a player
 * prefab whose path ends in "A" or "B" depending on whether a transformation is active, then
 * registers it with PlayerParty. A transformation runs in two steps: RunTransformationSequence
 * prepares the UI and raises a flag, and Update later builds the transformed unit once that UI has
 * stopped showing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Players : EL_XMLImportSingleton<Players>
{
	public const int ITEM_MAX = 999;

	public const string PLAYER_PATH_FORMAT = "Objects/CHR/Players/PC_{0:000}_";
	public const string TRANSFORM_STATE_BEFORE = "A";
	public const string TRANSFORM_STATE_AFTER = "B";

	public Transformation UITransformation;

	public Player[] PlayerList;
	private static Player[] sPlayers;
	private static Dictionary<int, Player> sPlayerMap;
	private static Transformation sTransformation;
	private static bool sIsRunningTransformationSequence;

	private bool mIsExistTaransformedPlayer;

	public static int TransformationItemCount { get; private set; }
	private static int sExecuteTransformationID = -1; 
	private static PlayerParty.PositionID sExecuteTransformationPositionID = PlayerParty.PositionID.NONE;

	
	public static void SetTransformationItemCount(int iCount)
	{
		TransformationItemCount = iCount;
	}
	
	/// <summary>
	/// The sum is clamped to 0..ITEM_MAX, so 995 + 10 stores 999 and 3 + (-5) stores 0; the stored
	/// value is returned, not the amount added.
	/// </summary>
	public static int AddTransformationItem(int iCount)
	{
		SetTransformationItemCount(Mathf.Clamp(TransformationItemCount + iCount, 0, ITEM_MAX));
		
		return TransformationItemCount;
	}

	/// <summary>
	/// Returns null for an ID that is not in the map.
	/// </summary>
	public static Player GetPlayer(int iID)
	{
		if (!sPlayerMap.ContainsKey(iID))
			return null;
		return sPlayerMap[iID];
	}
	
	public static Player[] GetPlayers()
	{
		return sPlayers;
	}
	
	public static bool IsRunningTransformationSequence()
	{
		return sIsRunningTransformationSequence;
	}

	/// <summary>
	/// The prefab path is PLAYER_PATH_FORMAT plus the state letter with a zero-padded ID, so ID 7
	/// after transformation loads "Objects/CHR/Players/PC_007_B".
	/// </summary>
	public static GameObject Generate(PlayerParty.PositionID iPositionID, int iPC_ID, bool iExecuteTransformation)
	{
		Player aPlayerWork = GetPlayer(iPC_ID);

		string aState = TRANSFORM_STATE_BEFORE;
		// A new transformation sets the end time to now plus TranformationSeconds; without one,
		// the "B" prefab is still chosen while time remains from an earlier transformation.
		if (iExecuteTransformation) 
		{
			aPlayerWork.SetTransformationTime(System.DateTime.Now.AddSeconds(aPlayerWork.TranformationSeconds));
			aState = TRANSFORM_STATE_AFTER;
		}
		else if (aPlayerWork.GetCurrentTransformationSeconds() > 0.0f)
		{
			aState = TRANSFORM_STATE_AFTER;
		}

		UnityEngine.Object aObject = Resources.Load(string.Format(PLAYER_PATH_FORMAT + aState, iPC_ID));
		// A missing prefab returns null before anything is instantiated or registered with
		// PlayerParty.
		if(aObject == null) return null;
		
		GameObject aPlayerObject = (GameObject)Instantiate(aObject);
		PlayerController aController = aPlayerObject.GetComponent<PlayerController>();
		
		aController.PositionID = iPositionID;
		aController.PlayerID = iPC_ID;
		PlayerParty.Set(iPositionID, aPlayerObject.transform, aPlayerWork);
		if (aState == TRANSFORM_STATE_AFTER) PlayerParty.SetTransformEffect(iPositionID);

		aObject = null;
		
		return aPlayerObject;
	}

	/// <summary>
	/// Does nothing while the transformation UI component is enabled, and records the pending IDs
	/// only when Setup accepts the player; Update then finishes the sequence.
	/// </summary>
	public static void RunTransformationSequence(PlayerParty.PositionID iPositionID)
	{
		if(sTransformation.enabled) return;

		Player aPlayer = PlayerParty.PartyPlayers[iPositionID];
		int aPlayerID = aPlayer.ID;

		if(sTransformation.Setup(aPlayerID))
		{
			sExecuteTransformationID = aPlayerID;
			sExecuteTransformationPositionID = iPositionID;
			sIsRunningTransformationSequence = true;

			aPlayer.SetTransformationCount(1);
		}
	}

	protected override void Initialize()
	{
		sPlayers = PlayerList;
		sPlayerMap = new Dictionary<int, Player>();

		// ID別に扱うため、ハッシュテーブル化しておく
		for (int cnt = 0; cnt < sPlayers.Length; cnt++)
		{
			int aID = sPlayers[cnt].ID;
			// Non-positive IDs are only logged and are still added to the map.
			if(aID <= 0) Debug.LogError(string.Format("sPlayers : ID[{0}] is invalid.", aID));

			// A duplicate ID is logged and then Dictionary.Add throws ArgumentException, which
			// stops the loop.
			if (sPlayerMap.ContainsKey(aID))
				Debug.LogError(string.Format("sPlayers : Duplicate to ID[{0}].", aID));
			
			sPlayerMap.Add(aID, sPlayers[cnt]);
		}

		sTransformation = UITransformation;
		sIsRunningTransformationSequence = false;
	}

	public static bool IsNewScenario()
	{
		// 1体でも新規Scenarioを保有しているならば、true
		for (int cnt = 0; cnt < sPlayers.Length; cnt++)
			if (sPlayers[cnt].IsNewScenario()) return true;

		return false;
	}

	private void Update()
	{
		if (sIsRunningTransformationSequence)
		{
			// 変身実行シーケンス終了後に実行させる
			// （もし変身シーケンスを狼シーケンスが終了する前に完了させたら、狼UI等が消えてしまう現象発生のため。）
			if (sTransformation.IsShowing()) return;

			// 変身ユニットを生成する
			Generate(sExecuteTransformationPositionID, sExecuteTransformationID,true);
			// Generate has already registered the new object at this position, so Activate acts on
			// the transformed unit.
			PlayerParty.Activate(sExecuteTransformationPositionID);

			// 変身消費ポイントを元に戻す
			GetPlayer(sExecuteTransformationID).SetCurrentTransformPoint(0);

			// 各フラグを戻す
			sExecuteTransformationID = -1;
			sIsRunningTransformationSequence = false;

			WormHoles.SetCurrentID(EL_Singleton<WormHoles>.GetInstance().FeverID, false);
		}
	}
}
