/*
 * Edits the three-slot party (left, center, right) by picking a slot and then a player from a
 * paged standby list. Boot maps each position to its icon and cursor and copies the current party
 * from PlayerParty into the icons. After that the icons alone hold the edited party; Terminate
 * writes them back through Players.Generate and activates the chosen slot. Leaving the menu is
 * blocked while any slot is empty, and a running tutorial limits which icons respond.
 */
using UnityEngine;
using System.Collections.Generic;

public class Menu_Party : EZGUI_Menu {
	private const string BUTTON_PREV = "Button_Prev";
	private const string BUTTON_NEXT = "Button_Next";

	public UI_PlayerIcon PartyIconLeft;
	public UI_PlayerIcon PartyIconCenter;
	public UI_PlayerIcon PartyIconRight;
	public UIButton      PartyCursorLeft;
	public UIButton      PartyCursorCenter;
	public UIButton      PartyCursorRight;

	public SpriteText[]  PartyPCNames;
	public SpriteText[]  PartyPCRanks;
	public SpriteText[]  PartyPCExps;
	public UIProgressBar[] PartyPCExpGages;
	public UIButton[]    PartyPCExpWindows;

	public SpriteText    PageNo;
	public GameObject[]  StandbyPlayers;

	private PlayerParty.PositionID                mPartyCursorPosition;
	/// <summary>
	/// Built on each Boot, mapping each party position to its icon; the icons' player ids are the
	/// working copy of the party.
	/// </summary>
	private Dictionary<PlayerParty.PositionID, UI_PlayerIcon> mPartyIconMap;
	private Dictionary<PlayerParty.PositionID, UIButton>      mPartyCursorMap;
	/// <summary>
	/// One-based standby page; slot i on page p shows player StandbyPlayers.Length * (p - 1) + i.
	/// </summary>
	private int                                   mPageNumber;
	/// <summary>
	/// The icon of the slot that a standby pick goes into; its position is where the cursor is
	/// shown.
	/// </summary>
	private UI_PlayerIcon                         mActivePartyIcon;

	public UI_PlayerIcon GetActivePartyIcon () {
		return mActivePartyIcon;
	}


	// ｱ｣ｱ｣ｱ｣ｱ｣ｱ｣ EZGUI_Menu ｱ｣ｱ｣ｱ｣ｱ｣ｱ｣ //
	public override void Boot (GameObject iResumeObject) {
		mPartyIconMap = new Dictionary<PlayerParty.PositionID, UI_PlayerIcon>();
		mPartyIconMap.Add(PlayerParty.PositionID.LEFT,   PartyIconLeft);
		mPartyIconMap.Add(PlayerParty.PositionID.CENTER, PartyIconCenter);
		mPartyIconMap.Add(PlayerParty.PositionID.RIGHT,  PartyIconRight);

		mPartyCursorMap = new Dictionary<PlayerParty.PositionID, UIButton>();
		mPartyCursorMap.Add(PlayerParty.PositionID.LEFT,   PartyCursorLeft);
		mPartyCursorMap.Add(PlayerParty.PositionID.CENTER, PartyCursorCenter);
		mPartyCursorMap.Add(PlayerParty.PositionID.RIGHT,  PartyCursorRight);
		
		mPageNumber = 1;
		// The active slot starts at the party's stored active position.
		mActivePartyIcon = mPartyIconMap[PlayerParty.ActivePosition];

		UpdatePartyPlayers(true);
		UpdateStandbyPlayer();
		UpdatePageNo();

		base.Boot(iResumeObject);
	}

	public override void Terminate () {
		ReflectToParty();
		base.Terminate();
	}
	// ｱ｣ｱ｣ｱ｣ｱ｣ｱ｣ EZGUI_Menu ｱ｣ｱ｣ｱ｣ｱ｣ｱ｣ //

	// ｱ｣ｱ｣ｱ｣ｱ｣ｱ｣ EZGUI_Callback ｱ｣ｱ｣ｱ｣ｱ｣ｱ｣ //
	public override void OnButtonPressed (EZGUI_Button iButton) {
		int player_num = Players.GetPlayers().Length;
		if (iButton.name == BUTTON_PREV) {
			if (mPageNumber > 1) {
				mPageNumber--;
			}
			else {
				// Paging wraps like Menu_PC, e.g. 10 players over 4 standby slots gives ceil(10 /
				// 4) = 3 pages.
				mPageNumber = Mathf.CeilToInt(player_num / (float)StandbyPlayers.Length);
			}
			UpdateStandbyPlayer();
			UpdatePageNo();
			return;
		}
		else if (iButton.name == BUTTON_NEXT) {
			if (mPageNumber < Mathf.CeilToInt(player_num / (float)StandbyPlayers.Length)) {
				mPageNumber++;
			}
			else {
				mPageNumber = 1;
			}
			UpdateStandbyPlayer();
			UpdatePageNo();
			return;
		}
		else {
			// Any other button counts slots whose player id finds no player; with one or more, the
			// message is shown with the count, e.g. 2, and the press stops here.
			int empty_slot_count = 0;
			foreach (UI_PlayerIcon icon in mPartyIconMap.Values) {
				if (Players.GetPlayer(icon.PlayerID) == null) {
					empty_slot_count++;
				}
			}

			if (empty_slot_count > 0) {
				string message = GameStrings.GetString("Message_PartyAddCharactor");
				GUIManager.OpenDialogOK(gameObject, string.Format(message, empty_slot_count));
				return;
			}
		}
		
		base.OnButtonPressed(iButton);
	}
	// ｱ｣ｱ｣ｱ｣ｱ｣ｱ｣ EZGUI_Callback ｱ｣ｱ｣ｱ｣ｱ｣ｱ｣ //

	private void UpdatePageNo () {
		PageNo.Text = mPageNumber + " / " + Mathf.CeilToInt(Players.GetPlayers().Length / (float)StandbyPlayers.Length);
	}

	private void OnPartyPlayerPressed (UI_PlayerIcon iIcon) {
		if (EL_Singleton<Tutorial>.GetInstance().IsBoot) {
			if (! EL_Singleton<Tutorial>.GetInstance().IsPartyMenuFree()) {
				if (! EL_Singleton<Tutorial>.GetInstance().IsPartyPlayerSelectable()
				|| iIcon.PositionID != PlayerParty.PositionID.CENTER) {
					return;
				}
			}
		}

		// Choosing the slot that is already active changes nothing.
		if (iIcon.PositionID != mActivePartyIcon.PositionID) {
			mActivePartyIcon = iIcon;
			UpdatePartyPlayers(false);
		}
	}

	private void OnStandbyPlayerPressed (UI_PlayerIcon iIcon) {
		if (EL_Singleton<Tutorial>.GetInstance().IsBoot) {
			if (! EL_Singleton<Tutorial>.GetInstance().IsPartyMenuFree()) {
				if (! EL_Singleton<Tutorial>.GetInstance().IsStandbyPlayerSelectable()
				|| iIcon.name != "PC_002") {
					return;
				}
			}
		}

		if (mActivePartyIcon == null) {
			return;
		}

		// The displaced id is kept so it can go to the slot that held the picked player.
		int current_player_id = mActivePartyIcon.PlayerID;

		mActivePartyIcon.SetPlayerID(iIcon.PlayerID, Players.TRANSFORM_STATE_BEFORE);
		mActivePartyIcon.SetUnlocked(true);
		mActivePartyIcon.SetEnable(true);

		foreach (PlayerParty.PositionID position_id in mPartyIconMap.Keys) {
			if (mActivePartyIcon.PositionID == position_id) {
				continue;
			}

			// Swaps instead of duplicating, e.g. LEFT active with id 5 and id 8 picked from RIGHT
			// leaves LEFT 8 and RIGHT 5; if id 8 was in no slot, id 5 leaves the party.
			if (mPartyIconMap[position_id].PlayerID == mActivePartyIcon.PlayerID) {
				mPartyIconMap[position_id].SetPlayerID(current_player_id, Players.TRANSFORM_STATE_BEFORE);
				mPartyIconMap[position_id].SetUnlocked(true);
				mPartyIconMap[position_id].SetEnable(true);
			}
		}

		UpdatePartyPlayers(false);
	}

	// パーティ情報の更新
	// iInitialized : 初期化時は PlayerParty から取得、以後は項目から取得
	private void UpdatePartyPlayers (bool iInitialized) {
		foreach (PlayerParty.PositionID position_id in mPartyIconMap.Keys) {
			int player_id = iInitialized
				? PlayerParty.GetPlayerID(position_id) : mPartyIconMap[position_id].PlayerID;

			UI_PlayerIcon icon = mPartyIconMap[position_id];

			// The label arrays are indexed by position value minus one, so a position of value 1
			// uses element 0; an id of 0 or less counts as an empty slot and hides its labels.
			PartyPCNames[(int)position_id - 1].Hide((player_id <= 0));
			PartyPCRanks[(int)position_id - 1].Hide((player_id <= 0));
			PartyPCExps[(int)position_id - 1].Hide((player_id <= 0));
			PartyPCExpGages[(int)position_id - 1].Hide((player_id <= 0));
			PartyPCExpWindows[(int)position_id - 1].Hide((player_id <= 0));

			if (player_id > 0) {
				icon.SetPlayerID(player_id, Players.TRANSFORM_STATE_BEFORE);
				icon.SetUnlocked(true);
				icon.SetEnable(true);

				Player player = Players.GetPlayer(player_id);
				if (player != null) {
					PartyPCNames[(int)position_id - 1].Text = player.Name;
					PartyPCRanks[(int)position_id - 1].Text = string.Format("Lv.{0:0}", (int)player.CurrentElementRank);

					int point = player.GetNextElementRankSet().UnlockPoints;
					ELEMENT_RANK rank = player.GetNextElementRankSet().Rank;
					PartyPCExps[(int)position_id - 1].Text
						= string.Format("Exp {0:0}/{1:0}", (rank == player.CurrentElementRank) ? point : player.CurrentExp, point);
					PartyPCExpGages[(int)position_id - 1].Value = 1f - player.GetExpRate();
				}
			}
			else {
				icon.SetUnlocked(false);
			}

			// Only the active slot's cursor is shown.
			mPartyCursorMap[position_id].Hide(! (position_id == mActivePartyIcon.PositionID));
		}
	}

	private void UpdateStandbyPlayer () {
		Player[] players = Players.GetPlayers();

		for (int i = 0; i < StandbyPlayers.Length; ++i) {
			int player_index = StandbyPlayers.Length * (mPageNumber - 1) + i;

			if (player_index < players.Length) {
				StandbyPlayers[i].SetActiveRecursively(true);
				UI_PlayerIcon icon = StandbyPlayers[i].GetComponentInChildren<UI_PlayerIcon>();

				Player player = players[player_index];
				// Locked players are shown locked and disabled, unless all-unlock mode is on.
				bool is_unlocked = (player.IsUnLocked || GameManager.IsAllUnlock());

				icon.SetPlayerID(player.ID, Players.TRANSFORM_STATE_BEFORE);
				icon.SetUnlocked(is_unlocked);
				icon.SetEnable(is_unlocked);
			}
			else {
				StandbyPlayers[i].SetActiveRecursively(false);
			}
		}
	}

	private void ReflectToParty () {
		foreach (UI_PlayerIcon icon in mPartyIconMap.Values) {
			// Each slot's icon id is written to the party at that slot's position.
			Players.Generate(icon.PositionID, icon.PlayerID, false);
		}

		// The active position comes from the cursor's icon, not from the value read at Boot.
		PlayerParty.Activate(mActivePartyIcon.PositionID);
		GameObject.FindGameObjectWithTag("UI_Information").GetComponent<UI_Information>().TrackingLoveAdvances();
	}
}
