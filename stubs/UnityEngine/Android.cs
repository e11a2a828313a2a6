// Stands in for the Unity engine's Android bridge and social platform namespace: no Java VM and no platform here, so calls reach nothing.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { }
        public void Call(string methodName, params object[] args) { }
        public T Call<T>(string methodName, params object[] args) { return Blank<T>(); }
        public T CallStatic<T>(string methodName, params object[] args) { return Blank<T>(); }
        public IntPtr GetRawObject() { return IntPtr.Zero; }
        public void Dispose() { }
        /// <summary>
        /// Unity returns the Java method's result; this stub gives an empty string for string, a
        /// fresh blank AndroidJavaObject for that type, and default(T) for anything else.
        /// </summary>
        static T Blank<T>()
        {
            if (typeof(T) == typeof(string)) return (T)(object)"";
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject("java.lang.Object");
            return default(T);
        }
    }
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
    public sealed class AndroidJNI
    {
        public static int AttachCurrentThread() { return 0; }
    }
    public sealed class AndroidJNIHelper
    {
        public static T ConvertFromJNIArray<T>(IntPtr array) { return typeof(T).IsArray ? (T)(object)Array.CreateInstance(typeof(T).GetElementType(), 0) : default(T); }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ISocialPlatform { }
}
