/*
 * Runs a scratch-card gacha screen. Each slot under Scratch shows one character from Gacha's list,
 * and locked characters are covered by a scratch sheet. Pressing Play either spends a ticket to
 * unlock a character chosen by weighted random, or offers to buy tickets through a yes/no dialog.
 * The flags mIsBuyQuestion and mIsScratching block other buttons until the matching dialog closes.
 * Closing the unlock dialog that follows a scratch triggers UpdateStatus, which rebuilds every
 * slot.
 */
using UnityEngine;
using System;

/// <summary>
/// メニュー［たまごくじ］
/// </summary>
public class Menu_Gacha : EZGUI_Menu {
	/// <summary>
	/// 商品ID
	/// </summary>
	public string TicketProductID;
	
	/// <summary>
	/// スクラッチ用UI紙
	/// </summary>
	public Transform ScratchUI;
	/// <summary>
	/// スクラッチ
	/// </summary>
	public Transform Scratch;
	/// <summary>
	/// 遊ぶボタン
	/// </summary>
	public GameObject PlayButton;
	/// <summary>
	/// チケットの残数
	/// </summary>
	public SpriteText TicketCountLabel;
	public SpriteText TicketCountValue;
	
	/// <summary>
	/// Slots are indexed by their GameObject names, in the same order as Gacha.GetCharacterIDs.
	/// Slot i shows the character at index i of that list.
	/// </summary>
	private int mSlotCount;
	private Transform[] mSlotLocators;
	
	private bool mIsBuyQuestion;
	private bool mIsScratching;
	private int mScratchCharacterID;

	/// <summary>
	/// OPEN時の処理
	/// </summary>
	/// <param name="iResumeObject">RESUME時に要復帰メニュー</param>
	public override void Boot(GameObject iResumeObject) {

		base.Boot(iResumeObject);
		mIsBuyQuestion = false;
		mIsScratching = false;
		mScratchCharacterID = 0;
		UpdateStatus();
	}
	
	/// <summary>
	/// ボタンが押された
	/// </summary>
	/// <param name="iButton">押されたボタン</param>
	public override void OnButtonPressed(EZGUI_Button iButton) {
		if (mIsBuyQuestion) {
			return;
		}
		if (mIsScratching) {
			return;
		}
		
		if (iButton.name == "Play") {
			if (Gacha.GetTicketCount() > 0) {
				if (UnlockCharacter()) {
					// A ticket is consumed and the game saved only when a locked character was
					// actually unlocked.
					Gacha.AddTicketCount(-1);
					GameData.Save();
				}
			} else {
				// 購入品情報を取得
				PurchaseManager.Product product = PurchaseManager.GetProduct(TicketProductID);
				if (product == null) {
					return;
				}
				// 問い合わせ中は操作禁止
				if (PurchaseManager.IsPurchaseRequest(true)) {
					// Purchase checks stop silently on a missing product, a pending request, or a
					// product that cannot be bought. No dialog opens in those cases.
					return;
				}
				// 購入できない状態なら中断
				if (!PurchaseManager.IsPossessable(TicketProductID)) {
					return;
				}
				// 購入の確認
				GUIManager.OpenDialogYesNo(gameObject, string.Format(GameStrings.GetString("Gacha_PurchaseMessageFormat"), product.Name));
				// This flag makes OnFinishDialog treat the next dialog close as the purchase
				// answer.
				mIsBuyQuestion = true;
			}
		} else {
			base.OnButtonPressed(iButton);
		}
		
	}

	protected override void Awake() {
		// スクラッチ用ロケーター
		mSlotCount = Scratch.childCount;
		mSlotLocators = new Transform[mSlotCount];
		foreach (Transform slot in Scratch) {
			// Each child of Scratch must be named with its integer index ("0", "1", and so on).
			// int.Parse throws otherwise, and duplicate names leave some entries null.
			mSlotLocators[int.Parse(slot.name)] = slot;
		}

		base.Awake();
	}
	
	/// <summary>
	/// ダイアログが閉じられた時のイベント。
	/// EZGUI_Dialogから送られてくる
	/// </summary>
	/// <param name="iDialog">閉じられたダイアログ</param>
	private void OnFinishDialog(EZGUI_Dialog iDialog) {
		// 課金確認
		if (mIsBuyQuestion) {
			mIsBuyQuestion = false;
			// The same purchase checks run again after the user answers, since the state may have
			// changed while the dialog was open. Only then is the purchase requested.
			if (iDialog.GetResult() == EZGUI_Dialog.Result.YES) {
				// システムが許可していない
				if (!PurchaseManager.IsPayment()) {
					return;
				}
				// 問い合わせ中は操作禁止
				if (PurchaseManager.IsPurchaseRequest(true)) {
					return;
				}
				// 購入できない状態なら中断
				if (!PurchaseManager.IsPossessable(TicketProductID)) {
					return;
				}
				
				// チェック通過！購入
				EL_Purchase.PurchaseProduct(TicketProductID);
			}
			return;
		}
		
		// スクラッチ終了
		if (mIsScratching) {
			// This dialog is the unlock message opened by OnScratchFinish. Closing it ends the
			// scratch and redraws the slots, so the new character's sheet is removed.
			mIsScratching = false;
			UpdateStatus();
			return;
		}
	}
	
	/// <summary>
	/// スクラッチ終了!
	/// </summary>
	private void OnScratchFinish() {
		if (mIsScratching) {
			Player[] players = Players.GetPlayers();
			for (int i=0; i<players.Length; ++i) {
				if (players[i].ID == mScratchCharacterID) {
					// The first format argument is the character's 1-based position in
					// Players.GetPlayers, not its ID.
					GUIManager.OpenDialogOK(gameObject, string.Format(GameStrings.GetString("Gacha_UnlockMessageFormat"),
						i+1,			// G01形式の数値変換
						players[i].Name)
					);
					break;
				}
			}
		}
	}

	/// <summary>
	/// キャラ1体解放!
	/// </summary>
	private bool UnlockCharacter() {
		// 解放されるキャラを格納
		int[] characterIDs = Gacha.GetCharacterIDs();
		// Only the first lockedCount entries of players and rates are filled. The rest stay empty.
		Player[] players = new Player[characterIDs.Length];
		int[] rates = new int[characterIDs.Length];
		int ratesTotal = 0;
		int lockedCount = 0;
		foreach (int id in characterIDs) {
			// 未開放のＩＤは確率管理リストに追加
			Player player = Players.GetPlayer(id);
			if (player.IsUnLocked) {
				continue;
			}
			players[lockedCount] = player;
			rates[lockedCount] = player.GachaRate;
			ratesTotal += player.GachaRate;
			++lockedCount;
		}
		// Weighted pick: subtract each locked character's rate until the roll falls inside one.
		// With rates 10, 30, 60 and a roll of 45: 45 ≥ 10 leaves 35, 35 ≥ 30 leaves 5, and 5 < 60
		// picks the third character. With no locked characters ratesTotal is 0, the loop never
		// runs, and the method returns false.
		int scratch = UnityEngine.Random.Range(0, ratesTotal);
		for (int i=0; i<lockedCount; ++i) {
			if (scratch < players[i].GachaRate) {
				mScratchCharacterID = players[i].ID;
				mIsScratching = true;
				for (int j=0; j<characterIDs.Length; ++j) {
					// 対象のスロットをスクラッチ
					if (characterIDs[j] == mScratchCharacterID) {
						// The slot index is the character's position in characterIDs, matching how
						// UpdateStatus fills the slots.
						mSlotLocators[j].GetComponentInChildren<ScratchUI>().Scratch(this.gameObject);
						break;
					}
				}
				// 開放
				players[i].IsUnLocked = true;
				return true;
			}
			scratch -= players[i].GachaRate;
		}
		return false;
	}
	
	/// <summary>
	/// 購入確認結果が送信された時のイベント。
	/// EL_Purchaseから送られてくる
	/// </summary>
	private void OnPurchaseInformation() {
		UpdateStatus();
	}
	
	/// <summary>
	/// 画面の状態を更新!
	/// </summary>
	private void UpdateStatus() {
		// キャラクター有効化
		int[] characterIDs = Gacha.GetCharacterIDs();
		for (int i=0; i<mSlotLocators.Length; ++i) {
			Transform slot = mSlotLocators[i];
			foreach (Transform child in slot) {
				// Old card and sheet instances are destroyed before new ones are added. Slots
				// beyond the character list are left empty.
				Destroy(child.gameObject);
			}
			if (i >= characterIDs.Length) {
				continue;
			}
			Player player = Players.GetPlayer(characterIDs[i]);
			
			// キャラクターカード格納
			String resPath = string.Format("Objects/PlayerUIs/PlayerUI_{0:000}_A", player.ID);
			Transform card;
			card = (Transform)Resources.Load(resPath, typeof(Transform));
			Transform icon = (Transform)Instantiate(card);
			icon.parent = slot;
			icon.localPosition = Vector3.zero;
			icon.localRotation = Quaternion.identity;
			icon.localScale = card.localScale;
			card = null;
			
			if (!player.IsUnLocked) {
				// スクラッチ用UI紙を格納
				Transform scratch = (Transform)Instantiate(ScratchUI);
				scratch.parent = slot;
				// The z offset of -1 places the scratch sheet in front of the card it covers.
				scratch.localPosition = new Vector3(0, 0, -1.0f);
				scratch.localRotation = Quaternion.identity;
				scratch.localScale = ScratchUI.localScale;
			}
		}
		
		// 遊ぶボタンアクティブの制御
		PlayButton.SetActiveRecursively(Gacha.GetRestCharacterCount() > 0);
		
		// チケット数を表示
		TicketCountLabel.Text = GameStrings.GetString("Gacha_RestCountLabel");
		TicketCountValue.Text = string.Format(GameStrings.GetString("Gacha_RestCountValueFormat"), Gacha.GetTicketCount());
	}
}
