/*
 * Shows an item count as up to three digits, or shows a buy icon when the count is zero or less.
 * SetCount only stores the value, and Update redraws when it differs from the last drawn value.
 */
using UnityEngine;

public class ViewItemCount : MonoBehaviour
{
	public bool				HideAtStart = true;

	public UIButton			IconBuy;
	public UI_Numbers		ItemCount;

	private int				mViewCount;
	private int				mCurrentCount;
	private bool			mIsHide;

	public void SetCount(int iCount)
	{
		mCurrentCount = iCount;
	}

	public void SetHide(bool iHide)
	{
		IconBuy.Hide( iHide );
		ItemCount.SetMaxLength( 3 );
		ItemCount.SetWidth( 18, -1 );
		ItemCount.SetHide( iHide );
		mIsHide = iHide;

		// After a reset, the stored -99 differs from the count 0, so the next Update redraws.
		ResetCount();
	}
	private void ResetCount()
	{
		mCurrentCount = 0;
		mViewCount = -99;	// HACK : 変化を通知するために無効な値.
	}

	private void Awake()
	{
		SetHide( HideAtStart );
	}
	
	private void Update ()
	{
		if( mIsHide )
			return;

		if( mCurrentCount != mViewCount )
		{
			ItemCount.SetValue( mCurrentCount );
			mViewCount = mCurrentCount;

			IconBuy.Hide( mCurrentCount > 0 );
			ItemCount.SetHide( mCurrentCount <= 0 );
		}
	}
}
