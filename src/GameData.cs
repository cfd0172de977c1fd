/*
 * Saves and restores game progress through PlayerPrefs, and saves again on a timer, on pause and
 * on quit. Save writes sound flags, item counts, per-player progress, party layout, wormhole
 * timing, every enemy-controller slot, enemy info and scenario flags, then flushes. It does this
 * only once the tutorial-finished flag is stored. Load reads the same keys back with defaults and
 * rebuilds the party and enemy objects in the scene; it runs from Initialize and again after
 * DataReset wipes every key. Each key is a formatted prefix plus a field name, so the prefixes and
 * field constants must stay identical between Save and Load or saved values are no longer found.
 * Update adds Time.deltaTime and calls Save once AutoSaveSpan seconds have passed, and Initialize
 * disables Update when that span is zero or less.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

/// <summary> ゲームデータ </summary>
public class GameData : EL_Singleton< GameData > {

    /// <summary> バージョン： メジャー番号</summary>
    public const int MAJOR_VERSION = 0;
    /// <summary> バージョン： マイナー番号</summary>
    public const int MINOR_VERSION   = 1;

    #region プリファレンスキー情報

    // ビルドバージョン
    private const string KEY_MAJOR_VERSION                 = "MajorVersion";
    private const string KEY_MINOR_VERSION                 = "MinorVersion";
    // 懲罰ポイント
    private const string KEY_PUNITIVE_POINT                = "PunitivePoint";

    // マジックID
    private const string KEY_MAGIC_CURRENT_ID              = "MagicCurrentID";

    // PlayerPartyのプリファレンスキー
    private const string KEY_ACTIVE_POSITION               = "ActivePosition";
    /// <summary>
    /// Save and Load both pass the PositionID name as a string, and the 000 pattern does not apply
    /// to strings, so the left slot key is "Party_LEFT_PartyPlayerID" rather than a padded number.
    /// </summary>
    private const string KEY_FORMAT_PARTY_PREFIX           = "Party_{0:000}_";
    private const string KEY_PARTY_PLAYER_ID               = "PartyPlayerID";

    // プレイヤーのプリファレンスキー
    private const string KEY_FORMAT_PLAYER_PREFIX          = "Player_{0:000}_";
    private const string KEY_TRANSFORM_POINT               = "TransformationPoint";
    private const string KEY_TRANSFORMATION_TIME           = "TransformationTime";
    private const string KEY_TRANSFORMATION_COUNT          = "TransformationCount";

    // 虹穴のプリファレンスキー
    private const string KEY_WORMHOLE_ID                   = "WormHoleID";

    // 敵のキー
    private const string KEY_FORMAT_ENEMY_PREFIX           = "Enemy_{0:000}_";
    /// <summary>
    /// Enemy-controller keys are numbered by slot index in Enemies.EnemyControllers, so slot 3
    /// gives "EnemyC_003_ID", while the Enemy_ prefix above is numbered by enemy ID.
    /// </summary>
    private const string KEY_FORMAT_ENEMY_CONTROLLER_PREFIX= "EnemyC_{0:000}_";

    // 敵コントローラキー
    private const string KEY_CALCULATE_TIME                = "CalculateTime";
    /// <summary>
    /// Used bare for the wormhole expiry and again after an EnemyC_ prefix for each enemy's expiry,
    /// so the two never share a key.
    /// </summary>
    private const string KEY_AVAILABLE_TIME                = "AvailableTime";
    private const string KEY_WORMHOLE_GAUGE_RATE           = "WormHoleGaugeRate";

    // 敵情報キー
    private const string KEY_LEVEL                         = "Level";
    private const string KEY_EXP                           = "Exp";
    private const string KEY_IS_UNLOCKED                   = "IsUnlocked";
    private const string KEY_IS_NEW                        = "IsNew";
    /// <summary>
    /// Numbered by scenario set index and by scenario index within the set, so set 1, scenario 4
    /// gives "Scenario_001_004_IsNew".
    /// </summary>
    private const string KEY_SCENARIO_PREFIX               = "Scenario_{0:000}_{1:000}_";
    private const string KEY_COUNT                         = "Count";
    private const string KEY_ELEMENT_RANK                  = "ElementRank";
    private const string KEY_ID                            = "ID";

    // 位置情報
    private const string KEY_POSITION_X                    = "Position.x";
    private const string KEY_POSITION_Y                    = "Position.y";
    private const string KEY_POSITION_Z                    = "Position.z";
    private const string KEY_ROTATION_X                    = "Rotation.x";
    private const string KEY_ROTATION_Y                    = "Rotation.y";
    private const string KEY_ROTATION_Z                    = "Rotation.z";
    private const string KEY_IS_APPEAR                     = "IsAppear";

    // オリジナルID
    private const string KEY_ORIGINAL_ID                   = "OriginalId";

    // 特別排出クリスタル
    private const string KEY_SPECIAL_CRYSTAL_COUNT         = "SpecialForceCrystal_Count";

    // レア確率アップクリスタルのキー
    private const string KEY_RARE_UP_ITEM_PREFIX           = "RareUpCrystal_";

    // トランスフォームアイテム数
    private const string KEY_TRANSFORMATION_ITEM_COUNT     = "TransformationMirror_Count";

    // 敵復元機の数
    private const string KEY_RESTORE_ITEM_COUNT            = "RestorItem_Count";

    // ガチャチケットの数
    private const string KEY_TICKET_COUNT                  = "TicketCount";

    // BGMのミュートの状態
    private const string KEY_BGM_IS_MUTE                   = "BGM_IsMute";

    // SEのミュートの状態
    private const string KEY_SE_IS_MUTE                    = "SE_IsMute";

    // チュートリアルを終了しているかどうか
    private const string KEY_IS_TUTORIAL_FINISH          = "IsTutorialFinish";

    #endregion

    /// <summary> チュートリアルを終了しているかどうかを取得する </summary>
    public static bool IsTutorialFinish { get; private set; }

    /// <summary> 自動保存間隔(秒) </summary>
    public float AutoSaveSpan;

    /// <summary> 内部計測用（秒） </summary>
    private float mAutoSaveSeconds;

    /// <summary> データを保存する </summary>
    public static void Save()
    {
        // チュートリアルが終了していない場合は保存しない
        if( PlayerPrefs.GetInt( KEY_IS_TUTORIAL_FINISH, 0 ) == 0 )
        {
            // The stored flag is read here rather than IsTutorialFinish, and the return comes
            // before any key is written, so nothing, not even the version, is persisted until
            // TutorialFinish has set the flag.
            return;
        }

        // バージョン
        PlayerPrefs.SetInt( KEY_MAJOR_VERSION, MAJOR_VERSION );
        PlayerPrefs.SetInt( KEY_MINOR_VERSION, MINOR_VERSION );
        // 懲罰ポイント
        PlayerPrefs.SetInt( KEY_PUNITIVE_POINT, PunitivePoint.Get() );

        // サウンド
        PlayerPrefs.SetInt ( KEY_BGM_IS_MUTE, EL_Singleton<BGM>.GetInstance().IsMute() ? 1 : 0 );
        // Booleans are stored as 1 or 0, and Load treats only 1 as muted.
        PlayerPrefs.SetInt ( KEY_SE_IS_MUTE,  EL_Singleton<SE >.GetInstance().IsMute() ? 1 : 0 );

        // 特別排出クリスタル
        PlayerPrefs.SetInt( KEY_SPECIAL_CRYSTAL_COUNT, WormHoles.SpecialCrystalCount );

        // トランスフォームアイテム
        PlayerPrefs.SetInt( KEY_TRANSFORMATION_ITEM_COUNT, Players.TransformationItemCount );

        // 敵復元機
        PlayerPrefs.SetInt( KEY_RESTORE_ITEM_COUNT, Enemies.RestorItemCount );

        // ガチャチケット
        PlayerPrefs.SetInt( KEY_TICKET_COUNT, Gacha.GetTicketCount() );

        // 確率アップクリスタル
        PlayerPrefs.SetInt   ( KEY_RARE_UP_ITEM_PREFIX + "Count", Enemies.RareUpItemCount );
        // DateTime values are stored and read back in the invariant culture, so a device locale
        // change between save and load does not change them.
        PlayerPrefs.SetString( KEY_RARE_UP_ITEM_PREFIX + "AvailableTime", Enemies.RareUpItemAvailableTime.ToString( CultureInfo.InvariantCulture ) );

        /// プレイヤーデータ＆プレイヤーパーティデータ

        // プレイヤーデータ
        Player[] lPlayers = Players.GetPlayers();
        string lKey = string.Empty;
        for ( int i = 0; i < lPlayers.Length; ++i )
        {
            // With player ID 7 this yields "Player_007_", followed by each field name below.
            lKey = string.Format( KEY_FORMAT_PLAYER_PREFIX, lPlayers[i].ID );
            PlayerPrefs.SetInt   ( lKey + KEY_TRANSFORM_POINT,        lPlayers[i].GetCurrentTransformPoint() );
            PlayerPrefs.SetString( lKey + KEY_TRANSFORMATION_TIME,    lPlayers[i].GetTransformationTime().ToString( CultureInfo.InvariantCulture ));
            PlayerPrefs.SetInt   ( lKey + KEY_TRANSFORMATION_COUNT,   lPlayers[i].TransformationCount );
            Player.ElementRankSet lRankSet = lPlayers[i].GetCurrentElementRankSet();
            ELEMENT_RANK lRank = ELEMENT_RANK.RANK1;
            // A player without a current rank set is saved as RANK1, the same rank Load assigns
            // when no rank was ever saved.
            if ( lRankSet != null )
            {
                lRank = lRankSet.Rank;
            }
            PlayerPrefs.SetInt( lKey + KEY_ELEMENT_RANK, (int)lRank );
            PlayerPrefs.SetInt( lKey + KEY_EXP, lPlayers[i].CurrentExp );
            PlayerPrefs.SetInt( lKey + KEY_IS_UNLOCKED, lPlayers[i].IsUnLocked ? 1 : 0 );
        }

        // アクティブポジション
        PlayerController lActiveController = PlayerParty.GetActiveController();
        // The active position is written only while a controller is active; otherwise the value
        // stored earlier is left as it is.
        if( lActiveController != null )
        {
            PlayerPrefs.SetInt( KEY_ACTIVE_POSITION, (int)lActiveController.PositionID );
        }

        // パーティ情報
        Dictionary<PlayerParty.PositionID, Player> lPlayerMap = PlayerParty.PartyPlayers;
        foreach( PlayerParty.PositionID lID in lPlayerMap.Keys )
        {
            string lPrefix = string.Format( KEY_FORMAT_PARTY_PREFIX, lID.ToString() );
            // A position mapped to null writes nothing for its key.
            if( lPlayerMap[lID] != null )
            {
                PlayerPrefs.SetInt( lPrefix + KEY_PARTY_PLAYER_ID, lPlayerMap[lID].ID );
            }
        }

        /// マジックデータ
        PlayerPrefs.SetInt( KEY_MAGIC_CURRENT_ID, Magics.CurrentID );

        /// 虹穴データ
        // 現在の虹穴の時間
        PlayerPrefs.SetString( KEY_CALCULATE_TIME, WormHoles.CalculateTime.ToString( CultureInfo.InvariantCulture ) );
        PlayerPrefs.SetString( KEY_AVAILABLE_TIME, WormHoles.AvailableTime.ToString( CultureInfo.InvariantCulture ) );
        // 現在の虹穴ＩＤ
        PlayerPrefs.SetInt( KEY_WORMHOLE_ID, WormHoles.CurrentID );

        /// 敵データ
        EnemyController[] lEnemyControllers = Enemies.EnemyControllers;
        for( int i = 0; i < lEnemyControllers.Length; ++i )
        {
            string lPrefix = string.Format( KEY_FORMAT_ENEMY_CONTROLLER_PREFIX, i );

            EnemyController lEnemyController = lEnemyControllers[i];
            if( lEnemyController == null )
            {
                // -1 marks an empty slot, so Load skips it without reading the slot's other
                // fields.
                PlayerPrefs.SetInt( lPrefix + KEY_ID, -1 );
                continue;
            }

            bool    lIsAppear      = false;
            Vector3 lPosition      = lEnemyController.transform.localPosition;
            // eulerAngles are in degrees, and Load turns them back into a rotation with
            // Quaternion.Euler.
            Vector3 lRotation      = lEnemyController.transform.localRotation.eulerAngles;
            // For an enemy in APPEAR state, the parent's local pose is saved and IsAppear is set.
            // This matches Load, which for IsAppear 1 places the pose on the generated Transporter
            // instead of on the enemy itself.
            if( lEnemyController.GetFSMState() == EnemyState.APPEAR )
            {
                lIsAppear      = true;
                lPosition      = lEnemyController.transform.parent.localPosition;
                lRotation      = lEnemyController.transform.parent.localRotation.eulerAngles;
            }

            PlayerPrefs.SetInt(   lPrefix + KEY_ID           ,   lEnemyController.EnemyID );
            PlayerPrefs.SetInt(   lPrefix + KEY_ORIGINAL_ID  ,   lEnemyController.OriginalID );
            // Each enemy's expiry is stored as an invariant-culture string; Load parses it back
            // only for IDs that are not trash IDs.
            PlayerPrefs.SetString( lPrefix + KEY_AVAILABLE_TIME,   lEnemyController.AvailableTime.ToString( CultureInfo.InvariantCulture ) );
            PlayerPrefs.SetInt(   lPrefix + KEY_IS_APPEAR    ,   lIsAppear ? 1 : 0 );
            PlayerPrefs.SetFloat( lPrefix + KEY_POSITION_X   ,   lPosition.x );
            PlayerPrefs.SetFloat( lPrefix + KEY_POSITION_Y   ,   lPosition.y );
            PlayerPrefs.SetFloat( lPrefix + KEY_POSITION_Z   ,   lPosition.z );
            PlayerPrefs.SetFloat( lPrefix + KEY_ROTATION_X   ,   lRotation.x );
            PlayerPrefs.SetFloat( lPrefix + KEY_ROTATION_Y   ,   lRotation.y );
            PlayerPrefs.SetFloat( lPrefix + KEY_ROTATION_Z   ,   lRotation.z );
        }

        /// 敵情報
        Enemy[] lEnemyParams = Enemies.EnemyParams;
        foreach( Enemy lEnemy in lEnemyParams )
        {
            // Enemy info is keyed by enemy ID, so its order in EnemyParams does not matter, unlike
            // the controller slots above.
            string lPrefix = string.Format( KEY_FORMAT_ENEMY_PREFIX, lEnemy.ID );
            PlayerPrefs.SetInt( lPrefix + KEY_COUNT,  lEnemy.GetCount() );
            PlayerPrefs.SetInt( lPrefix + KEY_IS_NEW, lEnemy.IsNew() ? 1 : 0 );
        }

        /// シナリオ情報
        ScenarioSet[] lScenarioSets = EL_Singleton<Scenarios>.GetInstance().ScenarioSets;
        for( int lSetIndex = 0; lSetIndex < lScenarioSets.Length; ++lSetIndex )
        {
            Scenario[] lScenarios = lScenarioSets[lSetIndex].Scenarios;
            for( int lIndex = 0; lIndex < lScenarios.Length; ++lIndex )
            {
                // Scenario keys depend on array positions, so reordering sets or scenarios moves
                // the saved flags onto other entries.
                string lPrefix = string.Format( KEY_SCENARIO_PREFIX, lSetIndex, lIndex );
                PlayerPrefs.SetInt( lPrefix + KEY_IS_NEW, lScenarios[ lIndex ].IsNew() ? 1 : 0 );
            }
        }

        // セーブ
        PlayerPrefs.Save();
    }

    /// <summary> データをリセットする </summary>
    public static void DataReset()
    {
        // キャラクターを消去
        Enemies.DestroyAllEnemys();
        // 確率アップクリスタルの期限を現在の時間にする
        Enemies.SetRareUpItemAvailableTime( System.DateTime.Now );
        // プレイヤーを消去
        PlayerParty.DestroyAllPlayer();
        //虹穴リセット
        WormHoles.Reset();       

        // Players, enemies and wormholes are removed from the scene before the wipe, so the
        // following Load builds a fresh default state into an empty scene.
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();

        // 再度保存してロードする
        PlayerPrefs.Save();
        // With no keys left, Load creates only player 1 on LEFT, activates LEFT, sets magic ID 1
        // and generates no enemies, because every slot ID reads as -1.
        Load();

        IsTutorialFinish = false;
    }

    /// <summary> チュートリアルを終了する </summary>
    public static void TutorialFinish()
    {
        // This only sets the key; the flag reaches disk at the next PlayerPrefs.Save, which the
        // following Save call performs.
        PlayerPrefs.SetInt( KEY_IS_TUTORIAL_FINISH, 1 );
        IsTutorialFinish = true;
    }

    /// <summary> データをロードする </summary>
    private static void Load()
    {
        int lMajorVersion = PlayerPrefs.GetInt( KEY_MAJOR_VERSION, 0 );
        int lMinorVersion = PlayerPrefs.GetInt( KEY_MINOR_VERSION, 1 );

        // チュートリアルフラグを取得
        IsTutorialFinish = PlayerPrefs.GetInt( KEY_IS_TUTORIAL_FINISH, 0 ) == 0 ? false : true;

        // 懲罰ポイントを取得
        PunitivePoint.Set( PlayerPrefs.GetInt( KEY_PUNITIVE_POINT, 0 ) );

        // サウンド
        EL_Singleton<BGM>.GetInstance().SetMute( PlayerPrefs.GetInt( KEY_BGM_IS_MUTE, 0 ) == 1 );
        EL_Singleton<SE >.GetInstance().SetMute( PlayerPrefs.GetInt( KEY_SE_IS_MUTE, 0 )  == 1 );

        // 特別排出クリスタル
        WormHoles.SetSpecialCrystalCount(     PlayerPrefs.GetInt( KEY_SPECIAL_CRYSTAL_COUNT, 0 ) );

        // トランスフォームアイテム
        Players.SetTransformationItemCount( PlayerPrefs.GetInt( KEY_TRANSFORMATION_ITEM_COUNT, 0 ) );

        // 敵復元機
        Enemies.SetRestorItemCount(         PlayerPrefs.GetInt( KEY_RESTORE_ITEM_COUNT, 0));

        // ガチャチケット
        Gacha.SetTicketCount(PlayerPrefs.GetInt(KEY_TICKET_COUNT, 0));

        // 確率アップクリスタル
        Enemies.SetRareUpItemCount       ( PlayerPrefs.GetInt( KEY_RARE_UP_ITEM_PREFIX + "Count", 0 ) );
        DateTime lAvailableTime;
        // GetString returns an empty string for a missing key, TryParse fails on it, and the
        // rare-up expiry keeps its current value.
        if( DateTime.TryParse( PlayerPrefs.GetString( KEY_RARE_UP_ITEM_PREFIX + "AvailableTime" ), CultureInfo.InvariantCulture, DateTimeStyles.None, out lAvailableTime ) )
        {
            Enemies.SetRareUpItemAvailableTime( lAvailableTime );
        }

        /// プレイヤーデータ＆プレイヤーパーティデータ
        
        // マジック
        Magics.SetCurrentID( PlayerPrefs.GetInt( KEY_MAGIC_CURRENT_ID, 1 ) );

        // プレイヤー
        Player[] lPlayers = Players.GetPlayers();
        for ( int i = 0; i < lPlayers.Length; ++i )
        {
            string lKey = string.Format( KEY_FORMAT_PLAYER_PREFIX, lPlayers[i].ID );
            lPlayers[i].SetCurrentTransformPoint( PlayerPrefs.GetInt( lKey + KEY_TRANSFORM_POINT, 0 ) );
            // A missing time defaults to the current time, formatted and parsed in the invariant
            // culture so that the round trip matches Save's format.
            DateTime lTime = DateTime.Parse( PlayerPrefs.GetString( lKey + KEY_TRANSFORMATION_TIME, DateTime.Now.ToString( CultureInfo.InvariantCulture ) ), CultureInfo.InvariantCulture );
            lPlayers[i].SetTransformationTime( lTime );

            // -1 means the rank was never saved, and the rank falls back to RANK1; otherwise the
            // stored integer is cast back to ELEMENT_RANK.
            int lElementRank = PlayerPrefs.GetInt( lKey + KEY_ELEMENT_RANK, -1 );
            ELEMENT_RANK lRank = ELEMENT_RANK.RANK1;
            if ( lElementRank != -1 )
            {
                lRank = (ELEMENT_RANK)lElementRank;
            }

            bool lIsUnlock = false;
            // Position in the players array decides this, not player ID: indices 0 to 2 are always
            // unlocked whatever was stored, and later players use their saved flag.
            if( 0 <= i && i <= 2 )
            {
                lIsUnlock = true;
            }
            else
            {
                lIsUnlock = ( PlayerPrefs.GetInt( lKey + KEY_IS_UNLOCKED, 0 ) == 1 );
            }

            int lExp              = PlayerPrefs.GetInt( lKey + KEY_EXP, 0 );
            int lTransformCount = PlayerPrefs.GetInt( lKey + KEY_TRANSFORMATION_COUNT, 0 );
            // Exp, transform count, rank and unlock state are applied together in one SetParam
            // call, after the transform point and time above.
            lPlayers[i].SetParam( lExp,lTransformCount, lRank, lIsUnlock );
        }

        // 左のプレイヤー
        string lPartyKey = string.Format( KEY_FORMAT_PARTY_PREFIX, PlayerParty.PositionID.LEFT.ToString() );
        // The left slot defaults to player 1, so a party always exists; center and right default
        // to -1 and are generated only when an ID was saved for them.
        int    lPlayerID = PlayerPrefs.GetInt    ( lPartyKey + KEY_PARTY_PLAYER_ID, 1 );
        Players.Generate( PlayerParty.PositionID.LEFT, lPlayerID, false );

        // 中央のプレイヤー
        lPartyKey = string.Format( KEY_FORMAT_PARTY_PREFIX, PlayerParty.PositionID.CENTER.ToString() );
        lPlayerID =  PlayerPrefs.GetInt    ( lPartyKey + KEY_PARTY_PLAYER_ID, -1 );
        if( lPlayerID != -1 )
        {
            Players.Generate( PlayerParty.PositionID.CENTER, lPlayerID, false );
        }
        
        // 右のプレイヤー
        lPartyKey = string.Format( KEY_FORMAT_PARTY_PREFIX, PlayerParty.PositionID.RIGHT.ToString() );
        lPlayerID =  PlayerPrefs.GetInt    ( lPartyKey + KEY_PARTY_PLAYER_ID, -1 );
        if( lPlayerID != -1 )
        {
            Players.Generate( PlayerParty.PositionID.RIGHT, lPlayerID, false );
        }

        // アクティブポジション
        int lActivePositionId = PlayerPrefs.GetInt    ( KEY_ACTIVE_POSITION, -1 );
        // -1 means no active position was saved, and LEFT is used; otherwise ConvertID turns the
        // integer written by Save's PositionID cast back into a PositionID.
        if( lActivePositionId == -1 )
        {
            PlayerParty.Activate( PlayerParty.PositionID.LEFT );
        }
        else
        {
            PlayerParty.Activate( PlayerParty.ConvertID( lActivePositionId ) );
        }

        /// 虹穴
        // 虹穴の情報を取得
        int lWormholeID = PlayerPrefs.GetInt( KEY_WORMHOLE_ID, 0 );
        // ID 0 means no wormhole; only a non-zero ID has its two times parsed and passed to SetUp.
        if( lWormholeID != 0 )
        { 
            // Both times are parsed in the invariant culture, matching the format Save writes.
            WormHoles.SetUp( lWormholeID, DateTime.Parse( PlayerPrefs.GetString( KEY_CALCULATE_TIME ), CultureInfo.InvariantCulture ),
                                          DateTime.Parse( PlayerPrefs.GetString( KEY_AVAILABLE_TIME ), CultureInfo.InvariantCulture ) );
        }

        // Fever is checked once, after the wormhole is set up, and it decides below whether
        // appearing enemies get a wormhole effect.
        bool lIsFever = WormHoles.IsFeverTime();
        // ENEMY_MAX (30) is the fixed upper bound on controller slots that Load reads back.
        for( int i = 0; i < Enemies.ENEMY_MAX; ++i )
        {
            string lPrefix = string.Format( KEY_FORMAT_ENEMY_CONTROLLER_PREFIX, i );

            int      lID        = PlayerPrefs.GetInt( lPrefix + KEY_ID, -1 );
            // Slots saved with ID -1, and slots never written, are skipped.
            if( lID == -1 ) continue;

            int      lOriginID   = PlayerPrefs.GetInt   ( lPrefix + KEY_ORIGINAL_ID, -1 );
            DateTime lAvaliableTime   = DateTime.Now;
            // Trash IDs keep the current time as their expiry and are never converted again.
            if( !Enemies.IsTrashID( lID ) )
            {
                lAvaliableTime = DateTime.Parse(  PlayerPrefs.GetString( lPrefix + KEY_AVAILABLE_TIME ), CultureInfo.InvariantCulture );
                // An expiry already passed turns the enemy into its trash ID. For example, an
                // expiry 60 seconds ago gives -60 ≤ 0, so the old ID becomes lOriginID and lID
                // comes from GetTrashID.
                if( ( lAvaliableTime - DateTime.Now ).TotalSeconds <= 0 )
                {
                    lOriginID = lID;
                    lID = Enemies.GetTrashID( lID );
                }
            }

            Vector3  lPosition  = Vector3.zero;
            Vector3  lRotation  = Vector3.zero;
            lPosition.x = PlayerPrefs.GetFloat ( lPrefix + KEY_POSITION_X, 0f );
            lPosition.y = PlayerPrefs.GetFloat ( lPrefix + KEY_POSITION_Y, 0f );
            lPosition.z = PlayerPrefs.GetFloat ( lPrefix + KEY_POSITION_Z, 0f );
            lRotation.x = PlayerPrefs.GetFloat ( lPrefix + KEY_ROTATION_X, 0f );
            lRotation.y = PlayerPrefs.GetFloat ( lPrefix + KEY_ROTATION_Y, 0f );
            lRotation.z = PlayerPrefs.GetFloat ( lPrefix + KEY_ROTATION_Z, 0f );

            // x位置確認
            int lSign = lPosition.x < 0 ? -1 : 1;
            // Keeps the sign but clamps the magnitude to 1..5. For example, x = 0.3 becomes 1, x =
            // -7 becomes -5, and x = 0 counts as positive and becomes 1.
            lPosition.x = Mathf.Clamp( Mathf.Abs( lPosition.x ), 1f, 5f ) * lSign;

            // y位置確認
            lPosition.y = Mathf.Max( lPosition.y, 0.1f );

            // z位置確認
            lSign = lPosition.z < 0 ? -1 : 1;
            // z follows the same rule as x, while y above only gets a floor of 0.1.
            lPosition.z = Mathf.Clamp( Mathf.Abs( lPosition.z ), 1f, 5f ) * lSign;

            // A missing key reads as 0, so the enemy is restored as not yet appeared.
            int    lIsAppear = PlayerPrefs.GetInt   ( lPrefix + KEY_IS_APPEAR );
            // 出現している
            if( lIsAppear == 1 )
            {
                // Appearing enemies come back through a Transporter parented to GameManager, and a
                // null result skips this slot.
                Transporter lTransporter = Enemies.Generate( lID );
                if( lTransporter == null ) continue;
                lTransporter.transform.parent          = EL_Singleton<GameManager>.GetInstance().transform;
                lTransporter.transform.localPosition   = lPosition;
                lTransporter.transform.localRotation   = Quaternion.Euler( lRotation );

                // The EnemyController sits on the Transporter's target, and SetUp and the expiry
                // are applied before Transport runs.
                EnemyController lEnemyController       = lTransporter.GetTarget().GetComponent<EnemyController>();
                lEnemyController.SetUp( lID, lOriginID );
                lEnemyController.AvailableTime         = lAvaliableTime;

                lTransporter.Transport();

                // The wormhole effect is spawned at the Transporter's world position, and only
                // outside fever time.
                if( !lIsFever )
                {
                    WormHoles.CreateWormHoleEffect( lTransporter.transform.position );
                }
            }
            else // 未出現
            {

                // Enemies that had not appeared are generated directly as a GameObject, posed
                // under GameManager, and forced into IDLE after SetUp.
                GameObject lEnemyObj               = Enemies.Generate( lID, true );
                if( lEnemyObj == null ) continue;
                lEnemyObj.transform.parent         = EL_Singleton<GameManager>.GetInstance().transform;
                lEnemyObj.transform.localPosition  = lPosition;
                lEnemyObj.transform.localRotation  = Quaternion.Euler( lRotation );

                EnemyController lEnemyController   = lEnemyObj.GetComponent<EnemyController>();
                lEnemyController.SetUp( lID, lOriginID );
                lEnemyController.AvailableTime     = lAvaliableTime;
                lEnemyController.ChangeFSMState( EnemyState.IDLE );
            }
        }

        /// 敵情報
        Enemy[] lEnemyParams = Enemies.EnemyParams;
        foreach( Enemy lEnemy in lEnemyParams )
        {
            string lPrefix = string.Format( KEY_FORMAT_ENEMY_PREFIX, lEnemy.ID );
            lEnemy.SetCount( PlayerPrefs.GetInt( lPrefix + KEY_COUNT, 0 ) );
            // A missing IsNew key defaults to 1, so enemies never saved count as new; scenarios
            // below use the same default.
            lEnemy.SetNew  ( PlayerPrefs.GetInt( lPrefix + KEY_IS_NEW, 1 ) == 0 ? false : true );
        }

        /// シナリオ情報
        ScenarioSet[] lScenarioSets = EL_Singleton<Scenarios>.GetInstance().ScenarioSets;
        for( int lSetIndex = 0; lSetIndex < lScenarioSets.Length; ++lSetIndex )
        {
            Scenario[] lScenarios = lScenarioSets[lSetIndex].Scenarios;
            for( int lIndex = 0; lIndex < lScenarios.Length; ++lIndex )
            {
                string lPrefix = string.Format( KEY_SCENARIO_PREFIX, lSetIndex, lIndex );
                lScenarios[lIndex].SetNew( PlayerPrefs.GetInt( lPrefix + KEY_IS_NEW, 1 ) == 0 ? false : true );
            }
        }
    }

    #region EL_Singleton実装

    /// <summary> 初期化 </summary>
    protected override void Initialize()
    {
        // 内部計測用（秒） 
        mAutoSaveSeconds = 0f;
        // セーブデータのロード
        Load();
        // 自動保存間隔が0以下ならMonoBehaviourの更新をしない
        enabled = ( AutoSaveSpan <= 0f ? false : true );
    }

    #endregion

    #region MonoBehaviour実装

    /// <summary> Unity：アプリケーション終了時のイベント関数 </summary>
    void OnApplicationQuit()
    {
        // 先行セーブ要求
        Enemies.OnQuitPreviousSave();
        // Every active Crystal in the scene gets OnQuitPreviousSave after Enemies does and before
        // Save writes the data.
        Crystal[] lCrystal = (Crystal[])FindObjectsOfType( typeof( Crystal ) );
        for( int i = 0;  i < lCrystal.Length; ++i )
        {
            lCrystal[i].OnQuitPreviousSave();
        }

        // 自動セーブ
        Save();
    }

    /// <summary>
    /// Pausing runs the full quit path including Save, which still writes nothing before the
    /// tutorial finishes; resuming instead frees unused assets and forces a garbage collection.
    /// </summary>
    void OnApplicationPause( bool iIsPause )
    {
        if( iIsPause )
        {
            OnApplicationQuit();
        }
        else
        {
            // 不要なリソースを破棄
            Resources.UnloadUnusedAssets();
            // ガベージコレクション
            System.GC.Collect();
        }
    }

    /// <summary> Unity：更新 </summary>
    void Update()
    {
        // Time.deltaTimeを加算する
        mAutoSaveSeconds += Time.deltaTime;

        // 経過時間が一定時間を超えたとき
        if ( mAutoSaveSeconds >= AutoSaveSpan )
        {
            // セーブする
            Save();

            // 経過時間をリセットする
            mAutoSaveSeconds = 0f;
        }
    }
    #endregion

}
