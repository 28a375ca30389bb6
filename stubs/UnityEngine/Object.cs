// Stand-in for Unity's UnityEngine.Object: names, "fake null" after destruction, deferred Destroy,
// DontDestroyOnLoad and Instantiate (clones a GameObject tree and the serialized fields of its
// components, remapping references inside the tree). It has no native side, no asset database
// and no serialization to disk; Instantiate copies GameObjects only (the game clones nothing else).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

#pragma warning disable CS0660, CS0661 // == and != follow Unity's fake null; Equals stays reference equality

namespace UnityEngine
{
    public class Object
    {
        static int sNextId;
        internal int mInstanceId;
        internal bool mDestroyed;       // "fake null": == null is true from now on
        internal bool mDestroyQueued;   // Destroy was called; happens at the end of the frame
        internal bool mDying;           // being destroyed: no longer counts as active
        string mName = string.Empty;

        public Object()
        {
            mInstanceId = ++sNextId;
            Engine.sAll.Add(this);
        }

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName() { return mName; }
        internal virtual void SetName(string value) { mName = value; }

        static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.mDestroyed;
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x), yNull = IsNull(y);
            if (xNull || yNull)
                return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public static implicit operator bool(Object exists)
        {
            return !IsNull(exists);
        }

        /// <summary>Destroys the object at the end of the frame (a GameObject with its children and components).</summary>
        public static void Destroy(Object obj)
        {
            if (IsNull(obj) || obj.mDestroyQueued)
                return;
            obj.mDestroyQueued = true;
            Engine.sDestroyQueue.Add(obj);
        }

        public static void DestroyObject(Object obj)
        {
            Destroy(obj);
        }

        /// <summary>Keeps the GameObject (the game passes nothing else) when Application.LoadLevel clears the scene.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            ((GameObject)target).mDontDestroyOnLoad = true;
        }

        public static Object Instantiate(Object original)
        {
            return Clone(original, false, Vector3.zero, Quaternion.identity);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Clone(original, true, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Clone(original, false, Vector3.zero, Quaternion.identity);
        }

        /// <summary>Every component of the type on an active scene object (no prefabs, no inactive objects).</summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject go in Engine.sSceneObjects)
                if (!go.mDestroyed && go.activeInHierarchy)
                    found.AddRange(go.GetComponents<T>());
            return found.ToArray();
        }

        // ---- Cloning ----

        static Object Clone(Object original, bool place, Vector3 position, Quaternion rotation)
        {
            GameObject source = (GameObject)original;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<Component> sources = new List<Component>();
            GameObject root = CloneTree(source, null, map, sources);
            root.name = source.name + "(Clone)";
            root.transform.position = place ? position : source.transform.position;
            root.transform.rotation = place ? rotation : source.transform.rotation;
            foreach (Component c in sources)
                CopyFields(c, map[c], map, 0);
            Engine.RefreshTree(root);
            return root;
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map, List<Component> sources)
        {
            GameObject go = new GameObject(source.name);
            go.mActiveSelf = source.mActiveSelf;
            go.layer = source.layer;
            go.tag = source.tag;
            Transform from = source.transform, to = go.transform;
            to.mLocalPosition = from.mLocalPosition;
            to.mLocalRotation = from.mLocalRotation;
            to.mLocalScale = from.mLocalScale;
            if (parent != null)
            {
                to.mParent = parent;
                parent.mChildren.Add(to);
            }
            map[source] = go;
            map[from] = to;
            foreach (Component c in source.mComponents)
            {
                if (c is Transform)
                    continue;
                map[c] = go.Attach((Component)Activator.CreateInstance(c.GetType(), true));
                sources.Add(c);
            }
            foreach (Transform child in from.mChildren)
                CloneTree(child.gameObject, to, map, sources);
            return go;
        }

        /// <summary>Copies what Unity serializes: public fields and [SerializeField] non-public ones.</summary>
        static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)
                        || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || !Serializable(f.FieldType))
                        continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
                }
            }
        }

        static bool Serializable(Type t)
        {
            if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
                return true;
            if (t.IsArray)
                return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return Serializable(t.GetGenericArguments()[0]);
            return t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t)
                && (t.Namespace == null || !t.Namespace.StartsWith("System"));
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null || value is string || value.GetType().IsValueType)
                return value;
            Object unityObject = value as Object;
            if (!ReferenceEquals(unityObject, null))
            {
                Object mapped;
                return map.TryGetValue(unityObject, out mapped) ? mapped : unityObject;
            }
            Type type = value.GetType();
            if (value is Array)
            {
                Array from = (Array)value;
                Array to = Array.CreateInstance(type.GetElementType(), from.Length);
                for (int i = 0; i < from.Length; i++)
                    to.SetValue(CopyValue(from.GetValue(i), map, depth + 1), i);
                return to;
            }
            if (value is IList && type.IsGenericType)
            {
                IList to = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                    to.Add(CopyValue(item, map, depth + 1));
                return to;
            }
            if (depth > 7)  // Unity's serialization depth limit for nested plain classes
                return null;
            object copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
            CopyFields(value, copy, map, depth + 1);
            return copy;
        }
    }
}
