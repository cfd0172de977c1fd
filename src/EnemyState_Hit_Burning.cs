/*
 * Plays a burning death for the enemy the FSM drives. Enter spawns a death effect and a looping
 * burning effect parented to the enemy, and destroys that effect after one second. Execute waits
 * until the effect is gone, then switches the FSM to DEAD.
 */
using UnityEngine;

public class EnemyState_Hit_Burning : EL_FSMState<EnemyState, EnemyController>
{
	private EnemyController mController;
	private Transform mBurningEffect;

	public EnemyState_Hit_Burning()
	{
	}

	public override void Enter()
	{
		mController = GetFSM().GetTarget();
		mController.Model.animation.Stop();
		Vector3 position = mController.transform.position;
		Enemies enemies = EL_Singleton<Enemies>.GetInstance();
		Object.Instantiate(enemies.DeathEffect, position, Quaternion.identity);
		CapsuleCollider capsuleCollider = mController.GetComponent<CapsuleCollider>();
		mBurningEffect = Object.Instantiate(enemies.BurningEffect, position, Quaternion.identity) as Transform;
		mBurningEffect.parent   = mController.transform;
		mBurningEffect.localPosition = Vector3.zero;
		mBurningEffect.rotation      = Quaternion.identity;
		// The scale comes from the collider's world bounds; for example, a size of (1, 2, 1) gives
		// (1.5, 3, 1.5).
		mBurningEffect.localScale    = capsuleCollider.bounds.size * 1.5f;
		mBurningEffect.animation.wrapMode = WrapMode.Loop;
		Billboard billboard = mBurningEffect.gameObject.AddComponent<Billboard>();
		billboard.IsNotX = true;
		billboard.IsNotZ = true;
		Object.Destroy(mBurningEffect.gameObject, 1);
	}

	public override void Execute()
	{
		// Unity's overloaded null check reports true once the timed Destroy has run.
		if (mBurningEffect == null) {
			GetFSM().ChangeState(EnemyState.DEAD);
			mController = null;
		}
	}

	public override void Exit()
	{
	}
}
