/*
 * Turns a trigger contact into an enemy reaction. OnTriggerEnter passes the collider to OnTrigger.
 * OnTrigger accepts only bodies whose tag starts with "Enemy_" and writes the active player's ID,
 * this attack's position and its sphere radius onto the EnemyController. It then makes that body
 * the target just for the OnAttack call. OnAttack either reports a rare hit on a non-trash enemy
 * or moves the enemy to the dead layer with a reaction chosen from the element that Awake read
 * from the current magic.
 */
using UnityEngine;

public class Attack : MonoBehaviour {

	// メンバ変数一覧.
	public Transform DeathEffect;				// エネミー死亡時のエフェクト.

	private GameObject mTarget;					// 照準(制限半径).
	private float mWeight;						// 重量(エネミーの重量より軽い場合は、エネミーは吹き飛び、重い場合は押し返される).
	private ELEMENT_TYPE mElementType;			// プレイヤーが操るエレメント.
	private UI_Information mInformation;		// UI Information

	// 当たった時の処理をするメソッド.
	public virtual void OnAttack()
	{
		// ターゲットが取得出来なかったら処理しない.
		if( GetTarget() == null ) { return; }

		// ターゲットからエネミーコントローラを取得.
		EnemyController controller = GetTarget().GetComponent< EnemyController >();
		// Enemies that are still appearing, already dead or already being hit are skipped, so a
		// single enemy does not take overlapping hits.
		if( ( controller == null ) || controller.IsAppear() || controller.IsDead() || controller.IsHitting() ) { return; } // コントローラがない、または、出現中・死亡中・被弾中.

		// A non-trash enemy is defeated only while the active player is transformed and has
		// transformation time left; otherwise it gets only a hit effect and a rare-hit notice.
		if( !controller.IsTrash() ) {
			//変身後は撃破できてしまう.
			if( !( ( PlayerParty.GetActivePlayer().GetCurrentTransformationSeconds() > 0 ) && PlayerParty.IsTransformedPlayer( PlayerParty.ActivePosition ) ) ) {
				Transform hiteffect = (Transform)Instantiate( EL_Singleton< Enemies >.GetInstance().HitEffectRare, controller.transform.position, Quaternion.identity );	// 当たったエフェクトの生成.
				// 大きさの変更
				Vector3 scale = hiteffect.localScale;
				// The effect is stretched to the enemy capsule's height plus 0.5, e.g. a capsule
				// 2.0 high gives a y scale of 2.5.
				scale.y = ( controller.GetComponent< CapsuleCollider >().bounds.size.y+0.5f );
				hiteffect.localScale = scale;

				mInformation.RareHit();
				return;
			}
		}
		
		controller.gameObject.layer = (int)Game.Layer.ENEMY_DEAD;					// 今後、当たり判定を検出しないレイヤーに変更する.

		// エネミーにリアクションを指示する.
		EnemyState reaction = EnemyState.DEAD;

		// プレイヤーの操るエレメントに応じて、リアクションを変更する.
		if(      mElementType == ELEMENT_TYPE.THUNDER ) { reaction = EnemyState.HIT_NUMBNESS; } 		// 雷:「麻痺させる」.
		else if( mElementType == ELEMENT_TYPE.EARTH  ) { reaction = EnemyState.HIT_KNOCK_UP; } 			// 地:「打ち上げる」.
		else if( mElementType == ELEMENT_TYPE.FIRE   ) { reaction = EnemyState.HIT_BURNING; } 			// 火:「燃やす」.
		else if( mElementType == ELEMENT_TYPE.WIND   ||
		         mElementType == ELEMENT_TYPE.WATER  ) { reaction = EnemyState.HIT_BLOW_UP; }				// 風・水:「吹き飛ばす」.


		// If the element matches none of the checks above, the reaction stays DEAD.
		controller.ChangeFSMState( reaction );  // エネミーにリアクションを指示する.
	}

	// 消滅メソッド.
	public void Destroy()
	{
		GameObject.Destroy( gameObject );
	}

	// 照準をセットする.
	public void SetTarget( GameObject iTarget )
	{
		mTarget = iTarget;
	}

	// 照準を取得する.
	public GameObject GetTarget()
	{
		return mTarget;
	}

	// 重量を取得する.
	public float GetWeight()
	{
		return mWeight;
	}

	// 初期化メソッド.
	protected void Awake()
	{
		mTarget = null;													// 照準を未初期化にする.

		// 重量を取得.
		mWeight = Magics.GetCurrentMagic().Weight;						// 現在の魔法から重量を取得する.

		// 魔法のエレメントタイプを取得.
		mElementType = Magics.GetCurrentMagic().Element;				// エレメントタイプの取得.

		// 情報クラスの参照を取得.
		mInformation = GameObject.FindGameObjectWithTag ("UI_Information").GetComponent<UI_Information>();
	}

	// 当たった時の処理.
	private void OnTrigger( Collider iCollider )
	{
		// 当たり判定から、ゲームオブジェクトを取得できなかったら、処理を返す.
		Rigidbody body = iCollider.attachedRigidbody;
		if( body == null ) { return; }
		GameObject target = body.gameObject;

		// 敵不法侵入(タグに"Enemy_"と付くものは全て処理対象にすると一応敵だから).
		if( !target.tag.StartsWith( "Enemy_" ) ) { return; }

		// 前の照準を一時保存.
		GameObject prevTarget = mTarget;
		
		// 次の照準を作成.
		mTarget = target;
		
		// 相手にアタックしたプレイヤー (番号と位置とパワー) を教えてあげる.
		EnemyController controller = mTarget.GetComponent< EnemyController >();
		controller.AttackedPlayerID = PlayerParty.GetActivePlayer().ID;
		controller.AttackedPosition = transform.position; // 中心.
		// 攻撃範囲を取得
		SphereCollider col = gameObject.GetComponent<SphereCollider>();
		// The trigger sphere's radius is passed on as the attack power; Attack_Range sets that
		// radius from the magic's Range.
		controller.AttackedPower = col.radius;
		
		// ターゲットに対して特殊効果 (消滅以外).
		OnAttack();

		// 照準を元に戻す.
		mTarget = prevTarget;
	}

	// オブジェクトの当たり判定.
	private void OnTriggerEnter( Collider iCollider )
	{
		OnTrigger( iCollider );
	}
}
