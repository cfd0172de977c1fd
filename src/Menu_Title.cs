using UnityEngine;

/// <summary>
/// タイトルメニュー.
/// </summary>
public class Menu_Title : EZGUI_Menu
{
	/// <summary>
	/// Keeps all behaviour from EZGUI_Menu; the overrides below only call the base.
	/// </summary>
	public Menu_Title()
	{
	}
	
	/// <summary>
	/// 初期化処理.
	/// </summary>
	/// <param name='iResumeObject'>サブメニューから復帰した場合の遷移元メニュー</param>
	public override void Boot(GameObject iResumeObject)
	{
		base.Boot(iResumeObject);
	}
	
	/// <summary>
	/// ボタンを押された.
	/// </summary>
	/// <param name='iButton'>押されたボタン</param>
	public override void OnButtonPressed(EZGUI_Button iButton)
	{
		base.OnButtonPressed(iButton);
	}
}
