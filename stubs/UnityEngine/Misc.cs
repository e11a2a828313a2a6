// Stands in for the Unity engine's Time, Debug, script attributes and exceptions.
using System;

namespace UnityEngine
{
    public class Time
    {
        public static float time { get { return Engine.inFixedStep ? Engine.fixedTime : Engine.time; } }
        public static float deltaTime { get { return Engine.inFixedStep ? Engine.fixedDeltaTime : Engine.deltaTime; } }
        public static float fixedDeltaTime { get { return Engine.fixedDeltaTime; } set { Engine.fixedDeltaTime = value; } }
        public static float timeScale { get { return Engine.timeScale; } set { Engine.timeScale = Math.Max(0f, value); } }
        public static float realtimeSinceStartup { get { return (float)Engine.clock.Elapsed.TotalSeconds; } }
        public static int frameCount { get { return Engine.frameCount; } }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public class Debug
    {
        internal static event Action<string, string, LogType> Logged;
        public static bool isDebugBuild { get { return StandInEngine.IsDebugBuild; } }

        internal static void Write(LogType type, object message, string stack, string console = null)
        {
            var text = message == null ? "Null" : message.ToString();
            if (StandInEngine.LogToConsole) Console.WriteLine("[Unity " + type + "] " + (console ?? text));
            var h = Logged;
            if (h != null) h(text, stack ?? "", type);
        }
        public static void Log(object message) { Write(LogType.Log, message, null); }
        /// <summary>
        /// The context object is ignored in this stub, unlike Unity, which uses it to highlight
        /// that object in the editor.
        /// </summary>
        public static void Log(object message, Object context) { Write(LogType.Log, message, null); }
        public static void LogWarning(object message) { Write(LogType.Warning, message, null); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message, null); }
        public static void LogError(object message) { Write(LogType.Error, message, Environment.StackTrace); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception e) { Write(LogType.Exception, e.GetType().Name + ": " + e.Message, e.StackTrace, e.ToString()); }
        /// <summary>
        /// This draws nothing in this stub, unlike Unity, which shows the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        /// <summary>
        /// This does nothing in this stub, unlike Unity, which pauses the editor.
        /// </summary>
        public static void Break() { }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type t) { m_Type0 = t; }
        public RequireComponent(Type t, Type t2) { m_Type0 = t; m_Type1 = t2; }
        public RequireComponent(Type t, Type t2, Type t3) { m_Type0 = t; m_Type1 = t2; m_Type2 = t3; }
    }
}
