/// <summary>
/// ステート基底クラス インターフェースでEnter,Execute,Exitを受け付けるのでそれを継承する
/// </summary>
/// <typeparam name="T_ID">ステートの識別子の型</typeparam>
/// <typeparam name="T_CLASS">ステートを所有するクラスの型</typeparam>
public abstract class EL_FSMState2<T_ID, T_CLASS>
{
  /// <summary>
  /// ステート開始
  /// </summary>
  public abstract void Enter( EL_FSM2<T_ID, T_CLASS> iFSM );

  /// <summary>
  /// ステート処理
  /// </summary>
  public abstract void Execute( EL_FSM2<T_ID, T_CLASS> iFSM );

  /// <summary>
  /// ステート終了
  /// </summary>
  public abstract void Exit( EL_FSM2<T_ID, T_CLASS> iFSM );

  /// <summary>
  /// FSMのリファレンス
  /// </summary>
  private EL_FSM2<T_ID, T_CLASS> mFSM;

  /// <summary>
  /// コンストラクタ
  /// </summary>
  public EL_FSMState2()
  {
    mFSM = null;
  }

  /// <summary>
  /// リファレンスを関連付ける
  /// </summary>
  /// <param name="iFSM">ステートマシン</param>
  public void SetFSM( EL_FSM2<T_ID, T_CLASS> iFSM )
  {
    // Must be set before the parameterless Enter/Execute/Exit are used, or they pass null to the
    // overrides.
    mFSM = iFSM;
  }

  // --------------------------------------------------------------------------
  // モンスターコア側が呼ぶインターフェース
  // --------------------------------------------------------------------------

  public void Enter()
  {
    // These forward to the abstract overloads with the stored machine reference.
    Enter( mFSM );
  }

  public void Execute()
  {
    Execute( mFSM );
  }

  public void Exit()
  {
    Exit( mFSM );
  }
}
