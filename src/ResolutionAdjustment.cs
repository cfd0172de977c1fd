/*
 * Rescales the object from its Awake-time scale, so repeated calls never compound; AUTO squashes
 * the height when iScaleWidth is below 1, e.g. 0.8 sets y to 0.8 times the default, and otherwise
 * divides the width, e.g. 1.25 sets x to 0.8 times the default.
 */
using UnityEngine;

public class ResolutionAdjustment : MonoBehaviour
{
	public enum AdjustType
	{
		AUTO = 0,
		WIDTH,
		HEIGHT,
	}
	
	public AdjustType AdjustmentType;
	private Vector3 mDefaultScale;
	
	private void OnResolutionAdjustment(float iScaleWidth) 
	{
		Vector3 aScale = mDefaultScale;
		
		AdjustType aAdjustType = AdjustmentType;
		if(aAdjustType == AdjustType.AUTO) aAdjustType = (iScaleWidth < 1.0f) ? AdjustType.HEIGHT : AdjustType.WIDTH;
		switch(aAdjustType)
		{
		case AdjustType.WIDTH:	aScale.x *= 1.0f / iScaleWidth;	break;
		case AdjustType.HEIGHT:	aScale.y *= iScaleWidth;		break;
		}
		transform.localScale = aScale;
	}
	
	private void Awake()
	{
		mDefaultScale = transform.localScale;
	}
}
