// Stand-in for Fabric Crashlytics (Fabric.Crashlytics): records the forced crash and non-fatal requests in Reports; ends nothing.
using System.Collections.Generic;
using UnityEngine;

namespace Fabric.Crashlytics
{
    public static class Crashlytics
    {
        /// <summary>"crash" per Crash call, "non-fatal" per ThrowNonFatal call, since the last Engine.Reset (stand-in record).</summary>
        public static readonly List<string> Reports = new List<string>();

        static Crashlytics()
        {
            Engine.Resetting += () => Reports.Clear();
        }

        public static void Crash()
        {
            Reports.Add("crash");
            Debug.LogError("Crashlytics: forced crash requested");
        }

        public static void ThrowNonFatal()
        {
            Reports.Add("non-fatal");
            Debug.LogError("Crashlytics: non-fatal exception reported");
        }
    }
}
