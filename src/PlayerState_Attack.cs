/*
 * Plays the "Attack" motion on entering and attaches a new copy of the Attacker singleton's effect
 * prefab under the controller. This is skipped if a motion is already playing. Execute waits for
 * the motion to finish, then returns the controller to IDLE.
 */
using System;
using UnityEngine;

/// <summary>
/// プレイヤー攻撃ステート.
/// </summary>
public class PlayerState_Attack : EL_FSMState<PlayerState, PlayerController>
{
	/// <summary>
	/// プレイヤーコントローラー.
	/// </summary>
	private PlayerController mController;
	/// <summary>
	/// 攻撃エフェクト.
	/// </summary>
	private Transform mEffect;

	/// <summary>
	/// 開始.
	/// </summary>
	public override void Enter()
	{
		if(GetFSM().GetTarget().CharacterComponent.IsPlayMotion())
		{
			return;
		}
		
		mController = GetFSM().GetTarget();
		mController.CharacterComponent.SetMotion("Attack", 0.3f); // 重めに見せる
		
		mEffect = (Transform)UnityEngine.Object.Instantiate(EL_Singleton<Attacker>.GetInstance().AttackEffect);
		// Parenting to the controller makes the effect follow the character, and the zero local
		// position puts it at the character's origin.
		mEffect.parent    = mController.transform;
		mEffect.localPosition = Vector3.zero;
		mEffect.localRotation = Quaternion.identity;
	}

	/// <summary>
	/// 実行.
	/// </summary>
	public override void Execute()
	{
		// アニメーションが終了したら
		if(GetFSM().GetTarget().CharacterComponent.IsPlayMotion())
		{
			return;
		}
		
		GetFSM().GetTarget().ChangeState(PlayerState.IDLE);
	}

	/// <summary>
	/// 終了.
	/// </summary>
	public override void Exit()
	{
	}
}
