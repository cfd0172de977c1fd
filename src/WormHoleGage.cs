/*
 * Eases a progress bar toward a target rate each frame and hides the bar while disabled.
 */
using UnityEngine;

public class WormHoleGage : MonoBehaviour
{
	public float		AnimationRate;	// [0 - 1]
	public float		MinimumSpeed;

	private UIProgressBar		mProgressBar;
	private float				mTargetRate;
	private float				mCurrentRate;
	private bool				mEnable;

	public void SetEnable(bool iEnable)
	{
		mEnable = iEnable;
	}
	public bool IsEnable()
	{
		return mEnable;
	}

	public void SetRate(float iRate, bool iImmediate)
	{
		mTargetRate = iRate;

		if( iImmediate == true )
		{
			mCurrentRate = mTargetRate;
		}
	}
	public float GetTargetRate()
	{
		return mTargetRate;
	}
	public float GetCurrentRate()
	{
		return mCurrentRate;
	}

	// Use this for initialization
	private void Awake()
	{
		mEnable = false;
		mProgressBar = GetComponent<UIProgressBar>();
	}

	// Update is called once per frame
	private void Update()
	{
		float	diff = mTargetRate - mCurrentRate;
		float	amount = Mathf.Abs( diff );
		// Each frame's step is a fraction of the remaining gap but at least MinimumSpeed, so going
		// from 1 toward 0 at rate 0.1 gives 0.9. A zero gap takes the first branch when
		// MinimumSpeed is not negative, so diff / amount is not reached.
		float	move = Mathf.Max( amount * AnimationRate, MinimumSpeed );

		if( move >= amount )
			mCurrentRate = mTargetRate;
		else
			mCurrentRate += move * ( diff / amount );

		// The bar shows the inverse, so a rate of 0.25 fills 0.75.
		mProgressBar.Value = 1.0f - mCurrentRate;
		mProgressBar.Hide( mEnable == false );
	}
}
