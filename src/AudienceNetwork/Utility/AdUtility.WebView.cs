/*
 * Holds one process-wide bridge, created the first time the class is used. On Android it is the
 * Android subclass; on other platforms it is this class, whose methods return fixed sizes and
 * whose prepare does nothing.
 */
using UnityEngine;

namespace AudienceNetwork.Utility
{
    internal class AdUtilityBridge : IAdUtilityBridge
    {
        public static readonly IAdUtilityBridge Instance;

        static AdUtilityBridge()
        {
            Instance = createInstance();
        }

        internal AdUtilityBridge() { }

        private static IAdUtilityBridge createInstance()
        {
            if (Application.platform == RuntimePlatform.Android)
                return new AdUtilityBridgeAndroid();

            return new AdUtilityBridge();
        }

        /// <summary>
        /// These fallbacks return constants whatever the device, and convert ignores its argument.
        /// </summary>
        public virtual double deviceWidth() { return 2208; }
        public virtual double deviceHeight() { return 1242; }
        public virtual double width() { return 1104; }
        public virtual double height() { return 621; }
        public virtual double convert(double deviceSize) { return 2; }

        public virtual void prepare() { }
    }
}
