using UnityEngine;

/// <summary>
/// ミュート.
/// </summary>
public class Mute : MonoBehaviour
{
	/// <summary>
	/// ミュート状況
	/// </summary>
	private bool mIsMute;
	
	/// <summary>
	/// 初期化.
	/// </summary>
	void Awake()
	{
		// Starts true so Start and Update compare against a known value before the SE state is
		// read.
		mIsMute = true;
	}
	
	/// <summary>
	/// 起動.
	/// </summary>
	void Start()
	{
		if(audio != null)
		{
			audio.mute = EL_Singleton<SE>.GetInstance().IsMute();
			mIsMute = audio.mute;
		}
	}
	
	/// <summary>
	/// 更新.
	/// </summary>
	void Update()
	{
		if(audio == null)
		{
			return;
		}
		
		// Only writes audio.mute when the SE mute state changes, rather than every frame.
		if(mIsMute != EL_Singleton<SE>.GetInstance().IsMute())
		{
			audio.mute = EL_Singleton<SE>.GetInstance().IsMute();
			mIsMute = audio.mute;
		}
	}
}
