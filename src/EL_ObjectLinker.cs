using UnityEngine;

public class EL_ObjectLinker : MonoBehaviour
{
  public enum Option
  {
    NONE,
    COPY,
    COPY_RECURSIVE,
  }
  
  /// <summary>
  /// 複製するオブジェクト
  /// </summary>
  public Transform Object;
  
  /// <summary>
  /// 複製したインスタンスの"(Clone)"を削る
  /// </summary>
  public bool RemoveClone;

  /// <summary>
  /// タグ設定
  /// </summary>
  public Option TagOption;

  /// <summary>
  /// レイヤー設定
  /// </summary>
  public Option LayerOption;

  /// <summary>
  /// 位置を上書きするか
  /// </summary>
  public bool OverridePosition;

  /// <summary>
  /// 位置
  /// </summary>
  public Vector3 Position;

  /// <summary>
  /// 回転を上書きするか
  /// </summary>
  public bool OverrideRotation;

  /// <summary>
  /// オイラー角
  /// </summary>
  public Vector3 Rotation;
  
  /// <summary>
  /// 起動時に生成するか
  /// </summary>
  public bool CreateOnAwake = true;
  
  public Transform Create()
  {
    if ( Object == null )
    {
      return null;
    }
    
    // The instance is parented to this object; the Object fields give the local values unless
    // overridden.
    var instantiated = UnityEngine.Object.Instantiate( Object ) as Transform;

    instantiated.parent = transform;
    instantiated.localPosition = OverridePosition ? Position : Object.localPosition;
    instantiated.localRotation = OverrideRotation ? Quaternion.Euler( Rotation ) : Object.localRotation;
    instantiated.localScale = Object.localScale;
    if ( RemoveClone )
    {
      // Restores the source name, dropping the "(Clone)" suffix Unity appends.
      instantiated.name = Object.name;
    }
    
    var tag = gameObject.tag;
    var layer = gameObject.layer;
    // GetComponentsInChildren includes the root itself and, with true, the inactive descendants,
    // so the recursive loop covers the whole instance.
    var transforms = instantiated.GetComponentsInChildren<Transform>( true );

    // Null参照回避のため、必ず１回は書いてください。
    if ( TagOption == Option.COPY || TagOption == Option.COPY_RECURSIVE )
    {
      instantiated.gameObject.tag = tag;
    }

    if ( LayerOption == Option.COPY || LayerOption == Option.COPY_RECURSIVE )
    {
      instantiated.gameObject.layer = layer;
    }

    if ( transforms != null )
    {
      // Null参照回避のためループ書いてください。
      for ( int i = 0; i < transforms.Length; ++i )
      {
        if ( TagOption == Option.COPY_RECURSIVE )
        {
          transforms[ i ].gameObject.tag = tag;
        }

        if ( LayerOption == Option.COPY_RECURSIVE )
        {
          transforms[ i ].gameObject.layer = layer;
        }
      }
    }

    return instantiated;
  }

  private void Awake()
  {
    if ( CreateOnAwake )
    {
      // With CreateOnAwake on, Create runs from Awake and its return value is dropped; calling
      // Create again makes another copy.
      Create();
    }
  }
}
