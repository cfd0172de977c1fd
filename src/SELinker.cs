using UnityEngine;

/// <summary>
/// Plays a clip when the object starts, and replays it after each clip length when Loop is set.
/// </summary>
public class SELinker : MonoBehaviour
{
	public AudioClip Clip;
	public float Volume = 1.0f;
	public bool Loop;
	private float mSeconds = 0.0f;

	private void PlaySE()
	{
		SE.GetInstance().PlayOneShot(Clip, Volume);
		// Clip must not be null: PlayOneShot skips a null clip, but reading its length throws.
		mSeconds = Clip.length;
	}

	// Use this for initialization
	private void Start()
	{
		PlaySE();
	}
	
	// Update is called once per frame
	private void Update()
	{
		if(!Loop) return;

		mSeconds -= Time.deltaTime;
		if(mSeconds <= 0.0f)
			PlaySE();
	}
}
