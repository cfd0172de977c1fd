/*
 * Runs a help menu. Its buttons open child menus listed in Menus, and it toggles BGM and SE mute
 * through paired on/off buttons. Boot reads the current mute states, and UpdateStatus redraws the
 * help labels and applies the mute flags. Material attachers found in the child menus are attached
 * when the boot finishes and detached when the menu terminates.
 */
using UnityEngine;

/// <summary>
/// メニュー［遊び方］
/// </summary>
public class Menu_Help : EZGUI_Menu {
	public string BootButtonPrefix;
	public GameObject BackButton;
	
	public SpriteText[] HelpItems;
	
	public GameObject[] BGMButtons;
	public GameObject[] SEButtons;

	public EZGUI_Menu[] Menus;
	
	private bool mIsBGM;
	private bool mIsSE;

	private EZGUI_AttachMaterial[][] mAttachMaterials;
		
	/// <summary>
	/// OPEN時の処理
	/// </summary>
	/// <param name="iResumeObject">RESUME時に要復帰メニュー</param>
	public override void Boot(GameObject iResumeObject) {
		base.Boot(iResumeObject);
		// Flags are the inverse of mute, so true means the sound is on.
		mIsBGM = !EL_Singleton<BGM>.GetInstance ().IsMute ();
		mIsSE = !EL_Singleton<SE>.GetInstance ().IsMute ();
		UpdateStatus();
		
		BackButton.SetActiveRecursively(true);
		if (BackButton.collider != null) {
			BackButton.collider.enabled = true;
		}
	}
	
	/// <summary>
	/// ボタンが押された
	/// </summary>
	/// <param name="iButton">押されたボタン</param>
	public override void OnButtonPressed(EZGUI_Button iButton) {
		if (iButton.SystemButtonID != EZGUI_Button.SystemID.NONE) {
			base.OnButtonPressed(iButton);
			return;
		}

		// A button whose derived name matches a child menu boots that menu and hides the back
		// button. OnDismissFinish shows the back button again.
		string bootName = GetValueFromPrefix(iButton.name, BootButtonPrefix);
		for (int i=0; i<Menus.Length; ++i) {
			if (Menus[i].name == bootName) {
				BootChild(Menus[i]);
				BackButton.SetActiveRecursively(false);
				break;
			}
		}
		
		// BGM
		if (iButton.name == BGMButtons[0].name || iButton.name == BGMButtons[1].name) {
			mIsBGM = !mIsBGM;
			UpdateStatus();
			return;
		}
		
		// SE
		if (iButton.name == SEButtons[0].name || iButton.name == SEButtons[1].name) {
			mIsSE = !mIsSE;
			UpdateStatus();
		}
	}

	protected override void OnDismissFinish(EZGUI_Menu iMenu) {
		base.OnDismissFinish(iMenu);
		BackButton.SetActiveRecursively(true);
		BackButton.collider.enabled = true;
	}
	
	protected override void OnBootFinish() {
		base.OnBootFinish();
		
		foreach(EZGUI_AttachMaterial[] attachMaterial in mAttachMaterials) {
			foreach (EZGUI_AttachMaterial am in attachMaterial) {
				am.Attach();
			}
		}
	}
	
	protected override void OnTerminateFinish() {
		base.OnTerminateFinish();
		// Attached materials are detached before the base resources are released.
		foreach(EZGUI_AttachMaterial[] attachMaterial in mAttachMaterials) {
			foreach (EZGUI_AttachMaterial am in attachMaterial) {
				am.Detach();
			}
		}
		GameManager.ReleaseResources();
	}
	
	/// <summary>
	/// ステータスの更新
	/// </summary>
	private void UpdateStatus() {
		// タイトル
		for (int i=0; i<HelpItems.Length; ++i) {
			// Label keys are built from the index, so HelpItems[2] reads "Menu_Help_Item_002".
			HelpItems[i].Text = GameStrings.GetString(string.Format("Menu_Help_Item_{0:000}", i));
		}
		
		BGMButtons[0].SetActiveRecursively(mIsBGM);
		BGMButtons[1].SetActiveRecursively(!mIsBGM);
		SEButtons[0].SetActiveRecursively(mIsSE);
		SEButtons[1].SetActiveRecursively(!mIsSE);
		
		EL_Singleton<BGM>.GetInstance ().SetMute (!mIsBGM);
		EL_Singleton<SE>.GetInstance ().SetMute (!mIsSE);
	}
	
	private void Awake() {
		base.Awake();

		// One attacher array is cached per child menu, in the same order as Menus.
		mAttachMaterials = new EZGUI_AttachMaterial[Menus.Length][];
		for (int i=0; i<Menus.Length; ++i) {
			mAttachMaterials[i] = Menus[i].GetComponentsInChildren<EZGUI_AttachMaterial>();
		}
	}
}
