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
		// Waits a random 1 to 3 seconds before walking.
		mIdleSeconds = Random.Range(MIN_SECONDS, MAX_SECONDS);

		EnemyController controller = GetFSM().GetTarget();
		// Only rare or super rare enemies that are not trash get the effect.
		if (controller.IsRare() == false && controller.IsSuperRare() == false) {
			return;
		}
		if (controller.IsTrash() == true) {
			return;
		}
		// The effect is created once and kept across later visits to idle.
		if (mSuperRareEffect != null) {
			return;
		}
		Enemies component = EL_Singleton<Enemies>.GetInstance();
		Transform ret = Object.Instantiate(component.RareEffect) as Transform;
		ret.parent      = controller.transform;
		ret.localPosition = Vector3.zero;
		ret.localRotation = Quaternion.identity;
		mSuperRareEffect = ret;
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
