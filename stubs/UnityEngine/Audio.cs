// Stand-in for the game engine's audio (AudioClip, AudioSource): a source keeps its clip, volume, mute and play
// state, and a clip "plays" for its length in game time. Nothing is heard.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length;
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool mute;
        public bool loop;
        public bool playOnAwake = true;
        float mEnd = -1f;

        /// <summary>Clips played one-shot, in order (the host's record of what was heard).</summary>
        public readonly List<AudioClip> OneShots = new List<AudioClip>();

        public bool isPlaying { get { return mEnd >= 0f && (loop || Time.time < mEnd); } }
        public void Play() { mEnd = clip == null ? -1f : Time.time + clip.length; }
        public void Stop() { mEnd = -1f; }
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            OneShots.Add(clip);
            mEnd = Mathf.Max(mEnd, Time.time + clip.length);
        }

        void OnEnable()
        {
            if (playOnAwake && clip != null && !isPlaying) Play();
        }
    }
}
