// Stand-in for UnityEngine.AndroidJavaObject / AndroidJavaClass (Unity's bridge to Java on Android).
// There is no Java here: a call goes to the C# stand-in registered for that Java class name with
// [JavaClassStandIn] (stubs/Bridadex for the native ad and remote-config plugin; below, the current activity
// and its launch intent, whose extras a test sets); an unknown class or method is a plain no-op that returns
// the default value.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Marks a static C# class as the stand-in of a Java class (not Unity API).</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class JavaClassStandInAttribute : Attribute
    {
        public readonly string javaClassName;
        public JavaClassStandInAttribute(string javaClassName) { this.javaClassName = javaClassName; }
    }

    public class AndroidJavaObject : IDisposable
    {
        static Dictionary<string, Type> s_standIns;
        readonly Type m_standIn;

        public AndroidJavaObject(string className, params object[] args)
        {
            if (s_standIns == null)
                s_standIns = typeof(AndroidJavaObject).Assembly.GetTypes()
                    .Select(t => new { t, a = t.GetCustomAttribute<JavaClassStandInAttribute>() })
                    .Where(x => x.a != null).ToDictionary(x => x.a.javaClassName, x => x.t);
            s_standIns.TryGetValue(className, out m_standIn);
        }

        public void Call(string methodName, params object[] args) { Invoke(methodName, args); }
        public T Call<T>(string methodName, params object[] args) { return As<T>(Invoke(methodName, args)); }
        public void CallStatic(string methodName, params object[] args) { Invoke(methodName, args); }
        public T CallStatic<T>(string methodName, params object[] args) { return As<T>(Invoke(methodName, args)); }
        public T Get<T>(string fieldName) { return GetStatic<T>(fieldName); }
        public T GetStatic<T>(string fieldName)
        {
            var field = m_standIn?.GetField(fieldName, BindingFlags.Public | BindingFlags.Static);
            return field == null ? default(T) : As<T>(field.GetValue(null));
        }
        public void Dispose() { }

        object Invoke(string methodName, object[] args)
        {
            args = args ?? new object[0];
            var method = m_standIn?.GetMethods(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length);
            if (method == null)
                return null;
            var parameters = method.GetParameters();
            var converted = args.Select((a, i) => a == null || parameters[i].ParameterType.IsInstanceOfType(a)
                ? a : Convert.ChangeType(a, parameters[i].ParameterType)).ToArray();
            return method.Invoke(null, converted);
        }

        static T As<T>(object value)
        {
            if (value == null) return default(T);
            if (value is T t) return t;
            return (T)Convert.ChangeType(value, typeof(T));
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    /// <summary>Unity's own Java player class: hands out the current activity (a plain object here).</summary>
    [JavaClassStandIn("com.unity3d.player.UnityPlayer")]
    public static class UnityPlayerStandIn
    {
        public static readonly AndroidJavaObject currentActivity = new AndroidJavaObject("android.app.Activity");
    }

    /// <summary>The current activity: hands out the intent it was launched with.</summary>
    [JavaClassStandIn("android.app.Activity")]
    public static class ActivityStandIn
    {
        public static AndroidJavaObject getIntent() { return new AndroidJavaObject("android.content.Intent"); }
    }

    /// <summary>
    /// The launch intent. Not Unity API: a test puts the extras the app was launched with (e.g. a tapped
    /// notification's) in Extras; Engine.Reset clears them.
    /// </summary>
    [JavaClassStandIn("android.content.Intent")]
    public static class LaunchIntentStandIn
    {
        public static readonly Dictionary<string, string> Extras = new Dictionary<string, string>();

        static LaunchIntentStandIn() { Engine.Resetting += Extras.Clear; }

        public static string getStringExtra(string name)
        {
            string value;
            return Extras.TryGetValue(name, out value) ? value : null;
        }
    }
}
