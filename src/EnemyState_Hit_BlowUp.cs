/*
 * Launches a hit enemy away from the attack point, spawns the death effect and plays the death
 * motion. After at least 0.5 seconds it waits until the enemy's speed drops to 0.1 or less, then
 * switches to DEAD.
 */
using UnityEngine;
using System;

//====================================================================
/** 敵ヒットステート(吹っ飛ばす).
 */
//====================================================================
public class EnemyState_Hit_BlowUp : EL_FSMState<EnemyState, EnemyController>
{
	//---------------------------
	EnemyController		mController	= null;

	Vector3			mEnemyPosition;
	float				mSeconds;
	Vector3			mForce;

	//----------------------------------------------------------------
	public override void Enter()
	{
		mController			= GetFSM().GetTarget();
		
		Enemies		enemies		= EL_Singleton<Enemies>.GetInstance();
		Transform	deathEffect	= enemies.DeathEffect;
		mEnemyPosition		= mController.transform.position;
		GameObject.Instantiate( deathEffect, mEnemyPosition, Quaternion.identity );
		
		mForce	= mEnemyPosition - mController.AttackedPosition;
		mForce.Normalize();
		
		float	dist	= Vector3.Distance( mEnemyPosition, mController.AttackedPosition );
		// The horizontal size is 3 divided by the distance clamped to 1–3, so between 1 and 3, and
		// the vertical part is fixed at 1. For example, distance 2 and power 4 give a horizontal
		// speed of 6 and an upward speed of 4.
		mForce *= 3.0f / Mathf.Clamp( dist, 1.0f, 3.0f );
		mForce.y = 1.0f;
		
		Rigidbody	rig	= mController.GetComponent<Rigidbody>();
		rig.velocity	= mForce * Mathf.Clamp( mController.AttackedPower, 1.0f, 5.0f );
		
		mController.CharacterComponent.SetMotion( "Deth" );
		mController.CharacterComponent.NotResetMotion( true );
		
		mSeconds		= 0.5f;
	}

	//----------------------------------------------------------------
	public override void Execute()
	{
		mSeconds -= Time.deltaTime;
		if( mSeconds > 0 ){ return; }

		// Uses the Component.rigidbody shortcut to the same Rigidbody that Enter read with
		// GetComponent.
		if( GetFSM().GetTarget().rigidbody.velocity.magnitude <= 0.1f ){
			// 止まったら死亡ステートへ.
			GetFSM().ChangeState( EnemyState.DEAD );
			mController	= null;
		}
	}

	//----------------------------------------------------------------
	public override void Exit()
	{
	}
}
