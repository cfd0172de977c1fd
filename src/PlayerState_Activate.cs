/// <summary>
/// プレイヤーアクティベートステート.
/// </summary>
public class PlayerState_Activate : EL_FSMState<PlayerState, PlayerController>
{
	/// <summary>
	/// 開始.
	/// </summary>
	public override void Enter()
	{
	}

	/// <summary>
	/// 実行.
	/// </summary>
	public override void Execute()
	{
		// アニメーションが終了したら
		if(GetFSM().GetTarget().CharacterComponent.IsPlayMotion())
		{
			// Returns to IDLE only after the activation motion ends.
			return;
		}
		
		GetFSM().GetTarget().ChangeState(PlayerState.IDLE);
	}

	/// <summary>
	/// 終了.
	/// </summary>
	public override void Exit()
	{
	}
}
