using UnityEngine;

/// <summary>
/// ステート基底クラス
/// </summary>
/// <typeparam name="T_ID">ステートの識別子の型</typeparam>
/// <typeparam name="T_CLASS">ステートを所有するクラスの型</typeparam>
public abstract class EL_FSMState<T_ID, T_CLASS>
{
  /// <summary>
  /// ステート開始
  /// </summary>
  public abstract void Enter();
  
  /// <summary>
  /// ステート処理
  /// </summary>
  public abstract void Execute();
  
  /// <summary>
  /// ステート終了
  /// </summary>
  public abstract void Exit();

  // ステートマシン
  private EL_FSM<T_ID, T_CLASS> mFSM;

  // 識別子
  private T_ID mID;

  /// <summary>
  /// コンストラクタ
  /// </summary>
  public EL_FSMState()
  {
    // Until Initialize is called, GetFSM returns null.
    mFSM = null;
    mID = default( T_ID );
  }
  
	/// <summary>
	/// 初期化
	/// </summary>
  /// <param name="iFSM">ステートマシン</param>
  /// <param name="iID">識別子</param>
  /// <returns>インスタンス自身</returns>
	public EL_FSMState<T_ID, T_CLASS> Initialize( EL_FSM<T_ID, T_CLASS> iFSM, T_ID iID )
	{
		// Must run before Enter/Execute/Exit use GetFSM; EL_FSM.AddState does this.
		mFSM = iFSM;
    mID = iID;
    return this;
	}
	
	/// <summary>
	/// 識別子の取得
	/// </summary>
  /// <returns>識別子</returns>
	public T_ID GetID()
	{
	  return mID;
  }
  
  /// <summary>
  /// ステートマシンの取得
  /// </summary>
  /// <returns>ステートマシン</returns>
  protected EL_FSM<T_ID, T_CLASS> GetFSM()
  {
    return mFSM;
  }
}
