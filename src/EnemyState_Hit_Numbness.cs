/*
 * Shakes the enemy's model sideways for a random 0.5 to 1.3 seconds while a numbness effect plays.
 * When the time is up it removes the effect, restores the model's position and switches the FSM to
 * DEAD. Enter records the model's local position and the two shake extremes that Execute
 * interpolates between.
 */
using UnityEngine;

public class EnemyState_Hit_Numbness : EL_FSMState<EnemyState, EnemyController>
{
	private Vector3 mPositionA;
	private Vector3 mPositionB;
	private Vector3 mBackupPosition;
	private Animation mAnimation;
	private float mPhase;
	private float mSeconds = 500f / 1000f;
	private EnemyController mController;
	private Transform mNumbnessEffect;

	public EnemyState_Hit_Numbness()
	{
	}

	public override void Enter()
	{
		mController = GetFSM().GetTarget();
		Enemies enemies = EL_Singleton<Enemies>.GetInstance();
		Object.Instantiate(enemies.DeathEffect, mController.transform.position, Quaternion.identity);
		mController.CharacterComponent.Stop();
		mBackupPosition = mController.Model.localPosition;
		mAnimation = mController.Model.GetComponent<Animation>();
		mAnimation.Stop();
		CapsuleCollider capsuleCollider = mController.GetComponent<CapsuleCollider>();
		Transform numbnessEffect = mNumbnessEffect = Object.Instantiate(enemies.NumbnessEffect, mController.transform.position, Quaternion.identity) as Transform;
		numbnessEffect.parent = mController.transform;
		numbnessEffect.localPosition = Vector3.zero;
		numbnessEffect.localScale += capsuleCollider.bounds.size;
		mPositionA = mBackupPosition;
		mPositionA.x -= 0.05f;
		mPositionB = mBackupPosition;
		mPositionB.x += 0.05f;
		// This overrides the field's initial value, so each entry gets its own duration.
		mSeconds = Random.Range(500f / 1000f, 1300f / 1000f);
	}

	public override void Execute()
	{
		mSeconds -= Time.deltaTime;
		mPhase += Time.deltaTime * 150f;
		// Lerp clamps its parameter, so the model rests at mPositionA during the negative half of
		// the sine. Squaring the phase makes the shake speed up over time.
		mController.Model.localPosition = Vector3.Lerp(mPositionA, mPositionB, Mathf.Sin(mPhase * mPhase));
		if (mSeconds > 0f) {
			return;
		}
		// The effect spawned on entry goes with the shake.
		if (mNumbnessEffect != null) {
			Object.DestroyImmediate(mNumbnessEffect.gameObject);
		}
		mController.Model.localPosition = mBackupPosition;
		GetFSM().ChangeState(EnemyState.DEAD);
		mController = null;
	}

	public override void Exit()
	{
	}
}
