/*
 * Rotates the camera about its up axis from horizontal drags, but only in the GameManager's view
 * mode. Each drag frame's angle goes into a ring buffer. On release, CalculateVelocity turns the
 * buffer into an inertial speed that Update applies each frame and shrinks by DecayRate. A drag
 * that starts over the UI layer, as hit by a ray from UICamera, is ignored.
 */
using UnityEngine;

public class GameCamera : MonoBehaviour
{
	//慣性を有効にするスワイプ速度の最大値（これ以下なら無視する）。
	private const float IGNORE_VELOCITY_RANGE = 1f;

	//UIのカメラ。
	public Camera UICamera;

	//ドラッグでの操作量に乗算する倍率。
	public float AngleRate;

	//慣性の減少の速さ（これが1以上になると慣性が減衰しないので注意）。
	public float DecayRate;

	//スワイプ速度の計算に使用するサンプリング数。
	public int SamplingCount;


	//UIのレイヤを示すビットマスク。
	private int mUIMask;

	//ひとつ前のタッチ入力情報。
	private float mPreviousX;
	private float[] mSamples;
	/// <summary>
	/// Next slot to write; once the buffer has wrapped, it also holds the oldest sample.
	/// </summary>
	private int mSampleIndex;

	//タッチ入力中かどうか。
	private bool mIsTouch;

	//スワイプ速度。
	private float mVelocity;


	public GameCamera()
	{
	}

	//サンプル配列を初期化する。
	private void InitializeSamples()
	{
		if (mSamples == null) {
			return;
		}
		for (int i = 0; i < mSamples.Length; ++i) {
			mSamples[i] = 0;
		}
		mSampleIndex = 0;
	}
	//サンプル配列が壊れていないか、要素数が間違っていないか確認する。
	private void CheckSamples()
	{
		//最低1つはないと……。
		if (SamplingCount < 1) {
			SamplingCount = 1;
		}
		// This runs every frame, so changing SamplingCount in the inspector reallocates and clears
		// the buffer.
		if (mSamples == null || mSamples.Length != SamplingCount) {
			mSamples = new float[SamplingCount];
			InitializeSamples();
		}
	}
	
	//サンプルからスワイプ速度を計算する。
	private float CalculateVelocity()
	{
		//まずはタップやスワイプの場合、指の移動量は0になってるかもしれないので、
		//指を離した直前でスワイプしてた方向に、かつ、絶対値が最大なものを取得する。
		//また、フリック中に向きを変えている時も速度は0になるはずだが、
		//これは今の速度と逆向きになってたら停止させることで対応。
		float velocity = 0;
		for (int i = 0; i < mSamples.Length; ++i) {
			// Samples are read from oldest to newest; for example, samples 2, 5, -1, -3 give 2,
			// then 5, then a reset and -1, then -3.
			float sample = mSamples[(mSampleIndex + i) % mSamples.Length];
			if (sample == 0) {
				continue;
			}
			//逆向きになってたら停止させる。
			if (velocity > 0 && sample < 0) {
				velocity = 0;
			} else if (velocity < 0 && sample > 0) {
				velocity = 0;
			}
			//絶対値が最大だったら記憶する。
			if (Mathf.Abs(sample) > Mathf.Abs(velocity)) {
				velocity = sample;
			}
		}
		return velocity;
	}

	private void Awake()
	{
		//レイヤをビットマスク化しておく。
		mUIMask = (int)Game.CreateLayerMask(new[] { Game.Layer.UI });

		//初期化しておく。
		mPreviousX = 0;
		mSamples = null;
		mSampleIndex = 0;
		mIsTouch = false;
		mVelocity = 0;
		CheckSamples();
	}

	private void Update()
	{
		// Outside view mode even the inertia stops, but mVelocity is kept.
		if (!EL_Singleton<GameManager>.GetInstance().IsViewMode) {
			return;
		}
		CheckSamples();

		//タッチ入力があるかどうか。
		EL_InputManager.Touch touch = default(EL_InputManager.Touch);
		// Every touch, including the one that begins, updates mPreviousX, so the first drag frame
		// measures from the touch-down point.
		if (EL_InputManager.GetTouch(out touch)) {
			//まず開始時であれば、UIヒットかどうかを調べる。
			if (touch.phase == TouchPhase.Began) {
				//指が触れている座標のレイを作る。
				Ray ray = UICamera.ScreenPointToRay(touch.position);
				//レイがUIに当たってなかったらOK。
				mIsTouch = !Physics.Raycast(ray, float.PositiveInfinity, mUIMask);
				if (mIsTouch) {
					//慣性をリセットしておく。
					InitializeSamples();
					mVelocity = 0;
				}
			} else if (mIsTouch) {
				if (touch.phase == TouchPhase.Ended) {
					//慣性の方向と大きさを決める（逆方向なら止める）。
					mVelocity = CalculateVelocity();
					//慣性を有効にするスワイプ速度に満たない場合は、慣性をなしにする。
					if (Mathf.Abs(mVelocity) <= IGNORE_VELOCITY_RANGE) {
						// The threshold is in degrees per frame, since the samples are per-frame
						// angles.
						mVelocity = 0;
					}
				} else {
					//回転量を算出する。
					float deltaAngle = (mPreviousX - touch.position.x) * AngleRate;

					//回転する。
					transform.Rotate(Vector3.up, deltaAngle);

					//保留する。
					mSamples[mSampleIndex] = deltaAngle;
					// Wrapping the index overwrites the oldest sample once the buffer is full.
					mSampleIndex = (mSampleIndex + 1) % mSamples.Length;
				}
			}
			//記憶する。
			mPreviousX = touch.position.x;
		}
		//スワイプの慣性を反映させる。
		transform.Rotate(Vector3.up, mVelocity);
		//慣性を大きさを小さくする。
		mVelocity *= DecayRate;
	}
}
