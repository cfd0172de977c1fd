/*
 * Runs the title screen. On first launch it plays the prologue music and scenario; otherwise it
 * fades the title in. Update waits for the scenario and any fade to end, switches the music to
 * Title, and on a touch records the prologue as read and loads the Main level behind a loading
 * screen.
 */
using UnityEngine;
using System.Collections;

public class Title_GUI : MonoBehaviour
{
	/// <summary>プロローグ読了済みの否かのフラグキー</summary>
	private const string KEY_PROLOGUE_READED = "PrologueReaded";
	/// <summary>算出元の基準解像度</summary>
	public Vector2 BasedResolution;
	/// <summary>プロローグBGM</summary>
	public AudioClip Plorogue;
	/// <summary>タイトルBGM</summary>
	public AudioClip Title;
	/// <summary>ロード画面オブジェクト</summary>
	public GameObject Loading;
	/// <summary>タップしてスキップのイメージ</summary>
	public GameObject TouchToBegin;
	/// <summary>オーディオソース</summary>
	private AudioSource mAudio;
	
	/// <summary>
	/// 縦横比を基準解像度のものに調整する
	/// </summary>
	private void ResolutionAdjustment()
	{
		// スクリーンサイズの基準解像度との比率をX値に算出
		Vector3 aScale = new Vector3(1, 1, 1);
		// The width scale is the screen aspect divided by the base aspect; a 640x960 base (0.667)
		// on a 720x1280 screen (0.5625) gives about 0.84.
		aScale.x = ((float)Screen.width / Screen.height) / (BasedResolution.x / BasedResolution.y);
		transform.localScale = aScale;
		gameObject.BroadcastMessage("OnResolutionAdjustment", aScale.x, SendMessageOptions.DontRequireReceiver);
	}
	
	private void Awake()
	{
		// 60FPS制御
		Application.targetFrameRate = 60;
	}

	private void Start()
	{
		ResolutionAdjustment();
		this.mAudio = this.audio;
		// A missing key reads as 0, so the prologue plays until the flag is saved.
		if (PlayerPrefs.GetInt(KEY_PROLOGUE_READED, 0) == 0) {
			// プロローグ未読了の場合は読込む
			mAudio.clip = Plorogue;
			mAudio.Play();
			Scenarios.Play(Scenarios.GetScenarios(999)[0], false);
		}
		else {
			// 読了済みの場合、タイトル開始演出
			EL_ScreenFade.Fade(true);
		}
	}
	
	/// <summary>
	/// プロローグ演出終了時に呼ばれる
	/// </summary>
	private void OnFadeFinish2()
	{
		// Saved on the touch that leaves the title, so later launches skip the prologue.
		PlayerPrefs.SetInt(KEY_PROLOGUE_READED, 1);
		StartCoroutine(LoadMain2());
	}
	
	/// <summary>
	/// ロード中の画面を表示するまで待ってシーンロードを開始する
	/// </summary>
	private IEnumerator LoadMain2()
	{
		if (TouchToBegin != null) {
			Destroy(TouchToBegin);
		}
		Loading.SetActiveRecursively(true);
		// The fade time is cut to nearly zero so the loading screen shows almost at once, then
		// restored for later fades.
		float aFadeSecondsBackup = EL_ScreenFade.GetSeconds();
		EL_ScreenFade.SetSeconds(0.001f);
		EL_ScreenFade.Fade(true);
		while (EL_ScreenFade.IsFading()) {
			yield return null;
		}
		EL_ScreenFade.SetSeconds(aFadeSecondsBackup);
		Application.LoadLevelAsync("Main");
	}
	
	private void Update()
	{
		// プロローグ中は更新無し
		if (Scenarios.IsScenario()) {
			return;
		}

		// オーディオクリップの差し替え
		if (mAudio.clip != Title) {
			mAudio.clip = Title;
			mAudio.Play();
		}
		
		// フェード中は更新無し
		if (EL_ScreenFade.IsFading()) {
			return;
		}

		// フェード中でない時のみタッチ判定
		EL_InputManager.Touch aTouch = new EL_InputManager.Touch();
		if (EL_InputManager.GetTouch(out aTouch)) {
			OnFadeFinish2();
			// Disabling prevents a further touch from starting a second load.
			this.enabled = false;
		}
	}
}
