/*
 * Collects spawned instances under one shared parent per type argument, so they can be counted or
 * destroyed together. Initialize stores the singleton's transform in a static field, which is
 * separate for each closed T_TYPE. Generate, GetCount and Clear all use it, so they need that
 * singleton set up first.
 */
using UnityEngine;

/// <summary>
/// オブジェクトプール
/// </summary>
public class EL_ObjectPool<T_TYPE> : EL_Singleton<EL_ObjectPool<T_TYPE>>
{  
  //------------------------------------------------------------------------------
  // フィールド
  //------------------------------------------------------------------------------

  private static Transform sTransform = null;

  //------------------------------------------------------------------------------
  // フィールド：静的関数
  //------------------------------------------------------------------------------

  public static int GetCount()
  {
    // Counts direct children only, including anything else parented here, not just objects from
    // Generate.
    return sTransform.childCount;
  }

  public static GameObject Generate( GameObject iResource, Vector3 iPosition, Quaternion iRotation )
  {
    GameObject instance = Instantiate( iResource, iPosition, iRotation ) as GameObject;
    // Changing the parent this way keeps the world position and rotation given to Instantiate.
    instance.transform.parent = sTransform;
    return instance;
  }

  public static void Clear()
  {
    // Destroy takes effect at the end of the frame, so the children stay in the hierarchy during
    // this loop, and GetCount still counts them until then.
    foreach ( Transform item in sTransform )
    {
      if ( item.parent == sTransform )
      {
        Destroy( item.gameObject );
      }
    }
  }
  
  //------------------------------------------------------------------------------
  // 継承関数
  //------------------------------------------------------------------------------

  /// <summary>
  /// 初期化
  /// </summary>
  protected override void Initialize()
  {
    sTransform = transform;
  }

}
