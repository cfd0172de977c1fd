/*
 * Plays sound effects as one-shots on this object's audio source, and mute or a null clip skips
 * playback. Crystal, magic and transport sounds are rate-limited: playing one sets a countdown
 * from its Span field, Update lowers it each frame, and calls made while it is above zero are
 * dropped. PlayMagicSound plays whichever clip SetMagicSound last chose.
 */
using UnityEngine;
using System;

public class SE : EL_Singleton<SE>
{
    //======================================================================//
	//	クラス定義
    //======================================================================//
	[Serializable]
	public class MagicSound
	{
		public ELEMENT_TYPE ElementType;
		public ELEMENT_RANK ElementRank;
		public AudioClip Sound;
	}

    //======================================================================//
	//	メンバ変数を定義
    //======================================================================//
	public AudioClip ButtonSound;

	public AudioClip CrystalGetSound;			//[cSub]フィールド上でのクリスタル回収
	public float CrystalGetSoundSpan;

	public AudioClip LevelUpSound;				//[cSub]レベルアップ

	public AudioClip TransformationExecuteSound;
	public AudioClip TransformationReadySound;
	public AudioClip TransformationEndSound;
	public AudioClip RareupCrystalSound;
	public AudioClip TransportNomalSound;
	public AudioClip TransportRareSound;
	public float TransportSoundSpan;

	public float MagicSoundSpan;
	public MagicSound[] MagicSounds;
	private AudioClip mCurrentMagicSound;

	//クリスタル回収音等、一定間隔以上続いた場合、鳴らす音に制限をかける為の変数郡
	private float mCrystalGetSoundSpan;
	/// <summary>
	/// The countdowns may drop slightly below zero, which still counts as ready.
	/// </summary>
	private float mMagicSoundSpan;
	private float mTransportSoundSpan;

	private bool mIsMute;	//ミュートするか

    //======================================================================//
	//	publicメンバ関数
    //======================================================================//
	protected override void Initialize()
	{
		mIsMute = false;	//サイレント機能フラグを初期化
	}

	public void SetMute(bool iIsMute)
	{
		mIsMute = iIsMute;
	}
	
	public bool IsMute()
	{
		return mIsMute;
	}

	/// <summary>
	/// The scan starts at the enum value times six, so entries must be grouped six per element type
	/// in enum order; e.g. a value of 2 starts at index 12. The last match wins, and if none
	/// matches the previous clip is kept.
	/// </summary>
	public void SetMagicSound(ELEMENT_TYPE iType, ELEMENT_RANK iRank)
	{		
		for (int cnt = (int)iType * 6; cnt < MagicSounds.Length; cnt++)
		{
			if(MagicSounds[cnt].ElementType == iType && MagicSounds[cnt].ElementRank == iRank)
			{
				mCurrentMagicSound = MagicSounds[cnt].Sound;
			}
		}
	}

	/// <summary>
	/// With MagicSoundSpan at 0.1, at most one magic sound plays per tenth of a second, however
	/// often this is called.
	/// </summary>
	public void PlayMagicSound()
	{
		if(mMagicSoundSpan <= 0.0f)
		{
			PlayOneShot(mCurrentMagicSound);
			mMagicSoundSpan = MagicSoundSpan;
		}
	}

	public void PlayButtonSound()
	{
		PlayOneShot(ButtonSound);
	}
	
	//----------------------------------------------------------//
	/**	
		@brief		オーディオクリップ再生
		@param		
	*/
	public void PlayOneShot(AudioClip iClip)
	{
		PlayOneShot(iClip, 1.0f);
	}

	//----------------------------------------------------------//
	/**	
		@brief		オーディオクリップ再生
		@param		
	*/
	public void PlayOneShot(AudioClip iClip, float iVol)
	{
		// Mute is checked here, so every Play method, including the throttled ones, respects it.
		if (IsMute() || iClip == null)
			return;

		audio.PlayOneShot(iClip, iVol);
	}
	
	public void PlayCrystalSound()
	{
		//クリスタルは、300個拾われようとまとめて出る機能がある為、
		//鳴らす事がの間隔を制限
		if(mCrystalGetSoundSpan <= 0)
		{
			PlayOneShot(CrystalGetSound);
			mCrystalGetSoundSpan = CrystalGetSoundSpan;
		}
	}
	
	public void PlayTransformationExecuteSound()
	{
		PlayOneShot(TransformationExecuteSound);
	}
	
	public void PlayTransformationReadySound()
	{
		PlayOneShot(TransformationReadySound);
	}
	
	public void PlayTransformationEndSound()
	{
		PlayOneShot(TransformationEndSound);
	}

	public void PlayTransportSound(bool iIsRare)
	{
		if(mTransportSoundSpan <= 0.0f)
		{
			AudioClip aClip = iIsRare ? TransportRareSound : TransportNomalSound;
			PlayOneShot(aClip);
			// Normal and rare transport sounds share this one countdown.
			mTransportSoundSpan = TransportSoundSpan;
		}
	}
	
	public void PlayLevalUpSound()
	{
		PlayOneShot(LevelUpSound);
	}
	
	
    //======================================================================//
	//	privateメンバ関数
    //======================================================================//
	private void Update()
	{
		if(mCrystalGetSoundSpan > 0) mCrystalGetSoundSpan -= Time.deltaTime;
		if(mMagicSoundSpan > 0.0f) mMagicSoundSpan -= Time.deltaTime;
		if(mTransportSoundSpan > 0.0f) mTransportSoundSpan -= Time.deltaTime;
	}
}
