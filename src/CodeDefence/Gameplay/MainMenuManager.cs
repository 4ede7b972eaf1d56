/*
 * Drives the main menu scene. On Awake it reads each saved setting and one-time flag from
 * PrefsManager into SettingsManager, AudioManager and its own fields, enables the play button once
 * the tutorial is done, trims the menu panels to the device safe area, and spawns a fixed pool of
 * falling 0/1 digits. Update then moves every digit down each frame and sends any digit that
 * leaves the bottom back to the top with fresh random values. The button handlers play a click,
 * activate the matching manager and open its panel. If quality has never been auto-set,
 * AutoQualitySetter runs after loading, with AudioManager's loading flag held false around it.
 */
using System.Collections.Generic;
using Fabric.Crashlytics;
using UnityEngine;
using UnityEngine.UI;

namespace CodeDefence.Gameplay
{
    public class MainMenuManager : MonoBehaviour
    {
        [Header("Manager References")]
        [SerializeField] private Canvas canvas;
        [SerializeField] private AutoQualitySetter autoQualitySetter;
        [SerializeField] private LevelSelectManager levelSelectManager;
        [SerializeField] private TutorialManager tutorialManager;
        [SerializeField] private SettingsManager settingsManager;
        [SerializeField] private Button playButton;
        
        [Header("Panels")] 
        [SerializeField] private RectTransform levelSelectRect;
        [SerializeField] private RectTransform tutorialPanelRect;
        [SerializeField] private RectTransform settingsPanelRect;
        [SerializeField] private RectTransform fpsWarningPanelRect;
        [SerializeField] private RectTransform profilePanelRect;
        [SerializeField] private RectTransform creditsPanelRect;
        
        [Header("Matrix Text")] 
        [SerializeField] private int maxTextObjects = 1;
        [SerializeField] private GameObject matrixTextPrefab;
        [SerializeField] private GameObject matrixTextContainer;
        /// <summary>
        /// Fall speeds are drawn with Unity's integer Random.Range, whose upper bound is exclusive.
        /// With 7 and 12, a digit moves 7 to 11 canvas units per frame, and 12 is never picked.
        /// </summary>
        [SerializeField] private int minFallSpeed = 7;
        [SerializeField] private int maxFallSpeed = 12;
        [SerializeField] private Color matrixColourBlack = Color.black;
        [SerializeField] private Color matrixColourGrey = Color.gray;
        [SerializeField] private Color matrixColourWhite = Color.white;
        /// <summary>
        /// Filled once by SpawnMatrixTextObjects and walked every frame by Update. Entries are
        /// reset in place and never removed.
        /// </summary>
        private List<MatrixTextObject> matrixTextObjects = new List<MatrixTextObject>();
        /// <summary>
        /// Size of the prefab's rect. It is used as a margin on the sides and as the distance a
        /// digit must travel past the top or bottom edge.
        /// </summary>
        private float matrixTextPrefabWidth;
        private float matrixTextPrefabHeight;
        /// <summary>
        /// Half the screen size in canvas units, set in SpawnMatrixTextObjects. Update and
        /// ResetMatrixTextObject use these as the fall area's bounds, measured from its centre.
        /// </summary>
        private float matrixScreenWidthOffset;
        private float matrixScreenHeightOffset;
        
        [Header("Other")]
        public bool tutorialCompleted = false;
        public bool qualityAutosetCompleted = false;
        /// <summary>
        /// Written by SetSafeZoneOffsets: half the pixels lost to the safe area on each axis,
        /// converted to canvas units.
        /// </summary>
        private float safeZoneXOffset;
        private float safeZoneYOffset;
        
        void Awake()
        {
            // Order matters here. StartupChecks reads tutorialCompleted, and the quality check
            // below reads qualityAutosetCompleted, so both must be loaded first.
            LoadSavedData();
            StartupChecks();
            SetSafeZoneOffsets();
            SpawnMatrixTextObjects();
            // qualityAutosetCompleted is not changed here. Whether the auto-set happens only once
            // depends on that saved flag being set to 1 elsewhere.
            if (!qualityAutosetCompleted)
            {
                // The loading flag is lowered again for the auto-set, since LoadSavedData has
                // already raised it to true.
                AudioManager.instance.completedLoadingSettings = false;
                autoQualitySetter.AutoSetQuality();
                AudioManager.instance.completedLoadingSettings = true;
            }
        }

        private void LoadSavedData()
        {
            // AudioManager sees completedLoadingSettings as false while saved values are read and
            // applied. It becomes true only after ActivateSavedSettings has run.
            AudioManager.instance.completedLoadingSettings = false;
            // Every block below follows one pattern. A stored value is mapped to a setting; an
            // unknown value is reported to Crashlytics, logged, and replaced by a default without
            // rewriting the stored value; a missing key gets the default and has it saved.
            if (PrefsManager.SettingsQualityExists())
            {
                switch (PrefsManager.SettingsQualityGet())
                {
                    case 0:
                        settingsManager.currentQualitySetting = SettingsManager.QualityOptions.Low;
                        break;
                    case 1:
                        settingsManager.currentQualitySetting = SettingsManager.QualityOptions.Mid;
                        break;
                    case 2:
                        settingsManager.currentQualitySetting = SettingsManager.QualityOptions.High;
                        break;
                    case 3:
                        settingsManager.currentQualitySetting = SettingsManager.QualityOptions.Ultra;
                        break;
                    default:
                        // The bad stored value is left in place, so this report and warning repeat
                        // on every launch until something writes a valid value.
                        Crashlytics.RecordCustomException("Warning: Quality Setting Unknown",
                            "Saved quality setting doesn't match any known values, setting to default",
                            new System.Diagnostics.StackTrace());
                        Debug.LogWarning("Quality setting doesn't match any valid values");
                        settingsManager.currentQualitySetting = SettingsManager.QualityOptions.Mid;
                        break;
                }
            }
            else
            {
                // Stored code 1 is Mid in the switch above, so the saved default and the in-memory
                // default agree.
                settingsManager.currentQualitySetting = SettingsManager.QualityOptions.Mid;
                PrefsManager.SettingsQualitySet(1);
            }

            if (PrefsManager.SettingsFPSExists())
            {
                // Codes: 0 is 30 FPS and 1 is 60 FPS. Both the fallback and the first-launch
                // default are 30, stored as 0.
                switch (PrefsManager.SettingsFPSGet())
                {
                    case 0:
                        settingsManager.currentFpsSetting = SettingsManager.FpsOptions.FPS_30;
                        break;
                    case 1:
                        settingsManager.currentFpsSetting = SettingsManager.FpsOptions.FPS_60;
                        break;
                    default:
                        Crashlytics.RecordCustomException("Warning: FPS Setting Unknown",
                            "Saved FPS setting doesn't match any known values, setting to default",
                            new System.Diagnostics.StackTrace());
                        Debug.LogWarning("FPS setting doesn't match any valid values");
                        settingsManager.currentFpsSetting = SettingsManager.FpsOptions.FPS_30;
                        break;
                }
            }
            else
            {
                settingsManager.currentFpsSetting = SettingsManager.FpsOptions.FPS_30;
                PrefsManager.SettingsFPSSet(0);
            }

            if (PrefsManager.SettingsAudioSFXExists())
            {
                // Audio flags use 0 for off and 1 for on, and default to on for both SFX and
                // music.
                switch (PrefsManager.SettingsAudioSFXGet())
                {
                    case 0:
                        AudioManager.instance.sfxEnabled = false;
                        break;
                    case 1:
                        AudioManager.instance.sfxEnabled = true;
                        break;
                    default:
                        Crashlytics.RecordCustomException("Warning: SFX Setting Unknown",
                            "Saved SFX setting doesn't match any known values, setting to default",
                            new System.Diagnostics.StackTrace());
                        Debug.LogWarning("SFX setting doesn't match any valid values");
                        AudioManager.instance.sfxEnabled = true;
                        break;
                }
            }
            else
            {
                AudioManager.instance.sfxEnabled = true;
                PrefsManager.SettingsAudioSFXSet(1);
            }

            if (PrefsManager.SettingsAudioMusicExists())
            {
                switch (PrefsManager.SettingsAudioMusicGet())
                {
                    case 0:
                        AudioManager.instance.musicEnabled = false;
                        break;
                    case 1:
                        AudioManager.instance.musicEnabled = true;
                        break;
                    default:
                        Crashlytics.RecordCustomException("Warning: Music Setting Unknown",
                            "Saved music setting doesn't match any known values, setting to default",
                            new System.Diagnostics.StackTrace());
                        Debug.LogWarning("Music setting doesn't match any valid values");
                        AudioManager.instance.musicEnabled = true;
                        break;
                }
            }
            else
            {
                AudioManager.instance.musicEnabled = true;
                PrefsManager.SettingsAudioMusicSet(1);
            }
            
            // One-time flags use 0 for not done and 1 for done, and default to not done. On a
            // first launch all three are written as 0.
            if (PrefsManager.OnetimeTutorialCompletedExists())
            {
                switch (PrefsManager.OnetimeTutorialCompletedGet())
                {
                    case 0:
                        tutorialCompleted = false;
                        break;
                    case 1:
                        tutorialCompleted = true;
                        break;
                    default:
                        Crashlytics.RecordCustomException("Warning: Tutorial Status Unknown",
                            "Saved tutorial completion status value doesn't match any known values, setting to default",
                            new System.Diagnostics.StackTrace());
                        Debug.LogWarning("Tutorial setting doesn't match any valid values");
                        tutorialCompleted = false;
                        break;
                }
            }
            else
            {
                tutorialCompleted = false;
                PrefsManager.OnetimeTutorialCompletedSet(0);
            }
            
            if (PrefsManager.OnetimeFPSWarningAcceptedExists())
            {
                switch (PrefsManager.OnetimeFPSWarningAcceptedGet())
                {
                    case 0:
                        settingsManager.fpsWarningAcknowledged = false;
                        break;
                    case 1:
                        settingsManager.fpsWarningAcknowledged = true;
                        break;
                    default:
                        Crashlytics.RecordCustomException("Warning: FPS Warning Status Unknown",
                            "Saved FPS warning status value doesn't match any known values, setting to default",
                            new System.Diagnostics.StackTrace());
                        Debug.LogWarning("FPS Warning setting doesn't match any valid values");
                        settingsManager.fpsWarningAcknowledged = false;
                        break;
                }
            }
            else
            {
                settingsManager.fpsWarningAcknowledged = false;
                PrefsManager.OnetimeFPSWarningAcceptedSet(0);
            }

            if (PrefsManager.OnetimeQualityAutosetExists())
            {
                switch (PrefsManager.OnetimeQualityAutosetGet())
                {
                    case 0:
                        qualityAutosetCompleted = false;
                        break;
                    case 1:
                        qualityAutosetCompleted = true;
                        break;
                    default:
                        Crashlytics.RecordCustomException("Warning: Quality Autoset Status Unknown",
                            "Saved quality autoset status value doesn't match any known values, setting to default",
                            new System.Diagnostics.StackTrace());
                        Debug.LogWarning("Quality Autoset setting doesn't match any valid values");
                        qualityAutosetCompleted = false;
                        break;
                }
            }
            else
            {
                qualityAutosetCompleted = false;
                PrefsManager.OnetimeQualityAutosetSet(0);
            }

            // Runs after every field is assigned, so SettingsManager applies the loaded quality,
            // FPS and warning values together.
            settingsManager.ActivateSavedSettings();
            AudioManager.instance.completedLoadingSettings = true;
        }

        private void StartupChecks()
        {
            // The button is only ever enabled here, never disabled. Without a completed tutorial,
            // it keeps whatever interactable state the scene gives it.
            if (tutorialCompleted)
            {
                playButton.interactable = true;
            }
        }

        /// <summary>
        /// Half of the area lost to notches or rounded corners on each axis. Example: a 2436 wide
        /// screen with a 2250 wide safe area gives (2436 - 2250) / 2 = 93, and each panel loses 93
        /// from its width delta at a canvas scale factor of 1.
        /// </summary>
        private void SetSafeZoneOffsets()
        {
            // Screen values are in pixels, while sizeDelta is in canvas units, so the offsets are
            // divided by the canvas scale factor.
            safeZoneXOffset = (Screen.width - Screen.safeArea.width) / 2 / canvas.scaleFactor;
            safeZoneYOffset = (Screen.height - Screen.safeArea.height) / 2 / canvas.scaleFactor;
            // Each panel is shrunk by subtracting from its current sizeDelta rather than setting a
            // fixed size. This must therefore run once per panel instance.
            levelSelectRect.sizeDelta = new Vector2(levelSelectRect.sizeDelta.x - safeZoneXOffset , levelSelectRect.sizeDelta.y - safeZoneYOffset);
            tutorialPanelRect.sizeDelta = new Vector2(tutorialPanelRect.sizeDelta.x - safeZoneXOffset , tutorialPanelRect.sizeDelta.y - safeZoneYOffset);
            settingsPanelRect.sizeDelta = new Vector2(settingsPanelRect.sizeDelta.x - safeZoneXOffset , settingsPanelRect.sizeDelta.y - safeZoneYOffset);
            fpsWarningPanelRect.sizeDelta = new Vector2(fpsWarningPanelRect.sizeDelta.x - safeZoneXOffset , fpsWarningPanelRect.sizeDelta.y - safeZoneYOffset);
            profilePanelRect.sizeDelta = new Vector2(profilePanelRect.sizeDelta.x - safeZoneXOffset , profilePanelRect.sizeDelta.y - safeZoneYOffset);
            creditsPanelRect.sizeDelta = new Vector2(creditsPanelRect.sizeDelta.x - safeZoneXOffset , creditsPanelRect.sizeDelta.y - safeZoneYOffset);
        }
        
        void Update()
        {
            foreach (MatrixTextObject textObject in matrixTextObjects)
            {
                Vector2 currentPosition = textObject.textObjectTransform.anchoredPosition;
                textObject.textObjectTransform.anchoredPosition = new Vector2(currentPosition.x, currentPosition.y - textObject.movementSpeed);
                // The digit is recycled once its position is a full prefab height below the bottom
                // edge. Example: a 1920-pixel-high screen at scale factor 1 with a 40-high prefab
                // resets below -960 - 40 = -1000.
                if (textObject.textObjectTransform.anchoredPosition.y < -matrixScreenHeightOffset - matrixTextPrefabHeight)
                {
                    ResetMatrixTextObject(textObject);
                }
            }
        }

        /// <summary>
        /// Saves the flag as 1 so that StartupChecks unlocks the play button on later launches, and
        /// unlocks it now for this session.
        /// </summary>
        public void TutorialCompleted()
        {
            tutorialCompleted = true;
            PrefsManager.OnetimeTutorialCompletedSet(1);
            playButton.interactable = true;
        }

        public void PlayButtonPressed()
        {
            AudioManager.instance.PlaySoundClickMain();
            // The manager's object is activated before OpenPanel is called, so the panel can open
            // even if it was left inactive.
            levelSelectManager.gameObject.SetActive(true);
            levelSelectManager.OpenPanel();
        }

        public void TutorialButtonPressed()
        {
            AudioManager.instance.PlaySoundClickMain();
            tutorialManager.gameObject.SetActive(true);
            tutorialManager.OpenPanel();
        }

        public void SettingsButtonPressed()
        {
            AudioManager.instance.PlaySoundClickMain();
            settingsManager.gameObject.SetActive(true);
            settingsManager.OpenPanel();
        }

        private void SpawnMatrixTextObjects()
        {
            // Half the screen size in canvas units. For example, 1080 pixels wide at scale factor
            // 2 gives 1080 / 2 / 2 = 270.
            matrixScreenWidthOffset = Screen.width / canvas.scaleFactor / 2;
            matrixScreenHeightOffset = Screen.height / canvas.scaleFactor / 2;
            matrixTextPrefabWidth = matrixTextPrefab.GetComponent<RectTransform>().rect.width;
            matrixTextPrefabHeight = matrixTextPrefab.GetComponent<RectTransform>().rect.height;
            for (int i = 0; i < maxTextObjects; i++)
            {
                // x is kept one prefab width inside each side edge; with a half-width of 540 and a
                // prefab width of 40, that is -500 to 500. y is spread from 0 up to the full
                // screen height plus a prefab height, so the first digits start at scattered
                // heights instead of all entering from the top.
                Vector3 randomSpawnPosition = new Vector3(Random.Range(-matrixScreenWidthOffset + matrixTextPrefabWidth,
                    matrixScreenWidthOffset - matrixTextPrefabWidth), Random.Range(0, Screen.height / canvas.scaleFactor + matrixTextPrefabHeight), 0);
                // The integer Range gives 0, 1 or 2, so each of the three colours is equally
                // likely.
                int randomColour = Random.Range(0, 3);
                GameObject newTextObject =
                    Instantiate(matrixTextPrefab, randomSpawnPosition, Quaternion.identity, matrixTextContainer.transform);
                // The RectTransform and Text are fetched once here and kept on the entry, so
                // Update and ResetMatrixTextObject can use them without further lookups.
                MatrixTextObject tempMatrixTextData = new MatrixTextObject(newTextObject, newTextObject.GetComponent<RectTransform>(), newTextObject.GetComponent<Text>());
                switch (randomColour)
                {
                    case 0:
                        tempMatrixTextData.textObjectText.color = matrixColourBlack;
                        break;
                    case 1:
                        tempMatrixTextData.textObjectText.color = matrixColourGrey;
                        break;
                    case 2:
                        tempMatrixTextData.textObjectText.color = matrixColourWhite;
                        break;
                    default:
                        tempMatrixTextData.textObjectText.color = matrixColourWhite;
                        break;
                }
                // Random.Range(0, 2) yields 0 or 1, so each digit shows "0" or "1".
                tempMatrixTextData.textObjectText.text = Random.Range(0, 2).ToString();
                tempMatrixTextData.movementSpeed = Random.Range(minFallSpeed, maxFallSpeed);
                matrixTextObjects.Add(tempMatrixTextData);
            }
        }

        private void ResetMatrixTextObject(MatrixTextObject textObject)
        {
            // Reuses the object instead of destroying it. The digit is placed a prefab height
            // above the top edge, so it slides into view. Its x, colour, digit and speed are
            // re-rolled with the same rules used at spawn.
            Vector3 newSpawnPosition = new Vector3(Random.Range(-matrixScreenWidthOffset + matrixTextPrefabWidth, matrixScreenWidthOffset - matrixTextPrefabWidth), matrixScreenHeightOffset + matrixTextPrefabHeight, 0);
            int randomColour = Random.Range(0, 3);
            textObject.textObjectTransform.anchoredPosition = newSpawnPosition;
            switch (randomColour)
            {
                case 0:
                    textObject.textObjectText.color = matrixColourBlack;
                    break;
                case 1:
                    textObject.textObjectText.color = matrixColourGrey;
                    break;
                case 2:
                    textObject.textObjectText.color = matrixColourWhite;
                    break;
                default:
                    textObject.textObjectText.color = matrixColourWhite;
                    break;
            }
            textObject.textObjectText.text = Random.Range(0, 2).ToString();
            textObject.movementSpeed = Random.Range(minFallSpeed, maxFallSpeed);
        }
    }
    
    /// <summary>
    /// Per-digit state for the falling text: the instance, its cached components, and its current
    /// speed in canvas units per frame.
    /// </summary>
    public class MatrixTextObject
    {
        public GameObject textObject;
        public RectTransform textObjectTransform;
        public Text textObjectText;
        /// <summary>
        /// Not set by the constructor, so it stays 0 until SpawnMatrixTextObjects assigns a random
        /// speed.
        /// </summary>
        public int movementSpeed;

        public MatrixTextObject(GameObject _textObject, RectTransform _textObjectTransform, Text _textObjectText)
        {
            textObject = _textObject;
            textObjectTransform = _textObjectTransform;
            textObjectText = _textObjectText;
        }
    }
}
