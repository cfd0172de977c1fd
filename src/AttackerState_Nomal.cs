/*
 * Default attack state. Once the reload timer is at zero, a touch that Attacker has flagged and
 * that has just begun or is being held spawns the attack prefab where a main-camera ray hits the
 * ground. It then restarts the timer from Attacker.MagicReloadSeconds and orders players to
 * attack. The prefab is the AttackResource read in Enter.
 */
using UnityEngine;

// Attacker クラスのノーマル時のステートのクラス.
public class AttackerState_Nomal : EL_FSMState< AttackType, Attacker >
{
	private Transform mAttack;				// 攻撃リソース.
	private Transform mAttackObject;		// 生成した攻撃クラス.
	private float mReloadSeconds;			// 攻撃可能になるまで(秒).

	private PlayerController mPlayerController;	// プレイヤーコントローラの参照.

	// 攻撃開始前に呼ぶメソッド.
	public override void Enter()
	{
		// 攻撃リソースの取得.
		mAttack = GetFSM().GetTarget().AttackResource;

		// 生成した攻撃クラスのクリア.
		mAttackObject = null;

		// リロード時間の初期化.
		mReloadSeconds = 0.0f;
	}

	// ステートの更新.
	public override void Execute()
	{
		// リロード時間の経過.
		mReloadSeconds -= Time.deltaTime;
		// Clamping at zero keeps the countdown from going negative, so the check below blocks
		// attacks for the reload time.
		if( mReloadSeconds < 0.0f ) {
			mReloadSeconds = 0.0f;
		}
		
		// 攻撃待ちの状況だったら処理しない.
		if( (mAttackObject != null) || (mReloadSeconds > 0.0f) ) {
			return;
		}

		// タッチしてなかったら処理しない.
		EL_InputManager.Touch touch;
		if( !GetFSM().GetTarget().IsTouch ) {
			return;
		}
		if( !EL_InputManager.GetTouch( out touch ) ) {
			return;
		}

		// 障害物に攻撃を阻まれた場合は攻撃しない.
		if( (touch.phase == TouchPhase.Began) || (touch.phase == TouchPhase.Stationary) ) {
			Ray ray = Camera.main.ScreenPointToRay( touch.position );
			RaycastHit hit;
			if( Physics.Raycast( ray, out hit, Mathf.Infinity, Game.CreateLayerMask( Game.Layer.GROUND ) ) ) {
				// 画面領域から外れていたら、攻撃しない.
				if( Vector3.Distance( Vector3.zero, hit.point ) > 6.5f ) {
					return;
				}

				// タッチした位置から魔法を作る.
				mAttackObject = (Transform)Object.Instantiate( mAttack );
				mAttackObject.parent = EL_Singleton< GameManager >.GetInstance().transform;	// 親の付与.
				mAttackObject.localPosition = hit.point;									// 座標を合わせる.
				mAttackObject.localRotation = Quaternion.identity;							// 向きをリセットする.

				// 生成したのはあくまで有効判定に参加しない方.
				mAttackObject = null;

				// リロード時間のセット.
				mReloadSeconds = GetFSM().GetTarget().MagicReloadSeconds;

				// プレイヤーに攻撃を指示する.
				// reload とは関係なく、攻撃モーション中に操作可能にするために、攻撃指示
				if(PlayerParty.IsSameElements && PlayerParty.PartyPlayers[PlayerParty.ActivePosition].GetTransformationTimeRate() <= 0){
					// 専用ゲージMAX達成時はパーティ全員行動
					foreach( PlayerController player in PlayerParty.PartyControllers.Values ) {
						// With matching party elements and no transformation time rate left on the
						// active player, every party controller attacks; otherwise only the active
						// one does.
						if(player != null){
							player.ChangeState( PlayerState.ATTACK );
						}
					}

				}
				else{
					// タッチ1箇所につき、1プレイヤー.
					PlayerController player = PlayerParty.PartyControllers[PlayerParty.ActivePosition];
					if(player != null){
						player.ChangeState( PlayerState.ATTACK );
					}
				}
			}
		}
	}

	// ステートの終了.
	public override void Exit()
	{
		
	}
}
