/*
 * Waits for the child Animation to stop playing, then schedules its own GameObject for destruction
 * after DestroyTime seconds.
 */
using UnityEngine;

// アニメが終わり次第死滅する機能を持つクラス.
public class AnimationEndDestroy : MonoBehaviour {

	public float DestroyTime;										// 死滅するまでの時間(秒).

	private Animation mAnimation;									// アニメーションクラス.

	// 初期化.
	void Start()
	{	
		mAnimation = GetComponentInChildren< Animation >();	// 子のアニメーションクラスを取得.
	}

	// 更新.
	void Update()
	{
		// Once playback has ended, every later Update repeats the Destroy call until the object is
		// gone.
		if( mAnimation.isPlaying ) { return; }				// アニメーションが終わっていなければ、処理を返す.

		GameObject.Destroy( gameObject, DestroyTime );			// 自分を破棄する.
	}
}
