using UnityEngine;

/// <summary>
/// フレームアニメーション
/// </summary>
public class EL_FrameAnimation : MonoBehaviour
{
  //------------------------------------------------------------------------------
  // フィールド
  //------------------------------------------------------------------------------

  /// <summary>
  /// 静的フィールド
  /// </summary>
  private static float sTimeStep = 0.0f;

  private Animation mAnimation;
  private float mSpeed;
  private bool mIsPause;
  
  //------------------------------------------------------------------------------
  // 公開関数
  //------------------------------------------------------------------------------

  /// <summary>
  /// 時間増加量の設定
  /// </summary>
  /// <param name="iTimeStep">時間増加量</param>
  public static void SetTimeStep( float iTimeStep )
  {
    // Shared by all instances; it stays 0 until set, so no animation advances by default.
    sTimeStep = iTimeStep;
  }

  /// <summary>
  /// セットアップ
  /// </summary>
  /// <param name="iAnimation">アニメーション</param>
  public void Setup( Animation iAnimation )
  {
    mAnimation = iAnimation;
    if ( mAnimation == null )
    {
      return;
    }

    foreach ( AnimationState state in mAnimation )
    {
      // Speed 0 stops Unity's own time advance so only Update drives the clips.
      state.speed = 0.0f;
    }
  }

  /// <summary>
  /// 倍速の設定
  /// </summary>
  /// <param name="iSpeed">倍速</param>
  public void SetSpeed( float iSpeed )
  {
    mSpeed = iSpeed;
  }

  /// <summary>
  /// 倍速の取得
  /// </summary>
  /// <returns>倍速</returns>
  public float GetSpeed()
  {
    return mSpeed;
  }
  
  /// <summary>
  /// ポーズ中か否か
  /// </summary>
  /// <returns>結果</returns>
  public bool IsPause()
  {
    return mIsPause;
  }
  
  /// <summary>
  /// ポーズの設定
  /// </summary>
  /// <param name="iIsPause">ポーズ中か否か</param>
  public void SetPause( bool iIsPause )
  {
    mIsPause = iIsPause;
  }

  //------------------------------------------------------------------------------
  // 内部関数
  //------------------------------------------------------------------------------
  
  /// <summary>
  /// 初期化中に呼ばれる
  /// </summary>
  private void Awake()
  {
    // 初期化
    mAnimation = null;
    mSpeed = 1.0f;
    mIsPause = false;
  }
  
  /// <summary>
  /// 初期化直前に一度だけ呼ばれる
  /// </summary>
  private void Start()
  {
    // アニメーションを取得
    if ( mAnimation == null )
    {
      // Only when Setup was not called earlier; a null result leaves the component idle.
      Setup( GetComponentInChildren<Animation>() );
    }
  }
  
  /// <summary>
  /// フレーム毎に呼ばれる
  /// </summary>
  private void Update()
  {
    if ( mAnimation == null )
    {
      return;
    }

    foreach ( AnimationState state in mAnimation ) 
    {
			if ( state.enabled )
			{
        // Reset every frame because playing a clip can restore its speed.
        state.speed = 0.0f;
        
        if ( !mIsPause )
        {
          // Time advances by a fixed step per frame, independent of real frame time: step 1/30 at
          // speed 2 moves 1/15 s.
          state.time += sTimeStep * mSpeed;
        }
      }
    }
  }
}
