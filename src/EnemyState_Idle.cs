/*
 * Waits a random 1 to 3 seconds before switching the enemy to WALK. On entry it attaches the rare
 * effect to rare or super rare enemies that are not trash.
 */
using UnityEngine;

public class EnemyState_Idle : EL_FSMState<EnemyState, EnemyController>
{
	private const float MIN_SECONDS = 1f;
	private const float MAX_SECONDS = 3f;

	private Transform mSuperRareEffect;
	private float mIdleSeconds;

	public EnemyState_Idle()
	{
	}

	public override void Enter()
	{
		mIdleSeconds = Random.Range(MIN_SECONDS, MAX_SECONDS);

		EnemyController controller = GetFSM().GetTarget();
		if (controller.IsRare() == false && controller.IsSuperRare() == false) {
			return;
		}
		if (controller.IsTrash() == true) {
			return;
		}
		// The effect reference is kept while the effect exists, so re-entering this state does not
		// spawn a second one.
		if (mSuperRareEffect != null) {
			return;
		}
		Enemies enemies = EL_Singleton<Enemies>.GetInstance();
		Transform effect = Object.Instantiate(enemies.RareEffect) as Transform;
		effect.parent      = controller.transform;
		effect.localPosition = Vector3.zero;
		effect.localRotation = Quaternion.identity;
		mSuperRareEffect = effect;
	}

	public override void Execute()
	{
		mIdleSeconds -= Time.deltaTime;
		if (mIdleSeconds > 0) {
			return;
		}
		GetFSM().GetTarget().ChangeFSMState(EnemyState.WALK);
	}

	public override void Exit()
	{
	}
}
