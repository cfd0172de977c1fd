using UnityEngine;

/// <summary>
/// ダイアログ
/// </summary>
public class EZGUI_Dialog : EZGUI_Menu
{
	////////////////////////////////
	// メンバ
	////////////////////////////////
	// コールバックメッセージ:終了
	private const string MESSAGE_ON_FINISH_DIALOG = "OnFinishDialog";

	// メッセージ用のスプライト
	private SpriteText mMessage;
	// ボタン
	private EZGUI_Button[] mButtons;
	// 結果
	private Result mResult;

	////////////////////////////////
	// メンバ関数
	////////////////////////////////

	/// <summary>
	/// 文字列を設定
	/// </summary>
	/// <param name="iMessage">設定する文字列</param>
	public void SetMessage(string iMessage)
	{
		mMessage.Text = iMessage;
	}

	/// <summary>
	/// 結果を取得
	/// </summary>
	/// <returns>結果</returns>
	public Result GetResult()
	{
		return mResult;
	}

	/// <summary>
	/// 起動
	/// </summary>
	/// <param name="iResumeObject">コールバック用のオブジェクト</param>
	/// <param name="iButtonType">ボタンの種類</param>
	public void Boot(GameObject iResumeObject, ButtonType iButtonType)
	{
		// ボタンの状態を変更
		switch (iButtonType) {
			// The single OK button uses the OK_ONLY ID, so it shows instead of the OK button of
			// the two-button layout.
			case ButtonType.OK:
				SetupButtons(EZGUI_Button.SystemID.OK_ONLY);
				break;
			case ButtonType.YESNO:
				SetupButtons(EZGUI_Button.SystemID.YES, EZGUI_Button.SystemID.NO);
				break;
			case ButtonType.OKCANCEL:
				SetupButtons(EZGUI_Button.SystemID.OK, EZGUI_Button.SystemID.CANCEL);
				break;
		}
		// 起動
		Boot(iResumeObject);
	}

	/// <summary>
	/// 起動
	/// </summary>
	/// <param name="iResumeObject">コールバック用のオブジェクト</param>
	public override void Boot(GameObject iResumeObject)
	{
		// 結果を初期化
		mResult = Result.CANCEL;
		// The result defaults to CANCEL on every boot, so closing the dialog by any route other
		// than a result button reports CANCEL.
		base.Boot(iResumeObject);
	}

	/// <summary>
	/// 終了
	/// </summary>
	public override void Terminate()
	{
		base.Terminate();
	}

	/// <summary>
	/// ボタン押下時の処理
	/// </summary>
	/// <param name="iButton">ボタン</param>
	public override void OnButtonPressed(EZGUI_Button iButton) {
		switch (iButton.SystemButtonID) {
			// OK
			case EZGUI_Button.SystemID.OK:
				mResult = Result.OK;
				Terminate();
				break;
			// キャンセル
			case EZGUI_Button.SystemID.CANCEL:
				mResult = Result.CANCEL;
				Terminate();
				break;
			// はい
			case EZGUI_Button.SystemID.YES:
				mResult = Result.YES;
				Terminate();
				break;
			// いいえ
			case EZGUI_Button.SystemID.NO:
				mResult = Result.NO;
				Terminate();
				break;
			// OKのみ
			case EZGUI_Button.SystemID.OK_ONLY:
				mResult = Result.OK;
				Terminate();
				break;
			default:
				// Other IDs, such as BACK, fall through to the menu's handling, where BACK also
				// closes with CANCEL.
				base.OnButtonPressed(iButton);
				break;
		}
	}

	/// <summary>
	/// 終了終わり時処理
	/// </summary>
	protected override void OnTerminateFinish()
	{
		base.OnTerminateFinish();

		// 終了終わりの通知
		CallbackMessage(MESSAGE_ON_FINISH_DIALOG);
	}

	/// <summary>
	/// 初期化
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		mMessage = null;
		// ボタンを検索
		mButtons = GetComponentsInChildren<EZGUI_Button>();
		mResult = Result.CANCEL;

		// メッセージ用のスプライトを検索
		Transform[] transforms = GetComponentsInChildren<Transform>();
		for (int i = 0; i < transforms.Length; i++) {
			if (transforms[i].name == "Message") {
				// If several children are named "Message", the last one found is used; with none,
				// SetMessage fails.
				mMessage = transforms[i].GetComponent<SpriteText>();
			}
		}
	}

	/// <summary>
	/// ボタンをセットアップ
	/// </summary>
	/// <param name="iEnableIDs">有効なボタンのシステムID</param>
	private void SetupButtons(params EZGUI_Button.SystemID[] iEnableIDs) {
		for (int i = 0; i < mButtons.Length; i++) {
			bool isEnable = false;
			for (int j = 0; j < iEnableIDs.Length; j++) {
				if (mButtons[i].SystemButtonID == iEnableIDs[j]) {
					isEnable = true;
					break;
				}
			}
			// Buttons whose IDs are not listed are hidden, not disabled.
			mButtons[i].SetHide(!isEnable);
		}
	}

	////////////////////////////////
	// メンバ列挙体
	////////////////////////////////

	/// <summary>
	/// ボタンのタイプ
	/// </summary>
	public enum ButtonType {
		// OK
		OK,
		// YESNO
		YESNO,
		// OKCANCEL
		OKCANCEL,
	}

	/// <summary>
	/// メニュー結果
	/// </summary>
	public enum Result {
		// OK
		OK,
		// キャンセル
		CANCEL,
		// はい
		YES,
		// いいえ
		NO,
	}
}
