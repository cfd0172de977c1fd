using UnityEngine;

/// <summary> JNIのシグネチャ文字列を作成する </summary>
public class JNISignature {

    /// <summary> void </summary>
    public const string VOID   = "V";
    /// <summary> boolean </summary>
    public const string BOOL   = "Z";
    /// <summary> byte </summary>
    public const string BYTE   = "B";
    /// <summary> char </summary>
    public const string CHAR   = "C";
    /// <summary> short </summary>
    public const string SHORT  = "S";
    /// <summary> int </summary>
    public const string INT    = "I";
    /// <summary> long </summary>
    public const string LONG   = "J";
    /// <summary> float </summary>
    public const string FLOAT  = "F";
    /// <summary> double </summary>
    public const string DOUBLE = "D";
    /// <summary> String </summary>
    public const string STRING = "Ljava/lang/String;";

    // クラスの書式
    private const string CLASS    = "L{0};";
    // 配列の書式
    private const string ARRAY    = "[{0}";
    // 関数の書式
    private const string FUNCTION = "({0}){1}";

    /// <summary> クラスのシグネチャを取得する </summary>
    public static string Class( string iClassName )
    {
        // The class name uses slashes, so java.lang.String becomes "Ljava/lang/String;".
        return string.Format( CLASS, iClassName );
    }

    /// <summary> 配列のシグネチャを取得する </summary>
    public static string Array( string iSignature )
    {
        // Wrapping a signature again adds another dimension, for example Array(INT) gives "[I" and
        // applying Array twice gives "[[I".
        return string.Format( ARRAY, iSignature );
    }

    /// <summary> 関数のシグネチャを取得する </summary>
    public static string Function( string iReturn, params string[] iArguments )
    {
        // 引数を連結する
        string lArguments = string.Concat( iArguments );
        // The return type is given first here but is written last. For example, Function(VOID,
        // INT, STRING) gives "(ILjava/lang/String;)V". With no arguments it gives "()V".
        return string.Format( FUNCTION, lArguments, iReturn );
    }
}
