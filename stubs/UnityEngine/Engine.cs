// Not part of Unity: the part of Unity's player that the host and the tests drive. It keeps the
// scene (objects, behaviours), the prefab/asset/scene registries, runs the frame loop
// (input, Start, FixedUpdate, trigger messages, Update, coroutines, LateUpdate, destroys, scene loads) and the
// component lifecycle (Awake, OnEnable, OnDisable, OnDestroy). One fixed 1/60 s step per frame;
// no rendering, rigidbody simulation or audio output.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Engine
    {
        internal const float FrameTime = 1f / 60f;

        internal static readonly List<Object> sAll = new List<Object>();                  // every live object, assets too
        internal static readonly List<GameObject> sSceneObjects = new List<GameObject>();  // scene objects (not prefabs)
        internal static readonly List<Behaviour> sBehaviours = new List<Behaviour>();
        internal static readonly List<Object> sDestroyQueue = new List<Object>();
        internal static readonly Dictionary<string, Object> sAssets = new Dictionary<string, Object>();
        internal static readonly Dictionary<string, Action> sScenes = new Dictionary<string, Action>();
        internal static readonly List<SceneLoad> sLoads = new List<SceneLoad>();
        internal static int sFrame;
        static int sErrorCount;

        internal sealed class SceneLoad
        {
            public string Name;
            public bool Additive;
            public AsyncOperation Operation;
        }

        /// <summary>Folder read by Resources.Load for text assets.</summary>
        public static string ResourcesPath { get; set; } = DefaultResourcesPath;

        /// <summary>The project's 32 layer names (Unity's built-in ones preset); LayerMask.NameToLayer reads them.</summary>
        public static string[] LayerNames { get; private set; } = BuiltInLayers();

        /// <summary>How many errors (Debug.LogError, exceptions in scripts) were logged since the last Reset.</summary>
        public static int ErrorCount { get { return sErrorCount; } }

        static string DefaultResourcesPath { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        static string[] BuiltInLayers()
        {
            string[] names = new string[32];
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
            return names;
        }

        internal static void CountError()
        {
            System.Threading.Interlocked.Increment(ref sErrorCount);
        }

        /// <summary>Makes the object tree a prefab: it leaves the scene, Resources.Load(path) returns it, and
        /// Instantiate makes active copies (its root counts as active from now on).</summary>
        public static void RegisterPrefab(string path, GameObject prefab)
        {
            MarkAsset(prefab);
            prefab.mActiveSelf = true;
            RefreshTree(prefab);
            sSceneObjects.RemoveAll(go => go.mIsAsset);
            sAssets[path] = prefab;
        }

        static void MarkAsset(GameObject go)
        {
            go.mIsAsset = true;
            foreach (Transform child in go.mTransform.mChildren)
                MarkAsset(child.gameObject);
        }

        /// <summary>A texture, audio clip, material or other asset that Resources.Load(path) returns.</summary>
        public static void RegisterAsset(string path, Object asset)
        {
            sAssets[path] = asset;
        }

        /// <summary>What Application.LoadLevel / LoadLevelAdditive(Async) of that name build.</summary>
        public static void RegisterScene(string name, Action build)
        {
            sScenes[name] = build;
        }

        /// <summary>Key down (GetKeyDown and GetKey true) during the next frame.</summary>
        public static void PressKey(KeyCode key)
        {
            Input.sPendingKeys.Add(key);
        }

        /// <summary>A touch for each position (touchCount, GetTouch(i)), all in that phase, during the next frame.</summary>
        public static void SetTouch(TouchPhase phase, params Vector2[] positions)
        {
            Input.sPendingTouches = Array.ConvertAll(positions, p => new Touch(p, phase));
        }

        /// <summary>Steps frames for that many seconds of unscaled time.</summary>
        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < frames; i++)
                Step();
        }

        /// <summary>One frame: input, Start where due, FixedUpdate, trigger messages, Update, coroutines, LateUpdate, destroys, scene loads.
        /// Objects created during the frame get their Start and Update from the next frame on.</summary>
        public static void Step()
        {
            sFrame++;
            Time.Advance();
            Input.BeginFrame();
            Behaviour[] behaviours = sBehaviours.ToArray();
            foreach (Behaviour b in behaviours)
                if (b.mLive && !b.mStarted)
                {
                    b.mStarted = true;
                    b.EngineStart();
                }
            // a behaviour switched on during this frame's updates waits for the next frame
            behaviours = Array.FindAll(behaviours, b => b.mLive && b.mStarted);
            foreach (Behaviour b in behaviours)
                if (b.mLive)
                    b.EngineFixedUpdate();
            Physics.Step();
            foreach (Behaviour b in behaviours)
                if (b.mLive)
                    b.EngineUpdate();
            Coroutines.Step();
            foreach (Behaviour b in behaviours)
                if (b.mLive)
                    b.EngineLateUpdate();
            ProcessDestroys();
            ProcessLoads();
            Input.EndFrame();
        }

        /// <summary>For tests: every object gone (without messages), registries, input and coroutines cleared,
        /// time back to 0, settings back to their defaults, Random restarted from a fixed seed, error count 0.</summary>
        public static void Reset()
        {
            foreach (Object o in sAll)
                o.mDestroyed = true;
            sAll.Clear();
            sSceneObjects.Clear();
            sBehaviours.Clear();
            sDestroyQueue.Clear();
            sAssets.Clear();
            sScenes.Clear();
            sLoads.Clear();
            Coroutines.Clear();
            Physics.Clear();
            Input.Clear();
            Time.Clear();
            Application.Clear();
            sFrame = 0;
            sErrorCount = 0;
            ResourcesPath = DefaultResourcesPath;
            LayerNames = BuiltInLayers();
            Random.sRandom = new System.Random(0);
        }

        // ---- Lifecycle ----

        /// <summary>Brings the behaviour's messages in line with its state: Awake the first time its object is
        /// active, then OnEnable / OnDisable whenever "active and enabled" changes.</summary>
        internal static void Refresh(Behaviour b)
        {
            GameObject go = b.mGameObject;
            bool active = !b.mDestroyed && !b.mDying && !go.mDying && go.activeInHierarchy;
            if (active && !b.mAwoken)
            {
                b.mAwoken = true;
                b.EngineAwake();
                active = !b.mDestroyed && !b.mDying && !go.mDying && go.activeInHierarchy;
            }
            bool live = active && b.mEnabled;
            if (live == b.mLive)
                return;
            b.mLive = live;
            if (live)
                b.EngineEnable();
            else
                b.EngineDisable();
        }

        /// <summary>Refreshes every behaviour of the object and its descendants; deactivated objects lose their coroutines.</summary>
        internal static void RefreshTree(GameObject go)
        {
            foreach (Component c in go.mComponents.ToArray())
            {
                if (c is Behaviour)
                    Refresh((Behaviour)c);
                if (c is MonoBehaviour && !go.activeInHierarchy)
                    Coroutines.StopAll((MonoBehaviour)c);
            }
            foreach (Transform child in go.mTransform.mChildren.ToArray())
                RefreshTree(child.gameObject);
        }

        internal static void ProcessDestroys()
        {
            while (sDestroyQueue.Count > 0)
            {
                Object[] batch = sDestroyQueue.ToArray();
                sDestroyQueue.Clear();
                foreach (Object o in batch)
                {
                    if (o.mDestroyed)
                        continue;
                    if (o is GameObject)
                        DestroyGameObject((GameObject)o);
                    else if (o is Component && !(o is Transform))
                        DestroyComponent((Component)o);
                    else if (!(o is Component))
                        o.mDestroyed = true;
                }
            }
            sSceneObjects.RemoveAll(go => go.mDestroyed);
            sBehaviours.RemoveAll(b => b.mDestroyed);
            sAll.RemoveAll(o => o.mDestroyed);
        }

        /// <summary>OnDisable then OnDestroy for the whole tree, then everything in it is gone.</summary>
        static void DestroyGameObject(GameObject root)
        {
            List<GameObject> tree = new List<GameObject>();
            Collect(root, tree);
            foreach (GameObject go in tree)
                go.mDying = true;
            foreach (GameObject go in tree)
                RefreshNode(go);
            foreach (GameObject go in tree)
                foreach (Component c in go.mComponents.ToArray())
                    EndComponent(c);
            if (root.mTransform.mParent != null)
                root.mTransform.mParent.mChildren.Remove(root.mTransform);
            foreach (GameObject go in tree)
                go.mDestroyed = true;
        }

        static void RefreshNode(GameObject go)
        {
            foreach (Component c in go.mComponents.ToArray())
                if (c is Behaviour)
                    Refresh((Behaviour)c);
        }

        static void Collect(GameObject go, List<GameObject> tree)
        {
            tree.Add(go);
            foreach (Transform child in go.mTransform.mChildren)
                Collect(child.gameObject, tree);
        }

        static void DestroyComponent(Component c)
        {
            c.mDying = true;
            if (c is Behaviour)
                Refresh((Behaviour)c);
            EndComponent(c);
            c.mGameObject.mComponents.Remove(c);
        }

        static void EndComponent(Component c)
        {
            if (c is MonoBehaviour)
                Coroutines.StopAll((MonoBehaviour)c);
            if (c is Behaviour && ((Behaviour)c).mAwoken)
                ((Behaviour)c).EngineDestroy();
            c.mDestroyed = true;
        }

        // ---- Scenes ----

        internal static AsyncOperation QueueLoad(string name, bool additive)
        {
            if (!sScenes.ContainsKey(name))
            {
                Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been registered (Engine.RegisterScene).");
                return null;
            }
            SceneLoad load = new SceneLoad { Name = name, Additive = additive, Operation = new AsyncOperation() };
            sLoads.Add(load);
            return load.Operation;
        }

        /// <summary>Scene loads asked for during the frame happen at its end, as in Unity: LoadLevel first destroys
        /// every root object not marked DontDestroyOnLoad.</summary>
        static void ProcessLoads()
        {
            while (sLoads.Count > 0)
            {
                SceneLoad load = sLoads[0];
                sLoads.RemoveAt(0);
                if (!load.Additive)
                {
                    foreach (GameObject go in sSceneObjects.ToArray())
                        if (!go.mDestroyed && go.mTransform.mParent == null && !go.mDontDestroyOnLoad)
                            DestroyGameObject(go);
                    Application.sLoadedLevelName = load.Name;
                }
                try
                {
                    sScenes[load.Name]();
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
                load.Operation.mIsDone = true;
                ProcessDestroys();
            }
        }
    }
}
