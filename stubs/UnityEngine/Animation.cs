// Stand-in for Unity's legacy Animation: named states are created on demand (there are no clips;
// each state lasts 0.5 s). Play/CrossFade start a state and stop the others; a playing state's time
// advances with scaled time at its speed each frame while the component is active and enabled, and
// the state stops (time back to 0) when it runs past its end (or before its start when speed < 0).
// No poses are computed, so Sample has nothing to apply; cross-fades switch at once.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animation : Behaviour, IEnumerable
    {
        readonly List<AnimationState> mStates = new List<AnimationState>();

        /// <summary>The state of that name, made on first use.</summary>
        public AnimationState this[string name]
        {
            get
            {
                AnimationState state = Find(name);
                if (state == null)
                {
                    state = new AnimationState(name);
                    mStates.Add(state);
                }
                return state;
            }
        }

        AnimationState Find(string name)
        {
            return mStates.Find(s => s.mName == name);
        }

        public bool isPlaying { get { return mStates.Exists(s => s.enabled); } }

        public bool IsPlaying(string name)
        {
            AnimationState state = Find(name);
            return state != null && state.enabled;
        }

        /// <summary>Plays the state (from its current time; a playing one goes on) and stops every other.</summary>
        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            foreach (AnimationState other in mStates)
                if (other != state)
                {
                    other.enabled = false;
                    other.time = 0f;
                }
            state.enabled = true;
            return true;
        }

        public void CrossFade(string animation, float fadeLength)
        {
            Play(animation);
        }

        public void Sample()
        {
        }

        public IEnumerator GetEnumerator()
        {
            return mStates.ToArray().GetEnumerator();
        }

        internal override void EngineUpdate()
        {
            foreach (AnimationState state in mStates)
                if (state.enabled)
                    state.Advance(Time.deltaTime);
        }
    }

    public class AnimationState
    {
        internal readonly string mName;
        float mLength = 0.5f;

        internal AnimationState(string name)
        {
            mName = name;
        }

        public bool enabled { get; internal set; }
        public float speed { get; set; } = 1f;
        public float time { get; set; }
        public float length { get { return mLength; } }

        public float normalizedTime { get { return time / mLength; } }

        internal void Advance(float deltaTime)
        {
            time += deltaTime * speed;
            if (time >= mLength || time < 0f)
            {
                enabled = false;
                time = 0f;
            }
        }
    }

    public class AnimationClip : Object
    {
    }
}
