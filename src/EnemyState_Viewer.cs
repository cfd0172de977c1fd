/*
 * Turns the enemy into a display-only model. Enter removes its physics components and moves it and
 * its children onto the UI layer, and Execute stops its motion every frame.
 */
using UnityEngine;

public class EnemyState_Viewer : EL_FSMState<EnemyState, EnemyController>
{
	public EnemyState_Viewer()
	{
	}

	public override void Enter()
	{
		EnemyController target = GetFSM().GetTarget();
		GameObject gameObject = target.gameObject;
		Object.Destroy(gameObject.GetComponent<Rigidbody>());
		Object.Destroy(gameObject.GetComponent<Collider>());
		gameObject.layer = (int)Game.Layer.UI;
		// Without includeInactive this skips inactive children, which keep their old layer.
		Transform[] transforms = gameObject.GetComponentsInChildren<Transform>();
		for (int i = 0; i < transforms.Length; ++i) {
			transforms[i].gameObject.layer = gameObject.layer;
		}
	}

	public override void Execute()
	{
		EnemyController target			  = GetFSM().GetTarget();
		Character character              = target.CharacterComponent;
		character.ResetMotion();
		character.Stop();
	}

	public override void Exit()
	{
	}
}
