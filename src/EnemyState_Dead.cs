/*
 * Plays the "Deth" motion without letting it reset, and calls OnDead when it stops. After that,
 * EnemyController.Update no longer steps the state machine, so the call is not repeated.
 */
using UnityEngine;

//====================================================================
/** 敵死亡ステート.
 */
//====================================================================
public class EnemyState_Dead : EL_FSMState<EnemyState, EnemyController>
{
	//----------------------------------------------------------------
	public override void Enter()
	{
		EnemyController controller	= GetFSM().GetTarget();
		controller.CharacterComponent.SetMotion( "Deth" );
		controller.CharacterComponent.NotResetMotion( true );
	}

	//----------------------------------------------------------------
	public override void Execute()
	{
		if( !GetFSM().GetTarget().CharacterComponent.IsPlayMotion() )
		{
			GetFSM().GetTarget().OnDead();
		}
	}

	//----------------------------------------------------------------
	public override void Exit()
	{
	}
}
