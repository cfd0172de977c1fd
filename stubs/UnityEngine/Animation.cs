// Stand-in for the game engine's legacy animation (Animation, AnimationState, AnimationClip): named clips with lengths
// whose playing states advance by deltaTime x speed. Nothing is drawn.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public class AnimationClip : Object
    {
        public float length;
        public WrapMode wrapMode;

        /// <summary>Curves animate nothing here; a curve past the clip's end makes the clip longer.</summary>
        public void SetCurve(string relativePath, System.Type type, string propertyName, AnimationCurve curve)
        {
            if (curve.keys.Length > 0) length = Mathf.Max(length, curve.keys[curve.keys.Length - 1].time);
        }
    }

    public class AnimationState
    {
        internal AnimationClip mClip;
        public string name;
        public float time;
        public float speed = 1f;
        public bool enabled;
        public float weight;
        public WrapMode wrapMode;
        public AnimationClip clip { get { return mClip; } }
        public float length { get { return mClip.length; } }
        public float normalizedTime
        {
            get { return length > 0 ? time / length : 1f; }
            set { time = value * length; }
        }
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        readonly List<AnimationState> mStates = new List<AnimationState>();
        public AnimationClip clip;
        public bool playAutomatically = true;
        public WrapMode wrapMode;

        public AnimationState this[string name] { get { return mStates.Find(s => s.name == name); } }
        public IEnumerator GetEnumerator() { return mStates.ToList().GetEnumerator(); }
        public AnimationClip GetClip(string name) { AnimationState lState = this[name]; return lState == null ? null : lState.mClip; }

        public void AddClip(AnimationClip clip, string newName)
        {
            RemoveClip(newName);
            mStates.Add(new AnimationState { mClip = clip, name = newName, wrapMode = clip.wrapMode });
            if (this.clip == null) this.clip = clip;
        }
        public void RemoveClip(string clipName) { mStates.RemoveAll(s => s.name == clipName); }

        public bool isPlaying { get { return mStates.Any(s => s.enabled); } }
        public bool IsPlaying(string name) { AnimationState lState = this[name]; return lState != null && lState.enabled; }

        /// <summary>Plays the clip from its start (its end when its speed is negative), stopping the others.</summary>
        public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer)
        {
            AnimationState lState = this[animation];
            if (lState == null) return false;
            // Every other state stops whatever the mode, because layers are not modelled here.
            // Unity stops only the states in the same layer under StopSameLayer, and all of them
            // under StopAll.
            foreach (AnimationState lOther in mStates) if (lOther != lState) lOther.enabled = false;
            if (!lState.enabled) lState.time = lState.speed < 0 ? lState.length : 0f;
            lState.enabled = true;
            lState.weight = 1f;
            return true;
        }
        public bool Play() { return clip != null && Play(mStates.First(s => s.mClip == clip).name); }
        public bool Play(PlayMode mode) { return Play(); }
        /// <summary>
        /// No fade happens here: the clip starts at full weight at once. Unity instead blends the
        /// weights over the fade length, which defaults to 0.3 seconds.
        /// </summary>
        public void CrossFade(string animation) { Play(animation); }
        public void CrossFade(string animation, float fadeLength) { Play(animation); }
        public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation); }
        public void Stop() { foreach (AnimationState lState in mStates) { lState.enabled = false; lState.time = 0; } }
        public void Stop(string name) { AnimationState lState = this[name]; if (lState != null) { lState.enabled = false; lState.time = 0; } }

        void OnEnable()
        {
            if (playAutomatically && clip != null && !isPlaying) Play();
        }

        /// <summary>Clips end when their time passes their length, or drops below 0 played backwards; loops wrap.</summary>
        internal override void EngineUpdate()
        {
            if (!enabled) return;
            foreach (AnimationState lState in mStates.ToArray())
            {
                if (!lState.enabled) continue;
                lState.time += Time.deltaTime * lState.speed;
                WrapMode lWrap = lState.wrapMode != WrapMode.Default ? lState.wrapMode : wrapMode;
                // PingPong wraps back to the start just like Loop here, while Unity plays such a
                // clip forward and then backward.
                if (lWrap == WrapMode.Loop || lWrap == WrapMode.PingPong)
                {
                    if (lState.length > 0) lState.time = Mathf.Repeat(lState.time, lState.length);
                }
                else if (lWrap != WrapMode.ClampForever && (lState.time > lState.length || lState.time < 0))
                {
                    lState.enabled = false;
                }
            }
        }
    }

    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        }
    }
}
