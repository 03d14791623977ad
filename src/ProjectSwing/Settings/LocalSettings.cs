/*
 * Static properties over PlayerPrefs. Booleans are stored as ints: any nonzero value reads as true
 * and a missing key reads as false. Every setter calls PlayerPrefs.Save right after writing.
 * lastOptInGiftTime is kept as a string of DateTime.ToBinary in invariant culture, since
 * PlayerPrefs stores no 64-bit integers.
 */
using System;
using System.Globalization;
using Beldaria.Utility;
using UnityEngine;

namespace ProjectSwing.Settings
{
    // Settings kept on this device only, in PlayerPrefs.
    public static class LocalSettings
    {
        /// <summary>
        /// Raised by the completedTutorial setter after saving, even when the value did not change.
        /// </summary>
        public static event Action completedTutorialChanged;

        public static bool completedTutorial
        {
            get { return GetBool("completedTutorial"); }
            set
            {
                SetBool("completedTutorial", value);
                completedTutorialChanged.SafeInvoke();
            }
        }

        public static bool batterySavingEnabled
        {
            get { return GetBool("batterySavingEnabled"); }
            set { SetBool("batterySavingEnabled", value); }
        }

        public static bool musicMuted
        {
            get { return GetBool("musicMuted"); }
            set { SetBool("musicMuted", value); }
        }

        public static bool sfxMuted
        {
            get { return GetBool("sfxMuted"); }
            set { SetBool("sfxMuted", value); }
        }

        public static bool loggedInToGPGS
        {
            get { return GetBool("loggedInToGPGS"); }
            set { SetBool("loggedInToGPGS", value); }
        }

        public static float lastAdTime
        {
            // 0 when the key was never written.
            get { return PlayerPrefs.GetFloat("lastAdTime", 0f); }
            set
            {
                PlayerPrefs.SetFloat("lastAdTime", value);
                PlayerPrefs.Save();
            }
        }

        // DateTime.MinValue until the first opt-in gift, so the first one is ready at once.
        public static DateTime lastOptInGiftTime
        {
            get
            {
                long binary;
                // A missing or unparsable string yields DateTime.MinValue.
                return long.TryParse(PlayerPrefs.GetString("lastOptInGiftTime", ""), NumberStyles.Integer, CultureInfo.InvariantCulture, out binary)
                    ? DateTime.FromBinary(binary)
                    : DateTime.MinValue;
            }
            set
            {
                // ToBinary keeps the DateTime's Kind along with its ticks, so FromBinary restores
                // both.
                PlayerPrefs.SetString("lastOptInGiftTime", value.ToBinary().ToString(CultureInfo.InvariantCulture));
                PlayerPrefs.Save();
            }
        }

        private static bool GetBool(string key)
        {
            return PlayerPrefs.GetInt(key, 0) != 0;
        }

        private static void SetBool(string key, bool value)
        {
            PlayerPrefs.SetInt(key, value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }
}
