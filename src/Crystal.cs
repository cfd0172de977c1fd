/*
 * Moves a reward effect from a defeated enemy to a fixed gathering point, then to just above a
 * party member, and grants the rewards on arrival. Create records the player, enemy data and party
 * slot and spawns the effect. Update waits WaitSeconds, then steers the effect with SmoothDamp in
 * two phases switched by mIsToCenter. If the slot no longer holds the recorded player, rewards are
 * granted at once and both objects are destroyed.
 */
using System;

using UnityEngine;

/// <summary>
/// 経験値オーブ(クリスタ)
/// </summary>
public class Crystal : MonoBehaviour
{
	////////////////////////////////
    // メンバ
    ////////////////////////////////

	// 発生エフェクト
	public Transform PointGetEffect;

	// 最大速度
	public float MaxSpead;
	// 加速度
	public float Acceleration;

	// 中央に集合するまでの時間
	public float WaitSeconds;

	// レベルアップ
	public Transform UILevelUp;

	// プレイヤー詳細画面
	public Menu_PC_Detail PC_Detail;

	// 追従するキャラクター
	private PlayerParty.PositionID mPartyPosition;
	// エフェクト
	private Transform mEffect;
	// 速度
	private float mSpead;
	// 生成されてからの経過時間
	private float mSeconds;
	// 入手アクションオーブを落とした敵キャラクター
	private Enemy mEnemy;
	// 入手するプレイヤー
	private int mPlayerID;
	// 覚醒ポイント取得対象か？
	private bool mAddPunitivePoint;
	// 取得後集合場所
	private Transform mCenterLocator;
	// クリスタ集合場所
	private Vector3 mCrystalLocatorPosition;
    // 目標座標
    private Vector3 mToPosition;
	// 集合中か？
	private bool mIsToCenter;


	////////////////////////////////
	// メンバ関数
	////////////////////////////////

	public void OnQuitPreviousSave()
	{
		AddPointExp(true);
		Destroy(mEffect.gameObject);
		Destroy(gameObject);
	}

	/// <summary>
	/// 生成
	/// </summary>
	/// <param name="iPartyPosition">追従するキャラクター</param>
	/// <param name="iEnemyController">入手アクションオーブを落とした敵キャラクター</param>
	public void Create(int iPlayerID, EnemyController iEnemyController,
						PlayerParty.PositionID iPartyPosition, bool iAddPunitivePoint)
	{
		mPlayerID = iPlayerID;
		// 敵の情報
		mAddPunitivePoint = iAddPunitivePoint;
		mEnemy = Enemies.GetEnemyParam(iEnemyController.EnemyID);
		// 生成
		mEffect = Instantiate(PointGetEffect, iEnemyController.transform.position, Quaternion.identity) as Transform;
		if (mEnemy.Type == ENEMY_TYPE.RARE ||
			mEnemy.Type == ENEMY_TYPE.SUPERRARE) {
			// Rare and super rare enemies get an effect three times the prefab's scale.
			mEffect.localScale *= 3.0f;
		}

		mPartyPosition = iPartyPosition;

		// 経過時間
		mSeconds = 0;
		// 速度設定
		mSpead = 5;

		// 集合開始
		mIsToCenter = true;
	}

	/// <summary>
	/// アクションオーブ、覚醒ポイント取得
	/// </summary>
	/// <param name="iIsQuit">経験値だけ取得するならtrue</param>
	private void AddPointExp(bool iIsQuit)
	{
		// mEnemy stays null until Create runs, so an uncreated crystal grants nothing.
		if (mEnemy == null) {
			return;
		}

		Player player = Players.GetPlayer(mPlayerID);

		float bonusRate = 1.0f;

		if (PlayerParty.IsSameElements) {
			bonusRate = Enemies.BonusPointRate;
		}

		// AddExp reports whether a level was gained; scaled experience is truncated, e.g. Exp 10
		// at rate 1.25 gives 12.
		bool isLevelUp = player.AddExp((int)(mEnemy.Exp * bonusRate));

		// Transform points are added only while the player is not currently transformed.
		if (player.GetCurrentTransformationSeconds() <= 0) {
			player.AddTransformPoint(mEnemy.TransformPoint);
		}

		if (mAddPunitivePoint) {
			// Punitive points use the unscaled experience value.
			PunitivePoint.Add(mEnemy.Exp);
		}

		// 経験値だけ取得
		if (iIsQuit) {
			// The quit path skips the level-up display and sounds.
			return;
		}

		// レベルアップした場合
		if (isLevelUp && PlayerParty.GetPlayerID(mPartyPosition) == mPlayerID) {
			var ui = GameObject.FindGameObjectWithTag("UI_Information").GetComponent<UI_Information>();
			// Party positions are offset by one to index the screen positions, e.g. position 1
			// reads entry 0.
			float positionX = ui.PartyScreenPositions[(int)mPartyPosition-1].x;
			Transform levelUp = Instantiate(UILevelUp,
					ui.PartyScreenPositions[(int)mPartyPosition-1],
					Quaternion.identity) as Transform;

			Animation animation = levelUp.GetComponent<Animation>();
			animation.GetClip("GUI_LevelUp").SetCurve(string.Empty, typeof(Transform), "localPosition.x", AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 0.0f));
			// The x curve runs from 0 at 1.0 s to the slot's screen x at 1.5 s.
			animation.GetClip("GUI_LevelUp").SetCurve(string.Empty, typeof(Transform), "localPosition.x", AnimationCurve.Linear(1.0f, 0.0f, 1.5f, positionX));

			animation.Play();

			EL_Singleton<SE>.GetInstance().PlayLevalUpSound();

			var information = GameObject.FindGameObjectWithTag("UI_Information").GetComponent<UI_Information>();
            information.SetLoveAdvances(mPartyPosition, mPlayerID);
		} 

		EL_Singleton<SE>.GetInstance().PlayCrystalSound();
	}

	/// <summary>
	/// 更新
	/// </summary>
	private void Update()
	{
		// オブジェクトが存在しなければ
		if (mEffect == null) {
			// Create has not run yet, so there is nothing to move.
			return;
		}
		// ポーズや楽譜演出時は止める 
		if (EL_Singleton<GameManager>.GetInstance().IsOpenMenu ||
			EL_Singleton<GameManager>.GetInstance().IsScenario()) {
			return;
		}

		// 前回セーブ終了時のクリスタオブジェクトならば経験値・P取得して削除する
		if(mPlayerID != PlayerParty.GetPlayerID(mPartyPosition)) {
			// The recorded player has left this party slot, so rewards are granted immediately.
			OnQuitPreviousSave();
			return;
		}
		// 経過時間
		mSeconds += Time.deltaTime;
		// 一定時間経過したらすぐ集合へ行かないように待機する
		if (mSeconds < WaitSeconds) {
			return;
		}
		// 座標
		mToPosition = mCrystalLocatorPosition;
		
		// 集合ならキャラ腰-10cmの座標
		if(mIsToCenter == false)	{
			mToPosition = PlayerParty.GetCrystalLocator(mPartyPosition) + (Vector3.up * 0.4f);
		}

		// 加速度
		mSpead -= Acceleration  * Time.deltaTime;

		// 移動
		Vector3 velocity = Vector3.zero;
		// Acceleration lowers mSpead every frame, and mSpead times the frame time is the smoothing
		// time, so the approach quickens; velocity starts at zero each frame and only serves to
		// detect arrival.
		mEffect.position = Vector3.SmoothDamp(mEffect.position, mToPosition, ref velocity, mSpead * Time.deltaTime, MaxSpead);


		// 集合場所に到達
		if (velocity.magnitude < 0.1f) {
			// 集合場所にいた場合
			if (mIsToCenter) {
				// 座標設定
				mEffect.position = PlayerParty.GetCrystalLocator(mPartyPosition) + (Vector3.up * 1.7f);
				// 子にする
				mEffect.parent = mCenterLocator;
				// After parenting to the center locator the effect is halved, and phase two
				// restarts at speed 6 toward 0.4 above the party locator.
				mEffect.localScale *= 0.5f;
				// 集合終了
				mIsToCenter = false;
				mSpead = 6.0f;
			}
			// 取得位置にいた場合
			else {

				// Reaching the player grants the rewards with full level-up feedback.
				AddPointExp(false);

				Destroy(mEffect.gameObject);
				// このクリスタオブジェクトを削除する
				Destroy(gameObject);
            }
		}
	}

	/// <summary>
	/// 初期化
	/// </summary>
	private void Awake()
	{
		// 変数を初期化
		mEffect = null;
		mPlayerID = -1;
		mPartyPosition = PlayerParty.PositionID.NONE;
		mSpead = 0;
		mSeconds = 0;
		mEnemy = null;
		mAddPunitivePoint = false;
		mIsToCenter = false;
		// The gathering point is copied once here, so moving that locator later does not redirect
		// live effects.
		mCrystalLocatorPosition = EL_Singleton<GameManager>.GetInstance().GetCrystalLocator().position;
		mCenterLocator = EL_Singleton<GameManager>.GetInstance().GetCenterLocator();
    }
}
