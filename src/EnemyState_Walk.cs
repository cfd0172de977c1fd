/*
 * Walks the enemy along a random heading, returns it to IDLE when the movement ends, and stops it
 * on exit.
 */
using UnityEngine;

public class EnemyState_Walk : EL_FSMState<EnemyState, EnemyController>
{
	private const float MOVE_RANGE = 5;

	public EnemyState_Walk()
	{
	}

	public override void Enter()
	{
		// The distance ranges from 1.8 to 5; for example, a draw of 0.5 gives 5 * (1 - 0.25) =
		// 3.75.
		float length = MOVE_RANGE * (1.0f - Mathf.Pow(Random.Range(0.0f, 0.8f), 2));
		Vector3 target = (Quaternion.Euler(0.0f, Random.Range(0.0f, 360.0f), 0.0f) * Vector3.forward) * length;
		GetFSM().GetTarget().CharacterComponent.Move(target, 0f, 0f, false);
	}

	public override void Execute()
	{
		EnemyController controller = GetFSM().GetTarget();
		Character character = controller.CharacterComponent;
		if (!character.IsMove()) {
			controller.ChangeFSMState(EnemyState.IDLE);
		}
	}

	public override void Exit()
	{
		GetFSM().GetTarget().CharacterComponent.Stop();
	}
}
