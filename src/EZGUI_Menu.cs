using UnityEngine;

/// <summary>
/// 汎用機能付UIPanel
/// </summary>
[RequireComponent(typeof(UIPanel))]
public class EZGUI_Menu : EZGUI_Controller
{
	////////////////////////////////
	// メンバ
	////////////////////////////////
	// コールバックメッセージ:開き始め
	private const string MESSAGE_ON_BRING_IN = "OnBringIn";
	// コールバックメッセージ:開き終わり
	private const string MESSAGE_ON_BRING_IN_FINISH = "OnBringInFinish";
	// コールバックメッセージ:閉じ始め
	private const string MESSAGE_ON_DISMISS = "OnDismiss";
	// コールバックメッセージ:閉じ終わり
	private const string MESSAGE_ON_DISMISS_FINISH = "OnDismissFinish";

	// 空動作（非表示→表示への戻り時に、表示された時点で閉じる）
	public bool DismissOnAwake;
	// 起動時にトランジション
	public bool DismissOnStart;
	// パネル
	private UIPanel mPanel = null;

	// 開く途中のトランジション
	private EZTransition mBringIn;
	// 閉じる途中のトランジション
	private EZTransition mDismiss;

	// ブート中か？
	private bool mIsBoot;

	// コールバック用のオブジェクト
	private GameObject mResumeObject;
	// サブメニュー
	private EZGUI_Menu	mChild;


	////////////////////////////////
	// メンバ関数
	////////////////////////////////

	/// <summary>
	/// 起動
	/// </summary>
	/// <param name="iResumeObject">コールバック用のオブジェクト</param>
	public virtual void Boot(GameObject iResumeObject)
	{
		// ブート中に設定
		mIsBoot = true;

		// Callbacks go to this object; when it is null, every notification is skipped.
		mResumeObject = iResumeObject;
		// 開く
		mPanel.BringIn();
		// トランジション終了デリゲート登録
		mPanel.AddTempTransitionDelegate(OnTransitionComplete);

		// 開き始めの通知
		CallbackMessage(MESSAGE_ON_BRING_IN);
	}

	/// <summary>
	/// 終了
	/// </summary>
	/// <param name="iResumeObject">コールバック用のオブジェクト</param>
	public void Terminate(GameObject iResumeObject)
	{
		mResumeObject = iResumeObject;
		Terminate();
	}

	/// <summary>
	/// 終了
	/// </summary>
	public virtual void Terminate()
	{
		// メニューを開いている場合は
		if (mChild != null) {
			// 終了
			mChild.Terminate();
			// The child is closed before this panel, and the controls are enabled again at once.
			mChild = null;
			// コントロール状態を戻す
			SetEnable(true);
		}
		// 閉じる
		mPanel.Dismiss();
		// トランジション終了デリゲート登録
		mPanel.AddTempTransitionDelegate(OnTransitionComplete);

		// 閉じ始めの通知
		CallbackMessage(MESSAGE_ON_DISMISS);
	}

	/// <summary>
	/// ブートされたか？
	/// </summary>
	/// <returns>"開き始め"からブートされていたらtrue</returns>
	public bool IsBoot()
	{
		return mIsBoot;
	}

	/// <summary>
	/// 表示設定
	/// </summary>
	/// <param name="iEnable">表示するならtrue</param>
	public void SetEnable(bool iEnable)
	{
		// Every EZGUI_Button under this panel is changed, including buttons that belong to nested
		// child menus.
		mPanel.controlIsEnabled = iEnable;

		// パネルに含まれるボタンの有効化
		EZGUI_Button[] buttons = GetComponentsInChildren<EZGUI_Button>();
		for (int i = 0; i < buttons.Length; i++) {
			buttons[i].SetControl(iEnable);
		}
	}

	/// <summary>
	/// ボタンが押された
	/// </summary>
	/// <param name="iButton">ボタン</param>
	public override void OnButtonPressed(EZGUI_Button iButton) {
		EZGUI_Button.SystemID systemId = iButton.SystemButtonID;

		switch(systemId){
		case EZGUI_Button.SystemID.BACK:
			Terminate();
			break;
		}
	}

	/// <summary>
	/// ブート
	/// </summary>
	/// <param name="iMenu">クラス</param>
	public void BootChild(EZGUI_Menu iMenu)
	{
		// メニューを開いている場合は
		if (mChild != null) {
			// コールバックせずに終了
			mChild.Terminate(null);
		}
		// 起動
		iMenu.Boot(gameObject);
		// 生成したメニューを保存
		mChild = iMenu;
	}

    /// <summary>
    /// ブート終了処理
    /// </summary>
    protected virtual void OnBootFinish()
	{
		// 完全に開いた時の通知
		CallbackMessage(MESSAGE_ON_BRING_IN_FINISH);
	}

	/// <summary>
	/// 終了完了時処理
	/// </summary>
	protected virtual void OnTerminateFinish()
	{
		// ブート状態を解除
		mIsBoot = false;

		// 完全に閉じた時の通知
		CallbackMessage(MESSAGE_ON_DISMISS_FINISH);
	}

	/// <summary>
	/// OnBringInの処理
	/// </summary>
	/// <param name="iMenu">メニュー</param>
	protected virtual void OnBringIn(EZGUI_Menu iMenu) {
		// メニュー起動時のボタン操作を無視
		SetEnable(false);
	}

	/// <summary>
	/// OnBringInFinishの処理
	/// </summary>
	/// <param name="iMenu">メニュー</param>
	protected virtual void OnBringInFinish(EZGUI_Menu iMenu) {
			
	}

	/// <summary>
	/// OnDismissの処理
	/// </summary>
	/// <param name="iMenu">メニュー</param>
	protected virtual void OnDismiss(EZGUI_Menu iMenu) {
			
	}

	/// <summary>
	/// OnDismissFinishの処理
	/// </summary>
	/// <param name="iMenu">メニュー</param>
	protected virtual void OnDismissFinish(EZGUI_Menu iMenu) {
		// 閉じたメニューが開いているサブメニューなら
		if (mChild == iMenu) {
			// クリアする
			mChild = null;
		}
		// メニュー終了時にボタン制御完全に元に戻す
		SetEnable(true);
	}

	/// <summary>
	/// コールバック
	/// </summary>
	/// <param name="iFunction">メソッド名</param>
	protected void CallbackMessage(string iFunction)
	{
		CallbackMessage(iFunction, this);
	}

	/// <summary>
	/// コールバック
	/// </summary>
	/// <param name="iFunction">メソッド名</param>
	/// <param name="iParameter">引数</param>
	protected void CallbackMessage(string iFunction, System.Object iParameter)
	{
		// コールバックオブジェクトがnullならコールバックしない
		if (mResumeObject == null)
		{
			return;
		}

		// コールバック
		mResumeObject.SendMessage(iFunction, iParameter, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// 接頭語から値を取る
	/// </summary>
	/// <param name="iString">文字列</param>
	/// <param name="iPrefix">接頭語</param>
	protected string GetValueFromPrefix(string iString, string iPrefix)
	{
		// 接頭語が指定の語より大きいか、指定の語と一致していたら
		if (iString.Length > iPrefix.Length && iString.Substring(0, iPrefix.Length) == iPrefix)
		{
			// Example: "item_12" with the prefix "item_" gives "12"; a string equal to the prefix
			// or shorter than it gives null.
			return iString.Substring(iPrefix.Length);
		}

		return null;
	}


	protected GameObject GetResumeObject(){
		return mResumeObject;
	}


	/// <summary>
	/// 初期化
	/// </summary>
	protected override void Awake()
	{
		// パネルUI
		mPanel = GetComponent<UIPanel>();
		mBringIn = mPanel.GetTransition(UIPanelManager.SHOW_MODE.BringInForward);
		mDismiss = mPanel.GetTransition(UIPanelManager.SHOW_MODE.DismissForward);
		// ブート中に設定
		mIsBoot = true;

		// 情報
		mResumeObject = null;
		mChild = null;
		// 起動時に表示したくない場合
		if (DismissOnAwake) {
			// 閉じる
			mPanel.Dismiss();
			// End() skips the closing animation, so the panel starts hidden with no transition
			// callbacks.
			mDismiss.End();
			// ブートを終了
			mIsBoot = false;
		}
		// 親を処理
		base.Awake();
	}

	/// <summary>
	/// 初期化
	/// </summary>
	protected virtual void Start()
	{
		// 起動時に終了したい場合は、デフォルト閉まっている状態に変更。
		if (DismissOnStart) {
			mPanel.Dismiss();
			mDismiss.End();
			mIsBoot = false;
		}
	}

	/// <summary>
	/// トランジション終了
	/// </summary>
	/// <param name="iPanel">パネル</param>
	/// <param name="iTransition">トランジション</param>
	private void OnTransitionComplete(UIPanelBase iPanel, EZTransition iTransition)
	{
		// Transitions are matched against the ones cached in Awake; any other transition is
		// ignored.
		if (iTransition == mBringIn)
        {
			// 開き終わりの通知
			OnBootFinish();
		}else if (iTransition == mDismiss) {
			// 閉じ終わりの通知
			OnTerminateFinish();
		}
	}
}
