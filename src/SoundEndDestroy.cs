/*
 * Destroys its GameObject on the first frame its AudioSource is not playing, so a one-shot sound
 * removes itself when it ends.
 */
using UnityEngine;

public class SoundEndDestroy : MonoBehaviour
{
	private AudioSource mAudio;

	private void Awake()
	{
		mAudio = audio;
	}

	private void Update()
	{
		if (mAudio.isPlaying == true) {
			return;
		}
		Destroy(gameObject);
	}
}
