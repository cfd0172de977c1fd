/*
 * Plays a two-stage completion animation. StartAnimation shows the child UIButton and plays
 * "UI_Complete_Start", and Update switches to "UI_Complete" once that clip ends. StopAnimation
 * hides the button again and stops playback. Start must run before either call, because mButton is
 * fetched there.
 */
using UnityEngine;

// 「Finish!」画像のアニメーションのクラス.
public class AnimationComplete : MonoBehaviour {

	// メンバ変数一覧.
	private UIButton mButton;				// 「Finish!」画像のボタンオブジェクト.
	private bool mIsStartAnim;				// 「Start」アニメを再生中かどうか.
	private Animation mAnimation;

	// 再生中かどうかを取得.
	public bool IsPlaying() 
	{
		// Returns false before the first StartAnimation, because the Animation component is
		// fetched only in that method.
		if( mAnimation == null ) { return false; }
		return mAnimation.isPlaying;
	}

	// アニメ開始時に呼ぶ「Start」メソッド.
	public void StartAnimation()
	{
		mButton.Hide( false );
		mAnimation = GetComponent< Animation >();
		mAnimation.Stop();
		mAnimation.Play( "UI_Complete_Start" );	// 「Start」アニメを再生する.
		mIsStartAnim = true;
	}

	// アニメを止める.
	public void StopAnimation()
	{
		mButton.Hide( true );
		mAnimation.Stop();
		mIsStartAnim = false;
	}

	// 初期化メソッド.
	void Awake()
	{
		mButton = null;
		mAnimation = null;
		mIsStartAnim = false;
	}

	// UIButtonを非表示にしておく.
	void Start() 
	{		
		mButton = GetComponentInChildren< UIButton >();
		mButton.Hide( true );
	}

	// Update更新.
	void Update() 
	{
		// アニメが始まっていなければ返す.
		if( !mIsStartAnim ) { return; }

		// アニメ開始時かつ、「Start」アニメが終了したら、
		// 「Finish!」アニメを再生する.
		if( mIsStartAnim && (!mAnimation.IsPlaying( "UI_Complete_Start" )) ) {
			mAnimation.Play( "UI_Complete" );
			mIsStartAnim = false;
		}
	}
}
