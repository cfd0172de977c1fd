/*
 * Calls into a Java Activity through raw JNI. The singleton's Initialize finds the Activity class,
 * reads its static sInstance field, keeps a global reference to it and caches four method IDs
 * before setting the ready flag. Each public wrapper does nothing until that flag is set.
 * MakeParams converts boxed CLR values into jvalue arguments. Calls that pass strings are wrapped
 * in a pushed and popped local frame, which frees the created Java strings. Update sends a
 * periodic analytics event on a timer.
 */
using UnityEngine;
using System;

/// <summary>
/// ネイティブアクセス.
/// </summary>
public class Native : EL_Singleton<Native>
{
	/// <summary>
	/// Javaのパッケージ名.
	/// </summary>
	private const string ACTIVITY_PACKAGE = "jp/torsato/zenrafen/GirlsFight";
	/// <summary>
	/// Javaのクラス名.
	/// </summary>
	private const string ACTIVITY_CLASS_NAME = "GirlsFighterActivity";
	/// <summary>
	/// Javaの引数なしメソッドの引数
	/// </summary>
	private static readonly jvalue[] NO_PARAMS =
	{
		new jvalue()
	};

	/// <summary>
	/// 初期化済みか
	/// </summary>
	private static bool sIsInitialize = false;
	/// <summary>
	/// Seconds left until the next periodic event. It starts at 0, so the first Update sends an
	/// event at once.
	/// </summary>
	private static float sActiveEventSeconds = 0;
	/// <summary>
	/// アクティビティリファレンス.
	/// </summary>
	private static IntPtr sReference_Activity = IntPtr.Zero;
	/// <summary>
	/// 「リワード」アクティビティオープン
	/// </summary>
	private static IntPtr sFunction_OpenRewordActivity = IntPtr.Zero;
	/// <summary>
	/// 「Admob」広告表示
	/// </summary>
	private static IntPtr sFunction_SetAdmobVisiblity = IntPtr.Zero;
	/// <summary>
	/// アドストアのトラッキングイベントを発行する.
	/// </summary>
	private static IntPtr sFunction_AdStoreTrackingEvent = IntPtr.Zero;
	/// <summary>
	/// 「Google Analytics」イベント発行
	/// </summary>
	private static IntPtr sFunction_GoogleAnalyticsEvent = IntPtr.Zero;
	
	/// <summary>
	/// Interval between periodic events, in seconds.
	/// </summary>
	public float ActiveEventSpan;
	
	/// <summary>
	/// 初期化されているかチェックする。
	/// </summary>
	/// <returns>初期化されていればtrue。されていなければfalse</returns>
	public static bool IsInitialize()
	{
		return sIsInitialize;
	}
	
	/// <summary>
	/// リワードアクティビティをオープンする。
	/// </summary>
	public static void OpenReword()
	{
		if(!IsInitialize())
		{
			return;
		}
		// Passes NO_PARAMS, a single zeroed jvalue, because the target method takes no arguments.
		AndroidJNI.CallVoidMethod(sReference_Activity, sFunction_OpenRewordActivity, NO_PARAMS);
	}
	
	/// <summary>
	/// Admob広告の表示／非表示を切り替える。
	/// </summary>
	/// <param name='iVisibility'>表示/非表示</param>
	public static void SetAdmobVisibility(bool iVisibility)
	{
		if(!IsInitialize())
		{
			return;
		}
		AndroidJNI.CallVoidMethod(sReference_Activity, sFunction_SetAdmobVisiblity, MakeParams(iVisibility));
	}
	
	/// <summary>
	/// アドストアのトラッキングイベントを発行する。
	/// </summary>
	/// <param name='iActionKey'>アクション名</param>
	public static void AdStoreTrackingEvent(string iActionKey)
	{
		if(!IsInitialize())
		{
			return;
		}
		// The Java string made for the call is freed with its local frame.
		AndroidJNI.PushLocalFrame(1);
		AndroidJNI.CallVoidMethod(sReference_Activity, sFunction_AdStoreTrackingEvent, MakeParams(iActionKey));
		AndroidJNI.PopLocalFrame(IntPtr.Zero);
	}
	
	/// <summary>
	/// GoogleAnalyticsのイベントタイミング計測を発行する。
	/// </summary>
	/// <param name='iCategory'>カテゴリ</param>
	/// <param name='iAction'>アクション</param>
	/// <param name='iLabel'>ラベル</param>
	/// <param name='iValue'>値</param>
	public static void GoogleAnalyticsEvent(string iCategory, string iAction, string iLabel, int iValue)
	{
		if(!IsInitialize())
		{
			return;
		}
		// Reserves capacity for the three Java strings that MakeParams creates; PopLocalFrame
		// releases them after the call.
		AndroidJNI.PushLocalFrame(3);
		AndroidJNI.CallVoidMethod(sReference_Activity, sFunction_GoogleAnalyticsEvent, MakeParams(iCategory, iAction, iLabel, iValue));
		AndroidJNI.PopLocalFrame(IntPtr.Zero);
	}

	/// <summary>
	/// 初期化処理.
	/// </summary>
	protected override void Initialize()
	{
		// 指定クラスとシグネチャからメンバ取り出し
		string lClassPath = CombinePackage(ACTIVITY_PACKAGE, ACTIVITY_CLASS_NAME);
		
		IntPtr lClass = AndroidJNI.FindClass(lClassPath);
		// If the class is missing, the error is logged and the pending Java exception is cleared.
		// The flag stays false, so every wrapper remains a no-op.
		if(IntPtr.Zero.Equals(lClass))
		{
			Debug.LogError(string.Format("Class \"{0}\" is not found.", lClassPath));
			AndroidJNI.ExceptionClear();
			return;
		}
		
		// 静的なフィールドのインスタンス(Activity)を取り出し
		IntPtr lField_Instance = AndroidJNI.GetStaticFieldID(lClass, "sInstance", JNISignature.Class(lClassPath));
		IntPtr lActivity = AndroidJNI.GetStaticObjectField(lClass, lField_Instance);
		
		// Activityのインスタンスはメゾット内でスコープが切れると死亡するので参照は保持しておく
		sReference_Activity = AndroidJNI.NewGlobalRef(lActivity);
		
		// 各種メソッドオブジェクト取り出し
		sFunction_OpenRewordActivity = AndroidJNI.GetMethodID(lClass, "OpenRewordActivity", JNISignature.Function("V"));
		sFunction_SetAdmobVisiblity = AndroidJNI.GetMethodID(lClass, "SetAdmobVisiblity", JNISignature.Function("V", "Z"));
		sFunction_AdStoreTrackingEvent = AndroidJNI.GetMethodID(lClass, "AdStoreTrackingEvent", JNISignature.Function("V", "Ljava/lang/String;"));
		sFunction_GoogleAnalyticsEvent = AndroidJNI.GetMethodID(lClass, "GoogleAnalyticsEvent", JNISignature.Function("V", "Ljava/lang/String;", "Ljava/lang/String;", "Ljava/lang/String;", "I"));
		// The flag is set last, only after every method ID has been fetched.
		sIsInitialize = true;
	}
	
	/// <summary>
	/// パッケージ名結合
	/// </summary>
	/// <param name='iFirst'>パッケージ</param>
	/// <param name='iSecond'>クラス名</param>
	private static string CombinePackage(string iFirst, string iSecond)
	{
		// FindClass expects slash-separated names, so the class name is joined with "/".
		return iFirst + "/" + iSecond;
	}
	
	/// <summary>
	/// パラメータ作成
	/// </summary>
	/// <param name='iParams'>引数</param>
	private static jvalue[] MakeParams(params object[] iParams)
	{
		jvalue[] lResult = new jvalue[iParams.Length];
		for(int i = 0; i < iParams.Length; i++)
		{
			jvalue lValue = new jvalue();
			object lParam = iParams[i];
			// Matches the exact runtime type of the boxed value. For example, an int goes into .i
			// even when the Java side expects a long, and arguments must be non-null for GetType
			// to work.
			Type lType = lParam.GetType();
			
			if(lType == typeof(bool))
			{
				lValue.z = (bool)lParam;
			}
			else if(lType == typeof(byte))
			{
				lValue.b = (byte)lParam;
			}
			else if(lType == typeof(char))
			{
				lValue.c = (char)lParam;
			}
			else if(lType == typeof(short))
			{
				lValue.s = (short)lParam;
			}
			else if(lType == typeof(int))
			{
				lValue.i = (int)lParam;
			}
			else if(lType == typeof(long))
			{
				lValue.j = (long)lParam;
			}
			else if(lType == typeof(float))
			{
				lValue.f = (float)lParam;
			}
			else if(lType == typeof(double))
			{
				lValue.d = (double)lParam;
			}
			else if(lType == typeof(string))
			{
				// Strings become new Java strings, local references that the caller's local frame frees.
				lValue.l = AndroidJNI.NewStringUTF((string)lParam);
			}
			else
			{
				// Any type not listed above must be a boxed IntPtr for this unboxing cast to
				// succeed.
				lValue.l = (IntPtr)lParam;
			}
			lResult[i] = lValue;
		}
		
		return lResult;
	}
	
	private void Update()
	{
		// Example: with ActiveEventSpan = 60, an event is sent, the counter is set to 60, each
		// frame subtracts its deltaTime, and the next event fires once the counter reaches 0 or
		// below. The counter resets even when the wrapper no-ops because the bridge is not
		// initialized.
		if(sActiveEventSeconds <= 0)
		{
			GoogleAnalyticsEvent("In-Main View", "ActiveView", "Stay", 0);
			sActiveEventSeconds = ActiveEventSpan;
		}
		else
		{
			sActiveEventSeconds -= Time.deltaTime;
		}
	}
}
