/*
 * Indexes the GameStringList entries by ID into a static dictionary when Initialize runs, and
 * GetString returns the matching Value or null for an unknown ID.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ゲーム文字列のXMLを読み込みます
/// </summary>

public class GameStrings : EL_XMLImportSingleton< GameStrings > {

    #region フィールド

    [System.Serializable]
    public class GameString {

        /// <summary> ゲーム文字列ID </summary>
        public string ID;

        /// <summary> 値 </summary>
        public string Value; 
    }

    /// <summary> ゲーム文字列一覧 </summary>
    public GameString[] GameStringList; 

    #endregion

    #region 追加メソッド

    /// <summary> ゲーム文字列 </summary>
    static Dictionary< string, GameString > sGameStringMap = null;
    /// <summary>
    /// Lookups work only after Initialize has built the map.
    /// </summary>
    public static string GetString( string iID ) 
    {
        // 文字列
        if( sGameStringMap.ContainsKey( iID ) )
        {
            return sGameStringMap[iID].Value;
        }
        return null;
    }
    #endregion

    #region EL_Singleton実装

    protected override void Initialize()
    {
        // マップ作成
        sGameStringMap = new Dictionary< string, GameString >();

        // ゲーム文字列数分マップに格納
        foreach ( GameString lGameString in GameStringList )
        {
            // Dictionary.Add throws on a duplicate key, so every ID in the list must be unique.
            sGameStringMap.Add( lGameString.ID, lGameString );
        }
    }

    #endregion
}
