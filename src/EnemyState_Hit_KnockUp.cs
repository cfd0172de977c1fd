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
		Vector3 vec = mController.transform.position;
		Enemies instance = EL_Singleton<Enemies>.GetInstance();
		Transform deathEffect = instance.DeathEffect;
		Object.Instantiate(deathEffect, vec, Quaternion.identity);
		Vector3 eulerAngles = mController.transform.localRotation.eulerAngles;
		CapsuleCollider component = mController.GetComponent<CapsuleCollider>();
		// Direction 2 means the capsule lies along Z, so tipping over turns about Z; otherwise
		// about X.
		if (component.direction == 2) {
			eulerAngles.z -= 90f;
		} else {
			eulerAngles.x -= 90f;
		}
		// The collider is toggled off and on around the rotation so it picks up the new pose.
		component.enabled = false;
		mController.transform.localRotation = Quaternion.Euler(eulerAngles);
		component.enabled = true;
		Vector3 vector3 = vec - mController.AttackedPosition;
		vector3.Normalize();
		float num = Vector3.Distance(vec, mController.AttackedPosition);
		// Closer hits launch harder; distance is clamped to 1..3, so horizontal speed runs 3 to 1
		// and vertical 5 to 1.67, before AttackedPower.
		vector3 *= 3f / Mathf.Clamp(num, 1f, 3f);
		vector3.y = 5f / Mathf.Clamp(num, 1f, 3f);
		Rigidbody rigidbody = mController.GetComponent<Rigidbody>();
		rigidbody.velocity = vector3 * mController.AttackedPower;
	}

	public override void Execute()
	{
		// The enemy dies only when the rigidbody has fully stopped; any residual velocity keeps it
		// in this state.
		if (GetFSM().GetTarget().rigidbody.velocity.magnitude <= 0f) {
			GetFSM().GetTarget().OnDead();
			mController = null;
		}
	}

	public override void Exit()
	{
	}
}
