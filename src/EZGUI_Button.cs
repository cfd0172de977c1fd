using UnityEngine;

/// <summary>
/// コントローラボタン(汎用)
/// </summary>
[RequireComponent(typeof(UIButton))]
public class EZGUI_Button : MonoBehaviour {
	////////////////////////////////
	// メンバ
	////////////////////////////////

	// システムボタンＩＤ
	public SystemID SystemButtonID;

	// 操作SE(無ければデフォルトボタンSE)
	public AudioClip Sound;

	// UIボタン
	private UIButton mButton;
	// 当たり判定
	private BoxCollider mCollider;

	// コントローラ
	private EZGUI_Controller mController;

	// 初期化時にボタンをセットアップするか
	public bool SetUpOnAwake = true;


	////////////////////////////////
	// メンバ関数
	////////////////////////////////

	/// <summary>
	/// ボタンの有効無効設定
	/// </summary>
	/// <param name="iEnable">有効フラグ</param>
	public void SetEnable(bool iEnable)
	{
		// This changes only whether the control is enabled; the collider is left alone (see
		// SetControl).
		mButton.controlIsEnabled = iEnable;
	}

	/// <summary>
	/// ボタンが有効かどうか
	/// </summary>
	/// <returns>有効ならtrue</returns>
	public bool IsEnable()
	{
		return mButton.controlIsEnabled;
	}

	/// <summary>
	/// ボタンに触れるかどうかを設定
	/// </summary>
	/// <param name="iEnable">触られるならtrue</param>
	public void SetControl(bool iEnable)
	{
		Collider currentCollider = GetCollider();
		// ボタンが存在しなければ
		if (currentCollider == null) {
			return;
		}
		// 当たり判定の有効無効設定
		currentCollider.enabled = iEnable;
	}

	/// <summary>
	/// ボタンに触れる状態かどうかを取得
	/// </summary>
	/// <returns>状態</returns>
	public bool IsControl()
	{
		// Unlike SetControl, there is no null check here, so this fails when the object has no
		// BoxCollider.
		return GetCollider().enabled;
	}

	/// <summary>
	/// 非表示設定
	/// </summary>
	/// <param name="iIsHide">隠すならtrue</param>
	public void SetHide(bool iIsHide)
	{
		mButton.Hide(iIsHide);
	}

	/// <summary>
	/// 非表示かどうかを取得
	/// </summary>
	/// <returns>隠されているならtrue</returns>
	public bool IsHidden()
	{
		return mButton.IsHidden();
	}

	/// <summary>
	/// 初期化
	/// </summary>
	private void Awake()
	{
		// ボタンを初期化
		mButton = GetComponent<UIButton>();
		mCollider = GetComponent<BoxCollider>();
		mController = null;
		// 自動的にセットアップ
		if (SetUpOnAwake) {
			// Set SetUpOnAwake to false when the button is parented under its controller later,
			// then call SetUp yourself.
			SetUp();
		}
	}

	/// <summary>
	/// セットアップ
	/// </summary>
	public void SetUp()
	{
		// ボタンを取得
		if (mButton == null) {
			mButton = GetComponent<UIButton>();
		}
		// 親を辿ってコントローラを取得
		for (Transform parent = transform.parent; parent != null; parent = parent.parent) {
			// Stops at the nearest ancestor that has a controller; a controller found in an
			// earlier call is kept.
			if (mController == null) {
				mController = parent.GetComponent<EZGUI_Controller>();
			}
			if (mController != null) {
				break;
			}
		}
		// コントローラが見つかった場合
		if (mController != null) {
			// ボタン押下時に通知を行うコールバックを登録
			mButton.scriptWithMethodToInvoke = this;
			// EZ GUI calls the callback by name, so renaming OnPressed breaks button presses
			// without any compile error.
			mButton.methodToInvoke = "OnPressed";
		// 見つからなかったら警告
		}else{
			// ボタンが格納されているオブジェクトがコントローラを持っていない
			Debug.LogWarning(name + " Button: Controller is Missing");
		}
	}

	/// <summary>
	/// 当たり判定取得
	/// </summary>
	/// <returns>インスペクタで設定されているオブジェクト</returns>
	private BoxCollider GetCollider()
	{
		// 無ければ取得する
		if (mCollider == null) {
			mCollider = GetComponent<BoxCollider>();
		}
		return mCollider;
	}

	/// <summary>
	/// ボタン押下
	/// </summary>
	private void OnPressed()
	{
		// ボタンが押された場合、親のControllerに通知する
		// これにより専用のボタンスクリプトファイルを作らずに、
		// 制御を親に通知することが可能
		mController.OnButtonPressed(this);
		// Plays the default button sound when no clip is assigned; otherwise plays the assigned
		// clip.
		if (Sound == null) {
			EL_Singleton<SE>.GetInstance().PlayButtonSound();
		}
		// ボタン押下音は再生
		else {
			EL_Singleton<SE>.GetInstance().PlayOneShot(Sound);
		}
	}

	////////////////////////////////
	// メンバ列挙体
	////////////////////////////////

	/// <summary>
	/// システムボタンＩＤ
	/// </summary>
	public enum SystemID{
		// なし
		NONE = 0,
		// 戻る
		BACK,
		// OK
		OK,
		// キャンセル
		CANCEL,
		// はい
		YES,
		// いいえ
		NO,
		// OKのみ
		OK_ONLY,
	}
}
