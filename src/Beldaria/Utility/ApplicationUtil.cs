using UnityEngine;

namespace Beldaria.Utility
{
    public static class ApplicationUtil
    {
        /// <summary>
        /// Returns true if running on an iOS or Android device.
        /// </summary>
        public static bool IsMobile()
        {
            // Checks the running platform, so the editor returns false even when it targets iOS or
            // Android.
            return Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android;
        }
    }
}
