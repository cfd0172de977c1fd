using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ファイナイトステートマシン
/// @param T_ID     ステートの識別子の型
/// @param T_CLASS  ステートを所有するクラスの型
/// </summary>
public class EL_FSM<T_ID, T_CLASS>
{
  //--------------------------------------------------------------------------
  // フィールド
  //--------------------------------------------------------------------------

  // ステートマップ
  private Dictionary<T_ID, EL_FSMState<T_ID, T_CLASS>> mStateMap;

  // 対象オブジェクト
  private T_CLASS mTarget;

  // 現在のステート
  private EL_FSMState<T_ID, T_CLASS> mCurrent;

  // 前のステート
  private EL_FSMState<T_ID, T_CLASS> mPrevious;

  //--------------------------------------------------------------------------
  // 公開関数
  //--------------------------------------------------------------------------

  /// <summary>
  /// コンストラクタ
  /// </summary>
  /// <param name="iTarget">対象オブジェクト</param>
	public EL_FSM( T_CLASS iTarget )
	{
		mStateMap = new Dictionary<T_ID, EL_FSMState<T_ID, T_CLASS>>();
		mTarget = iTarget;
		mCurrent = null;
    mPrevious = null;
	}

	/// <summary>
	/// ステートを登録する
	/// </summary>
  /// <typeparam name="T_STATE">ステートの型</typeparam>
  /// <param name="iID">ステート識別子</param>
	public void AddState<T_STATE>( T_ID iID ) where T_STATE : EL_FSMState<T_ID, T_CLASS>, new()
	{
		// Registering an ID again replaces the earlier state instance without calling its Exit.
		mStateMap[ iID ] = new T_STATE().Initialize( this, iID );
	}

	/// <summary>
	/// ステートを変更する
	/// </summary>
  /// <param name="iID">ステート識別子</param>
  public void ChangeState( T_ID iID )
	{
    if ( mCurrent != null )
    {
      // Exit runs before the previous/current swap, so Exit still sees itself as current.
      mCurrent.Exit();
    }

    mPrevious = mCurrent;
    // An unregistered ID throws KeyNotFoundException after the current state has already exited.
    mCurrent = mStateMap[ iID ];

    if ( mCurrent != null )
    {
      mCurrent.Enter();
    }
  }

  /// <summary>
  /// 現在のステートの取得
  /// </summary>
  /// <returns>ステート識別子</returns>
  public T_ID GetCurrentState()
  {
    // With no state entered yet this returns default(T_ID), which may collide with a real ID such
    // as enum value 0.
    return ( mCurrent != null ) ? mCurrent.GetID() : default( T_ID );
  }

  /// <summary>
  /// 一つ前のステートに戻る
  /// </summary>
  public void RevertToPreviousState()
  {
    if ( mPrevious != null )
    {
      // Reverting is itself a change, so calling this twice toggles between the last two states.
      ChangeState( mPrevious.GetID() );
    }
  }

  /// <summary>
  /// ステートを実行する
  /// </summary>
	public void Execute()
	{
    if ( mCurrent != null )
    {
      mCurrent.Execute();
    }
 	}
 	
 	/// <summary>
 	/// 対象オブジェクトの取得
 	/// </summary>
 	/// <returns>対象オブジェクト</returns>
 	public T_CLASS GetTarget()
 	{
 	  return mTarget;
	}
}
