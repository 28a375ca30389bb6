// Stand-in for Unity's GameObject: a named object holding components (a Transform first), with a tag,
// a layer and an active state that runs Awake/OnEnable/OnDisable through the hierarchy as Unity does.
// It does not do scenes as files, prefab links, or tag/layer validation (any tag string is accepted).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> mComponents = new List<Component>();
        internal readonly Transform mTransform;
        internal bool mActiveSelf = true;
        internal bool mIsAsset;             // a registered prefab (or part of one): not in the scene
        internal bool mDontDestroyOnLoad;

        public GameObject(string name)
        {
            this.name = name;
            mTransform = (Transform)Attach(new Transform());
            Engine.sSceneObjects.Add(this);
        }

        public Transform transform { get { return mTransform; } }
        public GameObject gameObject { get { return this; } }
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";
        public bool activeSelf { get { return mActiveSelf; } }

        /// <summary>Active itself and every parent, and in the scene (prefabs never are).</summary>
        public bool activeInHierarchy
        {
            get { return mActiveSelf && !mIsAsset && (mTransform.mParent == null || mTransform.mParent.gameObject.activeInHierarchy); }
        }

        /// <summary>Active itself and every parent (what GetComponent(s)InChildren look at, also on prefabs).</summary>
        internal bool ActiveChain
        {
            get { return mActiveSelf && (mTransform.mParent == null || mTransform.mParent.gameObject.ActiveChain); }
        }

        public void SetActive(bool value)
        {
            if (mActiveSelf == value)
                return;
            mActiveSelf = value;
            Engine.RefreshTree(this);
        }

        internal Component Attach(Component component)
        {
            component.mGameObject = this;
            mComponents.Add(component);
            if (component is Behaviour)
                Engine.sBehaviours.Add((Behaviour)component);
            return component;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>Adds the component (and those its [RequireComponent] names); Awake and OnEnable run now if the object is active.</summary>
        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(require.mType) == null)
                    AddComponent(require.mType);
            Component component = Attach((Component)Activator.CreateInstance(componentType, true));
            if (component is Behaviour)
                Engine.Refresh((Behaviour)component);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in mComponents)
                if (c is T)
                    return (T)(object)c;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in mComponents)
                if (type.IsInstanceOfType(c))
                    return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component c in mComponents)
                if (c is T)
                    found.Add((T)(object)c);
            return found.ToArray();
        }

        /// <summary>The first T on this object or its descendants (depth first), on active objects only.</summary>
        public T GetComponentInChildren<T>()
        {
            if (!ActiveChain)
                return default(T);
            T own = GetComponent<T>();
            if (own != null)
                return own;
            foreach (Transform child in mTransform.mChildren)
            {
                T found = child.gameObject.GetComponentInChildren<T>();
                if (found != null)
                    return found;
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            List<T> found = new List<T>();
            CollectInChildren(found);
            return found.ToArray();
        }

        void CollectInChildren<T>(List<T> found)
        {
            if (!ActiveChain)
                return;
            found.AddRange(GetComponents<T>());
            foreach (Transform child in mTransform.mChildren)
                child.gameObject.CollectInChildren(found);
        }

        /// <summary>An active scene object of that name (not prefabs).</summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.sSceneObjects)
                if (!go.mDestroyed && go.name == name && go.activeInHierarchy)
                    return go;
            return null;
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            Messages.Require(Messages.Deliver(this, methodName, value), methodName, options);
        }

        /// <summary>Sends the message to this object and all its (active) descendants.</summary>
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            Messages.Require(Broadcast(methodName, parameter), methodName, options);
        }

        bool Broadcast(string methodName, object parameter)
        {
            bool received = Messages.Deliver(this, methodName, parameter);
            foreach (Transform child in mTransform.mChildren.ToArray())
                received |= child.gameObject.Broadcast(methodName, parameter);
            return received;
        }
    }

    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }
}
