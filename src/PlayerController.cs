using UnityEngine;

/// <summary>
/// プレイヤーコントローラー.
/// </summary>
public class PlayerController : MonoBehaviour
{
	/// <summary>
	/// ステートマシン
	/// </summary>
	private EL_FSM<PlayerState, PlayerController> mFSM;
	
	/// <summary>
	/// Gets or sets the player identifier.
	/// </summary>
	/// <value>The player identifier.</value>
	public int PlayerID { get; set; }
	/// <summary>
	/// Gets or sets the position identifier.
	/// </summary>
	/// <value>The position identifier.</value>
	public PlayerParty.PositionID PositionID { get; set; }
	/// <summary>
	/// Gets the character component.
	/// </summary>
	/// <value>The character component.</value>
	public Character CharacterComponent { get; private set; }
	
	/// <summary>
	/// ステートを取得する
	/// </summary>
	/// <returns>
	/// 実行中ステート
	/// </returns>
	public PlayerState GetState()
	{
		return mFSM.GetCurrentState();
	}
	
	/// <summary>
	/// ステートを強制遷移させる、ステートは次変更時に呼び出される
	/// </summary>
	/// <param name='iState'>
	/// 対象ステート
	/// </param>
	public void ChangeState(PlayerState iState)
	{
		mFSM.ChangeState(iState);
	}
	
	/// <summary>
	/// 初期化.
	/// </summary>
	void Awake()
	{
		// ステートマシン初期化
		mFSM = new EL_FSM<PlayerState, PlayerController>(this);
		// PlayerParty.Activate switches to ACTIVATE and both states return to IDLE, so all three
		// states must be registered here.
		mFSM.AddState<PlayerState_Idle>(PlayerState.IDLE);
		mFSM.AddState<PlayerState_Activate>(PlayerState.ACTIVATE);
		mFSM.AddState<PlayerState_Attack>(PlayerState.ATTACK);
		
		// コンポーネント
		CharacterComponent = GetComponent<Character>();
	}
	
	/// <summary>
	/// 起動.
	/// </summary>
	void Start()
	{
		EL_ObjectLinker lLinker = GetComponent<EL_ObjectLinker>();
		
		// The linker creates the model, which is passed without a scale.
		CharacterComponent.SetupModel(lLinker.Create()); // Iconなのでスケールは渡さない
	}
	
	/// <summary>
	/// 更新.
	/// </summary>
	void Update()
	{
		// While a menu is open or a scenario plays, the state machine is not run, so motions
		// waiting in a state stay paused.
		if(EL_Singleton<GameManager>.GetInstance().IsOpenMenu)
		{
			return;
		}
		// シナリオ中は動けなくする
		if(EL_Singleton<GameManager>.GetInstance().IsScenario())
		{
			return;
		}
		mFSM.Execute();
	}
}
