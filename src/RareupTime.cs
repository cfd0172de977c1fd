/*
 * Shows the hours and minutes left on the rare-up item, hiding all child objects while the item is
 * unavailable. The digits are redrawn only when the minute part changes. mMinutes starts at -1,
 * and is reset to -1 when the item becomes available again, which forces a redraw; e.g. 1h05m30s
 * left shows 1 and 5.
 */
using UnityEngine;

public class RareupTime : MonoBehaviour
{
	public UI_Numbers UIHours;
	public UI_Numbers UIMinutes;

	private bool mIsActive = false;
	private int mMinutes = -1;

	// Use this for initialization
	private void Start()
	{
		UIHours.SetMaxLength(2);
		UIHours.SetWidth(20.0f, 1);
		UIMinutes.SetMaxLength(2);
		UIMinutes.SetWidth(20.0f, 1);
		mIsActive = Enemies.IsAvailableRareUpItem();
		SetChildrenActive(mIsActive);
	}
	
	private void Update()
	{
		if(!Enemies.IsAvailableRareUpItem())
		{
			if(mIsActive)
			{
				mIsActive = false;
				SetChildrenActive(false);
			}
			return;
		}
		if(!mIsActive)
		{
			mIsActive = true;
			SetChildrenActive(true);
			mMinutes = -1;
		}
		
		System.TimeSpan aTimeSpan = Enemies.RareUpItemAvailableTime - System.DateTime.Now;
		if(aTimeSpan.Minutes != mMinutes)
		{
			mMinutes = aTimeSpan.Minutes;
			UIHours.SetValue(aTimeSpan.Hours);
			UIMinutes.SetValue(mMinutes);
		}
	}
	
	private void SetChildrenActive(bool iIsActive)
	{
		foreach (Transform aTransform in transform)
		{
			aTransform.gameObject.SetActiveRecursively(iIsActive);
		}
	}
	
}
