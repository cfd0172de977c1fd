/*
 * Draws an integer as digit prefabs instantiated under locator transforms. Call SetMaxLength
 * first, then SetWidth to set the spacing and direction, then SetValue, which rebuilds every slot.
 */
using UnityEngine;

public class UI_Numbers : MonoBehaviour
{
	public Transform[]	Locators;
	public Transform[]	UINumbers;
	public bool			ZeroPadding;

	private int			mMaxLength;
	private int			mDirection;

	public void SetMaxLength(int iMaxLength)
	{
		mMaxLength = iMaxLength;
	}
	public void SetHide(bool iIsHide)
	{
		foreach( Transform locator in Locators )
			locator.gameObject.SetActiveRecursively( !iIsHide );
	}
	public void SetWidth(float iWidth, int iDirection)
	{
		// Locator 0 stays where it is. Locator i moves to x = -width * i, so higher slots lie
		// further left.
		for( int i = 1; i < Locators.Length && i < mMaxLength; ++i )
		{
			Vector3	position = Vector3.zero;
			position.x = iWidth * i;
			Locators[i].localPosition =  position * -1.0f;
		}
		mDirection = iDirection;
	}
	public void SetValue(int iValue)
	{
		int[]	numbers = new int[mMaxLength];
		int		length = 0;
		// Digits are stored ones-first, so 42 gives {2, 4}. Zero or a negative value gives a
		// single 0.
		for( ; iValue > 0; iValue /= 10 )
		{
			numbers[length] = iValue % 10;
			++length;
		}
		if( length == 0 )
		{
			numbers[length] = 0;
			++length;
		}

		// With a negative direction, a max of 3 and the value 42 leave locator 0 empty, put 2 in
		// locator 1 and put 4 in locator 2. Otherwise locator i shows numbers[i].
		if( mDirection < 0 )
		{
			for( int i = 0; i < mMaxLength; ++i )
			{
				int index = mMaxLength - 1 - i;
				GameManager.DestroyChild( Locators[i] );
				if( index >= length )
					continue;
				index = length - 1 - index;

				Transform child = (Transform)Instantiate( UINumbers[numbers[index]] );
				child.parent		= Locators[i];
				child.localPosition	= Vector3.zero;
				child.localRotation	= Quaternion.identity;
				child.localScale	= Vector3.one;
			}
		}
		else
		{
			for( int i = 0; i < mMaxLength; ++i )
			{
				GameManager.DestroyChild( Locators[i] );
				if( i >= length )
					continue;

				Transform child = (Transform)Instantiate( UINumbers[numbers[i]] );
				child.parent		= Locators[i];
				child.localPosition	= Vector3.zero;
				child.localRotation	= Quaternion.identity;
				child.localScale	= Vector3.one;
			}
		}
	}
}
