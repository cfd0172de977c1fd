/*
 * Controls one spawned enemy. It holds its IDs, runs a state machine built in Awake, and enters
 * APPEAR in Start once the model exists. Each frame it either counts down a delayed self-destroy
 * after OnDead, or steps the state machine. When a non-trash enemy that is not dead, hit or in
 * viewer mode passes AvailableTime, it asks Enemies to replace it with its trash form and destroys
 * itself. Frames are skipped entirely while there is no GameManager, a menu is open or a scenario
 * plays.
 */
using UnityEngine;
using System;

//============================================================================
/** 敵(戦いのターゲット)を制御.
 */
//============================================================================
public class EnemyController : MonoBehaviour
{
	//-----------------------------------------------------------
	public int				EnemyID		{private set; get;}		// 敵のID.
	/// <summary>
	/// -1 means there is no original, as set in Awake and by Generate(int, bool).
	/// </summary>
	public int				OriginalID	{private set; get;}		// 元のモンスターID.
	public Character			CharacterComponent	{private set; get;}		// キャラクターの基底クラス.
	public Transform			Model		{get; private set;}		// モーションを再生するモデル.

	public DateTime			AvailableTime		{get; set;}			// 雑魚モンスターに変わる時刻.
	
	public int				AttackedPlayerID		{get; set;}			// 攻撃を受けたプレイヤーのID.
	public Vector3			AttackedPosition	{get; set;}			// 攻撃された地点.
	public float			AttackedPower		{get; set;}			// 攻撃力による吹っ飛ばしの効果.

	private EL_FSM<EnemyState, EnemyController> mFSM;
	private bool mIsAttacked;
	private bool mIsDestroy = false;
	/// <summary>
	/// Grace time after OnDead before the object is destroyed.
	/// </summary>
	private float mDestroySeconds = 0.2f;

	//-----------------------------------------------------------
	public void SetUp( int iEnemyID, int iOriginalID )
	{
		EnemyID = iEnemyID;
		OriginalID = iOriginalID;
	}

	//-----------------------------------------------------------
	public void ChangeFSMState( EnemyState iState ){
		mFSM.ChangeState( iState );
	}

	//-----------------------------------------------------------
	public EnemyState GetFSMState(){
		return mFSM.GetCurrentState();
	}

	//-----------------------------------------------------------
	/** @brief 出現中か . */
	public bool IsAppear() {
		return GetFSMState() == EnemyState.APPEAR;
	}

	//-----------------------------------------------------------
	/** @brief 超レアモンスターか. */
	public bool IsSuperRare() {
		// Rarity is read from the tag, which Enemies changes to "Enemy_Destroyed" on removal, so a
		// removed enemy reports neither rare nor super rare.
		return this.gameObject.tag == "Enemy_SuperRare";
	}

	public bool IsRare() {
		return this.gameObject.tag == "Enemy_Rare";
	}

	//-----------------------------------------------------------
	public bool IsTrash(){
		return Enemies.IsTrashID( EnemyID );
	}

	//-----------------------------------------------------------
	/** @brief Dead状態か . */
	public bool IsDead() {
		return GetFSMState() == EnemyState.DEAD;
	}

	//-----------------------------------------------------------
	public bool IsHitting(){
		return GetFSMState() == EnemyState.HIT_KNOCK_UP
			|| GetFSMState() == EnemyState.HIT_BLOW_UP
			|| GetFSMState() == EnemyState.HIT_NUMBNESS
			|| GetFSMState() == EnemyState.HIT_BURNING;
	}

	//-----------------------------------------------------------
	/** @brief 時間切れで消滅する. */
	public void OnDead() {
		// Drops the enemy from the managed table and scores it first; the flag then makes Update
		// destroy the object after mDestroySeconds.
		Enemies.DestroyEnemy( this );
		mIsDestroy = true;
	}

	//-----------------------------------------------------------
	private void Awake()
	{
		mFSM = new EL_FSM<EnemyState, EnemyController>( this );
		mFSM.AddState<EnemyState_Idle>(EnemyState.IDLE);
		mFSM.AddState<EnemyState_Appear>(EnemyState.APPEAR);
		mFSM.AddState<EnemyState_Walk>(EnemyState.WALK);
		mFSM.AddState<EnemyState_Hit_KnockUp>(EnemyState.HIT_KNOCK_UP);
		mFSM.AddState<EnemyState_Hit_Numbness>(EnemyState.HIT_NUMBNESS);
		mFSM.AddState<EnemyState_Hit_BlowUp>(EnemyState.HIT_BLOW_UP);
		mFSM.AddState<EnemyState_Hit_Burning>(EnemyState.HIT_BURNING);
		mFSM.AddState<EnemyState_Dead>(EnemyState.DEAD);
		mFSM.AddState<EnemyState_Viewer>(EnemyState.VIEWER);

		CharacterComponent = GetComponent<Character>();
		OriginalID = -1;
	}

	//-----------------------------------------------------------
	private void Start()
	{
		Model = GetComponent<EL_ObjectLinker>().Create();
		CharacterComponent.SetupModel(Model);
		
		ChangeFSMState( EnemyState.APPEAR );
	}

	//-----------------------------------------------------------
	private void Update()
	{
		// GameManager がなければソーシャル画面にいる.
		if( EL_Singleton<GameManager>.GetInstance() == null ){ return; }
		// メニューが開いていたら、更新処理は行わない.
		if( EL_Singleton<GameManager>.GetInstance().IsOpenMenu ){ return; }
		// シナリオ再生中はイベントオブジェクトと敵の動きは止める.
		if( EL_Singleton<GameManager>.GetInstance().IsScenario() ){ return; }
		
		// 削除を指示されていたらゆっくり消す
		if( mIsDestroy ){
			// The countdown uses frame time and pauses whenever the early returns above skip the
			// frame.
			mDestroySeconds -= Time.deltaTime;
			if( mDestroySeconds > 0.0f ){
				return;
			}
			
			if( IsTrash() ){
				// The trash death effect sits 0.2 units above the renderer's centre, scaled to 0.6
				// of its bounds.
				Renderer trashRenderer = Model.GetComponentInChildren<Renderer>();
				Vector3 position = trashRenderer.bounds.center + Vector3.up * 0.2f;
				Transform effect = (Transform)Instantiate( EL_Singleton<Enemies>.GetInstance().DeathEffectTrash, position, Quaternion.identity );
				effect.localScale = trashRenderer.bounds.size * 0.6f;
			}
			
			Destroy(gameObject);
			return;
		}

		mFSM.Execute();

		// Viewer, dead, hit and trash enemies never time out.
		if( GetFSMState() == EnemyState.VIEWER ){ return; }
		
		if( IsDead() ){ return; }

		// ダメージを受けてたら、時間終了消失しない.
		if( IsHitting() ){ return; }

		// 残す敵かどうか.
		if( Enemies.IsTrashID( EnemyID ) ){ return; }

		// 消滅時間.
		if( (AvailableTime - EL_Singleton<GameManager>.GetInstance().GetDateTimeNow()).TotalSeconds <= 0 ){
			Enemies.ConvertToTrashMonster( this );
			Destroy( gameObject );
		}
	}

	//-----------------------------------------------------------
	private void OnCollisionEnter( Collision iCollision )
	{
		// Collisions are ignored while appearing; a walking enemy that bumps into something stops
		// and idles.
		if( GetFSMState() == EnemyState.APPEAR ){ return; }
		
		if( GetFSMState() == EnemyState.WALK ){
			ChangeFSMState( EnemyState.IDLE );
		}
	}
}
