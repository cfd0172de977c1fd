using UnityEngine;

public class Attack_Range : Attack {

	public float BurningSeconds;	// 燃焼時間(秒).

	private float mElapsedSeconds;	// 経過時間(秒).

	// 初期化メソッド.
	private new void Awake()
	{
		mElapsedSeconds = 0.0f;		// 経過時間のゼロ初期化.

		// 球の大きさを変更.
		SphereCollider range = GetComponent<SphereCollider>();
		float r = Magics.GetCurrentMagic().Range;
		// The radius is kept from the prefab when the magic gives no range or a range of zero or
		// less.
		if( ( range != null ) && ( r > 0 ) ) {
			range.radius = r;
		}

		// The base Awake runs after the radius is set and reads the same current magic.
		base.Awake();
	}

	// 開始メソッド.
	private void Start ()
	{
		// 魔法による攻撃エフェクトの作成.
		Transform effect = (Transform)Instantiate( Magics.GetMagicResource(), transform.position, Quaternion.identity );
		effect.parent = EL_Singleton< GameManager >.GetInstance().transform;

		EL_Singleton<SE>.GetInstance().PlayMagicSound();
	}

	// 更新メソッド.
	void Update()
	{
		// 経過時間の増分.
		mElapsedSeconds += Time.deltaTime;

		// 一定時間が経過したら、破棄する.
		if( mElapsedSeconds >= BurningSeconds ) {
			// The check is >=, so with BurningSeconds 0 or less it is destroyed on the first Update.
			Destroy();
		}
	}
}
