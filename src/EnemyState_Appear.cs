/*
 * Pins the enemy's velocity to zero through a ZeroVelocity component while it appears. It keeps
 * the state as long as the parent is a Transporter, then switches to IDLE and releases the lock on
 * exit.
 */
using UnityEngine;

//====================================================================
/** 敵生成ステート -> 待機ステート.
 */
//====================================================================
public class EnemyState_Appear : EL_FSMState<EnemyState, EnemyController>
{
	//----------------------------------------------------------------
	public override void Enter()
	{
		EnemyController	target	= GetFSM().GetTarget();
		target.gameObject.AddComponent<ZeroVelocity>().ForceVelocityZero = true;
	}

	//----------------------------------------------------------------
	public override void Execute()
	{
		EnemyController	target	= GetFSM().GetTarget();
		// ソーシャルロビーでは別処理.
		if( target.transform.parent.GetComponent<Transporter>() != null ){ return; }
		GetFSM().ChangeState( EnemyState.IDLE );
	}

	//----------------------------------------------------------------
	public override void Exit()
	{
		EnemyController	target	= GetFSM().GetTarget();
		// Relies on the component added in Enter.
		target.gameObject.GetComponent<ZeroVelocity>().ForceVelocityZero = false;
	}
}
