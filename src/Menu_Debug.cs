/*
 * Runs a debug menu. Its buttons change private selection fields: player, enemy, scenario index,
 * penalty points, special item and item count. Update redraws those selections each frame while
 * the menu is booted and colours an ID red when nothing exists for it. The create, play and set
 * buttons pass the current selection to the game's manager classes. Update also keeps a frame-rate
 * sample buffer, and when debug rendering is on it shows the current FPS, the averaged FPS and the
 * enemy count. OnTerminateFinish reactivates the object after closing so that overlay keeps
 * running.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// メニュー［デバッグ］
/// </summary>
public class Menu_Debug : EZGUI_Menu {
	/// <summary>
	/// ダイアログの種類
	/// </summary>
	private enum DialogType {
		NONE,			// なし
		INITIALIZE_GAME,	// 状態のリセット
	};
	
	/// <summary>
	/// Tracks which confirmation dialog is open so OnFinishDialog can branch on it. It is reset to
	/// NONE after every dialog closes.
	/// </summary>
	private DialogType
	mDialogType = DialogType.NONE;

	/// <summary>
	/// FPSのサンプリング数
	/// </summary>
	private const int FPS_SAMPLING_COUNT = 60;
	
	/// <summary>
	/// 情報
	/// </summary>
	public GameObject Informations;
	/// <summary>
	/// FPS
	/// </summary>
	public SpriteText FPS;
	/// <summary>
	/// プレイヤーID
	/// </summary>
	public SpriteText PlayerID;
	/// <summary>
	/// エネミーID
	/// </summary>
	public SpriteText EnemyID;
	/// <summary>
	/// シナリオID
	/// </summary>
	public SpriteText ScenarioID;
	/// <summary>
	/// エネミー数
	/// </summary>
	public SpriteText EnemyCount;
	/// <summary>
	/// デバッグ情報表示
	/// </summary>
	public SpriteText DebugRender;
	/// <summary>
	/// アンロック
	/// </summary>
	public SpriteText AllUnlock;
	/// <summary>
	/// 変身プレイヤー生成
	/// </summary>
	public SpriteText Transformation;
	/// <summary>
	/// 罰ポイント
	/// </summary>
	public SpriteText PunitivePoints;
	/// <summary>
	/// スペシャルアイテム
	/// </summary>
	public SpriteText SpecialItem;
	/// <summary>
	/// スペシャルアイテム数
	/// </summary>
	public SpriteText SpecialItemCount;
	/// <summary>
	/// Index order matters: AddSpecialItem picks a setter by the position of mSpecialItems, so
	/// reordering this array changes which count gets set.
	/// </summary>
	private string[] mSpecialItems = new string[] {"RareUpCrystal", "RestoreOnMonster", "Mirror", "SpecialCrystal"};

	private int mPlayerID;
	private int mEnemyID;
	private int mScenarioIndex;
	
	/// <summary>
	/// Ring buffer of per-frame FPS values. mFPSIndex is the next write slot, mCurrentFPS and mFPS
	/// hold the last values written to the FPS label.
	/// </summary>
	private int[] mFPSSamples;
	private int mFPSIndex;
	private int mCurrentFPS;
	private int mFPS;
	
	private int mCurrentCount;
	
	/// <summary>
	/// デバッグ情報の表示
	/// </summary>
	private bool mIsDebugRender;
	
	private int mAvailableSeconds;
	
	private bool mIsTransformation;
	
	private int mPunitivePoints;
	
	private int mSpecialItemCount;
	private int mSpecialItemIndex;

	private Scenario mScenario;

	/// <summary>
	/// Filled with -1 for each party position in Awake.
	/// </summary>
	private Dictionary<PlayerParty.PositionID, int> mTransformPoints;
	
	public override void Boot(GameObject iResumeObject) {
		if (IsBoot()) {
			return;
		}
		
		// Unloads unused assets and hides the whole hierarchy before the base Boot runs. The early
		// return above skips all of this when the menu is already booted.
		Resources.UnloadUnusedAssets();
		base.gameObject.SetActiveRecursively(false);
		base.Boot(iResumeObject);
	}

	/// <summary>
	/// ボタンが押された
	/// </summary>
	/// <param name="iButton">押されたボタン</param>
	public override void OnButtonPressed(EZGUI_Button iButton) {
		// System buttons are handled by the base menu. Every other button is dispatched by its
		// GameObject name below.
		if (iButton.SystemButtonID != EZGUI_Button.SystemID.NONE) {
			base.OnButtonPressed(iButton);
			return;
		}

		switch(iButton.name) {
		case "Quit":			// ゲーム終了

			Application.Quit();
			break;
		case "AllUnlock":		// 全てアンロック
			
			GameManager.SetAllUnlock(!GameManager.IsAllUnlock());
			break;
		case "DebugRender":		// デバッグ情報の表示
			
			mIsDebugRender = !mIsDebugRender;
			break;
		case "Transformation":	// 変身キャラクター
			
			mIsTransformation = !mIsTransformation;
			break;
		case "PlayerLeft":		// プレイヤーの切り替え（左）
			
			mPlayerID = Mathf.Max(mPlayerID - 1, 0);
			break;
		case "PlayerRight":		// プレイヤーの切り替え（右）
			
			mPlayerID = Mathf.Min(mPlayerID + 1, 999);
			break;
		case "PlayerCreate":	// プレイヤーの生成
			
			// ID 0 is reachable only through PlayerLeft. It clears the active party slot instead
			// of generating a character, and the slot is activated in both branches.
			if (mPlayerID == 0) {
				PlayerParty.Set(PlayerParty.ActivePosition, null, null);
				PlayerParty.Activate(PlayerParty.ActivePosition);
			} else {
				Players.Generate(PlayerParty.ActivePosition, mPlayerID, mIsTransformation);
				PlayerParty.Activate(PlayerParty.ActivePosition);
			}
			break;
		case "EnemyLeft":		// エネミーの切り替え（左）
			
			// The enemy selection ranges from 1 to the number of entries in Enemies.EnemyParams.
			mEnemyID = Mathf.Max(mEnemyID - 1, 1);
			break;
		case "EnemyRight":		// エネミーの切り替え（右）
			
			mEnemyID = Mathf.Min(mEnemyID + 1, Enemies.EnemyParams.Length);
			break;
		case "EnemyCreate":		// エネミーの生成

			if (mEnemyID > 0) {
				int appearID = mEnemyID;
				// Selections above 47 are mapped downward from 1000. For example, mEnemyID 50
				// gives 1000 - (50 - 47) = 997. Update applies the same mapping for display, so
				// both places must change together.
				if (mEnemyID - 47 > 0) {
					appearID = 1000 - (mEnemyID - 47);
				}
				
				Transporter transporter = Enemies.Generate(appearID);
				if (transporter != null) {
					// 生存時間を設定
					transporter.GetTarget().GetComponent<EnemyController>().AvailableTime = DateTime.Now.AddSeconds(180);
							
					// ランダム位置に配置
					Vector3 offset = Vector3.forward * UnityEngine.Random.Range(1.0f, 5.0f);
					// The random position lies 1 to 5 units from the parent origin, along a random
					// horizontal direction turned about the Y axis. The enemy is given a lifetime
					// of 180 seconds from now.
					offset = Quaternion.Euler(0, UnityEngine.Random.Range(0.0f, 360.0f), 0) * offset;
					transporter.transform.localPosition = offset;
					transporter.Transport();
				}
			}
			break;
		case "ScenarioLeft":	// シナリオセットの切り替え（左）
			
			mScenarioIndex = Mathf.Max(mScenarioIndex - 1, 0);
			break;
		case "ScenarioRight":	// シナリオセットの切り替え（右）
			
			mScenarioIndex = Mathf.Min(mScenarioIndex + 1, 999);
			break;
		case "Scenario":		// シナリオの再生
			
			if (mScenario != null) {
				// The menu closes only when Scenarios.Play reports success. mScenario is resolved
				// each frame in Update from mScenarioIndex.
				if (Scenarios.Play(mScenario, true)) {
					Terminate();
				}
			}
			break;
		case "PunitivePointLeft":	// 罰ポイント（左）
			
			// Penalty points move in steps of 10000 and are clamped to 0..9999999. They are
			// applied only when the PunitivePoint button is pressed.
			mPunitivePoints = Mathf.Max(mPunitivePoints - 10000, 0);
			break;
		case "PunitivePointRight":	// 罰ポイント（右）
			
			mPunitivePoints = Mathf.Min(mPunitivePoints + 10000, 9999999);
			break;
		case "PunitivePoint":		// 罰ポイントの設定
			
			PunitivePoint.Set(mPunitivePoints);
			break;
		case "SpecialItemLeft":		// スペシャルアイテム（左）
			
			mSpecialItemIndex = Mathf.Max(mSpecialItemIndex - 1, 0);
			break;
		case "SpecialItemRight":		// スペシャルアイテム（右）
			
			mSpecialItemIndex = Mathf.Min(mSpecialItemIndex + 1, mSpecialItems.Length - 1);
			break;
		case "SpecialItemCountLeft":		// スペシャルアイテム数（左）
			
			mSpecialItemCount = Mathf.Max(mSpecialItemCount - 1, 0);
			break;
		case "SpecialItemCountRight":		// スペシャルアイテム数（右）
			
			mSpecialItemCount = Mathf.Min(mSpecialItemCount + 1, 999);
			break;
		case "AddSpecialItem":		// スペシャルアイテム取得

			// Indexes 0 to 3 follow the order of mSpecialItems. Each passes the chosen count to a
			// different manager.
			if (mSpecialItemIndex == 0) {
				Enemies.SetRareUpItemCount(mSpecialItemCount);
			}
			if (mSpecialItemIndex == 1) {
				Enemies.SetRestorItemCount(mSpecialItemCount);
			}
			if (mSpecialItemIndex == 2) {
				Players.SetTransformationItemCount(mSpecialItemCount);
			}
			if (mSpecialItemIndex == 3) {
				WormHoles.SetSpecialCrystalCount(mSpecialItemCount);
			}
			break;
		case "InitializeGame":		// 状態のリセット
			
			GameData.DataReset();
			break;
		}
    }

	/// <summary>
	/// ダイアログが閉じられた時のイベント。
	/// EZGUI_Dialogから送られてくる
	/// </summary>
	/// <param name="iDialog">閉じられたダイアログ</param>
	private void OnFinishDialog(EZGUI_Dialog iDialog) {
		// INITIALIZE_GAME needs no follow-up here, because the InitializeGame button resets the
		// data directly.
		switch(this.mDialogType) {
		case DialogType.INITIALIZE_GAME:			// 状態のリセット
			break;
		}
		mDialogType = DialogType.NONE;
	}

	protected override void OnTerminateFinish() {
		base.OnTerminateFinish();
		// When debug rendering is on, the object and Informations are reactivated after the base
		// terminate, so Update keeps sampling and the FPS and enemy-count overlay stays on screen
		// after the menu closes.
		if (mIsDebugRender) {
			gameObject.active = true;
			Informations.SetActiveRecursively(true);
		}
	}
	
	protected override void Awake() {
		base.Awake();
		mDialogType = DialogType.NONE;
		mFPSSamples = new int[FPS_SAMPLING_COUNT];
		mFPSIndex = 0;
		mCurrentFPS = 0;
		mFPS = 0;
		
		// ダミーを入れておく
		mTransformPoints = new Dictionary<PlayerParty.PositionID, int>();
		// These -1 entries are placeholders for each party position.
		mTransformPoints[PlayerParty.PositionID.LEFT] = -1;
		mTransformPoints[PlayerParty.PositionID.CENTER] = -1;
		mTransformPoints[PlayerParty.PositionID.RIGHT] = -1;
		// -1 makes the first count check in Update rewrite the EnemyCount label for any
		// non-negative enemy count.
		mCurrentCount = -1;
		mPlayerID = 1;
		mEnemyID = 1;
	}

	private void Update() {
		// Instant FPS is the reciprocal of the frame time. For example, a deltaTime of 0.02 gives
		// 50.
		int fps = (int)(1.0f / Time.deltaTime);
		int averageFPS = mFPS;
		// FPSのサンプリング
		mFPSSamples[mFPSIndex] = fps;
		++mFPSIndex;
		// The average is recomputed only once every 60 frames, when the buffer wraps. On other
		// frames averageFPS keeps the last stored mFPS.
		if (mFPSIndex >= FPS_SAMPLING_COUNT) {
			// サンプル値を平均する
			averageFPS = 0;
			for (int i=0; i < FPS_SAMPLING_COUNT; ++i) {
				averageFPS += mFPSSamples[i];
			}
			averageFPS /= FPS_SAMPLING_COUNT;
			mFPSIndex = 0;
		}

		if (IsBoot()) {
			// デバッグ情報の表示
			DebugRender.Text = string.Format("DebugRender : {0}", mIsDebugRender);
			
			// 生成するプレイヤーのIDを表示
			PlayerID.Text = string.Format("{0:000}", mPlayerID);
			// 選択しているIDにキャラクターが存在しない場合は、赤く表示する
			PlayerID.Color = Players.GetPlayer(mPlayerID) != null ? Color.white : Color.red;
			
			// アンロックステータスを表示
			AllUnlock.Text = string.Format("AllUnlock : {0}", GameManager.IsAllUnlock());		

			// 生成するエネミーのIDを表示
			int appearEnemyID = mEnemyID;
			// Same ID mapping as EnemyCreate, so the displayed ID is the one that gets generated.
			if (mEnemyID - 47 > 0) {
				appearEnemyID = 1000 - (mEnemyID - 47);
			}
			
			EnemyID.Text = string.Format("{0:000}", appearEnemyID);
			// 選択しているIDにキャラクターが存在しない場合は、赤く表示する
			EnemyID.Color = Enemies.GetEnemyParam(appearEnemyID) != null ? Color.white : Color.red;
			
			// 変身
			this.Transformation.Text = string.Format("Transformation : {0}", mIsTransformation);

			// 選択しているシナリオを取得
			mScenario = null;
			int scenarioCount = 0;
			// Scenario index counts across all sets in order. With sets of 2 and 3 scenarios,
			// index 3 selects the second scenario of the second set. An index past the end leaves
			// mScenario null, and the label turns red.
			foreach (ScenarioSet scenarioSet in EL_Singleton<Scenarios>.GetInstance().ScenarioSets) {
				foreach (Scenario scenario in scenarioSet.Scenarios) {
					if (scenarioCount == mScenarioIndex) {
						mScenario = scenario;
						break;
					}
					++scenarioCount;
				}
				if (mScenario != null) {
					break;
				}
			}
			ScenarioID.Text = string.Format("{0:000}", mScenarioIndex);
			// 選択しているシナリオが存在しない場合は、赤く表示する
			ScenarioID.Color = mScenario != null ? Color.white : Color.red;

			// 罰ポイント(△)
			PunitivePoints.Text = string.Format("{0:00000000}", mPunitivePoints);

			// スペシャルアイテム
			SpecialItem.Text = mSpecialItems[mSpecialItemIndex];
			SpecialItemCount.Text = string.Format("{0:00}", mSpecialItemCount);
		}

		// FPS
		FPS.Hide(!mIsDebugRender);
		// 生成しているエネミー数
		EnemyCount.Hide(!mIsDebugRender);
		// Labels are rewritten only when a value changes, to avoid reformatting text every frame.
		// mFPS is stored here, so it only advances while debug rendering is on.
		if (mIsDebugRender) {
			// 直前と値が変化していたら変更
			if (fps != mCurrentFPS || averageFPS != mFPS) {
				FPS.Text = string.Format("FPS : {0:000}[{1:000}]", fps, averageFPS);
				
				mCurrentFPS = fps;
				mFPS = averageFPS;
			}
			
			int currentCount = Enemies.AppearCount;
			if (currentCount != mCurrentCount) {
				EnemyCount.Text = string.Format("EnemyCount : {0:000}", currentCount);
				mCurrentCount = currentCount;
			}
		}
		
		// ESCでメニュー終了
		if (IsBoot() && Input.GetKeyDown(KeyCode.Escape)) {
			Terminate();
		}
	}
}
