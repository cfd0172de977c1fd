/*
 * Builds a lookup table from an array of values, keyed by the ID that each value reports about
 * itself. The constructor logs and skips any entry whose ID equals the given invalid ID, and any
 * entry whose ID is already present, so the first of any duplicates wins. Get returns
 * default(T_VALUE) instead of throwing when an ID is absent.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// IDマップ
/// </summary>
public class EL_IDMap<T_ID, T_VALUE> : Dictionary<T_ID, T_VALUE> where T_ID : IComparable where T_VALUE : EL_IDMapValue<T_ID>
{
  //------------------------------------------------------------------------------
  // フィールド
  //------------------------------------------------------------------------------

  /// <summary>
  /// 無効なID
  /// </summary>
  private readonly T_ID mInvalidID;

  //------------------------------------------------------------------------------
  // 公開関数
  //------------------------------------------------------------------------------
  
  /// <summary>
  /// コンストラクタ
  /// </summary>
  /// <param name="iArray">バリューの配列</param>
  /// <param name="iInvalidID">無効なID</param>
  public EL_IDMap( T_VALUE[] iArray, T_ID iInvalidID )
  {
    mInvalidID = iInvalidID;
    for ( int i = 0; i < iArray.Length; ++i )
    {
      T_ID id = iArray[ i ].GetID();
      // Uses CompareTo rather than Equals, so the invalid-ID test follows the ID type's ordering.
      if ( id.CompareTo( mInvalidID ) == 0 )
      {
        Debug.LogError( String.Format( "EL_IDMap<{0}> : invalid id [{1}] = {2}", typeof( T_VALUE ), i, id ) );
      }
      else if ( ContainsKey( id ) )
      {
        Debug.LogError( String.Format( "EL_IDMap<{0}> : overlap id [{1}] = {2}", typeof( T_VALUE ), i, id ) );
      }
      else
      {
        Add( id, iArray[ i ] );
      }
    }
  }

  /// <summary>
  /// 取得
  /// </summary>
  /// <param name="iID">ID</param>
  /// <returns>バリュー</returns>
  public T_VALUE Get( T_ID iID )
  {
    T_VALUE value;
    if ( !TryGetValue( iID, out value ) )
    {
      // A missing ID gives default(T_VALUE), so callers must check the result rather than catch an
      // exception.
      value = default( T_VALUE );
    }
    return value;
  }
}
