using UnityEngine;

namespace CodeDefence.Gameplay
{
    /// <summary>
    /// Holds the quality and FPS settings that MainMenuManager loads, and applies them.
    /// </summary>
    public class SettingsManager : MonoBehaviour
    {
        public enum QualityOptions
        {
            Low,
            Mid,
            High,
            Ultra
        }

        public enum FpsOptions
        {
            FPS_30,
            FPS_60
        }

        [SerializeField] private MenuPanel menuPanel;

        public QualityOptions currentQualitySetting = QualityOptions.Mid;
        public FpsOptions currentFpsSetting = FpsOptions.FPS_30;
        public bool fpsWarningAcknowledged = false;

        public void OpenPanel()
        {
            menuPanel.AnimatePanelIn();
        }

        /// <summary>
        /// Quality levels follow the QualityOptions order, so Low is level 0 and Ultra level 3.
        /// </summary>
        public void ActivateSavedSettings()
        {
            QualitySettings.SetQualityLevel((int)currentQualitySetting);
            Application.targetFrameRate = currentFpsSetting == FpsOptions.FPS_60 ? 60 : 30;
        }

        /// <summary>
        /// Codes 0 to 3 are Low, Mid, High and Ultra; any other code becomes Mid. The chosen code
        /// is saved and applied at once.
        /// </summary>
        public void QualityButtonPressed(int qualityOption)
        {
            if (AudioManager.instance.completedLoadingSettings)
            {
                AudioManager.instance.PlaySoundClickMain();
            }

            switch (qualityOption)
            {
                case 0:
                    currentQualitySetting = QualityOptions.Low;
                    break;
                case 1:
                    currentQualitySetting = QualityOptions.Mid;
                    break;
                case 2:
                    currentQualitySetting = QualityOptions.High;
                    break;
                case 3:
                    currentQualitySetting = QualityOptions.Ultra;
                    break;
                default:
                    Debug.LogWarning("Unknown option passed into quality button function. Defaulting to mid quality");
                    currentQualitySetting = QualityOptions.Mid;
                    break;
            }

            PrefsManager.SettingsQualitySet((int)currentQualitySetting);
            ActivateSavedSettings();
        }
    }
}
