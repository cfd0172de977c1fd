/*
 * Singleton that holds the main menu and the dialog. Static helpers set the dialog's message and
 * boot it with OK or Yes/No buttons, and button presses are passed on to the main menu. On start
 * it stretches its own X scale to the screen's aspect ratio and then disables itself.
 */
using UnityEngine;

[RequireComponent(typeof(EZGUI_Controller))]
public class GUIManager : EL_Singleton<GUIManager>
{
	public Vector2 BasedResolution;

	public Menu_Main  Main;
	public EZGUI_Dialog Dialog;

	public GUIManager()
	{
	}

	public static bool IsOpenDialog()
	{
		return EL_Singleton<GUIManager>.GetInstance().Dialog.IsBoot();
	}

	public static void OpenDialogOK(GameObject iResumeObject, string iMessage)
	{
		EZGUI_Dialog dialog = EL_Singleton<GUIManager>.GetInstance().Dialog;
		dialog.SetMessage(iMessage);
		dialog.Boot(iResumeObject, EZGUI_Dialog.ButtonType.OK);
	}

	public static void OpenDialogYesNo(GameObject iResumeObject, string iMessage)
	{
		EZGUI_Dialog dialog = EL_Singleton<GUIManager>.GetInstance().Dialog;
		dialog.SetMessage(iMessage);
		dialog.Boot(iResumeObject, EZGUI_Dialog.ButtonType.YESNO);
	}

	public void OnButtonPressed(EZGUI_Button iButton)
	{
		Main.OnButtonPressed(iButton);
	}

	private void ResolutionAdjustment()
	{
		Vector3 scale = new Vector3(1, 1, 1);
		// This is the ratio of the screen aspect to the BasedResolution aspect; for example,
		// 1136x640 against 960x640 gives about 1.18.
		scale.x = ((float)Screen.width / Screen.height) / (BasedResolution.x / BasedResolution.y);
		transform.localScale = scale;
		gameObject.BroadcastMessage("OnResolutionAdjustment", scale.x, SendMessageOptions.DontRequireReceiver);
	}

	protected override void Initialize()
	{
	}

	private void Start()
	{
		this.ResolutionAdjustment();
		this.enabled = false;
	}
}
