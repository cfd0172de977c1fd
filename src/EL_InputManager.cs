/*
 * Keeps one static single-finger touch state that other scripts read through GetTouch. Each frame
 * Update copies the current state to the previous one and fills the current one from Input only
 * when exactly one finger is down. It then replaces the phase by comparing with the previous
 * frame: Began on the first touched frame, Stationary when the position is unchanged, otherwise
 * Moved. It adds one Ended frame after the finger lifts or a second finger lands. Initialize
 * resets both states.
 */
using UnityEngine;

/// <summary>
/// 入力管理
/// </summary>
public class EL_InputManager : EL_Singleton<EL_InputManager>
{
  //------------------------------------------------------------------------------
  // 構造体
  //------------------------------------------------------------------------------

  /// <summary>
  /// タッチ入力
  /// </summary>
  public struct Touch
  {
    public TouchPhase phase;
    public Vector2 position;
    public Vector2 deltaPosition;
  }

  //------------------------------------------------------------------------------
  // フィールド
  //------------------------------------------------------------------------------

  private static bool sIsTouch = false;
  /// <summary>
  /// Copies of the previous frame, used only to derive the phase.
  /// </summary>
  private static bool sPreviousIsTouch;
  private static Touch sTouch;
  private static Touch sPreviousTouch;

  //------------------------------------------------------------------------------
  // フィールド：静的関数
  //------------------------------------------------------------------------------

  /// <summary>
  /// タッチ入力情報の取得
  /// </summary>
  /// <param name="oTouch">タッチ入力情報(out)</param>
  /// <returns>タッチ入力の有無</returns>
  public static bool GetTouch( out Touch oTouch )
  {
    // Returns what the manager's last Update produced, so scripts updated earlier in the same
    // frame see the previous frame's touch.
    oTouch = sTouch;
    return sIsTouch;
  }

  //------------------------------------------------------------------------------
  // 継承関数
  //------------------------------------------------------------------------------

  /// <summary>
  /// 初期化
  /// </summary>
  protected override void Initialize()
  {
    sIsTouch = false;
    sPreviousIsTouch = false;
    sTouch.phase = TouchPhase.Ended;
    sTouch.position = Vector2.zero;
    sTouch.deltaPosition = Vector2.zero;
    sPreviousTouch.phase = TouchPhase.Ended;
    sPreviousTouch.position = Vector2.zero;
    sPreviousTouch.deltaPosition = Vector2.zero;
  }

  /// <summary>
  /// フレーム毎に呼ばれる
  /// </summary>
  private void Update()
  {
    // 前フレームのタッチを保持
    sPreviousIsTouch = sIsTouch;
    // Saved before the reset below because the phase logic compares against it.
    sPreviousTouch = sTouch;

    // 初期化
    sIsTouch = false;
    sTouch.phase = TouchPhase.Ended;
    sTouch.position = Vector2.zero;
    sTouch.deltaPosition = Vector2.zero;

    // タッチ入力で更新
    if ( Input.touchCount == 1 )
    {
      var touch = Input.GetTouch( 0 );
      sIsTouch = true;
      // The platform's phase is copied but always replaced by the comparison below.
      sTouch.phase = touch.phase;
      sTouch.position = touch.position;
      sTouch.deltaPosition = touch.deltaPosition;
    }

    // 前フレームとの比較でフェーズを決定
    {
      if ( sIsTouch )
      {
        if ( !sPreviousIsTouch )
        {
          // A touch after an untouched frame counts as Began whatever the platform reports, e.g.
          // when one of two fingers lifts.
          sTouch.phase = TouchPhase.Began;
        }
        else if ( sTouch.position == sPreviousTouch.position )
        {
          // Stationary depends on exact position equality with the previous frame, not on
          // deltaPosition.
          sTouch.phase = TouchPhase.Stationary;
        }
        else
        {
          sTouch.phase = TouchPhase.Moved;
        }
      }
      else if ( sPreviousIsTouch && sPreviousTouch.phase != TouchPhase.Ended )
      {
        // Lifting the finger is reported for one frame as Ended with the last position; the
        // check on the previous phase stops it repeating.
        sIsTouch = true;
        sTouch.phase = TouchPhase.Ended;
        sTouch.position = sPreviousTouch.position;
        // Zero movement on the release frame, so readers apply no further drag.
        sTouch.deltaPosition = Vector2.zero;
      }
    }
  }
}
