using UnityEngine;

namespace CodeDefence.Gameplay
{
    /// <summary>
    /// Picks a first quality setting from the device's memory and processor count. Runs once; the
    /// saved one-time flag stops later launches from overriding the player's choice.
    /// </summary>
    public class AutoQualitySetter : MonoBehaviour
    {
        [SerializeField] private SettingsManager settingsManager;

        public void AutoSetQuality()
        {
            int memoryMB = SystemInfo.systemMemorySize;
            int processors = SystemInfo.processorCount;
            int qualityOption;

            if (memoryMB >= 6000 && processors >= 8)
                qualityOption = 3;
            else if (memoryMB >= 4000 && processors >= 4)
                qualityOption = 2;
            else if (memoryMB >= 2000)
                qualityOption = 1;
            else
                qualityOption = 0;

            settingsManager.QualityButtonPressed(qualityOption);
            PrefsManager.OnetimeQualityAutosetSet(1);
        }
    }
}
