/*
 * Gives each stored key its own Exists, Get and Set trio, so callers never spell a key string
 * themselves. Exists lets a caller tell a value that was never saved from a stored 0, because
 * GetInt returns 0 for a missing key. Every setter goes through Set, which writes the value and
 * then saves at once. The meaning of each code belongs to the caller: SettingsManager stores the
 * QualityOptions index, 0 to 3, under the quality key, and AutoQualitySetter stores 1 under the
 * autoset key.
 */
using UnityEngine;

namespace CodeDefence.Gameplay
{
    /// <summary>
    /// Saved settings and one-time flags, each an int code kept in PlayerPrefs under its own key.
    /// </summary>
    public static class PrefsManager
    {
        /// <summary>
        /// These strings are the identity of the saved data: renaming one leaves any value saved
        /// under the old name unreachable.
        /// </summary>
        private const string SettingsQualityKey = "SettingsQuality";
        private const string SettingsFPSKey = "SettingsFPS";
        private const string SettingsAudioSFXKey = "SettingsAudioSFX";
        private const string SettingsAudioMusicKey = "SettingsAudioMusic";
        private const string OnetimeTutorialCompletedKey = "OnetimeTutorialCompleted";
        private const string OnetimeFPSWarningAcceptedKey = "OnetimeFPSWarningAccepted";
        private const string OnetimeQualityAutosetKey = "OnetimeQualityAutoset";

        /// <summary>
        /// HasKey separates a missing setting from one saved as 0, which GetInt alone reports the
        /// same way.
        /// </summary>
        public static bool SettingsQualityExists() => PlayerPrefs.HasKey(SettingsQualityKey);
        public static int SettingsQualityGet() => PlayerPrefs.GetInt(SettingsQualityKey);
        public static void SettingsQualitySet(int value) => Set(SettingsQualityKey, value);

        public static bool SettingsFPSExists() => PlayerPrefs.HasKey(SettingsFPSKey);
        public static int SettingsFPSGet() => PlayerPrefs.GetInt(SettingsFPSKey);
        public static void SettingsFPSSet(int value) => Set(SettingsFPSKey, value);

        public static bool SettingsAudioSFXExists() => PlayerPrefs.HasKey(SettingsAudioSFXKey);
        public static int SettingsAudioSFXGet() => PlayerPrefs.GetInt(SettingsAudioSFXKey);
        public static void SettingsAudioSFXSet(int value) => Set(SettingsAudioSFXKey, value);

        public static bool SettingsAudioMusicExists() => PlayerPrefs.HasKey(SettingsAudioMusicKey);
        public static int SettingsAudioMusicGet() => PlayerPrefs.GetInt(SettingsAudioMusicKey);
        public static void SettingsAudioMusicSet(int value) => Set(SettingsAudioMusicKey, value);

        /// <summary>
        /// The Onetime keys hold flags rather than settings; a caller checks Exists or Get to
        /// decide whether a one-off step has already happened.
        /// </summary>
        public static bool OnetimeTutorialCompletedExists() => PlayerPrefs.HasKey(OnetimeTutorialCompletedKey);
        public static int OnetimeTutorialCompletedGet() => PlayerPrefs.GetInt(OnetimeTutorialCompletedKey);
        public static void OnetimeTutorialCompletedSet(int value) => Set(OnetimeTutorialCompletedKey, value);

        public static bool OnetimeFPSWarningAcceptedExists() => PlayerPrefs.HasKey(OnetimeFPSWarningAcceptedKey);
        public static int OnetimeFPSWarningAcceptedGet() => PlayerPrefs.GetInt(OnetimeFPSWarningAcceptedKey);
        public static void OnetimeFPSWarningAcceptedSet(int value) => Set(OnetimeFPSWarningAcceptedKey, value);

        public static bool OnetimeQualityAutosetExists() => PlayerPrefs.HasKey(OnetimeQualityAutosetKey);
        public static int OnetimeQualityAutosetGet() => PlayerPrefs.GetInt(OnetimeQualityAutosetKey);
        public static void OnetimeQualityAutosetSet(int value) => Set(OnetimeQualityAutosetKey, value);

        /// <summary>
        /// PlayerPrefs.Save after every write costs a disk write per call. In return, a setting is
        /// not lost if the application stops before it would otherwise be saved.
        /// </summary>
        private static void Set(string key, int value)
        {
            PlayerPrefs.SetInt(key, value);
            PlayerPrefs.Save();
        }
    }
}
