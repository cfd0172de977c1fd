/*
 * Singleton that picks the background music every frame by priority: scenario first, then any
 * counted super rare enemy, then fever time with a transformed player, then the main clip. A
 * changed choice sets the target clip and volume. Only the switch back to Main fades out, lowering
 * the volume by mFadeOutSpead per frame; after that the clip is swapped and restarted in a loop.
 */
using UnityEngine;

public class BGM : EL_Singleton< BGM > 
{
	// メンバ変数一覧.
	public AudioClip	Main;				// メイン.
	public AudioClip	Transformation;		// 変身.
	public AudioClip	SuperRare;			// スーパーレア.
	public AudioClip	Scenario;			// シナリオ.

	private AudioSource	mBGM;				// BGM用の音源.
	private float		mVolume;			// 音量.
	private AudioClip	mCurrentClip;		// 再生中のクリップ.
	private bool		mIsFadeOut;			// フェードアウトかどうか.
	private float		mFadeOutSpead;		// フェードアウトの速さ.

	private bool mIsMute;					// ミュートかどうか

	public void SetMute( bool iIsMute )
	{
		this.mIsMute = iIsMute;
	}

	public bool IsMute()
	{
		return this.mIsMute;
	}

	// 初期化メソッド.
	protected override void Initialize()
	{
		mBGM = audio;										// 音源を取得.
		mCurrentClip = Main;								// 再生中のクリップをメインに.
		mVolume = 1.0f;										// 音量の初期化.
		mIsFadeOut = false;									// フェードアウトのフラグ.
		mFadeOutSpead = 0.01f;								// フェードアウトの速さ.
	}

	// 更新メソッド.
	void Update()
	{
		// 音源が取得できなかったら、処理を返す.
		if( mBGM == null ) { return; }

		// ミュート状態のときは何も鳴らさない
		if(mIsMute)
		{
			// Muting clears the clip, so after unmuting the code below sees a clip change and
			// restarts the chosen track.
			mBGM.clip = null;
			return;
		}

		GameObject[] SuperRareEnemies = GameObject.FindGameObjectsWithTag( "Enemy_SuperRare" );
		int SuperRareEnemyCount = Enemies.GetEnemyControllerCount( SuperRareEnemies, false );

		// どのクリップを選ぶか?
		bool IsScenario = EL_Singleton< GameManager >.GetInstance().IsScenario();

		if( IsScenario ) {
			if( mBGM.clip != Scenario ) {
				mCurrentClip = Scenario;
				mVolume      = 1.0f;
				mIsFadeOut   = false;
			}
		}
		else if( ( SuperRareEnemies != null ) && ( SuperRareEnemyCount > 0 ) ) {
			if( mBGM.clip != SuperRare ) {
				mCurrentClip = SuperRare;
				mVolume      = 0.3f;
				mIsFadeOut   = false;
			}
		}else if ( WormHoles.IsFeverTime() && PlayerParty.IsExistTaransformedPlayer() ){
			if( mBGM.clip != Transformation ) {
				mCurrentClip = Transformation;
				mVolume      = 0.3f;
				mIsFadeOut   = false;
			}
		}
		else {
			if( mBGM.clip != Main ) {
				mCurrentClip = Main;
				mVolume      = 1.0f;
				mIsFadeOut   = true;
			}
		}

		// 再生中のクリップと再生するクリップが違ったら、切り替えの処理を行う.
		if( (mCurrentClip != null) && (mBGM.clip != mCurrentClip) ) {
			if( mIsFadeOut ) {
				if( mBGM.volume > 0 ) {
					// At 0.01 per frame, a volume of 1.0 needs about 100 frames to reach zero. A
					// volume already at or below zero switches at once.
					mBGM.volume -= mFadeOutSpead;
					return; // 次のフレームで行う.
				}
			}
			mBGM.clip = mCurrentClip;
			mBGM.loop = true;
			mBGM.volume = mIsMute ? 0.0f : mVolume;
			mBGM.Play();
		}
	}

}
