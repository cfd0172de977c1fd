/*
 * Keeps the catalogue of enemy parameters and a fixed-size table of live, managed enemy
 * controllers. It drives spawning, demotion to weak "trash" forms, revival, defeat scoring and the
 * item counters. Initialize copies the inspector fields into statics and builds the ID map, and
 * the static methods rely on it having run first. Generate(DateTime) draws an ID by weighted
 * lottery over the party players' appearance tables and swaps in the trash ID if the wait time has
 * already passed. It then spawns through Generate(int) and Generate(int, bool), which enforce the
 * display and rarity caps and append to EnemyControllers, while GetControllerIndex and
 * RemoveController keep that table packed below AppearCount.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;

//===========================================================================
/** 敵を管理する.
 */
//===========================================================================
public class Enemies : EL_XMLImportSingleton<Enemies>
{
	//-----------------------------------------------------------
	/** @brief 敵のデフォルトパス. */
	public const string		ENEMY_PATH_FORMAT = "Objects/CHR/Enemys/Enemy_{0:000}";

	//-----------------------------------------------------------
	/** @brief 敵の表示最大数. */
	public const int ENEMY_MAX			= 30;

	//-----------------------------------------------------------
	/** @brief 回復アイテムの同時所持最大数. */
	public const int ITEM_MAX			= 999;

	//---------------------------------------------------------------
	[System.Serializable]public class TrashMonstorIDSet{
		/// <summary>
		/// Each entry links one enemy type to the trash ID that GetTrashID returns for it, and
		/// IsTrashID treats every listed TrashMonstorID as a trash ID.
		/// </summary>
		public ENEMY_TYPE Enemytype;
		public int         TrashMonstorID;
	}
	
	//-----------------------------------------------------------
	/** @brief 転送ポイント. */
	[SerializeField] public Transporter Transporter;

	/** @brief 各属性の雑魚モンスターのIDを登録. */
	[SerializeField] public TrashMonstorIDSet[] TrashMonstorIDs;
	
	/// <summary>
	/// Caps checked in Generate(int, bool) only for non-trash rare and super-rare IDs, against a
	/// count of tagged scene objects that includes trash ones.
	/// </summary>
	[SerializeField] public int RareMonstorMax;
	[SerializeField] public int SuperRareMonstorMax;
	
	/// <summary>
	/// Seconds the rare-up effect lasts once ToUseRareUpItem starts it; RareUpItemRate multiplies
	/// rare and super-rare lottery weights while it is active.
	/// </summary>
	[SerializeField] public int RareUpItemAvailableSeconds;
	[SerializeField] public float RareUpItemRate;
	
	// 敵消滅時の演出.
	[SerializeField] public Transform DeathEffect;
	/// <summary>
	/// Spawned by EnemyController when a trash enemy finishes its delayed removal, scaled to 0.6 of
	/// its renderer bounds.
	/// </summary>
	[SerializeField] public Transform DeathEffectTrash;

	// 敵が引き寄せられるときのエフェクト.
	[SerializeField] public Transform HitEffectRare;
	
	[SerializeField] public Transform BurningEffect;
	[SerializeField] public Transform RareEffect;
	[SerializeField] public Transform NumbnessEffect;
	/// <summary>
	/// Instantiated at the world origin after every RestoreToTrashMonsters call that spends an
	/// item, even when no enemy was revived.
	/// </summary>
	[SerializeField] public GameObject RevivalEffect;

	// 敵討伐時の加点演出.
	[SerializeField] public Crystal PointCrystal;

	/// <summary>
	/// Copied to BonusPointRate by Initialize and applied to experience only for a same-elements
	/// party; for example 1.5 turns Exp 10 into 15.
	/// </summary>
	[SerializeField] public float SameElementsBonusPointRate = 1f;

	// 敵のリスト.
	[SerializeField] public Enemy[] EnemyList;

	//-----------------------------------------------------------
	/** @brief 敵の表示数. */
	public static int AppearCount { get; private set; }

	/** @brief 敵のインスタンス. */
	public static EnemyController [] EnemyControllers { get; private set; }

	/** @brief パラメータ. */
	public static Enemy[] EnemyParams { get; private set; }

	/** @brief 回復アイテムの所持数. */
	public static int RestorItemCount { get; private set; }
	
	/** @brief レアUPアイテムの所持数. */
	public static int RareUpItemCount { get; private set; }
	
	/** @brief レアUPアイテムの効果発動終了時間. */
	public static DateTime RareUpItemAvailableTime { get; private set; }
	
	/** @brief パーティボーナスに伴うポイント上昇. */
	public static float BonusPointRate { get; private set; }

	//===========================================================
	// Externals.
	//===========================================================
	//-----------------------------------------------------------
	public static Enemy GetEnemyParam( int iID )
	{
		// Unknown IDs, including the -1 that marks "no original", give null.
		return sEnemyMap.ContainsKey( iID ) ? sEnemyMap[iID] : null;
	}

	//-----------------------------------------------------------
	public static int GetTrashID( int iID )
	{
		// A trash ID maps to itself.
		if( IsTrashID( iID ) ){ return iID; }
		
		Enemy param = GetEnemyParam( iID );
		
		// The first entry whose type matches the enemy's type wins.
		foreach( TrashMonstorIDSet trashIDSet in sTrashMonstorIDs ){
			if( trashIDSet.Enemytype == param.Type ){
				return trashIDSet.TrashMonstorID;
			}
		}
		
		// With no entry for that type, the enemy's own ID comes back unchanged.
		return iID;
	}

	//-----------------------------------------------------------
	public static bool IsTrashID( int iID )
	{
		foreach( TrashMonstorIDSet trashIDSet in sTrashMonstorIDs ){
			if( trashIDSet.TrashMonstorID == iID ){ return true; }
		}
		
		return false;
	}

	//-----------------------------------------------------------
	public static float GetCompleteRate()
	{
		// Counted as floats so the division gives a fraction rather than an integer quotient.
		float getCount	= 0;
		float maxCount	= 0;

		for( int i=0; i<EnemyParams.Length; ++i )
		{
			// Scratch entries are left out of both the numerator and the denominator.
			if( EnemyParams[i].IsScratch ){ continue; }

			if( EnemyParams[i].GetCount() != 0 || GameManager.IsAllUnlock() )
			{
				getCount += 1;
			}

			maxCount += 1;
		}

		// For example, 3 defeated out of 4 counted gives 0.75; with no counted entries this is
		// 0/0, which is NaN for floats.
		return getCount / maxCount;
	}

	//-----------------------------------------------------------
	/** @brief 回復アイテムの所持数を設定する. */
	public static void SetRestorItemCount( int iCount )
	{
		// No clamping here, unlike AddRestorItem.
		RestorItemCount = iCount;
	}

	//-----------------------------------------------------------
	/** @brief 回復アイテムを増減する. */
	public static int AddRestorItem( int iCount )
	{
		int count = RestorItemCount;
		// For example, 998 + 5 clamps to 999, and 1 − 3 clamps to 0; the new count is returned.
		SetRestorItemCount( Mathf.Clamp(count + iCount, 0, ITEM_MAX) );
		return RestorItemCount;
	}
	
	public static void SetRareUpItemCount( int iCount )
	{
		RareUpItemCount = iCount;
	}

	public static int AddRareUpItem( int iCount )
	{
		int count = RareUpItemCount;
		// Same clamp to 0–999 as the restore item.
		SetRareUpItemCount( Mathf.Clamp(count + iCount, 0, ITEM_MAX) );
		return RareUpItemCount;
	}
	
	public static void SetRareUpItemAvailableTime( DateTime iTime ){
		RareUpItemAvailableTime = iTime;
	}
	
	public static bool IsAvailableRareUpItem()
	{
		// The default DateTime is the minimum value, so the effect reads as inactive until
		// ToUseRareUpItem sets a time.
		TimeSpan span = RareUpItemAvailableTime - DateTime.Now;
		return span.TotalSeconds > 0;
	}
	
	public static bool ToUseRareUpItem()
	{
		if( RareUpItemCount <= 0 ){ return false; }
		
		// The end time is replaced, not extended: with 600 seconds configured, the effect runs 10
		// minutes from this call even if one was already running.
		RareUpItemAvailableTime = DateTime.Now.AddSeconds( sRareUpItemAvailableSeconds );
		--RareUpItemCount;
		
		return true;
	}

	/// <summary>
	/// Uses the same test RestoreToTrashMonsters applies when it picks targets: a tracked trash
	/// enemy whose OriginalID is a known non-trash enemy.
	/// </summary>
	public static bool IsExistRevivalTarget(){
		for( int i=0; i<EnemyControllers.Length; ++i ){
			EnemyController enemyController = EnemyControllers[i];
			if( enemyController == null ){ continue; }
			
			Enemy enemy = GetEnemyParam( enemyController.OriginalID );
			if( enemy == null ){
				continue;
			}
			
			if( enemyController.IsTrash() && !IsTrashID( enemyController.OriginalID ) ){
				return true;
			}
		}
		return false;
	}
	
	//-----------------------------------------------------------
	/** @brief 雑魚モンスターを元のモンスターに戻す.
	 * @note 実際には元のモンスターを生成して入れ替える
	 */
	public static void RestoreToTrashMonsters()
	{
		if( RestorItemCount <= 0 ){ return; }
		// The item is spent before any target is looked for, so it is used up even when nothing is
		// revived.
		--RestorItemCount;

		// Targets are gathered first because RemoveController shifts EnemyControllers during the
		// second loop.
		List<EnemyController> targetMonsters = new List<EnemyController>();
		for( int i=0; i<EnemyControllers.Length; ++i )
		{
			EnemyController enemyController = EnemyControllers[i];
			if( enemyController == null ){ continue; }
			if( !enemyController.IsTrash() || IsTrashID( enemyController.OriginalID ) ){ continue; }
			// A monster born weak has no original (-1) and nothing to revive to, as IsExistRevivalTarget skips it.
			if( GetEnemyParam( enemyController.OriginalID ) == null ){ continue; }
			targetMonsters.Add( enemyController );
		}
		
		for( int i=0; i<targetMonsters.Count; ++i ){
			EnemyController controller = targetMonsters[ i ];
			Vector3 localPosition		= controller.transform.localPosition;
			Vector3 localEulerAngles		= controller.transform.localRotation.eulerAngles;
			
			// Removing the old controller first frees its slot and lowers AppearCount, so the
			// replacement fits under the display cap.
			RemoveController( GetControllerIndex(controller) );
			// Destroy only takes effect at the end of the frame, so the retag keeps the tag
			// searches in GetRareCount and GetSuperRareCount from still seeing this object.
			GameManager.SetTagRecursively( controller.gameObject, "Enemy_Destroyed" );
			GameObject.Destroy( controller.gameObject );
			
			// A managed spawn that can return null at a cap, in which case the enemy is gone with
			// no replacement.
			Transporter tran			= Enemies.Generate( controller.OriginalID );
			if( tran == null ){ continue; }
			
			EnemyController revivalController	= tran.GetTarget().GetComponent<EnemyController>();
			// The revived enemy gets an hour before it turns back into trash; Generate(int) has
			// already left its OriginalID at -1.
			revivalController.AvailableTime		= DateTime.Now.AddSeconds( 3600 );
			revivalController.ChangeFSMState( EnemyState.IDLE );
			// Height is fixed at 0.1, as in Generate(DateTime).
			localPosition.y						= 0.1f; 
			tran.transform.localPosition			= localPosition;
			tran.transform.localRotation			= Quaternion.Euler( localEulerAngles );
			
			tran.Transport();
		}
		
		GameObject.Instantiate( sRevivalEffect, Vector3.zero, Quaternion.identity );
	}

	//-----------------------------------------------------------
	private static void AddLottery( int iEnemyID, int iRate )
	{
		// Weights for the same ID are merged into one slot, so the arrays hold at most 32 distinct
		// IDs, the size set in Initialize.
		sLotteryTotal += iRate;
		for( int i=0; i<sLotteryCount; ++i )
		{
			if( sLotteryIDs[i] == iEnemyID )
			{
				sLotteryRates[i] += iRate;
				return;
			}
		}

		sLotteryIDs[sLotteryCount] = iEnemyID;
		sLotteryRates[sLotteryCount] = iRate;
		++sLotteryCount;
	}

	//-----------------------------------------------------------
	private static int LotteryEnemyID( float iItemRate )
	{
		// The lottery arrays are shared scratch space, reset for every draw.
		sLotteryCount = 0;
		sLotteryTotal = 0;

		bool		isNight	= EL_Singleton<GameManager>.GetInstance().IsNight();
		foreach( Player player in PlayerParty.PartyPlayers.Values )
		{
			if( player == null ){ continue; }
			for( int i=0, maxI=player.AppearanceNomal.Length; i<maxI; ++i )
			{
				int enemyId = player.AppearanceNomal[i].EnemyID;
				// At night the rates are read in reverse order: with 3 entries, entry 0's ID takes
				// entry 2's rate.
				int index	= isNight ? maxI-(i+1) : i;
				int rate	= player.AppearanceNomal[index].AppearanceRate;
				AddLottery( enemyId, rate );
			}

			// Rare and super-rare entries join the draw only when Tutorial.IsBoot is false.
			if( !EL_Singleton<Tutorial>.GetInstance().IsBoot )
			{
				for( int i=0, maxI=player.AppearanceRare.Length; i<maxI; ++i )
				{
					// The scaled weight is truncated, so rate 7 × 1.5 = 10.5 becomes 10.
					AddLottery( player.AppearanceRare[i].EnemyID, (int)(player.AppearanceRare[i].AppearanceRate * iItemRate) );
				}

				if( PlayerParty.IsSpecialParty ){
					AddLottery( player.SuperRareID, (int)(player.SuperRareRate * iItemRate) );
				}
			}
		}
		
		// -1 means there was nothing to draw from.
		if( sLotteryTotal <= 0 || sLotteryCount <= 0 )
		{
			return -1;
		}

		// Random.Range with int bounds excludes the maximum, so lot falls in 0 to total − 1.
		int lot = UnityEngine.Random.Range( 0, sLotteryTotal );
		for( int i=0; i<sLotteryCount; ++i )
		{
			// A walk over cumulative weights: with rates {5, 3, 2} and lot 6, the first slot
			// fails, lot drops to 1, and the second ID is picked.
			if( lot < sLotteryRates[i] ){ return sLotteryIDs[i]; }
			lot -= sLotteryRates[i];
		}
		return -1;
	}
	
	//-----------------------------------------------------------
	/** @brief 敵を生成する. */
	public static Transporter Generate( System.DateTime iGenerateTime )
	{
		// The rare-up multiplier applies only while the item's effect is active.
		float enemyRate = IsAvailableRareUpItem() ? sRareUpItemRate : 1f;
		
		int		enemyID	= LotteryEnemyID( enemyRate );
		if( enemyID == -1 ){ return null; }
		
		Enemy param		= GetEnemyParam( enemyID );
		
		// 転送リストに入れる敵情報.
		int originalID = -1;
		
		// 転送リストにいれる時間.
		double seconds		= WormHoles.GetCurrentWormHole().TrashSeconds;
		DateTime availableTime	= iGenerateTime.AddSeconds( seconds );
		
		// If the trash time has already passed at creation, the enemy is born as its trash form
		// and remembers the drawn ID as its original. For example, a generate time 10 minutes ago
		// with TrashSeconds of 300 is 5 minutes past.
		if( (availableTime - DateTime.Now).TotalSeconds <= 0 ){
			originalID	= enemyID;
			int trashID	= GetTrashID( enemyID );
			param		= GetEnemyParam( trashID );
		}
		
		// A managed spawn, so it can return null at the display or rarity cap.
		Transporter tran = Enemies.Generate( param.ID );
		if( tran == null ){ return null; }
		
		EnemyController enemyController = tran.GetComponentInChildren<EnemyController>();
		// Overrides the -1 original that Generate(int, bool) set.
		enemyController.SetUp( param.ID, originalID );
		enemyController.AvailableTime = availableTime;
		
		// A random distance of 1 to 5 units, turned to a random yaw (the Euler also holds 1 degree
		// about z); the height is forced to 0.1 after the rotation.
		Vector3 position = Vector3.forward * UnityEngine.Random.Range( 1.0f, 5.0f );
		position = Quaternion.Euler( 0, UnityEngine.Random.Range(0f, 360f), 1 ) * position;
		position.y = 0.1f;
		tran.transform.localPosition = position;
		
		return tran;
	}

	//-----------------------------------------------------------
	/** @brief 敵を生成する. */
	public static Transporter Generate( int iID )
	{
		// A managed spawn, so it counts toward the caps and enters EnemyControllers.
		GameObject targetObject = Enemies.Generate( iID, true );
		if( targetObject == null ){ return null; }

		// The transporter is parented to GameManager and starts at zero scale, turned 180° about
		// y.
		Transporter transporter			= (Transporter)GameObject.Instantiate( sTransporter );
		transporter.transform.parent		= EL_Singleton<GameManager>.GetInstance().transform;
		transporter.transform.localPosition	= Vector3.up;
		transporter.transform.localRotation	= Quaternion.Euler( 0.0f, 180.0f, 0.0f );
		transporter.transform.localScale		= Vector3.zero;
		// The flag passed to SetTarget is true for every tag except "Enemy_Nomal".
		transporter.SetTarget( targetObject.transform, targetObject.tag != "Enemy_Nomal" );
		
		return transporter;
	}

	public static int GetEnemyControllerCount( GameObject[] iGameObjects, bool iIncludeTrash ){
		int count = 0;

		// A null array counts as 0.
		if( iGameObjects == null ){ return count; }

		foreach( GameObject go in iGameObjects ){
			EnemyController controller = go.GetComponent<EnemyController>();
			if( controller != null ){
				// Trash enemies are skipped only when iIncludeTrash is false.
				if( !iIncludeTrash && controller.IsTrash() ){ continue; }
				count ++;
			}
		}

		return count;
	}
	
	//-----------------------------------------------------------
	/** @brief 敵を生成する. */
	public static GameObject Generate( int iID, bool iIsManagement )
	{
		// Only managed spawns are limited by the display cap of sEnemyMaxCount slots.
		if( iIsManagement && ( AppearCount >= sEnemyMaxCount ) ){
			return null;
		}

		Enemy param = GetEnemyParam( iID );

		if( iIsManagement ){
			// For example, with RareMonstorMax 2 and two rare-tagged enemies already in the scene
			// (trash ones included), a non-trash rare ID gives null.
			if( !IsTrashID( iID ) && param.Type == ENEMY_TYPE.RARE ){
				int rareCount = GetRareCount( true );
				if( rareCount >= sRareMonstorMax ){ return null; }
			}else if( !IsTrashID( iID ) && param.Type == ENEMY_TYPE.SUPERRARE ){
				int superRareCount = GetSuperRareCount( true );
				if( superRareCount >= sSuperRareMonstorMax ){ return null; }
			}
		}

		// The ID is padded to three digits, so ID 7 loads "Objects/CHR/Enemys/Enemy_007".
		UnityEngine.Object resource	= Resources.Load( string.Format( ENEMY_PATH_FORMAT, param.ID ) );
		// フィールドに敵を生成する.
		GameObject enemyObj			= (GameObject)GameObject.Instantiate( resource );
		resource					= null;
		EnemyController enemyController	= enemyObj.GetComponent<EnemyController>();
		// The original starts at -1; callers that need one call SetUp again.
		enemyController.SetUp( param.ID, -1 );

		// インスタンスをリストに追加する（管理対象の敵のみ）.
		if( iIsManagement ){
			// Appended at AppearCount, which keeps the table packed.
			EnemyControllers[AppearCount]	= enemyController;
			AppearCount++;
		}
		
		return enemyObj;
	}

	public static int GetRareCount( bool iIncludeTrash ){
		// Searches the whole scene, so unmanaged enemies with this tag count too.
		GameObject[] rareObjects = GameObject.FindGameObjectsWithTag( "Enemy_Rare" );
		return GetEnemyControllerCount( rareObjects, iIncludeTrash );
	}

	public static int GetSuperRareCount( bool iIncludeTrash ){
		GameObject[] superRareObjects = GameObject.FindGameObjectsWithTag( "Enemy_SuperRare" );
		return GetEnemyControllerCount( superRareObjects, iIncludeTrash );
	}

	//-----------------------------------------------------------
	public static void ConvertToTrashMonster( EnemyController iMonster )
	{
		int enemyID			= iMonster.EnemyID;
		// Position and rotation are captured before the old object is dropped from the table.
		Vector3 localPosition	= iMonster.transform.localPosition;
		Vector3 localEulerAngles	= iMonster.transform.localRotation.eulerAngles;

		// An untracked monster is not removed, but it still gets a trash replacement.
		int index = GetControllerIndex( iMonster );
		if( index != -1 )
		{
			RemoveController(index);
			GameManager.SetTagRecursively( iMonster.gameObject, "Enemy_Destroyed" );
		}

		// The trash form is chosen by the enemy's type.
		int trashID	= GetTrashID( enemyID );
		// The replacement is managed, so the display cap can return null here: nothing replaces it.
		Transporter tran		= Enemies.Generate( trashID );
		if( tran == null ){ return; }

		EnemyController controller = tran.GetTarget().GetComponent<EnemyController>();
		// Stores the pre-demotion ID as OriginalID so RestoreToTrashMonsters can revive it later;
		// the caller destroys the old object afterwards.
		controller.SetUp( trashID, enemyID );
		controller.ChangeFSMState( EnemyState.IDLE );
		localPosition.y = 0.1f;
		tran.transform.localPosition = localPosition;
		tran.transform.localRotation = Quaternion.Euler( localEulerAngles );
		tran.Transport();
	}
	
	//-----------------------------------------------------------
	/** @brief 敵を消滅させる. */
	public static void DestroyEnemy( EnemyController iController )
	{
		int index = GetControllerIndex( iController );
		// An untracked controller is ignored, so a second call for an already removed enemy does
		// not count or score it again.
		if( index == -1 ){ return; }

		// モンスターの討伐数をインクリメントする
		Enemy targetEnemy = GetEnemyParam( iController.EnemyID );
		// AddCount clamps at 999, so the before and after values are compared instead of assuming
		// the count rose by one.
		int prevCount = targetEnemy.GetCount();
		targetEnemy.AddCount(1);
		int currentCount = targetEnemy.GetCount();

		// 超レアの場合は特別演出を起動する
		if( targetEnemy.Type == ENEMY_TYPE.SUPERRARE ){
			bool advancesScenario = false;
			foreach( int unlockCount in targetEnemy.ScenarioUnlockCounts ){
				// A threshold is crossed only by this kill: with unlock counts {1, 10, 50}, going
				// from 9 to 10 triggers it, and at the 999 cap nothing can.
				if( prevCount < unlockCount && currentCount >= unlockCount ){ advancesScenario = true; break; }
			}
			
			if( advancesScenario ){
				UI_Information uiInformation = GameObject.FindGameObjectWithTag( "UI_Information" ).GetComponent<UI_Information>();
				uiInformation.SetLoveAdvancesEnemy( targetEnemy.ID );
				EL_Singleton<SE>.GetInstance().PlayLevalUpSound();
			}
		}

		RemoveController(index);
		GameManager.SetTagRecursively( iController.gameObject, "Enemy_Destroyed" );

		// ポイント.
		if( PlayerParty.IsSameElements )
		{
			foreach( PlayerParty.PositionID partyPosition in PlayerParty.PartyPositions ){
				bool addPunitivePoint = false;
				if( partyPosition == PlayerParty.PositionID.LEFT ){ addPunitivePoint = true; }
				CreateCrystal( partyPosition, iController, addPunitivePoint );
			}
		}
		else
		{
			// フィールドにいるパーティメンバーを、身代わりとして使用しているキャラクターIDから得る.
			Player player = Players.GetPlayer( iController.AttackedPlayerID );
			PlayerParty.PositionID position	= PlayerParty.GetPartyPosition( player );
			if( !iController.IsTrash() && position != PlayerParty.PositionID.NONE )
			{
				CreateCrystal( position, iController, true );
			}
		}
	}

	//-----------------------------------------------------------
	private static void CreateCrystal( PlayerParty.PositionID iPositionID, EnemyController iController, bool iAddPunitivePoint )
	{
		// The crystal starts at the origin; Crystal.Create takes the player, enemy and position
		// from here.
		Crystal crystal = (Crystal)GameObject.Instantiate( sPointCrystal, Vector3.zero, Quaternion.identity );
		crystal.Create( PlayerParty.GetPlayerID(iPositionID), iController, iPositionID, iAddPunitivePoint );
	}

	/**
	 * 強制終了時の残存モンスターを除去する
	 */
	public static void OnQuitPreviousSave(){
		// Only active objects are returned by FindObjectsOfType.
		EnemyController[] controllers = ( EnemyController[])UnityEngine.Object.FindObjectsOfType( typeof(EnemyController) );
		
		foreach( EnemyController controller in controllers ){
			// Only objects on the ENEMY_DEAD layer are processed.
			if( controller.gameObject.layer != (int)Game.Layer.ENEMY_DEAD ){ continue; }

			int index = GetControllerIndex( controller );
			// An untracked controller is skipped; the sweep goes on with the rest.
			if( index == -1 ){ continue; }

			// モンスターの討伐数をインクリメントする
			Enemy targetEnemy = GetEnemyParam( controller.EnemyID );
			// The defeat is recorded without the scenario check or crystals that DestroyEnemy
			// uses; experience goes to every party member or only the attacker.
			targetEnemy.AddCount(1);
			
			// 経験値を加算する
			if( PlayerParty.IsSameElements ){
				foreach( Player player in PlayerParty.PartyPlayers.Values ){
					AddExperienceToPlayer( player, targetEnemy );
				}
			}else{
				Player targetPlayer = Players.GetPlayer( controller.AttackedPlayerID );
				AddExperienceToPlayer( targetPlayer, targetEnemy );
			}
			// The enemy's Exp is added to PunitivePoint once per enemy, whatever the party type.
			PunitivePoint.Add( targetEnemy.Exp );
			
			RemoveController(index);
			GameManager.SetTagRecursively( controller.gameObject, "Enemy_Destroyed" );
			GameObject.Destroy( controller.gameObject );
		}
	}

	//-----------------------------------------------------------
	private static void AddExperienceToPlayer( Player iPlayer, Enemy iEnemy ){
		// The bonus applies only to a same-elements party; the result is truncated, so Exp 15 ×
		// 1.5 = 22.5 gives 22.
		float bonusRate = 1.0f;
		
		if( PlayerParty.IsSameElements ){
			bonusRate = BonusPointRate;
		}
		
		iPlayer.AddExp( (int)(iEnemy.Exp * bonusRate) );
		
		// Transform points are granted only while the player is not transformed, meaning remaining
		// seconds are 0 or less.
		if( iPlayer.GetCurrentTransformationSeconds() <= 0 ){
			iPlayer.AddTransformPoint( iEnemy.TransformPoint );
		}
	}

	//-----------------------------------------------------------
	public static bool IsNewMonster() {
		for( int i=0; i<EnemyParams.Length; ++i )
		{
			// Only defeated entries can count as new.
			if( EnemyParams[i].GetCount() <= 0 ){ continue; }
			if( EnemyParams[i].IsNew() ){ return true; }
		}
		return false;
	}

	public static bool IsNewScenario() {
		for( int i=0; i<EnemyParams.Length; ++i )
		{
			Enemy enemy = EnemyParams[i];
			if( enemy.GetCount() == 0 ){ continue; }

			Scenario[] scenarios = Scenarios.GetScenarios( enemy.CharacterID );
			if( scenarios == null ){ continue; }

			int count = enemy.GetCount();
			int[] unlockCounts = enemy.ScenarioUnlockCounts;
			// Scenario j is unlocked once the count reaches unlockCounts[j]; with counts {1, 10}
			// and 5 defeats, only scenario 0 is unlocked. The loop stops at the shorter of the two
			// arrays.
			for( int j=0; j<scenarios.Length; ++j ){
				if( j >= unlockCounts.Length ){ break; }

				bool advance = count >= unlockCounts[ j ];
				if( advance && scenarios[ j ].IsNew() ){ return true; }
			}
		}
		return false;
	}
	
	//-----------------------------------------------------------
	/** @brief 敵全員を削除する. */
	public static void DestroyAllEnemys()
	{
		// Objects are destroyed at the end of the frame and are not retagged, unlike the
		// single-enemy removals.
		for( int i=0; i<EnemyControllers.Length; ++i )
		{
			if( EnemyControllers[i] != null )
			{
				GameObject.Destroy( EnemyControllers[i].gameObject );
				EnemyControllers[i] = null;
			}
		}
		AppearCount = 0;
	}

	//===========================================================
	// Operations.
	//===========================================================
	//-----------------------------------------------------------
	/** @brief 初期化する. */
	protected override void Initialize()
	{
		AppearCount = 0;
		EnemyParams = EnemyList;
		sEnemyMap = new Dictionary<int, Enemy>();

		// The table size is fixed by sEnemyMaxCount, which is ENEMY_MAX (30).
		EnemyControllers	= new EnemyController[sEnemyMaxCount];
		sLotteryIDs		= new int[32];
		sLotteryRates		= new int[32];


		// The inspector values are copied into statics so the static methods can use them without
		// the instance.
		sTransporter		= Transporter;
		BonusPointRate		= SameElementsBonusPointRate;
		sRareMonstorMax		= RareMonstorMax;
		sSuperRareMonstorMax	= SuperRareMonstorMax;
		sTrashMonstorIDs		= TrashMonstorIDs;
		sRareUpItemRate		= RareUpItemRate;
		sRareUpItemAvailableSeconds	= RareUpItemAvailableSeconds;
		sPointCrystal		= PointCrystal;
		sRevivalEffect		= RevivalEffect;
		
		for( int i=0; i<EnemyParams.Length; ++i )
		{
			int id = EnemyParams[i].ID;
			// A negative ID is only logged and is still registered.
			if( id < 0 ){ Debug.LogError( string.Format("Enemys : ID[{0}] is invalid.", id) ); }
			if( sEnemyMap.ContainsKey( id ) )
			{
				// After logging, Dictionary.Add throws an ArgumentException on the duplicate key,
				// so the entries after it are not registered.
				Debug.LogError( string.Format("Enemys : Duplicate to ID[{0}].", id) );
			}
			sEnemyMap.Add( id, EnemyParams[i] );
		}
	}

	//-----------------------------------------------------------
	private static int GetControllerIndex( EnemyController iController )
	{
		// Only the packed slots below AppearCount are searched.
		for( int i=0; i<AppearCount; ++i )
		{
			if( EnemyControllers[i] != null && EnemyControllers[i].Equals(iController) )
			{
				return i;
			}
		}
		return -1;
	}

	//-----------------------------------------------------------
	private static void RemoveController( int iControllerIndex )
	{
		// For example, with AppearCount 4, removing index 1 lowers the count to 3, slots 1 and 2
		// take slots 2 and 3, and slot 3 is cleared.
		if( iControllerIndex >= AppearCount ){ return; }

		AppearCount--;
		for( ; iControllerIndex < AppearCount; ++iControllerIndex )
		{
			EnemyControllers[iControllerIndex] = EnemyControllers[iControllerIndex+1];
		}
		EnemyControllers[iControllerIndex] = null;
	}

	//===========================================================
	// Values.
	//===========================================================
	//-----------------------------------------------------------
	private static int[]						sLotteryIDs;
	/// <summary>
	/// Weights in the same order as sLotteryIDs; sLotteryCount is the number of slots in use and
	/// sLotteryTotal is their sum.
	/// </summary>
	private static int[]						sLotteryRates;
	private static int						sLotteryCount;
	private static int						sLotteryTotal;

	private static int						sEnemyMaxCount		= ENEMY_MAX;
	private static int						sRareMonstorMax;
	private static int						sSuperRareMonstorMax;
	
	private static int						sRareUpItemAvailableSeconds;
	private static float					sRareUpItemRate		= 1f;
	
	/** @brief ID対応連想配列. */
	private static Dictionary<int, Enemy>		sEnemyMap;

	private static Transporter				sTransporter;
	private static TrashMonstorIDSet[]		sTrashMonstorIDs;
	private static Crystal					sPointCrystal;
	
	private static GameObject				sRevivalEffect;
	private static GameObject				sWormHoleEffect;
	
	//-------------------------------------------------------
}
