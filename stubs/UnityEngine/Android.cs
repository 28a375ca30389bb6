// Stand-in for Unity's Android Java bridge. This is not an Android device: no Java class exists,
// so calls do nothing and log nothing; a call returning a Java object gives a new stand-in object,
// any other result is the type's default (false, 0, null); raw JNI handles are zero. The one answer
// given is the activity's IsInternetReachable: this machine's network state (any interface up).
using System;
using System.Net.NetworkInformation;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        readonly string mClassName;

        public AndroidJavaObject(string className, params object[] args)
        {
            mClassName = className;
        }

        public void CallStatic(string methodName, params object[] args) { }
        public T Call<T>(string methodName, params object[] args)
        {
            if (methodName == "IsInternetReachable")
                return (T)(object)NetworkInterface.GetIsNetworkAvailable();
            return Result<T>();
        }
        public T CallStatic<T>(string methodName, params object[] args) { return Result<T>(); }
        public T GetStatic<T>(string fieldName) { return Result<T>(); }
        public IntPtr GetRawClass() { return IntPtr.Zero; }
        public IntPtr GetRawObject() { return IntPtr.Zero; }
        public void Dispose() { }

        static T Result<T>()
        {
            if (typeof(T) == typeof(AndroidJavaObject))
                return (T)(object)new AndroidJavaObject("java.lang.Object");
            return default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public static class AndroidJNI
    {
        public static IntPtr CallObjectMethod(IntPtr obj, IntPtr methodID, jvalue[] args)
        {
            return IntPtr.Zero;
        }
    }

    public static class AndroidJNIHelper
    {
        public static IntPtr GetMethodID(IntPtr javaClass, string methodName, string signature)
        {
            return IntPtr.Zero;
        }

        public static jvalue[] CreateJNIArgArray(object[] args)
        {
            return new jvalue[args.Length];
        }
    }

#pragma warning disable CS8981 // Unity's own name
    public struct jvalue
    {
    }
}
