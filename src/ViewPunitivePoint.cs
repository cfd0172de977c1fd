/*
 * Polls PunitivePoint.Get() each frame and redraws the digits only when the value changes, sized
 * to the digit count of PunitivePoint.MAX.
 */
using UnityEngine;

public class ViewPunitivePoint : MonoBehaviour
{
	public UI_Numbers	UIPunitivePoints;

	int	mPunitivePoint;

	private void Awake()
	{
		mPunitivePoint = -1;
		UIPunitivePoints.SetMaxLength( PunitivePoint.MAX.ToString().Length );
		UIPunitivePoints.SetWidth( 20, 1 );
	}
	private void Update()
	{
		if( mPunitivePoint != PunitivePoint.Get() )
		{
			mPunitivePoint = PunitivePoint.Get();
			UIPunitivePoints.SetValue( mPunitivePoint );
		}
	}
}
