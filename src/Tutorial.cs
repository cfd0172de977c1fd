/*
 * Runs a step-by-step battle tutorial as a singleton. Start boots it only when saved game data
 * says the tutorial is unfinished. Each frame, Update counts down a delay, turns a touch Began
 * followed by Ended into a one-frame tap flag, shows any queued message, and then sends a message
 * named after the current step index so the matching Tutorial_NNN method on this object runs. Each
 * step method waits for its condition (a tap, an enemy count, a menu or player state), queues text
 * and a delay, and advances the index. The Is… queries gate other code only while the tutorial is
 * booted, and the last step clears the boot flag and records completion.
 */
using UnityEngine;
using System;

/*
	バトル　チュートリアルクラス
*/

public class Tutorial : EL_Singleton<Tutorial> {

	public UIButton WindowMessage;
	public SpriteText TextMessage;

	public UIButton ArrowCrystal;
	public Animation TutorialCrystalAnimation;
	public UIButton ArrowTransform;
	public Animation TutorialTransformAnimation;
	public Animation TutorialPartyAnimation;
	public UIButton ArrowPartyPlayer;
	public Animation SelectPartyPlayerAnimation;
	public UIButton ArrowStandbyPlayer;
	public Animation SelectStandbyPlayerAnimation;

	public Menu_Party MenuParty;

	/**
		タップが開始されたか
	*/
	private bool mIsTouchBegan = false;
	/**
		チュートリアルID
	*/
	private string mTutorialID;
	/**
		チュートリアルインデックス
	*/
	private int mTutorialIndex = 0;
	/**
		メッセージID
	*/
	private string mMessageID;
	/**
		インターバル
	*/
	private float mInterval = 0.0f;
	/**
		攻撃可能か
	*/
	private bool mIsAttackable = false;
	/**
		変身可能か
	*/
	private bool mIsTransformable = false;
	/**
		クリスタル装備可能か
	*/
	private bool mIsCrystalInstallable = false;
	/**
		メッセージ表示
	*/
	private bool mIsShowMessage = false;
	/**
		パーティメニューを起動できるか
	*/
	private bool mIsPartyBootable = false;
	/**
		タップしたか
	*/
	private bool mIsTouch = false;
	/**
		パーティプレイヤーは選択できるか
	*/
	private bool mIsPartyPlayerSelectable = false;
	/**
		スタンバイプレイヤーは選択できるか
	*/
	private bool mIsStandbyPlayerSelectable = false;
	/**
		パーティメニューを自由に操作できるか
	*/
	private bool mIsPartyMenuFree = false;
	/**
		デフォルトプレイヤーのID
	*/
	public int[] mDefaultPlayerIDs;

	/**
		稼動しているか
	*/
	public bool IsBoot {
		get;
		private set;
	}

	/**
		攻撃可能か?
	*/
	public bool IsAttackable() {
		// Every gate below returns true while the tutorial is not running, so outside the tutorial
		// nothing is restricted; while it runs, the flag last set by a step decides.
		if (!IsBoot) {
			return true;
		}
		return mIsAttackable;
	}

	/**
		変身可能か?
	*/
	public bool IsTransformable() {
		if (!IsBoot) {
			return true;
		}
		return mIsTransformable;
	}

	/**
		クリスタル装備可能か?
	*/
	public bool IsCrystalInstallable() {
		if (!IsBoot) {
			return true;
		}
		return mIsCrystalInstallable;
	}

	/**
		パーティメニューを起動できるか?
	*/
	public bool IsPartyBootable() {
		if (!IsBoot) {
			return true;
		}
		return mIsPartyBootable;
	}

	/**
		パーティプレイヤーは選択できるか?
	*/
	public bool IsPartyPlayerSelectable() {
		if (!IsBoot) {
			return true;
		}
		return mIsPartyPlayerSelectable;
	}
	
	/**
		スタンバイプレイヤーは選択できるか?
	*/
	public bool IsStandbyPlayerSelectable() {
		if (!IsBoot) {
			return true;
		}
		return mIsStandbyPlayerSelectable;
	}

	/**
		パーティメニューを自由に操作できるか?
	*/
	public bool IsPartyMenuFree() {
		if (!IsBoot) {
			return true;
		}
		return mIsPartyMenuFree;
	}

	/**
		チュートリアル開始
	*/
	public void Tutorial_Start() {
		// All three party slots are emptied so that step 000 can place the first default player
		// alone in the left slot.
		PlayerParty.ResetCHR(PlayerParty.PositionID.LEFT);
		PlayerParty.ResetCHR(PlayerParty.PositionID.CENTER);
		PlayerParty.ResetCHR(PlayerParty.PositionID.RIGHT);
		WindowMessage.Hide(false);
		TextMessage.Hide(false);
		TextMessage.Text = GameStrings.GetString("Tutorial_Start_000");
		// Until this delay runs out, Update neither reads touches nor runs a step, so the opening
		// text stays up for at least half a second.
		mInterval = 0.5f;
	}

	/**
		初期化
	*/
	protected override void Initialize() {
		IsBoot = false;
		mTutorialID = string.Empty;
		mTutorialIndex = 0;
		mMessageID = string.Empty;
		mInterval = 0.0f;
		mIsAttackable = false;
		mIsTransformable = false;
		mIsCrystalInstallable = false;
		mIsShowMessage = false;
		mIsTouch = false;
		mIsPartyBootable = false;
		mIsTouchBegan = false;
		mIsPartyMenuFree = false;
		WindowMessage.Hide(true);
		TextMessage.Hide(true);
		ArrowCrystal.Hide(true);
		ArrowTransform.Hide(true);
		ArrowPartyPlayer.Hide(true);
		ArrowStandbyPlayer.Hide(true);
		
		// This stores the IDs of the first three players from Players.GetPlayers. The array must
		// hold at least three entries or indexing throws. Steps 000, 014 and 016 look players up
		// by these IDs.
		Player[] tPlayers = Players.GetPlayers();
		mDefaultPlayerIDs = new int[3];
		for(int i = 0; i < mDefaultPlayerIDs.Length; i++) {
			mDefaultPlayerIDs[i] = tPlayers[i].ID;
		}
	}
	
	/**
		開始　ゲーム開始時に一回だけ呼び出される
	*/
	void Start() {
		IsBoot = !GameData.IsTutorialFinish;
		if (IsBoot) {
			Tutorial_Start();
		}
	}

	/**
		メッセージ表示
	*/
	private void ShowMessage() {
		// The text comes from mMessageID, so a step must set the ID before it raises
		// mIsShowMessage.
		WindowMessage.Hide(false);
		TextMessage.Hide(false);
		TextMessage.Text = GameStrings.GetString(mMessageID);
	}

	/**
		モンスター生成
		@param	iID			モンスターID
		@param	iCount		生成数
	*/
	private void GenerateEnemy(int iID, int iCount) {
		// If Enemies.Generate returns null, that spawn is skipped, so fewer than iCount enemies
		// may appear. Each spawned enemy is placed 1 to 5 units out along forward and then turned
		// by a random yaw, which puts it on a ring around its parent's origin. Its AvailableTime
		// is set 180 seconds ahead.
		for(int i = 0; i < iCount; i++) {
			Transporter tTransporter = Enemies.Generate(iID);
			if (tTransporter != null) {
				tTransporter.GetTarget().GetComponent<EnemyController>().AvailableTime = System.DateTime.Now.AddSeconds(180.0);
				Vector3 pos = Vector3.forward * UnityEngine.Random.Range(1.0f, 5.0f);
				pos = Quaternion.Euler(0.0f, UnityEngine.Random.Range(0.0f, 360.0f), 0.0f) * pos;
				tTransporter.transform.localPosition = pos;
				tTransporter.Transport();
				WormHoles.CreateWormHoleEffect(tTransporter.transform.position);
			}
		}
	}

	/**
		更新
	*/
	void Update() {
		if (!IsBoot) {
			return;
		}
		
		// The delay is clamped at zero, and any positive remainder ends the frame. For example,
		// 0.5 s at 60 fps skips about 30 frames, and input is not read during them.
		mInterval -= Time.deltaTime;
		if (mInterval <= 0.0f) {
			mInterval = 0.0f;
		}
		if (mInterval > 0.0f) {
			return;
		}

		// タップ
		mIsTouch = false;
		EL_InputManager.Touch tTouch = new EL_InputManager.Touch();
		if (EL_InputManager.GetTouch(out tTouch)) {
			if (mIsTouchBegan && tTouch.phase == TouchPhase.Ended) {
				mIsTouch = true;
				mIsTouchBegan = false;
			}
			if (tTouch.phase == TouchPhase.Began) {
				mIsTouchBegan = true;
			}
		}
		
		// A step that queues a message together with a 0.5 s delay has its text shown 0.5 s later,
		// in the same frame before the next step is dispatched.
		if (mIsShowMessage) {
			ShowMessage();
			mIsShowMessage = false;
		}
		
		// For example, index 7 becomes "Tutorial_007". DontRequireReceiver means an index with no
		// matching method just does nothing. The run ends in Tutorial_034 through IsBoot rather
		// than through a further index.
		mTutorialID = string.Format("Tutorial_{0:000}", mTutorialIndex);
		SendMessage(
			mTutorialID,	// メッセージ名
			SendMessageOptions.DontRequireReceiver);	// エラーを出さない
	}
	
	/// <summary>
	/// The first tap dismisses the opening text and spawns the first default player in the left
	/// slot. The next message then waits 2 s.
	/// </summary>
	private void Tutorial_000() {
		if (!mIsTouch) {
			return;
		}
		// メッセージを消去
		WindowMessage.Hide(true);
		TextMessage.Hide(true);
		// プレイヤー生成
		Players.Generate(PlayerParty.PositionID.LEFT, mDefaultPlayerIDs[0], false);
		PlayerParty.Activate(PlayerParty.PositionID.LEFT);
		mInterval = 2.0f;
		mMessageID = "Tutorial_Start_001";
		mIsShowMessage = true;
		mTutorialIndex++;
	}
	
	private void Tutorial_001() {
		if (!mIsTouch) {
			return;
		}
		// メッセージを消去
		WindowMessage.Hide(true);
		TextMessage.Hide(true);
		mMessageID = "Tutorial_Start_002";
		mIsShowMessage = true;
		mInterval = 0.5f;
		mTutorialIndex++;
	}
	
	private void Tutorial_002() {
		if (!mIsTouch) {
			return;
		}
		// メッセージを消去
		WindowMessage.Hide(true);
		TextMessage.Hide(true);
		mMessageID = "Tutorial_Start_003";
		mIsShowMessage = true;
		mInterval = 0.5f;
		mTutorialIndex++;
	}
	
	private void Tutorial_003() {
		if (!mIsTouch) {
			return;
		}
		// メッセージを消去
		WindowMessage.Hide(true);
		TextMessage.Hide(true);
		// Three enemies of ID 1 are spawned. The next step shows its message after the 3 s delay,
		// without waiting for a tap.
		GenerateEnemy(1, 3);
		mInterval = 3.0f;
		mTutorialIndex++;
	}
	
	private void Tutorial_004() {
		mMessageID = "Tutorial_Monster_000";
		mIsShowMessage = true;
		mInterval = 0.5f;
		mTutorialIndex++;
	}
	
	private void Tutorial_005() {
		if (!mIsTouch) {
			return;
		}
		// メッセージを消去
		WindowMessage.Hide(true);
		TextMessage.Hide(true);
		mIsAttackable = true;
		mTutorialIndex++;
	}
	
	private void Tutorial_006() {
		// This waits until Enemies.AppearCount is two or fewer, that is, one fewer than the three
		// spawned. Attacking is then locked again while the message is shown.
		if (Enemies.AppearCount > 2) {
			return;
		}
		mIsAttackable = false;
		mMessageID = "Tutorial_Monster_001";
		mIsShowMessage = true;
		mInterval = 0.5f;
		mTutorialIndex++;
	}

	private void Tutorial_007() {
		if (!mIsTouch) {
			return;
		}
		mIsAttackable = true;
		// メッセージを消去
		WindowMessage.Hide(true);
		TextMessage.Hide(true);
		mTutorialIndex++;
	}
	
	private void Tutorial_008() {
		// This waits until AppearCount reaches zero, then spawns five enemies. Step 011 repeats
		// the pattern with twenty.
		if (Enemies.AppearCount > 0) {
			return;
		}
		mIsAttackable = false;
		GenerateEnemy(1, 5);
		mInterval = 3.0f;
		mTutorialIndex++;
	}

	private void Tutorial_009() {
		mMessageID = "Tutorial_Monster_002";
		mIsShowMessage = true;
		mInterval = 0.5f;
		mTutorialIndex++;
	}

	private void Tutorial_010() {
		if (!mIsTouch) {
			return;
		}
		mIsAttackable = true;
		// メッセージを消去
		WindowMessage.Hide(true);
		TextMessage.Hide(true);
		mTutorialIndex++;
	}
	
	private void Tutorial_011() {
		if (Enemies.AppearCount > 0) {
			return;
		}
		mIsAttackable = false;
		GenerateEnemy(1, 20);
		mInterval = 3.0f;
		mTutorialIndex++;
	}

	private void Tutorial_012() {
		mMessageID = "Tutorial_Monster_003";
		mIsShowMessage = true;
		mInterval = 0.5f;
		mTutorialIndex++;
	}

	private void Tutorial_013() {
		if (!mIsTouch) {
			return;
		}
		mIsAttackable = true;
		// メッセージを消去
		WindowMessage.Hide(true);
		TextMessage.Hide(true);
		mTutorialIndex++;
	}

	private void Tutorial_014() {
		if (Enemies.AppearCount > 0) {
			return;
		}
		mIsAttackable = false;
		mMessageID = "Tutorial_Transform_000";
		mIsShowMessage = true;
		mInterval = 0.5f;
		// The player is fetched by the first default ID, the same one spawned in step 000.
		Player player = Players.GetPlayer(mDefaultPlayerIDs[0]);
		ArrowTransform.Hide(false);
		// 変身コマンドを直接アタッチする
		player.AddTransformPoint(player.TransformPoint);
		mIsTransformable = true;
		TutorialTransformAnimation.Play();
		mTutorialIndex++;
	}
	
	/// <summary>
	/// This only advances the index, so step 016 starts polling one frame later.
	/// </summary>
	private void Tutorial_015() {
		mTutorialIndex++;
	}
	
	private void Tutorial_016() {
		Player player = Players.GetPlayer(mDefaultPlayerIDs[0]);
		// This waits until the transformation time rate rises above zero, that is, until a
		// transformation has started.
		if (player.GetTransformationTimeRate() <= 0.0f) {
			return;
		}
		TutorialTransformAnimation.Stop();
		ArrowTransform.Hide(true);
		// メッセージを消去
		WindowMessage.Hide(true);
		TextMessage.Hide(true);
		mMessageID = "Tutorial_Transform_001";
		mIsShowMessage = true;
		mInterval = 0.5f;
		mTutorialIndex++;
	}
	
	private void Tutorial_017() {
		if (!mIsTouch) {
			return;
		}
		mIsAttackable = true;
		// メッセージを消去
		WindowMessage.Hide(true);
		TextMessage.Hide(true);
		mTutorialIndex++;
	}
	
	private void Tutorial_018() {
		if (Enemies.AppearCount > 0) {
			return;
		}
		mIsAttackable = false;
		mMessageID = "Tutorial_Transform_002";
		mIsShowMessage = true;
		mInterval = 0.5f;
		mTutorialIndex++;
	}
	
	private void Tutorial_019() {
		if (!mIsTouch) {
			return;
		}
		mMessageID = "Tutorial_Transform_003";
		mIsShowMessage = true;
		mInterval = 0.5f;
		mTutorialIndex++;
	}
	
	private void Tutorial_020() {
		if (!mIsTouch) {
			return;
		}
		mMessageID = "Tutorial_Party_000";
		mIsShowMessage = true;
		mInterval = 0.5f;
		// パーティメニューを起動できるようにする
		TutorialPartyAnimation.Play();
		mIsPartyBootable = true;
		mTutorialIndex++;
	}
	
	private void Tutorial_021() {
		// Once the party menu is open, the message window moves to the screen centre. Steps 022
		// and 023 move it to y 185 and then to y -80.
		if (!MenuParty.IsBoot()) {
			return;
		}
		
		TutorialPartyAnimation.Stop();
		mIsPartyPlayerSelectable = true;
		WindowMessage.transform.localPosition = new Vector3(0.0f, 0.0f, -60.0f);
		// メッセージを消去
		WindowMessage.Hide(true);
		TextMessage.Hide(true);
		mMessageID = "Tutorial_Party_001";
		mIsShowMessage = true;
		mInterval = 0.5f;
		SelectPartyPlayerAnimation.Play();
		ArrowPartyPlayer.Hide(false);
		mTutorialIndex++;
	}
	
	private void Tutorial_022() {
		// This waits until the active party icon is the centre slot. Taps are not used here.
		if (MenuParty.GetActivePartyIcon() == null) {
			return;
		}
		if (MenuParty.GetActivePartyIcon().PositionID != PlayerParty.PositionID.CENTER) {
			return;
		}
		ArrowPartyPlayer.Hide(true);
		SelectPartyPlayerAnimation.Stop();
		mIsPartyPlayerSelectable = false;
		mIsStandbyPlayerSelectable = true;
		// メッセージを消去
		WindowMessage.Hide(true);
		TextMessage.Hide(true);
		WindowMessage.transform.localPosition = new Vector3(0.0f, 185.0f, -60.0f);
		mMessageID = "Tutorial_Party_002";
		mIsShowMessage = true;
		mInterval = 0.5f;
		SelectStandbyPlayerAnimation.Play();
		ArrowStandbyPlayer.Hide(false);
		mTutorialIndex++;
	}
	
	private void Tutorial_023() {
		if (MenuParty.GetActivePartyIcon() == null) {
			return;
		}
		if (MenuParty.GetActivePartyIcon().PositionID != PlayerParty.PositionID.CENTER) {
			return;
		}
		// A PlayerID above zero on the centre icon is required, so this waits for a player to be
		// assigned to that slot.
		if (MenuParty.GetActivePartyIcon().PlayerID <= 0) {
			return;
		}
		ArrowStandbyPlayer.Hide(true);
		SelectStandbyPlayerAnimation.Stop();
		// メッセージを消去
		WindowMessage.Hide(true);
		TextMessage.Hide(true);
		WindowMessage.transform.localPosition = new Vector3(0.0f, -80.0f, -60.0f);
		mMessageID = "Tutorial_Party_003";
		mIsShowMessage = true;
		mInterval = 0.5f;
		mIsPartyMenuFree = true;
		mTutorialIndex++;
	}
	
	private void Tutorial_024() {
		if (!mIsTouch) {
			return;
		}
		// メッセージを消去
		WindowMessage.Hide(true);
		TextMessage.Hide(true);
		mTutorialIndex++;
	}
	
	private void Tutorial_025() {
		// This waits until the menu is closed and no party slot is null. Any empty slot keeps this
		// step polling.
		if (MenuParty.IsBoot()) {
			return;
		}
		
		foreach (Player player in PlayerParty.PartyPlayers.Values) {
			if (player == null) {
				// いずれかのスロットに空きがある
				return;
			}
		}
		
		mMessageID = "Tutorial_Party_004";
		mIsShowMessage = true;
		mInterval = 0.5f;
		mTutorialIndex++;
	}
	
	private void Tutorial_026() {
		if (!mIsTouch) {
			return;
		}
		mMessageID = "Tutorial_Party_005";
		mIsShowMessage = true;
		mInterval = 0.5f;
		mTutorialIndex++;
	}
	
	private void Tutorial_027() {
		if (!mIsTouch) {
			return;
		}
		mMessageID = "Tutorial_Crystal_000";
		mIsShowMessage = true;
		mInterval = 0.5f;
		mTutorialIndex++;
	}

	private void Tutorial_028() {
		if (!mIsTouch) {
			return;
		}
		mMessageID = "Tutorial_Crystal_001";
		mIsShowMessage = true;
		mInterval = 0.5f;
		mIsCrystalInstallable = true;
		ArrowCrystal.Hide(false);
		TutorialCrystalAnimation.Play();
		mTutorialIndex++;
	}

	private void Tutorial_029() {
		// This waits until the main GUI reports its crystal panel as expanded.
		if (!EL_Singleton<GUIManager>.GetInstance().Main.IsExpandedCrystal()) {
			return;
		}
		TutorialCrystalAnimation.Stop();
		ArrowCrystal.Hide(true);
		mTutorialIndex++;
	}

	private void Tutorial_030() {
		// This waits for WormHoles.IsAvailableCurrent, then allows 2 s before the closing
		// messages.
		if (!WormHoles.IsAvailableCurrent) {
			return;
		}
		mTutorialIndex++;
		mInterval = 2.0f;
	}

	private void Tutorial_031() {
		mMessageID = "Tutorial_End_000";
		mIsShowMessage = true;
		mInterval = 0.5f;
		mTutorialIndex++;
	}

	private void Tutorial_032() {
		if (!mIsTouch) {
			return;
		}
		mMessageID = "Tutorial_End_001";
		mIsShowMessage = true;
		mInterval = 0.5f;
		mTutorialIndex++;
	}

	private void Tutorial_033() {
		if (!mIsTouch) {
			return;
		}
		mMessageID = "Tutorial_End_002";
		mIsShowMessage = true;
		mInterval = 0.5f;
		mTutorialIndex++;
	}

	/// <summary>
	/// There is no index increment here. Setting IsBoot to false in Tutorial_Finish stops Update
	/// from dispatching any further step.
	/// </summary>
	private void Tutorial_034() {
		if (!mIsTouch) {
			return;
		}
		WindowMessage.Hide(true);
		TextMessage.Hide(true);
		// チュートリアル終了
		Tutorial_Finish();
	}

	private void Tutorial_Finish() {
		// チュートリアル終了
		IsBoot = false;
		GameData.TutorialFinish();
	}
}
