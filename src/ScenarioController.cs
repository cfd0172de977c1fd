/*
 * Plays a scenario as a small state machine that Update steps through while the component is
 * enabled. Setup starts a fade and enters INITIALIZE, which waits for the fade, loads the first
 * scene and shows the background. READ_TEXT shows one text set per finished touch and returns to
 * LOAD_SCENE once a scene's sets run out, and LOAD_SCENE moves to TERMINATE when no scenes remain.
 * TERMINATE hides the UI, destroys every texture added through AddTexture, disables the component,
 * and IsScenario stays true until the closing fade calls OnFadeFinish.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScenarioController : MonoBehaviour
{
	private enum STEP
	{
		INITIALIZE = 0,
		LOAD_SCENE,
		READ_TEXT,
		TERMINATE,
	}

	public GameObject Background;
	public GameObject BackButton;
	public ScenarioImage Image;
	public GameObject ScenarioName;
	public GameObject ScenarioText;
	public float WordSeconds;

	private bool mIsScenario;
	private bool mIsBack;
	private Scenario mScenario;
	private Dictionary<string, Texture2D> mTextures;
	private int mSceneIndex;
	private Scene mScene;
	private int mTextIndex;
	private bool mIsText;
	private STEP mStep;

	public bool IsScenario()
	{
		return mIsScenario;
	}

	/// <summary>
	/// Refuses to start while a fade is running and returns false so the caller can try again.
	/// </summary>
	public bool Setup(Scenario iScenario, bool iIsBack)
	{
		if(EL_ScreenFade.IsFading()) return false;
		
		Image.Setup(this);

		mIsScenario = true;
		mIsBack = iIsBack;
		mScenario = iScenario;
		mSceneIndex = 0;
		mScene = iScenario.Scenes[mSceneIndex];
		mTextIndex = 0;
		mIsText = false;
		mStep = STEP.INITIALIZE;
		enabled = true;

		EL_ScreenFade.Fade(false);

		return true;
	}
	
	public bool Terminate()
	{
		// Returns false during a fade; the guard makes repeated calls, such as several back
		// presses, start only one fade.
		if(EL_ScreenFade.IsFading()) return false;
		
		// Updateのメインルーチンに書いてもいいけど、強制終了時はメインルーチンが回らないので、
		// 必ず通る処理はここへ移した。
		// ここでの処理が3重に行われてしまわないように、ガードを入れた。
		if (mStep != STEP.TERMINATE)
		{
			EL_ScreenFade.Fade(false);
			mStep = STEP.TERMINATE;
		}
		return true;
	}

	public void AddTexture(string iName, Texture2D iTexture)
	{
		mTextures.Add(iName, iTexture);
	}

	public Texture2D GetTexture(string iName)
	{
		if(mTextures.ContainsKey(iName)) return mTextures[iName];
		return null;
	}

	private void OnButtonPressed(EZGUI_Button iButton)
	{
		EZGUI_Button.SystemID aSystemID = iButton.SystemButtonID;
		switch(aSystemID)
		{
		case EZGUI_Button.SystemID.BACK:
			Terminate();
			break;
		}
	}
	
	private void OnFadeFinish()
	{
		mIsScenario = false;
	}
	
	private void Awake()
	{
		Background.SetActiveRecursively(false);
		BackButton.SetActiveRecursively(false);
		ScenarioName.SetActiveRecursively(false);
		ScenarioText.SetActiveRecursively(false);

		mIsScenario = false;
		mIsBack = true;
		mScenario = null;
		mTextures = new Dictionary<string, Texture2D>();
		mSceneIndex = 0;
		mScene = null;
		mTextIndex = 0;
		mIsText = false;
		mStep = STEP.INITIALIZE;
		// Stays disabled until Setup, so Update does not run while no scenario is playing.
		enabled = false;
	}
	
	private void Update_Initialize()
	{
		if(EL_ScreenFade.IsFading()) return;

		// The step is set before the direct call so that Update_LoadScene can overwrite it with
		// READ_TEXT, and the first scene is loaded in the same frame.
		mStep = STEP.LOAD_SCENE;

		Update_LoadScene();
		Background.SetActiveRecursively(true);
		BackButton.SetActiveRecursively(mIsBack);

		EL_ScreenFade.Fade(true);
	}

	private void Update_LoadScene()
	{
		if(mSceneIndex < mScenario.Scenes.Length)
		{
			mScene = mScenario.Scenes[mSceneIndex];
			Image.SwitchScene(mScene);

			// The index is advanced after loading, so with 3 scenes the calls load 0, 1 and 2, and
			// the fourth call goes to TERMINATE.
			mSceneIndex++;
			EL_ScreenFade.Fade(true);
			mStep = STEP.READ_TEXT;
		}
		else
		{
			EL_ScreenFade.Fade(false);
			mStep = STEP.TERMINATE;
		}
	}

	private void Update_ReadText()
	{
		if(Image.IsAnimation()) return;

		EL_InputManager.Touch aTouch = default(EL_InputManager.Touch);
		// mIsText means a text set is on screen waiting for a touch; once the touch ends, the next
		// set is shown in the same frame.
		if(mIsText && EL_InputManager.GetTouch(out aTouch) && aTouch.phase == TouchPhase.Ended)
		{
			mIsText = false;
			ScenarioName.SetActiveRecursively(false);
			ScenarioText.SetActiveRecursively(false);
		}
		
		if(!mIsText)
		{
			if(mTextIndex < mScene.TextSets.Length)
			{
				// The name plate is shown only for a non-empty name.
				ScenarioName.SetActiveRecursively(mScene.TextSets[mTextIndex].Name != string.Empty);
				if(ScenarioName.active) ScenarioName.GetComponentInChildren<SpriteText>().Text = mScene.TextSets[mTextIndex].Name;
				ScenarioText.SetActiveRecursively(true);
				ScenarioText.GetComponentInChildren<SpriteText>().Text = AutoLineFeed(mScene.TextSets[mTextIndex].Text);
				mTextIndex++;
				mIsText = true;
			}
			else
			{
				// The text index is reset so the next scene starts from its first set.
				mTextIndex = 0;
				mStep = STEP.LOAD_SCENE;
			}
		}
	}

	private string AutoLineFeed(string iSource)
	{
		return iSource;
	}
	
	private void Update_Terminate()
	{
		if(EL_ScreenFade.IsFading()) return;

		ScenarioName.SetActiveRecursively(false);
		ScenarioText.SetActiveRecursively(false);
		Background.SetActiveRecursively(false);
		BackButton.SetActiveRecursively(false);
		
		Image.Terminate();

		// Textures added through AddTexture belong to this controller and are destroyed here.
		foreach (Texture2D aTexture in mTextures.Values)
		{
			Destroy(aTexture);
		}
		mTextures.Clear();
		
		// OnFadeFinish clears mIsScenario only when this fade ends, so IsScenario reports true
		// until then.
		EL_ScreenFade.Fade(true, gameObject, "OnFadeFinish");
		enabled = false;
	}

	private void Update()
	{
		switch(mStep)
		{
		case STEP.INITIALIZE:
			Update_Initialize();
			break;
		case STEP.LOAD_SCENE:
			Update_LoadScene();
			break;
		case STEP.READ_TEXT:
			Update_ReadText();
			break;
		case STEP.TERMINATE:
			Update_Terminate();
			break;
		}
	}
}
