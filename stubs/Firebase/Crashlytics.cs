// Stand-in for Firebase Crashlytics (Firebase Unity SDK): keeps the collection switch it is given; reports nothing.
namespace Firebase.Crashlytics
{
    public static class Crashlytics
    {
        static Crashlytics()
        {
            UnityEngine.Engine.Resetting += () => IsCrashlyticsCollectionEnabled = true;
        }

        /// <summary>On by default, as in the SDK.</summary>
        public static bool IsCrashlyticsCollectionEnabled { get; set; } = true;
    }
}
