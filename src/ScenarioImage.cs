/*
 * Switches the scenario's background picture from one Scene to the next, either by fading a
 * full-screen panel over the change or by fading the new picture in over the old one. SwitchScene
 * arms a step counter and enables the component, and Update then runs the matching step machine
 * each frame until the step returns to -1 and the component disables itself. Pictures are loaded
 * by a coroutine that shares mLoadImageName with the step machines: a non-null name means a load
 * is in flight, and clearing it makes the coroutine drop its result at its next check. Two
 * Images/Faces slots take turns as front and back, and SwapImage exchanges their depths.
 */
using UnityEngine;
using System.Collections;

public class ScenarioImage : MonoBehaviour
{
	/// <summary>
	/// Starting size of the textures handed to LoadImageIntoTexture for plain and base pictures.
	/// </summary>
	private const int TEXTURE_WIDTH = 320;
	private const int TEXTURE_HEIGHT = 480;
	public GameObject FadePanel;
	public GameObject[] Images;
	public GameObject[] Faces;
	public Material[] Materials;
	private ScenarioController mController;
	/// <summary>
	/// Depth of each Images entry as placed in the scene, captured in Awake before any swap moves
	/// it; SwapImage gives the front slot the depth of entry 0 and the back slot the depth of entry
	/// 1.
	/// </summary>
	private float[] mImageZ;
	private AsyncOperation mUnloadOperation;
	private Scene mCurrentScene;
	/// <summary>
	/// Which of the two slots is in front; GetBackIndex gives the other, so only slots 0 and 1 take
	/// part in swaps.
	/// </summary>
	private int mCurrentIndex;
	/// <summary>
	/// -1 means idle; 0 to 2 are the steps of Update_Fade or Update_Over.
	/// </summary>
	private int mCurrentStep;
	private Color mCurrentColor;
	private float mCurrentSeconds;
	/// <summary>
	/// Name being loaded by LoadImage_Coroutine; setting it to null cancels that load at its next
	/// check.
	/// </summary>
	private string mLoadImageName;

	public void Setup(ScenarioController iController)
	{
		mController = iController;
	}

	/// <summary>
	/// Busy while a load is pending or a switch step is running, so SwitchScene refuses to start
	/// over an unfinished switch.
	/// </summary>
	public bool IsAnimation()
	{
		return mLoadImageName != null || mCurrentStep != -1;
	}

	/// <summary>
	/// Returns false and changes nothing while busy; otherwise it resets the timer, picks the panel
	/// color and enables Update to drive the switch.
	/// </summary>
	public bool SwitchScene(Scene iScene)
	{
		if (IsAnimation()) {
			return false;
		}
		// シーン切り替え設定
		mCurrentScene = iScene;
		mCurrentStep = 0;
		mCurrentSeconds = 0;
		// Grey start color: FADE replaces it with black or white, NONE keeps the grey with alpha
		// 0, and OVER only uses its alpha.
		mCurrentColor.r = mCurrentColor.g = mCurrentColor.b = 0.5f;
		mCurrentColor.a = 1;
		if (mCurrentScene.Type == Scene.SwitchType.FADE) {
			FadePanel.SetActiveRecursively(true);
			switch (mCurrentScene.Color) {
				case Scene.SwitchColor.BLACK:
					mCurrentColor = Color.black;
					break;
				case Scene.SwitchColor.WHITE:
					mCurrentColor = Color.white;
					break;
				case Scene.SwitchColor.NONE:
					mCurrentColor.a = 0;
					break;
			}
		}
		else {
			FadePanel.SetActiveRecursively(false);
		}
		this.enabled = true;
		return true;
	}
	
	/// <summary>
	/// Stops a switch at once by hiding the panel and both slots and clearing mLoadImageName, so a
	/// running coroutine discards its texture; the asset release it starts is waited for by step 1
	/// of the next switch.
	/// </summary>
	public void Terminate()
	{
		FadePanel.SetActiveRecursively(false);
		for (int i = 0; i < Images.Length; ++i) {
			UnloadImage(i);
		}
		mCurrentStep = -1;
		mUnloadOperation = Resources.UnloadUnusedAssets();
		mLoadImageName = null;
		this.enabled = false;
	}

	private void LoadImage(int iIndex, string iImageName)
	{
		// This reserved name clears the slot instead of loading, and with no load pending the next
		// step proceeds at once.
		if (iImageName == "ScenarioImage_None") {
			UnloadImage(iIndex);
			return;
		}
		mLoadImageName = iImageName;
		StartCoroutine(LoadImage_Coroutine(iIndex));
	}

	/// <summary>
	/// Builds a jar:file URL into the assets folder of the application package, so a name X becomes
	/// a path ending in !/assets/ScenarioImages/X.jpg.
	/// </summary>
	private string MakeImagePath(string iImageName)
	{
		string aFilePath = null;
		aFilePath = "jar:file://" + Application.dataPath + "!/assets/";
		aFilePath += string.Format("ScenarioImages/{0}", iImageName);
		aFilePath += ".jpg";
		return aFilePath;
	}
	
	/// <summary>
	/// Plain pictures come from the controller's cache or are downloaded and cached. Pictures
	/// listed in ScenarioImages are built by copying their base picture and pasting the downloaded
	/// piece into CutRect, then cached under their own name. After each yield it rechecks
	/// mLoadImageName, so a cancel during a download leaves the slot untouched.
	/// </summary>
	private IEnumerator LoadImage_Coroutine(int iIndex)
	{
		if (mLoadImageName != null) {
			Texture2D aTexture = null;
			ScenarioImages.ImageParam aParam = ScenarioImages.GetParam(mLoadImageName);
			if (aParam == null) {
				aTexture = mController.GetTexture(mLoadImageName);
				if (aTexture == null) {
					WWW aWWW = new WWW(MakeImagePath(mLoadImageName));
					yield return aWWW;
					// Null here means the load was cancelled while downloading, so nothing is
					// decoded or cached.
					if (mLoadImageName != null) {
						aTexture = new Texture2D(TEXTURE_WIDTH, TEXTURE_HEIGHT, TextureFormat.RGB24, false);
						aTexture.filterMode = FilterMode.Bilinear;
						aTexture.wrapMode = TextureWrapMode.Clamp;
						aWWW.LoadImageIntoTexture(aTexture);
						mController.AddTexture(mLoadImageName, aTexture);
					}
					aWWW.Dispose();
				}
			}
			else {
				aTexture = mController.GetTexture(mLoadImageName);
				if (aTexture == null) {
					// The base is cached under its own name, so other composites that share the
					// same base reuse it.
					Texture2D aBaseTexture = mController.GetTexture(aParam.BaseName);
					// ベース画像が無い場合は読込む
					if (aBaseTexture == null) {
						WWW aWWW = new WWW(MakeImagePath(aParam.BaseName));
						yield return aWWW;
						if (mLoadImageName != null) {
							aBaseTexture = new Texture2D(TEXTURE_WIDTH, TEXTURE_HEIGHT, TextureFormat.RGB24, false);
							aBaseTexture.filterMode = FilterMode.Bilinear;
							aBaseTexture.wrapMode = TextureWrapMode.Clamp;
							aWWW.LoadImageIntoTexture(aBaseTexture);
							mController.AddTexture(aParam.BaseName, aBaseTexture);
						}
						aWWW.Dispose();
					}
					// 読込みが完了するまでに処理がキャンセルされていないか
					if (mLoadImageName != null) {
						// ベース画像から差分作成
						aTexture = new Texture2D(aBaseTexture.width, aBaseTexture.height, TextureFormat.RGB24, false);
						// The pixels are copied into a new texture, so the cached base stays
						// unchanged when the piece is pasted over the copy.
						aTexture.SetPixels(aBaseTexture.GetPixels());
						// ベース画像はここで用済み
						aBaseTexture = null;
						// 差分読込み
						WWW aWWW = new WWW(MakeImagePath(mLoadImageName));
						yield return aWWW;
						Texture2D aOverTexture = null;
						if (mLoadImageName != null) {
							// The piece is sized to CutRect; for example, a 100x80 rect gives a
							// 100x80 texture whose pixels land at (x, y) of the copy.
							aOverTexture = new Texture2D((int)aParam.CutRect.width, (int)aParam.CutRect.height, TextureFormat.RGB24, false);
							aOverTexture.filterMode = FilterMode.Bilinear;
							aOverTexture.wrapMode = TextureWrapMode.Clamp;
							aWWW.LoadImageIntoTexture(aOverTexture);
						}
						aWWW.Dispose();
						// 読込みが完了するまでに処理がキャンセルされていないか
						if (mLoadImageName != null) {
							aTexture.SetPixels((int)aParam.CutRect.x, (int)aParam.CutRect.y, (int)aParam.CutRect.width, (int)aParam.CutRect.height
									, aOverTexture.GetPixels());
							aOverTexture = null;
							// Apply uploads the SetPixels changes, without which the pasted result
							// would not be drawn.
							aTexture.Apply(false);
							mController.AddTexture(mLoadImageName, aTexture);
						}
					}
				}
			}
			// 読込みが完了するまでに処理がキャンセルされていないか
			if (mLoadImageName != null) {
				Images[iIndex].renderer.material.mainTexture = aTexture;
				aTexture = null;
				Images[iIndex].SetActiveRecursively(true);
			}
		}
		// Clearing the name marks the load as finished, which step 1 of both switch modes waits
		// for.
		mLoadImageName = null;
	}

	/// <summary>
	/// Clears and hides the picture of one slot, and touches its face only when that face is
	/// active.
	/// </summary>
	private void UnloadImage(int iIndex)
	{
		Images[iIndex].renderer.material.mainTexture = null;
		Images[iIndex].SetActiveRecursively(false);
		if (Faces[iIndex].active) {
			Faces[iIndex].renderer.material.mainTexture = null;
			Faces[iIndex].SetActiveRecursively(false);
		}
	}

	private int GetFrontIndex()
	{
		return mCurrentIndex;
	}

	private int GetBackIndex()
	{
		// Alternates between 0 and 1: with front 0 the back is 1, and with front 1 the back is 0.
		return (mCurrentIndex + 1) % 2;
	}
	
	private GameObject GetFrontImage()
	{
		return Images[GetFrontIndex()];
	}

	private GameObject GetFrontFace()
	{
		return Faces[GetFrontIndex()];
	}
	
	private GameObject GetBackImage()
	{
		return Images[GetBackIndex()];
	}
	
	private GameObject GetBackFace()
	{
		return Faces[GetBackIndex()];
	}

	/// <summary>
	/// Flips which slot is in front, then moves the new front picture to depth 0 and the new back
	/// picture to depth 1, with each face one z unit below its picture, so the freshly loaded back
	/// picture comes forward without moving in x or y.
	/// </summary>
	private void SwapImage()
	{
		mCurrentIndex = (mCurrentIndex + 1) % 2;
		// 表→奥
		GameObject aImage = GetFrontImage();
		GameObject aFace = GetFrontFace();
		Vector3 aPosition = aImage.transform.position;
		Vector3 aFacePosition = aFace.transform.position;
		aPosition.z = mImageZ[0];
		aFacePosition.z = mImageZ[0] - 1;
		aImage.transform.position = aPosition;
		aFace.transform.position = aFacePosition;
		// 奥→表
		aImage = GetBackImage();
		aFace = GetBackFace();
		aPosition = aImage.transform.position;
		aFacePosition = aFace.transform.position;
		aPosition.z = mImageZ[1];
		aFacePosition.z = mImageZ[1] - 1;
		aImage.transform.position = aPosition;
		aFace.transform.position = aFacePosition;
	}

	/// <summary>
	/// Records each slot's depth, hides everything and assigns Materials by slot, so each picture
	/// shares its material with the face of the same slot; the component stays disabled until
	/// SwitchScene.
	/// </summary>
	private void Awake()
	{
		mController = null;
		mUnloadOperation = null;
		mCurrentScene = null;
		mCurrentIndex = 0;
		mCurrentStep = -1;
		mCurrentColor = Color.white;
		mCurrentSeconds = 0;
		mLoadImageName = null;
		mImageZ = new float[Images.Length];
		for (int i = 0; i < Images.Length; ++i) {
			mImageZ[i] = Images[i].transform.position.z;
		}
		FadePanel.SetActiveRecursively(false);
		for (int i = 0; i < Images.Length; ++i) {
			Images[i].SetActiveRecursively(false);
			Faces[i].SetActiveRecursively(false);
			if (i < Materials.Length) {
				Images[i].renderer.material = Materials[i];
				Faces[i].renderer.material = Materials[i];
			}
		}
		enabled = false;
	}
	
	/// <summary>
	/// Runs only while enabled, and SwitchScene sets mCurrentScene before enabling.
	/// </summary>
	private void Update()
	{
		switch (mCurrentScene.Type) {
			case Scene.SwitchType.FADE:
				Update_Fade();
				break;
			case Scene.SwitchType.OVER:
				Update_Over();
				break;
		}
		if (mCurrentStep == -1) {
			this.enabled = false;
		}
	}

	/// <summary>
	/// Step 0 raises the panel's alpha over Seconds (with Seconds 2 and 0.5 s elapsed, alpha is
	/// 0.25) and then starts loading into the front slot under an opaque panel. Step 1 waits for
	/// the load and any asset release, and step 2 lowers the alpha again and hides the panel.
	/// </summary>
	private void Update_Fade()
	{
		switch (mCurrentStep) {
			case 0:
				// フェードイン
				if (GetFrontImage().active && mCurrentSeconds < mCurrentScene.Seconds) {
					mCurrentColor.a = mCurrentSeconds / mCurrentScene.Seconds;
					mCurrentSeconds += Time.deltaTime;
				}
				else {
					mCurrentColor.a = 1;
					mCurrentSeconds = 0;
					LoadImage(GetFrontIndex(), mCurrentScene.ImageName);
					++mCurrentStep;
				}
				FadePanel.renderer.material.color = mCurrentColor;
				break;
			case 1:
				// フェード中に画像読込み
				if (mLoadImageName == null && (mUnloadOperation == null || mUnloadOperation.isDone)) {
					mUnloadOperation = null;
					++mCurrentStep;
				}
				break;
			case 2:
				// フェードアウト
				if (GetFrontImage().active && mCurrentSeconds < mCurrentScene.Seconds) {
					mCurrentColor.a = 1 - mCurrentSeconds / mCurrentScene.Seconds;
					mCurrentSeconds += Time.deltaTime;
				}
				else {
					mCurrentColor.a = 0;
					mCurrentSeconds = 0;
					FadePanel.SetActiveRecursively(false);
					mCurrentStep = -1;
				}
				FadePanel.renderer.material.color = mCurrentColor;
				break;
		}
	}
	
	/// <summary>
	/// Loads the new picture into the hidden back slot at alpha 0 while unused assets are released,
	/// swaps it to the front once both are done, raises its alpha over Seconds, and then clears the
	/// old slot.
	/// </summary>
	private void Update_Over()
	{
		switch (mCurrentStep) {
			case 0:
				// 奥の画像に読込み指示
				GameObject aImage = GetBackImage();
				// Alpha is set before loading, so the picture stays transparent when the coroutine
				// activates it.
				mCurrentColor.a = 0;
				aImage.renderer.material.color = mCurrentColor;
				LoadImage(GetBackIndex(), mCurrentScene.ImageName);
				mUnloadOperation = Resources.UnloadUnusedAssets();
				++mCurrentStep;
				break;
			case 1:
				// 読込みが終わるまでフェード
				if (mLoadImageName == null && (mUnloadOperation == null || mUnloadOperation.isDone)) {
					SwapImage();
					mUnloadOperation = null;
					++mCurrentStep;
				}
				break;
			case 2:
				// 表の画像にフェードインさせる
				GameObject aFrontImage = GetFrontImage();
				GameObject aFrontFace = GetFrontFace();
				if (aFrontImage.active && mCurrentSeconds < mCurrentScene.Seconds) {
					mCurrentColor.a = mCurrentSeconds / mCurrentScene.Seconds;
					mCurrentSeconds += Time.deltaTime;
				}
				else {
					mCurrentColor.a = 1;
					mCurrentSeconds = 0;
					mCurrentStep = -1;
					// The old picture is removed only after the new one is fully opaque.
					UnloadImage(GetBackIndex());
				}
				aFrontImage.renderer.material.color = mCurrentColor;
				if (aFrontFace.active) {
					aFrontFace.renderer.material.color = mCurrentColor;
				}
				break;
		}
	}
}
