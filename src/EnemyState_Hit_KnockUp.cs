/*
 * Knocks the enemy over and launches it away from the hit point, then calls OnDead once the
 * rigidbody has stopped moving.
 */
using UnityEngine;

public class EnemyState_Hit_KnockUp : EL_FSMState<EnemyState, EnemyController>
{
	private EnemyController mController;

	public EnemyState_Hit_KnockUp()
	{
	}

	public override void Enter()
	{
		mController = GetFSM().GetTarget();
		mController.Model.animation.Stop();
		Vector3 position = mController.transform.position;
		Object.Instantiate(EL_Singleton<Enemies>.GetInstance().DeathEffect, position, Quaternion.identity);
		Vector3 eulerAngles = mController.transform.localRotation.eulerAngles;
		CapsuleCollider capsuleCollider = mController.GetComponent<CapsuleCollider>();
		// Capsule direction 2 is the Z axis, so the body tips 90 degrees about Z; otherwise it
		// tips about X.
		if (capsuleCollider.direction == 2) {
			eulerAngles.z -= 90f;
		} else {
			eulerAngles.x -= 90f;
		}
		capsuleCollider.enabled = false;
		mController.transform.localRotation = Quaternion.Euler(eulerAngles);
		capsuleCollider.enabled = true;
		Vector3 force = position - mController.AttackedPosition;
		force.Normalize();
		float distance = Vector3.Distance(position, mController.AttackedPosition);
		// Closer hits push harder because the distance is clamped to 1..3, so a hit 2 units away
		// gives a horizontal speed of 1.5 and an upward speed of 2.5 before AttackedPower scales
		// both. The y component is replaced, not added to.
		force *= 3f / Mathf.Clamp(distance, 1f, 3f);
		force.y = 5f / Mathf.Clamp(distance, 1f, 3f);
		mController.GetComponent<Rigidbody>().velocity = force * mController.AttackedPower;
	}

	public override void Execute()
	{
		if (GetFSM().GetTarget().rigidbody.velocity.magnitude <= 0f) {
			GetFSM().GetTarget().OnDead();
			mController = null;
		}
	}

	public override void Exit()
	{
	}
}
