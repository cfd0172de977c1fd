/*
 * Shakes this object around the local position it had at Start. Quake sets a strength, and each
 * frame Update adds random x and y offsets of up to that strength to the saved position. It then
 * multiplies the strength by AttenuationRate, so the shake fades.
 */
using UnityEngine;

public class EL_CameraQuake : MonoBehaviour
{
  //------------------------------------------------------------------------------
  // 設定
  //------------------------------------------------------------------------------

  /// <summary>
  /// 減衰割合
  /// </summary>
  public float AttenuationRate;

  //------------------------------------------------------------------------------
  // フィールド
  //------------------------------------------------------------------------------

  /// <summary>
  /// トランスフォーム
  /// </summary>
  private Transform mTransform;

  /// <summary>
  /// 基準位置
  /// </summary>
  private Vector3 mPosition;

  /// <summary>
  /// 最大強度
  /// </summary>
  private float mMagnitude;
  

  //------------------------------------------------------------------------------
  // 公開関数
  //------------------------------------------------------------------------------

  /// <summary>
  /// 震動させる
  /// </summary>
  /// <param name="iMagnitude">最大強度</param>
  public void Quake(float iMagnitude)
  {
    // Replaces any strength left from an earlier call instead of adding to it.
    mMagnitude = iMagnitude;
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
    mPosition = Vector3.zero;
  }

  /// <summary>
  /// 初期化直前に一度だけ呼ばれる
  /// </summary>
  private void Start()
  {
    mTransform = transform;
    // Saved only once, so the shake always centres here, and any later move of the object is
    // overwritten by the next Update.
    mPosition = mTransform.localPosition;
  }

  /// <summary>
  /// フレーム毎に呼ばれる
  /// </summary>
  private void Update()
  {
    Vector3 buff = mPosition;
    buff.x += Random.Range( -1.0f, 1.0f ) * mMagnitude;
    buff.y += Random.Range( -1.0f, 1.0f ) * mMagnitude;
    mTransform.localPosition = buff;
    // With a rate below 1 the strength falls geometrically, e.g. 2.0 at 0.9 gives 1.8, then 1.62,
    // and only approaches zero.
    mMagnitude *= AttenuationRate;
  }
}
