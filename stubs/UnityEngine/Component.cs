// Stand-in for Unity's Component and Behaviour: what is attached to a GameObject, and the enabled
// switch that runs OnEnable/OnDisable. Lifecycle bookkeeping (awake, enabled, started) lives here and
// is driven by Engine. There is no editor inspector, no Reset/OnValidate.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject mGameObject;

        public GameObject gameObject { get { return mGameObject; } }
        public Transform transform { get { return mGameObject.mTransform; } }

        internal override string GetName() { return mGameObject != null ? mGameObject.name : base.GetName(); }
        internal override void SetName(string value) { if (mGameObject != null) mGameObject.name = value; else base.SetName(value); }

        public T GetComponent<T>() { return mGameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return mGameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return mGameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return mGameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return mGameObject.GetComponentsInChildren<T>(); }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            mGameObject.SendMessage(methodName, value, options);
        }

        /// <summary>Sends the message to this object and then every parent up to the root.</summary>
        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            for (Transform t = transform; t != null; t = t.mParent)
                received |= Messages.Deliver(t.gameObject, methodName, value);
            Messages.Require(received, methodName, options);
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] internal bool mEnabled = true;
        internal bool mAwoken;      // Awake has run
        internal bool mLive;        // OnEnable has run and OnDisable not since: active and enabled
        internal bool mStarted;     // Start has run

        public bool enabled
        {
            get { return mEnabled; }
            set
            {
                if (mEnabled == value)
                    return;
                mEnabled = value;
                if (mGameObject != null)
                    Engine.Refresh(this);
            }
        }

        // What the engine calls; scripts (MonoBehaviour) answer with their own methods.
        internal virtual void EngineAwake() { }
        internal virtual void EngineEnable() { }
        internal virtual void EngineDisable() { }
        internal virtual void EngineStart() { }
        internal virtual void EngineFixedUpdate() { }
        internal virtual void EngineUpdate() { }
        internal virtual void EngineLateUpdate() { }
        internal virtual void EngineDestroy() { }
    }
}
