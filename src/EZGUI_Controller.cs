using UnityEngine;

/// <summary>
/// EZGUIコントローラ
/// </summary>
public class EZGUI_Controller : MonoBehaviour {
	////////////////////////////////
	// メンバ
	////////////////////////////////
	// 制御を処理中かどうか
	private bool mIsDispachMessage;


	////////////////////////////////
	// メンバ関数
	////////////////////////////////

	/// <summary>
	/// ボタン押下
	/// </summary>
	/// <param name="iButton">押されたボタン</param>
	public virtual void OnButtonPressed(EZGUI_Button iButton) {
		// 未処理なら
		if (mIsDispachMessage == false) {
			mIsDispachMessage = true;
			// ボタン押下を親に通知
			gameObject.SendMessage("OnButtonPressed", iButton);
			mIsDispachMessage = false;
		}
	}

	/// <summary>
	/// 初期化
	/// </summary>
	protected virtual void Awake() {
		mIsDispachMessage = false;
	}
}
