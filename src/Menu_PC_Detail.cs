/*
 * Shows one player's portrait, name, description and a row of scenario buttons, and plays a chosen
 * scenario after a yes/no confirmation. TargetPlayer must be set before Boot, which rebuilds the
 * buttons from the player's rank-up table on every boot. Each button's name carries its locator
 * index, which OnButtonPressed parses back and OnFinishDialog uses to pick the scenario and its
 * new-icon. Other buttons switch between normal and transformed portraits or hide the UI. When the
 * menu finishes closing, the resume object is asked to refresh its items.
 */
using UnityEngine;

public class Menu_PC_Detail : EZGUI_Menu {
	/// <summary>
	/// Holds the pending scenario choice between the button press and OnFinishDialog.
	/// </summary>
	private class SelectedInformation {
		public enum CONTENT {
			Scenario,
		};

		public CONTENT Content { get; private set; }
		public int ScenarioIndex { get; private set; }

		public void ScenarioInfo (int iScenarioIndex) {
			Content = CONTENT.Scenario;
			ScenarioIndex = iScenarioIndex;
		}
	}

	private const string BUTTON_SCENARIO_PREFIX = "Button_Scenario_";
	private const string BUTTON_UI_OFF          = "Button_UIOff";
	private const string BUTTON_TRANSFORMATION  = "Button_Transform";
	private const string BUTTON_NOMAL           = "Button_Nomal";

	public CharacterImage StandingPicture;
	public SpriteText     TextName;
	public SpriteText     TextExplanatory;
	public Transform[]    ScenarioButtons;
	public Transform[]    ScenarioButtonLocators;
	public Transform      NewIcon;
	public Transform      UnlockButton;
	public UIButton       TransformButton;
	public UIButton       NomalButton;
	public UIButton[]     Frames;
	public Player TargetPlayer { get; set; }
	private SelectedInformation mSelectedInfo;
	private bool                mIsUIOff;
	/// <summary>
	/// New-icon objects per locator, so the icon of a played scenario can be destroyed.
	/// </summary>
	private GameObject[]        mNewIcons;


	// ｱ｣ｱ｣ｱ｣ｱ｣ｱ｣ MonoBehaviour ｱ｣ｱ｣ｱ｣ｱ｣ｱ｣ //
	protected override void Awake () {
		base.Awake();
		// Sized to the locator count because new-icons are stored by locator index.
		mNewIcons = new GameObject[ScenarioButtonLocators.Length];
	}
	// ｱ｣ｱ｣ｱ｣ｱ｣ｱ｣ MonoBehaviour ｱ｣ｱ｣ｱ｣ｱ｣ｱ｣ //


	// ｱ｣ｱ｣ｱ｣ｱ｣ｱ｣ EZGUI_Menu ｱ｣ｱ｣ｱ｣ｱ｣ｱ｣ //
	public override void Boot (GameObject iResumeObject) {
		Native.SetAdmobVisibility(false);

		TextName.Text = TargetPlayer.Name;
		TextExplanatory.Text = TargetPlayer.Description;

		StandingPicture.Load(TargetPlayer.ID, false);

		Scenario[] scenarios = Scenarios.GetScenarios(TargetPlayer.ID);

		Player.ElementRankSet[] rank_up_table = TargetPlayer.RankUpTable;
		ELEMENT_RANK current_rank = TargetPlayer.CurrentElementRank;

		// Both indices start at 0 and are incremented together, so each created button's locator,
		// scenario and prefab index are the same number.
		int locator_index = 0;
		int button_index = 0;

		for (int i = 0; i < rank_up_table.Length; ++i) {
			if (locator_index >= ScenarioButtonLocators.Length) {
				break;
			}

			// Whatever a previous boot placed on this locator is removed before the loop decides
			// whether to fill it.
			RemoveScenarioButton(locator_index);

			// Stops once there are more locators than scenarios for this player.
			if (locator_index >= scenarios.Length) {
				break;
			}

			if (rank_up_table[i].Rank == ELEMENT_RANK.RANK1) {
				// A RANK1 entry is skipped by advancing i; a RANK1 last entry ends the buttons.
				if (++i >= rank_up_table.Length) {
					break;
				}
			}

			int rank = (int)rank_up_table[i].Rank;

			// An entry is unlocked when its rank is from 1 up to the current rank, e.g. current
			// rank 3 unlocks entries of rank 2 and 3 but not 4.
			bool unlocked = ((rank >= 1 && rank <= (int)current_rank) || GameManager.IsAllUnlock());

			// Locked entries get a copy of the lock button instead of the scenario button.
			Transform original = unlocked ? ScenarioButtons[button_index] : UnlockButton;
			Transform button = (Transform)Object.Instantiate(original, Vector3.zero, Quaternion.identity);
			// Scale is saved and restored because setting parent keeps the world transform, which
			// changes the local scale.
			Vector3 scale = button.localScale;
			button.parent = ScenarioButtonLocators[locator_index];
			button.localPosition = Vector3.zero;
			button.localRotation = Quaternion.identity;
			button.localScale = scale;
			// The name encodes the locator index, e.g. locator 2 gives "Button_Scenario_002",
			// which OnButtonPressed parses back.
			button.name = BUTTON_SCENARIO_PREFIX + string.Format("{0:000}", locator_index);

			if (unlocked) {
				// Only scenario-button copies are set up; lock-button copies are not.
				button.GetComponent<EZGUI_Button>().SetUp();
			}

			if (unlocked && scenarios[button_index].IsNew()) {
				CreateNewIcon(locator_index);
			}

			locator_index++;
			button_index++;
		}
		// Clears the buttons a previous boot left on the locators this player does not use.
		for (; locator_index < ScenarioButtonLocators.Length; ++locator_index) {
			RemoveScenarioButton(locator_index);
		}

		TransformButton.Hide(false);
		NomalButton.Hide(true);

		// The transform button is clickable only when the player has a transformation or
		// all-unlock mode is on.
		TransformButton.SetControlState((TargetPlayer.TransformationCount > 0 || GameManager.IsAllUnlock())
			? UIButton.CONTROL_STATE.ACTIVE : UIButton.CONTROL_STATE.DISABLED);

		// Resetting the flag and applying it shows the frames, texts and buttons even if UI-off
		// was active on the last boot.
		mIsUIOff = false;
		OnUIOffButtonPressed();

		// The base boot runs last, after the content is built.
		base.Boot(iResumeObject);
	}

	private void RemoveScenarioButton (int iLocatorIndex) {
		// Children are destroyed only when the locator has any.
		if (ScenarioButtonLocators[iLocatorIndex].GetChildCount() > 0) {
			GameManager.DestroyChild(ScenarioButtonLocators[iLocatorIndex]);
		}
	}

	private void CreateNewIcon (int iLocatorIndex) {
		Transform newIcon = (Transform)Object.Instantiate(NewIcon);
		newIcon.parent = ScenarioButtonLocators[iLocatorIndex];

		// Places the icon at a fixed offset in front of the button and tilts it by 45 degrees.
		Vector3 position = Vector3.zero;
		position.x = -30f;
		position.y = 35f;
		position.z = -5f;
		newIcon.localPosition = position;

		newIcon.localRotation = Quaternion.Euler(0, 0, 45f);

		mNewIcons[iLocatorIndex] = newIcon.gameObject;
	}

	public override void Terminate () {
		// The portrait is unloaded after the base terminate, and the ads hidden in Boot are shown
		// again.
		base.Terminate();
		StandingPicture.Unload();

		Native.SetAdmobVisibility(true);
	}

	protected override void OnTerminateFinish () {
		GameObject resume_object = GetResumeObject();
		if (resume_object != null) {
			// Menu_PC has a public UpdateItems, so unlock and new-scenario marks refresh; other
			// resume objects without it are ignored.
			resume_object.SendMessage("UpdateItems", SendMessageOptions.DontRequireReceiver);
		}

		base.OnTerminateFinish();
	}
	// ｱ｣ｱ｣ｱ｣ｱ｣ｱ｣ EZGUI_Menu ｱ｣ｱ｣ｱ｣ｱ｣ｱ｣ //


	// ｱ｣ｱ｣ｱ｣ｱ｣ｱ｣ EZGUI_Callback ｱ｣ｱ｣ｱ｣ｱ｣ｱ｣ //
	public override void OnButtonPressed (EZGUI_Button iButton) {
		if (GUIManager.IsOpenDialog()) {
			return;
		}

		if (EL_Singleton<GameManager>.GetInstance().IsScenario()) {
			return;
		}

		if (iButton.name == BUTTON_UI_OFF) {
			mIsUIOff = ! mIsUIOff;
			OnUIOffButtonPressed();
			return;
		}

		if (iButton.name == BUTTON_TRANSFORMATION) {
			// If the transformation is not available, the press falls through to the checks below
			// and finally to the base handler.
			if (TargetPlayer.TransformationCount > 0 || GameManager.IsAllUnlock()) {
				NomalButton.Hide(false);
				TransformButton.Hide(true);
				StandingPicture.Load(TargetPlayer.ID, true);
				return;
			}
		}

		if (iButton.name == BUTTON_NOMAL) {
			NomalButton.Hide(true);
			TransformButton.Hide(false);
			StandingPicture.Load(TargetPlayer.ID, false);
			return;
		}

		string button_index = GetValueFromPrefix(iButton.name, BUTTON_SCENARIO_PREFIX);
		if (button_index != null) {
			int playIndex = -1;
			// The parsed number is the locator index, which also indexes scenarios and new-icons
			// in OnFinishDialog.
			if (int.TryParse(button_index, out playIndex)) {
				if (playIndex == -1) {
					return;
				}

				mSelectedInfo = new SelectedInformation();
				mSelectedInfo.ScenarioInfo(playIndex);
				GUIManager.OpenDialogYesNo(gameObject, GameStrings.GetString("Dialog_PlayScenario"));
				return;
			}
		}

		base.OnButtonPressed(iButton);
	}
	// ｱ｣ｱ｣ｱ｣ｱ｣ｱ｣ EZGUI_Callback ｱ｣ｱ｣ｱ｣ｱ｣ｱ｣ //


	private void OnUIOffButtonPressed () {
		// Applies mIsUIOff to frames, scenario locators and both texts; nothing changes while a
		// scenario runs.
		if (EL_Singleton<GameManager>.GetInstance().IsScenario()) {
			return;
		}

		for (int i = 0; i < Frames.Length; ++i) {
			Frames[i].Hide(mIsUIOff);
		}

		for (int i = 0; i < ScenarioButtonLocators.Length; ++i) {
			ScenarioButtonLocators[i].gameObject.SetActiveRecursively(! mIsUIOff);
		}

		TextName.Hide(mIsUIOff);
		TextExplanatory.Hide(mIsUIOff);
	}

	private void OnFinishDialog (EZGUI_Dialog iDialog) {
		if (mSelectedInfo != null) {
			if (mSelectedInfo.Content == SelectedInformation.CONTENT.Scenario) {
				if (iDialog.GetResult() == EZGUI_Dialog.Result.YES) {
					Scenario[] scenarios = Scenarios.GetScenarios(TargetPlayer.ID);
					// The scenario list is read again here, and the stored index picks the entry
					// under the pressed button.
					Scenarios.Play(scenarios[mSelectedInfo.ScenarioIndex], true);

					// The new flag is cleared and its icon destroyed, so the mark is gone when the
					// menu is next shown.
					scenarios[mSelectedInfo.ScenarioIndex].SetNew(false);
					Destroy(mNewIcons[mSelectedInfo.ScenarioIndex]);
				}
			}
		}

		// Cleared after every dialog, so only the dialog opened for this request acts on it.
		mSelectedInfo = null;
	}
}
