using UnityEngine;
//===================================================================//
/**	 @className		PlayerState_Idle
			@brief		プレイヤーの待機状態ステートクラス
*/
//===================================================================//
public class PlayerState_Idle : EL_FSMState<PlayerState, PlayerController>{
    /// <summary>
    /// Idle state for a player controller; entering, running and leaving it changes nothing.
    /// </summary>
    public PlayerState_Idle()
    {
    }

	public override void Enter(){
	}

	public override void Execute(){
	}

    public override void Exit(){
	}
} //End of public class PlayerState_Idle
