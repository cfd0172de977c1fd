/*
 * Plays a character's transformation as a step machine. Setup fades the screen out and hides ads.
 * Update then shows the element background and both character images, waits for loading, fades in
 * with the animation, a sound and two effects, waits for the animation to end and a touch, fades
 * out, tears everything down, releases unused assets, fades back in and shows ads again.
 * mCharacterID stays nonzero from Setup until teardown, which IsShowing reports.
 */
using UnityEngine;

public class Transformation : MonoBehaviour
{
	public GameObject[] Backgrounds;
	public GameObject CharacterImageA;
	public GameObject CharacterImageB;
	public EL_ObjectLinker Effect_000_Linker;
	public EL_ObjectLinker Effect_001_Linker;
	private Animation mAnimation;
	private int mCharacterID;
	private AsyncOperation mUnloadOperation;
	private Transform mEffect_000;
	private Transform mEffect_001;
	private int mStep;

	public bool IsShowing()
	{
		return mCharacterID != 0;
	}

	public bool Setup(int iCharacterID)
	{
		// Refuses to start during another fade, because step 0 waits for the end of the fade
		// started here.
		if (EL_ScreenFade.IsFading()) {
			return false;
		}
		mCharacterID = iCharacterID;
		mStep = 0;
		this.enabled = true;
		EL_ScreenFade.Fade(false);
		Native.SetAdmobVisibility(false);
		return true;
	}
	
	private void Awake()
	{
		mAnimation = this.animation;
		foreach (GameObject aBG in Backgrounds) {
			aBG.SetActiveRecursively(false);
		}
		CharacterImageA.SetActiveRecursively(false);
		CharacterImageB.SetActiveRecursively(false);
		mCharacterID = 0;
		mUnloadOperation = null;
		mEffect_000 = null;
		mEffect_001 = null;
		mStep = -1;
		this.enabled = false;
	}
	
	private void Update()
	{
		switch (mStep) {
			case 0:
				// フェードイン待ち
				if (EL_ScreenFade.IsFading() == false) {
					// The element value indexes Backgrounds directly, so Backgrounds needs one
					// entry per element value.
					int anElementID = (int)Players.GetPlayer(mCharacterID).Element;
					Backgrounds[anElementID].SetActiveRecursively(true);
					CharacterImageA.SetActiveRecursively(true);
					CharacterImageB.SetActiveRecursively(true);
					// The same character is loaded into both images, differing only in the second
					// argument.
					CharacterImageA.GetComponent<CharacterImage>().Load(mCharacterID, false);
					CharacterImageB.GetComponent<CharacterImage>().Load(mCharacterID, true);
					++mStep;
				}
				break;
			case 1:
				// キャラ画像読込み待ち
				if (CharacterImageA.GetComponent<CharacterImage>().IsLoading() == false &&
					CharacterImageB.GetComponent<CharacterImage>().IsLoading() == false) {
					++mStep;
				}
				break;
			case 2:
				// ImageInWaitの解放終了待ち
				if (mUnloadOperation == null || mUnloadOperation.isDone) {
					EL_ScreenFade.Fade(true);
					mUnloadOperation = null;
					mAnimation.Play();
					EL_Singleton<SE>.GetInstance().PlayTransformationExecuteSound();
					mEffect_000 = Effect_000_Linker.Create();
					mEffect_001 = Effect_001_Linker.Create();
					mEffect_000.localScale = new Vector3(1, 1, 1);
					mEffect_001.localScale = new Vector3(1, 1, 1);
					++mStep;
				}
				break;
			case 3:
				// 再生終了でタッチ受付
				EL_InputManager.Touch aTouch = new EL_InputManager.Touch();
				// A touch counts only when it ends and only after the animation stops, so taps
				// during playback are ignored.
				if (mAnimation.isPlaying == false &&
					EL_InputManager.GetTouch(out aTouch) &&
					aTouch.phase == TouchPhase.Ended) {
					// バトルシーンに戻る
					EL_ScreenFade.Fade(false);
					++mStep;
				}
				break;
			case 4:
				// フェードアウト待ち
				if (EL_ScreenFade.IsFading() == false) {
					foreach (GameObject aBG in Backgrounds) {
						aBG.SetActiveRecursively(false);
					}
					CharacterImageA.GetComponent<CharacterImage>().Unload();
					CharacterImageB.GetComponent<CharacterImage>().Unload();
					CharacterImageA.SetActiveRecursively(false);
					CharacterImageB.SetActiveRecursively(false);
					Destroy(mEffect_000.gameObject);
					Destroy(mEffect_001.gameObject);
					mEffect_000 = null;
					mEffect_001 = null;
					// The release starts only after the images are unloaded and the effects
					// destroyed, and step 5 waits for it before fading in.
					mUnloadOperation = Resources.UnloadUnusedAssets();
					++mStep;
				}
				break;
			case 5:
				if (mUnloadOperation == null || mUnloadOperation.isDone) {
					EL_ScreenFade.Fade(true);
					// Cleared before the final fade, so IsShowing is already false while the
					// screen fades back.
					mCharacterID = 0;
					++mStep;
				}
				break;
			case 6:
				if (EL_ScreenFade.IsFading() == false) {
					this.enabled = false;
					Native.SetAdmobVisibility(true);
					mStep = -1;
				}
				break;
		}
	}
}
