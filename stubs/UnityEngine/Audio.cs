// Stand-in for Unity's audio: sources and clips store what they are given and no sound is made.
// A playing source reports isPlaying until its clip's length has passed (at its pitch, in real time)
// or, when looping, until Stop; deactivating or disabling it stops it. Clips (the host registers
// them) are silent and last 0.5 s. The listener does nothing.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip mClip;
        [SerializeField] float mVolume = 1f;
        [SerializeField] float mPitch = 1f;
        [SerializeField] bool mLoop;
        bool mPlaying;
        float mStartTime;

        public AudioClip clip { get { return mClip; } set { mClip = value; } }
        public float volume { get { return mVolume; } set { mVolume = Mathf.Clamp(value, 0f, 1f); } }
        public float pitch { get { return mPitch; } set { mPitch = value; } }
        public bool loop { get { return mLoop; } set { mLoop = value; } }

        public bool isPlaying
        {
            get
            {
                if (!mPlaying || mClip == null)
                    return false;
                float played = (Time.realtimeSinceStartup - mStartTime) * Mathf.Abs(mPitch);
                return mLoop || played < mClip.length;
            }
        }

        public void Play()
        {
            if (!mLive)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            mPlaying = true;
            mStartTime = Time.realtimeSinceStartup;
        }

        public void Stop()
        {
            mPlaying = false;
        }

        internal override void EngineDisable()
        {
            mPlaying = false;
        }
    }

    public class AudioClip : Object
    {
        float mLength = 0.5f;

        /// <summary>A silent clip of 0.5 s, for the host to register as an asset.</summary>
        public AudioClip() { }

        public float length { get { return mLength; } }
    }

    public class AudioListener : Behaviour
    {
    }
}

namespace UnityEngine.Audio
{
    // The game imports this namespace but uses none of its types (mixers); a namespace exists only with a type in it.
    internal sealed class AudioNamespace
    {
    }
}
