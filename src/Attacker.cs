/*
 * Singleton that gates touch input and runs the attack state machine. Update returns early while a
 * menu, dialog, scenario, transformation sequence or tutorial lock is active. Otherwise it calls
 * UpdateMagic, which reloads the attack prefab and caches the weight and reload time only when the
 * current magic's ID changes. Unless view mode is on or there is no active player, it then sets
 * IsTouch from the touch phase and a UI raycast and runs the FSM. The FSM's state reads
 * AttackResource, IsTouch and MagicReloadSeconds.
 */
using UnityEngine;

// 攻撃の入力とステートを管理するクラス.
public class Attacker : EL_Singleton< Attacker > 
{
	// メンバ変数一覧.
	private const string ATTACK_RESOURCE_PATH_FORMAT = "Objects/Attacks/Attack_{0:000}";		// 攻撃モーションのリソースパスのフォーマット.

	public Camera UICamera;						// 入力値に使うカメラ.
	public float MaxWeight;						// 魔法の重さの上限値.
	public Transform AttackEffect;				// 攻撃エフェクト.

	private EL_FSM< AttackType, Attacker > mFSM;// ステートマシン.
	private int mMagicID;						// キャッシュしてる魔法のID.

	// プロパティに近い.
	public bool			IsTouch				{ get; private set; }		// 入力操作を行っているかどうか.
	public Transform	AttackResource		{ get; private set; }		// 攻撃生成オブジェクト.
	public AttackType	AttackResourceType	{ get; private set; }		// 攻撃生成オブジェクトのタイプ.
	public Transform	MagicResource		{ get; private set; }		// 魔法生成オブジェクト.
	public float		MagicWeight			{ get; private set; }		// 魔法の重さ.
	public float		MagicReloadSeconds	{ get; private set; }		// 魔法の再使用秒.

	// 魔法を更新する.
	public void UpdateMagic()
	{
		Magic current = Magics.GetCurrentMagic();
		if( current == null ) { return; }
		// Initialize sets mMagicID to -1, so the first magic with any other ID triggers a load;
		// after that, the rest runs only when the ID changes.
		if( current.ID == mMagicID ) { return; }

		// 魔法のリソースが変更されていたら、リソース変更.
		if( MagicResource != null ) {
			// 魔法のリソースの削除.
			Destroy( MagicResource.gameObject );
			MagicResource = null;
		}

		if( ( current.AttackType != AttackResourceType ) ||
		    ( AttackResource == null ) ) {
			// 攻撃生成オブジェクトの更新.
			AttackResource = null;
			// The attack type is formatted with three digits, e.g. type 1 loads
			// "Objects/Attacks/Attack_001".
			AttackResource = (Transform)Resources.Load( string.Format( ATTACK_RESOURCE_PATH_FORMAT, (int)current.AttackType ), typeof(Transform) );
			AttackResourceType = current.AttackType;
		}

		// ステートの変更.
		mFSM.ChangeState( current.AttackType );

		// 各種値のキャッシュ.
		mMagicID = current.ID;
		MagicWeight = current.Weight;
		MagicReloadSeconds = current.ReloadSeconds;

		EL_Singleton<SE>.GetInstance().SetMagicSound(current.Element, current.ElementRank);

	}

	// 初期化メソッド.
	protected override void Initialize()
	{
		// ステートマシンの作成.
		mFSM = new EL_FSM< AttackType, Attacker >( this );
		mMagicID = -1;
		MagicResource = null;
		AttackResource = null;
		IsTouch = false;
		MagicWeight = 0.0f;
		MagicReloadSeconds = 0.0f;

		// Only AttackType.RANGE is registered here, while UpdateMagic passes the magic's own
		// AttackType to ChangeState.
		mFSM.AddState< AttackerState_Nomal >( AttackType.RANGE );
	}

	// 更新メソッド.
	private void Update()
	{
		// ゲームの更新が始まらない状況だったら、処理しない.
		if( EL_Singleton< GameManager >.GetInstance().IsOpenMenu ) { return; }
		if( GUIManager.IsOpenDialog() ) { return; }
		if( EL_Singleton< GameManager >.GetInstance().IsScenario() ) { return; }
		if( Players.IsRunningTransformationSequence() ) { return; }

		// チュートリアル中の調整.
		if( !EL_Singleton< Tutorial >.GetInstance().IsAttackable() ) {
			return;
		}

		// 魔法の更新.
		UpdateMagic();



		// モードチェック.
		if( EL_Singleton< GameManager >.GetInstance().IsViewMode ) {
			return; // ビューモードだったら、攻撃しない.
		}

		if(PlayerParty.GetActivePlayer() == null){
			return;
		}

		// 画面をタッチしてない状況だったら、処理しない.
		EL_InputManager.Touch touch;
		if( EL_InputManager.GetTouch( out touch ) ) {
			if( ( touch.phase == TouchPhase.Began ) ||
			    ( touch.phase == TouchPhase.Stationary ) ||
			    ( touch.phase == TouchPhase.Moved ) ) {
				// タッチ情報からレイを作る.
				Ray ray = UICamera.ScreenPointToRay( touch.position );
				// A touch that hits a UI-layer collider is left to the UI and does not set IsTouch
				// to true.
				if( !Physics.Raycast( ray, Mathf.Infinity, Game.CreateLayerMask( Game.Layer.UI ) ) ) {
					IsTouch = true;		// タッチ中.
				}
			}
			else {
				// Phases other than Began, Stationary and Moved clear IsTouch. If GetTouch returns
				// false, IsTouch keeps its previous value.
				IsTouch = false;
			}
		}


		// ステートの更新.
		mFSM.Execute();
	}
}
