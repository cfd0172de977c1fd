/*
 * Once Scratch names an object to notify, fades each of the ScratchImages from opaque to
 * transparent over ScratchSeconds and hides it in turn; after the last one it sends
 * OnScratchFinish and stops.
 */
using UnityEngine;

public class ScratchUI : MonoBehaviour
{
	public float ScratchSeconds;
	public UIButton[] ScratchImages;
	private GameObject mCallbackObject;
	private int mScratchIndex;
	private float mSeconds;

	public void Scratch(GameObject iCallbackObject)
	{
		mCallbackObject = iCallbackObject;
	}

	private void Awake()
	{
		mCallbackObject = null;
		mScratchIndex = 0;
		mSeconds = 0;
	}
	
	private void Update()
	{
		if (mCallbackObject == null) {
			return;
		}
		mSeconds += Time.deltaTime;
		if (mSeconds >= ScratchSeconds) {
			ScratchImages[mScratchIndex].Hide(true);
			++mScratchIndex;
			mSeconds = 0;
			if (mScratchIndex >= ScratchImages.Length) {
				mCallbackObject.SendMessage("OnScratchFinish");
				mCallbackObject = null;
				return;
			}
		}
		Color aColor = Color.white;
		// Alpha falls linearly: with ScratchSeconds 1 and 0.25 s elapsed, it is 0.75.
		aColor.a = (ScratchSeconds - mSeconds) / ScratchSeconds;
		ScratchImages[mScratchIndex].SetColor(aColor);
	}
}
