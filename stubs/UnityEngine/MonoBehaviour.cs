// Stand-in for Unity's MonoBehaviour and ScriptableObject, Unity's messages (Awake, OnEnable, Start,
// Update, ... found by name through reflection, public or private) and SendMessage delivery, and the
// script attributes. Exceptions thrown by a script are logged with Debug.LogError and do not stop the
// caller, as in Unity. Not done: Invoke/InvokeRepeating, message methods returning IEnumerator.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> mCoroutines = new List<Coroutine>();

        /// <summary>Runs the routine to its first yield now, then on from the frame loop.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine);
        }

        public void StopAllCoroutines()
        {
            Coroutines.StopAll(this);
        }

        internal override void EngineAwake() { Messages.Call(this, Messages.Of(GetType()).Awake); }
        internal override void EngineEnable() { Messages.Call(this, Messages.Of(GetType()).OnEnable); }
        internal override void EngineDisable() { Messages.Call(this, Messages.Of(GetType()).OnDisable); }
        internal override void EngineStart() { Messages.Call(this, Messages.Of(GetType()).Start); }
        internal override void EngineFixedUpdate() { Messages.Call(this, Messages.Of(GetType()).FixedUpdate); }
        internal override void EngineUpdate() { Messages.Call(this, Messages.Of(GetType()).Update); }
        internal override void EngineLateUpdate() { Messages.Call(this, Messages.Of(GetType()).LateUpdate); }
        internal override void EngineDestroy() { Messages.Call(this, Messages.Of(GetType()).OnDestroy); }
    }

    public class ScriptableObject : Object
    {
        /// <summary>A new instance; its Awake and OnEnable run now, as in Unity.</summary>
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            T instance = (T)Activator.CreateInstance(typeof(T), true);
            Messages.Call(instance, Messages.Of(typeof(T)).Awake);
            Messages.Call(instance, Messages.Of(typeof(T)).OnEnable);
            return instance;
        }
    }

    /// <summary>Finds and calls Unity's message methods by name, caching them per script type.</summary>
    internal static class Messages
    {
        internal sealed class Set
        {
            public MethodInfo Awake, OnEnable, OnDisable, Start, FixedUpdate, Update, LateUpdate, OnDestroy;
        }

        static readonly Dictionary<Type, Set> sSets = new Dictionary<Type, Set>();
        static readonly Dictionary<string, List<MethodInfo>> sByName = new Dictionary<string, List<MethodInfo>>();
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Set Of(Type type)
        {
            Set set;
            if (!sSets.TryGetValue(type, out set))
            {
                set = new Set
                {
                    Awake = Parameterless(type, "Awake"),
                    OnEnable = Parameterless(type, "OnEnable"),
                    OnDisable = Parameterless(type, "OnDisable"),
                    Start = Parameterless(type, "Start"),
                    FixedUpdate = Parameterless(type, "FixedUpdate"),
                    Update = Parameterless(type, "Update"),
                    LateUpdate = Parameterless(type, "LateUpdate"),
                    OnDestroy = Parameterless(type, "OnDestroy")
                };
                sSets[type] = set;
            }
            return set;
        }

        /// <summary>Script-declared methods of that name, most derived class first (private ones of base classes too).</summary>
        static List<MethodInfo> Named(Type type, string name)
        {
            string key = type.AssemblyQualifiedName + ":" + name;
            List<MethodInfo> methods;
            if (!sByName.TryGetValue(key, out methods))
            {
                methods = new List<MethodInfo>();
                for (Type t = type; t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(Declared))
                        if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
                            methods.Add(m);
                sByName[key] = methods;
            }
            return methods;
        }

        static MethodInfo Parameterless(Type type, string name)
        {
            foreach (MethodInfo m in Named(type, name))
                if (m.GetParameters().Length == 0)
                    return m;
            return null;
        }

        internal static void Call(object target, MethodInfo method, params object[] args)
        {
            if (method == null)
                return;
            try
            {
                method.Invoke(target, args.Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        /// <summary>Calls the method on every script of an active object: one taking the value, else one without parameters.</summary>
        internal static bool Deliver(GameObject go, string methodName, object value)
        {
            if (!go.activeInHierarchy)
                return false;
            bool received = false;
            foreach (Component c in go.mComponents.ToArray())
            {
                if (!(c is MonoBehaviour) || c.mDestroyed)
                    continue;
                MethodInfo withValue = null, without = null;
                foreach (MethodInfo m in Named(c.GetType(), methodName))
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 0)
                        without = without ?? m;
                    else if (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))
                        withValue = withValue ?? m;
                }
                MethodInfo chosen = value != null ? withValue ?? without : without ?? withValue;
                if (chosen == null)
                    continue;
                received = true;
                if (chosen.GetParameters().Length == 0)
                    Call(c, chosen);
                else
                    Call(c, chosen, value);
            }
            return received;
        }

        internal static void Require(bool received, string methodName, SendMessageOptions options)
        {
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type mType;
        public RequireComponent(Type requiredComponent) { mType = requiredComponent; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }
}
