/*
 * Turns a one-finger swipe into a spin of this object that continues and slows after release. Each
 * frame Update calls Sampling, which reads the shared touch from EL_InputManager and stores its
 * movement in a ring buffer of SamplingFrame entries. The longest stored movement becomes the
 * velocity, which rotates the object about its local x and y axes and is then multiplied by
 * DecayRate. Stop clears both the velocity and the samples, and the buffer is rebuilt whenever
 * SamplingFrame changes.
 */
using UnityEngine;

public class EL_FlickRotation : MonoBehaviour
{
  //------------------------------------------------------------------------------
  // 設定
  //------------------------------------------------------------------------------

  /// <summary>
  /// 有効無効
  /// </summary>
  public bool Enable = true;

  /// <summary>
  /// 回転速度
  /// </summary>
  public float Speed = 0.5f;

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
  /// トランスフォーム
  /// </summary>
  private Transform mTransform;

  /// <summary>
  /// 速度
  /// </summary>
  private Vector2 mVelocity;

  /// <summary>
  /// スワイプ操作をサンプリング
  /// </summary>
  private Vector2[] mSamples;

  /// <summary>
  /// スワイプ操作のサンプリング番号
  /// </summary>
  private int mSampleIndex;

  //------------------------------------------------------------------------------
  // 公開関数
  //------------------------------------------------------------------------------

  /// <summary>
  /// 停止
  /// </summary>
  public void Stop()
  {
    mVelocity = Vector2.zero;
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
    // Clamped to at least 1 so the ring buffer never has zero length; a changed value reallocates
    // the buffer and drops the earlier samples.
    SamplingFrame = Mathf.Max( SamplingFrame, 1 );
    if ( mSamples == null || mSamples.Length != SamplingFrame )
    {
      mSamples = new Vector2[ SamplingFrame ];
      InitializeSamples();
    }
  }

  /// <summary>
  /// サンプリング値初期化
  /// </summary>
  private void InitializeSamples()
  {
    // Relies on SamplingFrame matching mSamples.Length, which CheckChangeSamplingFrame establishes
    // at the start of each Update.
    for ( int i = 0; i < SamplingFrame; ++i )
    {
      mSamples[ i ] = Vector2.zero;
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
      // With no touch the samples are kept and Update leaves the velocity unchanged, so the spin
      // coasts and decays.
      return false;
    }

    // マルチタッチ対応の端末だと指2本以上置いたときにInput.mousePositionがずれるようだ。
    // なので不本意ですが指2本以上置いたら回転しない仕様にします。
    if ( Input.touchCount > 1 )
    {
      return false;
    }

    // A new touch starts from empty samples and records no movement on this frame, so an earlier
    // swipe does not carry over.
    if ( touch.phase == TouchPhase.Began )
    {
      InitializeSamples();
    }
    else
    {
      Vector2 delta = touch.deltaPosition;

      // A movement against the sign of the current velocity on either axis empties the buffer, so
      // reversing a swipe takes effect at once instead of being outweighed by older samples.
      if ( ( delta.x > 0.0f && mVelocity.x < 0.0f ) ||
           ( delta.x < 0.0f && mVelocity.x > 0.0f ) ||
           ( delta.y > 0.0f && mVelocity.y < 0.0f ) ||
           ( delta.y < 0.0f && mVelocity.y > 0.0f ) )
      {
        InitializeSamples();
      }

      // Overwrites the oldest slot; with 8 frames the ninth movement lands back in slot 0.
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
    mTransform = null;

    mVelocity = Vector2.zero;

    mSamples = null;

    mSampleIndex = 0;

    // Allocates the buffer during Awake so it exists before any Update or Stop call.
    CheckChangeSamplingFrame();
  }

  /// <summary>
  /// 初期化直前に一度だけ呼ばれる
  /// </summary>
  private void Start()
  {
    mTransform = transform;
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
      // スワイプ操作の移動平均で速度を計算する
      if ( Sampling() )
      {
        // Takes the longest sample rather than an average; for (3,0) and (0,-4) the velocity is
        // (0,-4). A finger held still writes zero movements, so the velocity drops to zero once
        // every slot has been overwritten.
        mVelocity = Vector2.zero;
        for ( int i = 0; i < mSamples.Length; ++i )
        {
          if ( mSamples[ i ].sqrMagnitude > mVelocity.sqrMagnitude )
          {
            mVelocity = mSamples[ i ];
          }
        }
      }
    }
    else
    {
      // While disabled the samples are cleared, but any existing velocity keeps rotating the
      // object and decaying.
      InitializeSamples();
    }

    // 速度に応じて回転させます。
    if ( mVelocity.sqrMagnitude != 0.0f )
    {
      // Horizontal movement turns about y (negated) and vertical movement about x; the turn is
      // multiplied in front of the current rotation, so it acts about the parent's axes, not the
      // object's own.
      mTransform.localRotation = Quaternion.Euler( mVelocity.y * Speed, -mVelocity.x * Speed, 0 ) * mTransform.localRotation;
      // Also runs while touching, but the next touch frame recomputes the velocity, so the decay
      // shows only after release; 10 at 0.95 becomes 9.5, then 9.025.
      mVelocity *= DecayRate;
    }
  }
}
