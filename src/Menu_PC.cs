/*
 * Shows the player roster as pages of list-item slots, lets the user spend points to unlock a
 * character, and opens the detail menu for unlocked characters. Boot fills the slots and the page
 * label, and Prev/Next move through pages with wrap-around and redraw both. An unlock request is
 * stored in mSelectedInfo while a yes/no dialog is open; OnFinishDialog applies it and then clears
 * it. Terminate re-activates the party's active position before the base shutdown.
 */
using UnityEngine;

public class Menu_PC : EZGUI_Menu {
	/// <summary>
	/// Holds the pending dialog request between the button press and OnFinishDialog; its only
	/// content kind is an unlock of one player at a fixed point cost.
	/// </summary>
	private class SelectedInformation {
		public enum CONTENT {
			Unlock,
		};

		public CONTENT Content { get; private set; }
		public int PlayerIndex { get; private set; }
		public int UnlockPoints { get; private set; }

		public void UnlockInfo (int iPlayerIndex, int iUnlockPoints) {
			Content = CONTENT.Unlock;
			PlayerIndex = iPlayerIndex;
			UnlockPoints = iUnlockPoints;
		}
	}

	private const string BUTTON_UNLOCK   = "Button_Unlock";
	private const string BUTTON_SCRATCH  = "Button_Scratch";
	private const string BUTTON_PARTY    = "Button_Party";
	private const string BUTTON_PREV     = "Button_Prev";
	private const string BUTTON_NEXT     = "Button_Next";

	public GameObject[]        UIPCList;
	public SpriteText          PageNo;
	public Menu_PC_Detail      PC_Detail;
	/// <summary>
	/// Non-null only while a confirmation dialog started by this menu is pending.
	/// </summary>
	private SelectedInformation mSelectedInfo;
	/// <summary>
	/// One-based page index; slot i on page p shows player UIPCList.Length * (p - 1) + i.
	/// </summary>
	private int                 mPageNumber;


	public Menu_PC () : base() {
	}


	// ｱ｣ｱ｣ｱ｣ｱ｣ｱ｣ MonoBehaviour ｱ｣ｱ｣ｱ｣ｱ｣ｱ｣ //
	protected override void Awake () {
		base.Awake();
		mPageNumber = 1;
	}
	// ｱ｣ｱ｣ｱ｣ｱ｣ｱ｣ MonoBehaviour ｱ｣ｱ｣ｱ｣ｱ｣ｱ｣ //


	// ｱ｣ｱ｣ｱ｣ｱ｣ｱ｣ EZGUI_Menu ｱ｣ｱ｣ｱ｣ｱ｣ｱ｣ //
	public override void Boot (GameObject iResumeObject) {
		base.Boot(iResumeObject);
		// Items are filled before the page label, and both use the page number Awake set to 1.
		UpdateItems();
		UpdatePageNo();
	}

	public override void Terminate () {
		// Runs before base.Terminate so the party is activated while this menu is still up.
		ReflectToParty();
		base.Terminate();
	}
	// ｱ｣ｱ｣ｱ｣ｱ｣ｱ｣ EZGUI_Menu ｱ｣ｱ｣ｱ｣ｱ｣ｱ｣ //


	// ｱ｣ｱ｣ｱ｣ｱ｣ｱ｣ EZGUI_Callback ｱ｣ｱ｣ｱ｣ｱ｣ｱ｣ //
	public override void OnButtonPressed (EZGUI_Button iButton) {
		// Presses are ignored while the detail child is open, a dialog is showing, or a scenario
		// is running.
		if (PC_Detail.IsBoot()) {
			return;
		}

		if (GUIManager.IsOpenDialog()) {
			return;
		}

		if (EL_Singleton<GameManager>.GetInstance().IsScenario()) {
			return;
		}

		int player_num = Players.GetPlayers().Length;
		if (iButton.name == BUTTON_PREV) {
			if (mPageNumber > 1) {
				mPageNumber--;
			}
			else {
				// Wrapping back from page 1 goes to the last page, e.g. 7 players over 3 slots
				// gives ceil(7 / 3) = 3.
				mPageNumber = Mathf.CeilToInt(player_num / (float)UIPCList.Length);
			}
			UpdateItems();
			UpdatePageNo();
			return;
		}
		else if (iButton.name == BUTTON_NEXT) {
			// On the last page Next wraps to page 1, so with 3 pages the order is 1, 2, 3, 1.
			if (mPageNumber < Mathf.CeilToInt(player_num / (float)UIPCList.Length)) {
				mPageNumber++;
			}
			else {
				mPageNumber = 1;
			}
			UpdateItems();
			UpdatePageNo();
			return;
		}
		else if (iButton.name == BUTTON_UNLOCK) {
			// The slot is found from the button's ancestors, so a button outside any list item
			// does nothing.
			UI_ListItem_PC item = GetListItem(iButton);
			if (item != null) {
				Player player = Players.GetPlayers()[item.PlayerIndex];

				// 解放ボタンが非表示になっててもたまに動くのでここでロックしておきます。
				if (player.IsUnLocked == true || player.UnlockType == UNLOCK_TYPE.SPECIAL) {
					return;
				}

				// The cost is the unlock points of the player's current rank set, the same number
				// the slot shows with "pt".
				int point = player.GetCurrentElementRankSet().UnlockPoints;

				// With too few points only an OK dialog with the cost opens and no request is
				// stored, so its OnFinishDialog does nothing.
				if (PunitivePoint.Get() < point) {
					GUIManager.OpenDialogOK(gameObject,
						string.Format(GameStrings.GetString("Dialog_UnlockCharacterCannot"), point));
					return;
				}

				mSelectedInfo = new SelectedInformation();
				mSelectedInfo.UnlockInfo(item.PlayerIndex, point);
				GUIManager.OpenDialogYesNo(gameObject,
					string.Format(GameStrings.GetString("Dialog_UnlockCharacter"), point));
			}
			return;
		}
		else if (iButton.name == BUTTON_SCRATCH) {
			EL_Singleton<GUIManager>.GetInstance().Main.BootMenu("Menu_Gacha");
			return;
		}
		else if (iButton.name == BUTTON_PARTY) {
			// Unlike Scratch, this case does not return, so base.OnButtonPressed still runs after
			// booting the party menu.
			EL_Singleton<GUIManager>.GetInstance().Main.BootMenu("Menu_Party");
		}

		base.OnButtonPressed(iButton);
	}
	// ｱ｣ｱ｣ｱ｣ｱ｣ｱ｣ EZGUI_Callback ｱ｣ｱ｣ｱ｣ｱ｣ｱ｣ //


	private void OnFinishDialog (EZGUI_Dialog iDialog) {
		// Only a YES to a stored unlock request changes state; any other result just discards the
		// request.
		if (mSelectedInfo != null) {
			if (mSelectedInfo.Content == SelectedInformation.CONTENT.Unlock) {
				if (iDialog.GetResult() == EZGUI_Dialog.Result.YES) {
					// Points are taken by adding the negative cost, e.g. 120 points with a cost of
					// 50 leaves 70.
					PunitivePoint.Add(-mSelectedInfo.UnlockPoints);

					Player player = Players.GetPlayers()[mSelectedInfo.PlayerIndex];
					player.IsUnLocked = true;

					EL_Singleton<SE>.GetInstance().PlayLevalUpSound();

					// Redrawing hides the unlock button and cost and shows rank, exp and name for
					// the newly unlocked slot.
					UpdateItems();

					string message = GameStrings.GetString("Dialog_UnlockCharacterSuccess");
					GUIManager.OpenDialogOK(gameObject, string.Format(message, player.Name));
				}
			}
		}

		// Cleared on every dialog, so the success OK dialog opened above finishes with no request
		// and changes nothing.
		mSelectedInfo = null;
	}

	public void UpdateItems () {
		Player[] players = Players.GetPlayers();

		for (int i = 0; i < UIPCList.Length; ++i) {
			// For example, with 4 slots on page 2, slot 1 shows player index 4 * (2 - 1) + 1 = 5.
			int player_index = UIPCList.Length * (mPageNumber - 1) + i;

			UI_ListItem_PC item = UIPCList[i].GetComponent<UI_ListItem_PC>();
			item.ItemIndex = i;
			item.PlayerIndex = player_index;

			// Slots past the end of the roster are deactivated, e.g. 7 players over 3 slots leave
			// 2 empty slots on page 3.
			if (player_index < players.Length) {
				UIPCList[i].SetActiveRecursively(true);
				UpdateListItem(item);
			}
			else {
				UIPCList[i].SetActiveRecursively(false);
			}
		}
	}

	private void UpdateListItem (UI_ListItem_PC iItem) {
		Player player = Players.GetPlayers()[iItem.PlayerIndex];
		if (player == null) {
			return;
		}

		bool is_special = player.UnlockType == UNLOCK_TYPE.SPECIAL;

		// Special-unlock players swap the normal frames for the scratch frame.
		foreach (UIButton frame in iItem.NomalFrames) {
			frame.Hide(is_special);
		}

		// The global all-unlock mode makes every player display as unlocked.
		bool is_unlocked = (player.IsUnLocked || GameManager.IsAllUnlock());

		iItem.ScratchFrame.Hide(! is_special);
		// The scratch button appears only for a special player that is still locked.
		iItem.ScratchButton.Hide(! is_special || is_unlocked);

		UI_PlayerIcon icon = iItem.Icon.GetComponent<UI_PlayerIcon>();
		// The icon calls back to this menu, which is how OnPlayerIconPressed is reached.
		icon.CallbackTarget = gameObject;
		icon.SetPlayerID(player.ID, Players.TRANSFORM_STATE_BEFORE);
		icon.SetUnlocked(is_unlocked);

		iItem.ElementIcon.RemoveIcon();
		// The number is the roster index plus one, padded to three digits, e.g. index 4 gives
		// "No.005".
		iItem.No.Text = string.Format("No.{0:000}", (iItem.PlayerIndex + 1));

		// The unlock button is shown only for a locked, non-special player, matching the check in
		// OnButtonPressed.
		iItem.UnlockButton.Hide((player.UnlockType == UNLOCK_TYPE.SPECIAL || is_unlocked));
		iItem.UnlockPoints.Hide(is_unlocked);

		iItem.Rank.Hide(! is_unlocked);
		iItem.ExpGage.Hide(! is_unlocked);

		iItem.ExpWindow.Hide(! is_unlocked);

		iItem.NewIcon.Hide(! player.IsNewScenario());

		if (is_unlocked) {
			iItem.ElementIcon.SetElementType(player.Element);
			iItem.Name.Text = player.Name;
			iItem.UnlockPoints.Text = string.Empty;

			// The gauge is filled to one minus the exp rate.
			iItem.ExpGage.Value = 1f - player.GetExpRate();
			int point = player.GetNextElementRankSet().UnlockPoints;
			ELEMENT_RANK rank = player.GetNextElementRankSet().Rank;
			// When the next rank set's rank equals the current rank the text shows the cost over
			// itself, e.g. "Exp 200/200"; otherwise it shows current exp over that cost, e.g. "Exp
			// 50/200".
			iItem.ExpText.Text = string.Format("Exp {0:0}/{1:0}",
				(rank == player.CurrentElementRank) ? point : player.CurrentExp, point);
			int level = (int)player.CurrentElementRank;
			iItem.Rank.Text = string.Format("Lv.{0:0}", level);
		}
		else {
			iItem.Name.Text = GameStrings.GetString("Text_PlayerUnlock");
			iItem.UnlockPoints.Text = ((player.UnlockType == UNLOCK_TYPE.SPECIAL)
				? string.Empty : player.GetCurrentElementRankSet().UnlockPoints.ToString() + "pt");
			iItem.Rank.Text = string.Empty;
			iItem.ExpText.Text = string.Empty;
		}
	}

	private void UpdatePageNo () {
		// Shows "page / total pages", e.g. page 2 of 7 players over 3 slots reads "2 / 3".
		PageNo.Text = mPageNumber + " / " + Mathf.CeilToInt(Players.GetPlayers().Length / (float)UIPCList.Length);
	}

	private void OnPlayerIconPressed (UI_PlayerIcon iIcon) {
		if (EL_Singleton<GameManager>.GetInstance().IsScenario()) {
			return;
		}

		if (iIcon == null) {
			return;
		}

		if (Players.GetPlayer(iIcon.PlayerID) == null) {
			return;
		}

		// Locked players open nothing unless all-unlock mode is on.
		if (! Players.GetPlayer(iIcon.PlayerID).IsUnLocked && ! GameManager.IsAllUnlock()) {
			return;
		}

		EL_Singleton<SE>.GetInstance().PlayButtonSound();

		// TargetPlayer must be set before BootChild, because the detail menu's Boot reads it.
		PC_Detail.TargetPlayer = Players.GetPlayer(iIcon.PlayerID);
		BootChild(PC_Detail);
	}

	private UI_ListItem_PC GetListItem (EZGUI_Button iButton) {
		// The search starts at the button's parent, so a UI_ListItem_PC on the button itself is
		// not matched.
		for (Transform transform = iButton.transform.parent; transform != null; transform = transform.parent) {
			UI_ListItem_PC item = transform.GetComponent<UI_ListItem_PC>();
			if (item != null) {
				return item;
			}
		}
		return null;
	}

	private void ReflectToParty () {
		// Re-applies the current active position rather than changing it; this menu does not edit
		// party members.
		PlayerParty.Activate(PlayerParty.ActivePosition);
	}
}
