using System.Collections.Generic;

/// <summary>
/// ファイナイトステートマシン
/// EL_FSMとの違いはステートの参照にIDを使う点
/// @param T_ID     ステートの識別子の型
/// @param T_CLASS  ステートを所有するクラスの型
/// </summary>
public class EL_FSM2<T_ID, T_CLASS>
{
  //--------------------------------------------------------------------------
  // フィールド
  //--------------------------------------------------------------------------

  // ステートマップ
  private Dictionary<T_ID, EL_FSMState2<T_ID, T_CLASS>> mStateMap;

  // 対象オブジェクト
  private T_CLASS mTarget;

  // 現在のステート識別子
  private T_ID mCurrentID;

  // 現在のステート
  private EL_FSMState2<T_ID, T_CLASS> mCurrent;

  // 前のステート識別子
  private T_ID mPreviousID;

  // 前のステート
  private EL_FSMState2<T_ID, T_CLASS> mPrevious;

  //--------------------------------------------------------------------------
  // 公開関数
  //--------------------------------------------------------------------------

  /// <summary>
  /// コンストラクタ
  /// </summary>
  /// <param name="iTarget">対象オブジェクト</param>
	public EL_FSM2( T_CLASS iTarget ) : this( iTarget, new Dictionary<T_ID, EL_FSMState2<T_ID, T_CLASS>>() )
	{
  }
  
  /// <summary>
  /// コンストラクタ
  /// </summary>
  /// <param name="iStateMap">ステートマップ</param>
  /// <param name="iTarget">対象オブジェクト</param>
  public EL_FSM2( T_CLASS iTarget, Dictionary<T_ID, EL_FSMState2<T_ID, T_CLASS>> iStateMap )
  {
    // The map is used by reference, so several machines can share one map and its state instances.
    mStateMap = iStateMap;
    mTarget = iTarget;
    mCurrentID = default( T_ID );
    mCurrent = null;
    mPreviousID = default( T_ID );
    mPrevious = null;
  }

	/// <summary>
	/// ステートを登録する
	/// </summary>
  /// <typeparam name="T_STATE">ステートの型</typeparam>
  /// <param name="iID">ステート識別子</param>
	public void AddState<T_STATE>( T_ID iID ) where T_STATE : EL_FSMState2<T_ID, T_CLASS>, new()
	{
		// Unlike EL_FSM, the state gets no ID or machine binding here; the machine is passed into
		// each call instead.
		mStateMap[ iID ] = new T_STATE();
	}

	/// <summary>
	/// ステートを変更する
	/// </summary>
  /// <param name="iID">ステート識別子</param>
  public void ChangeState( T_ID iID )
	{
    if ( mCurrent != null )
    {
      mCurrent.Exit( this );
    }

    mPrevious = mCurrent;
    mPreviousID = mCurrentID;
    // An unknown ID is tolerated: the current state becomes null while the ID is still recorded,
    // so GetCurrentState reports it.
    mCurrent = mStateMap.ContainsKey( iID ) ? mStateMap[ iID ] : null;
    mCurrentID = iID;

    if ( mCurrent != null )
    {
      mCurrent.Enter( this );
    }
  }

  /// <summary>
  /// 現在のステートの取得
  /// </summary>
  /// <returns>ステート識別子</returns>
  public T_ID GetCurrentState()
  {
    return mCurrentID;
  }

  /// <summary>
  /// １つ前のステートの取得
  /// </summary>
  /// <returns>ステート識別子</returns>
  public T_ID GetPreviousState()
  {
    return mPreviousID;
  }

  /// <summary>
  /// 一つ前のステートに戻る
  /// </summary>
  public void RevertToPreviousState()
  {
    // The check is on the state object, so a previous ID with no registered state cannot be
    // reverted to.
    if ( mPrevious != null )
    {
      ChangeState( mPreviousID );
    }
  }

  /// <summary>
  /// ステートを実行する
  /// </summary>
	public void Execute()
	{
    if ( mCurrent != null )
    {
      mCurrent.Execute( this );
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
