/// <summary>
/// シグネチャ
/// </summary>
public class EL_JNISignature
{
  // VOID
  public const string VOID = "V";

  // BOOL
  public const string BOOL = "Z";

  // BYTE
  public const string BYTE = "B";

  // CHAR
  public const string CHAR = "C";

  // SHORT
  public const string SHORT = "S";

  // INT
  public const string INT = "I";

  // LONG
  public const string LONG = "J";

  // FLOAT
  public const string FLOAT = "F";

  // DOUBLE
  public const string DOUBLE = "D";

  // STRING
  public const string STRING = "Ljava/lang/String;";

  //----------------------------------------------------------------------
  
  // CLASS
  private const string CLASS = "L{0};";

  // ARRAY
  private const string ARRAY = "[{0}";

  // FUNCTION
  private const string FUNCTION = "({0}){1}";
  
  //----------------------------------------------------------------------
  
  /// <summary>
  /// クラス
  /// </summary>
  /// <param name="iClassName">クラス名</param>
  /// <returns>シグネチャ</returns>
  public static string Class( string iClassName )
  {
    // For example Class("java/lang/Object") gives "Ljava/lang/Object;". Names use slashes, not
    // dots.
    return string.Format( CLASS, iClassName );
  }

  /// <summary>
  /// 配列
  /// </summary>
  /// <param name="iSignature">クラスのシグネチャ</param>
  /// <returns>シグネチャ</returns>
  public static string Array( string iSignature )
  {
    // Nested calls add dimensions: Array(Array(INT)) gives "[[I".
    return string.Format( ARRAY, iSignature );
  }
  
  /// <summary>
  /// 関数
  /// </summary>
  /// <param name="iReturn">戻り値</param>
  /// <param name="iArguments">引数</param>
  /// <returns>シグネチャ</returns>
  public static string Function( string iReturn, params string[] iArguments )
  {
    string arguments = string.Empty;
    for ( int i = 0; i < iArguments.Length; ++i )
    {
      arguments += iArguments[ i ];
    }
    // Return type comes first in the call but last in the result: Function(VOID, INT, STRING)
    // gives "(ILjava/lang/String;)V".
    return string.Format( FUNCTION, arguments, iReturn );
  }
}
