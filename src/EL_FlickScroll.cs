/*
 * Turns a vertical swipe into a scroll amount that continues and slows after release, sent as a
 * message to this GameObject. Each frame the touch's vertical movement from EL_InputManager goes
 * into a ring buffer of SamplingFrame floats, and the sample with the largest magnitude becomes
 * the velocity. That velocity is sent as OnScroll and then multiplied by DecayRate. GetVelocity
 * exposes the current value, and Stop clears it together with the samples.
 */
using UnityEngine;

public class EL_FlickScroll : MonoBehaviour
{
  //------------------------------------------------------------------------------
  // 設定
  //------------------------------------------------------------------------------

  /// <summary>
  /// 有効無効
  /// </summary>
  public bool Enable = true;

  /// <summary>
  /// 速度の減衰割合
  /// </summary>
  public float DecayRate = 0.95f;

  /// <summary>
  /// スワイプ操作をサンプリングするフレーム数
  /// </summary>
  public int SamplingFrame = 8;
  
  //------------------------------------------------------------------------------
  // フィールド
  //------------------------------------------------------------------------------

  /// <summary>
  /// 速度
  /// </summary>
  private float mVelocity;

  /// <summary>
  /// スワイプ操作をサンプリング
  /// </summary>
  private float[] mSamples;

  /// <summary>
  /// スワイプ操作のサンプリング番号
  /// </summary>
  private int mSampleIndex;

  //------------------------------------------------------------------------------
  // 公開関数
  //------------------------------------------------------------------------------

  /// <summary>
  /// 速度の取得
  /// </summary>
  /// <returns>スクロール移動量</returns>
  public float GetVelocity()
  {
    return mVelocity;
  }

  /// <summary>
  /// 停止
  /// </summary>
  public void Stop()
  {
    mVelocity = 0.0f;
    InitializeSamples();
  }

  //------------------------------------------------------------------------------
  // 内部関数
  //------------------------------------------------------------------------------

  /// <summary>
  /// サンプリングフレーム数の確認と変更
  /// </summary>
  private void CheckChangeSamplingFrame()
  {
    // At least one slot is kept so the index wrap and the maximum search stay valid; a size change
    // reallocates and clears the buffer.
    SamplingFrame = Mathf.Max( SamplingFrame, 1 );
    if ( mSamples == null || mSamples.Length != SamplingFrame )
    {
      mSamples = new float[ SamplingFrame ];
      InitializeSamples();
    }
  }

  /// <summary>
  /// サンプリング値初期化
  /// </summary>
  private void InitializeSamples()
  {
    for ( int i = 0; i < SamplingFrame; ++i )
    {
      mSamples[ i ] = 0.0f;
    }

    mSampleIndex = 0;
  }

  /// <summary>
  /// サンプリング開始
  /// </summary>
  /// <returns>タッチ入力の有無</returns>
  private bool Sampling()
  {
    EL_InputManager.Touch touch;
    if ( !EL_InputManager.GetTouch( out touch ) )
    {
      return false;
    }

    if ( touch.phase == TouchPhase.Began )
    {
      // The first frame of a touch only clears the buffer and records nothing.
      InitializeSamples();
    }
    else
    {
      float delta = touch.deltaPosition.y;

      // A movement against the sign of the current velocity drops the older samples, so a reversed
      // swipe takes effect on its first frame.
      if ( ( delta > 0.0f && mVelocity < 0.0f ) ||
           ( delta < 0.0f && mVelocity > 0.0f ) )
      {
        InitializeSamples();
      }

      // Ring-buffer write; with 8 frames, index 7 is followed by 0.
      mSamples[ mSampleIndex ] = delta;
      if ( ++mSampleIndex >= SamplingFrame )
      {
        mSampleIndex = 0;
      }
    }

    return true;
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
    mVelocity = 0.0f;

    mSamples = null;

    mSampleIndex = 0;

    CheckChangeSamplingFrame();
  }

  /// <summary>
  /// フレーム毎に呼ばれる
  /// </summary>
  private void Update()
  {
    // サンプリングフレーム数の確認と変更
    CheckChangeSamplingFrame();

    // スワイプ操作をサンプリング
    if ( Enable )
    {
      // ０ではない値の中から一番大きいものをスクロール移動量に
      if ( Sampling() )
      {
        // The sample with the largest absolute value wins and keeps its sign; for 2, -5 and 3 the
        // velocity is -5. Zero samples never win because the comparison is strict.
        mVelocity = 0.0f;
        for ( int i = 0; i < mSamples.Length; ++i )
        {
          if ( Mathf.Abs( mSamples[ i ] ) > Mathf.Abs( mVelocity ) )
          {
            mVelocity = mSamples[ i ];
          }
        }
      }
    }
    else
    {
      // Disabling clears the samples but lets an existing velocity keep scrolling and decaying.
      InitializeSamples();
    }

    // スクロールさせます。
    if ( mVelocity != 0.0f )
    {
      // Delivers the signed amount to every component on this GameObject that has an OnScroll
      // method; with the default option, Unity logs an error when no component receives it.
      gameObject.SendMessage( "OnScroll", mVelocity );
      // Falls geometrically, e.g. 10, 9.5, 9.025 at 0.95, and messages keep being sent until it is
      // exactly zero.
      mVelocity *= DecayRate;
    }
  }
}
