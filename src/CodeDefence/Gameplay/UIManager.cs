/*
 * Runs the in-level HUD by reading and writing shared state on GameManager: build mode, the
 * selected turret prefab, the selected spawn point, coins, health and wave. Start measures the
 * device safe area, lays out the turret, upgrades and question panels, and then starts a coroutine
 * that reapplies the question panel layout whenever the landscape orientation flips. Build, spawn,
 * upgrade and refund buttons act through the selected spawn point's SpawnPoint and its child
 * Turret. Coin changes are stored and clamped first, which refreshes button affordability, and
 * only then animate the text. The pause and level-end panels set Time.timeScale to 0, and resume,
 * restart, next level and quit set it back to 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CodeDefence.Units;

namespace CodeDefence.Gameplay
{
    /// <summary>
    /// Every reference in the Inspector section must be assigned, because the methods below use
    /// them without null checks. GameManager must also already have selectedTurretType set when
    /// Start runs.
    /// </summary>
    public class UIManager : MonoBehaviour
    {
        #region Variables
        #region InspectorSetVariables
        [Header("References")]
        [SerializeField] private GameManager gameManager;
        [SerializeField] private QuestionPanelManager questionPanelManager;

        [Header("Panels")]
        [SerializeField] private GameObject turretPanel;
        [SerializeField] private GameObject upgradesPanel;
        [SerializeField] private GameObject upgradeDetailsPanel;
        [SerializeField] private GameObject pausedPanel;
        [SerializeField] private GameObject levelFinishedPanel;
        [SerializeField] private GameObject gameOverPanel;
        [SerializeField] private RectTransform turretPanelRect;      // RectTransform for the bottom left turret panel, so it can be changed in size, based on safezone area.
        [SerializeField] private RectTransform upgradesPanelRect;    // RectTransform for the bottom right upgrades panel, so it can be changed in size, based on safezone area.
        [SerializeField] private RectTransform questionPanelButtonRect, questionPanelContainerRect, questionPanelRect, questionDetailsContainerRect;   // References for all the rect resizing elements of the Questions Panel.

        [Header("Buttons")]
        [SerializeField] private GameObject buildButton;
        [SerializeField] private GameObject spawnButton;
        [SerializeField] private GameObject upgradeButton;
        [SerializeField] private GameObject refundButton;
        [SerializeField] private Button levelFinishedNextLevelButton;
        [SerializeField] private Button gameOverNextLevelButton;


        [Header("Images")]
        [SerializeField] private Image turretAssaultButton;
        [SerializeField] private Image turretBeamButton;
        [SerializeField] private Image turretCorruptionButton;
        [SerializeField] private Image turretLightningButton;
        [SerializeField] private Image buildButtonImage;
        /// <summary>
        /// LoseHealthPip indexes this array by currentHealthRemaining - 1, so it needs at least as
        /// many entries as the highest health value GameManager can hold.
        /// </summary>
        [SerializeField] private Image[] healthPips = new Image[8];

        [Header("Text")]
        [SerializeField] private Text coinsText;
        [SerializeField] private Text waveText;
        [SerializeField] private Text buildButtonText;
        [SerializeField] private Text turretPanelCostAmount;
        [SerializeField] private Text turretPanelDamageType;
        [SerializeField] private Text turretPanelDescription;
        [SerializeField] private Text turretName;
        [SerializeField] private Text turretStats;
        [SerializeField] private Text upgradeCost;
        [SerializeField] private Text refundAmount;
        [SerializeField] private Text upgradeVersion;
        [SerializeField] private Text upgradeDamage;

        /// <summary>
        /// Used for each turret option that is not chosen, and for the build button while build
        /// mode is off or hidden.
        /// </summary>
        [Header("Colours")]
        [SerializeField] private Color deselectedColour = Color.white;

        [Header("Colours")]
        [SerializeField] private Color selectedColour = Color.green;
        
        [SerializeField] private Color buttonNormalColour = Color.white;
        /// <summary>
        /// Shown on the refund button between the first and second press, together with the white
        /// text colour and the "Confirm" label.
        /// </summary>
        [SerializeField] private Color buttonConfirmColour = Color.red;
        [SerializeField] private Color buttonNormalTextColour = Color.black;
        [SerializeField] private Color buttonWhiteTextColour = Color.white;

        /// <summary>
        /// LoseHealthPip picks one of the first three colours by the health value it reads: above 5
        /// is normal, 4 to 5 is warning, and 3 or below is critical. The disabled colour goes on
        /// each lost pip.
        /// </summary>
        [SerializeField] private Color healthPipColorNormal = Color.blue;
        [SerializeField] private Color healthPipColorWarning = Color.yellow;
        [SerializeField] private Color healthPipColorCritical = Color.red;
        [SerializeField] private Color healthPipColorDisabled = Color.gray;


        [Header("Other")]
        [SerializeField] private float safeZoneXOffset;     // The X offset of the edge of the safezone to the edge of the screen.
        [SerializeField] private float safeZoneYOffset;     // The Y offset of the edge of the safezone to the edge of the screen.
        #endregion
        #region PrivateVariables
        /// <summary>
        /// True only between the first and second refund press. RefundButtonUnconfirmed clears it,
        /// and that runs on an upgrade click, after a refund and whenever the upgrades panel
        /// closes.
        /// </summary>
        private bool turretRefundConfirm = false;
        #region QuestionPanel
        /// <summary>
        /// Captured once in SetSafeZoneOffsets. Each later layout pass computes from these saved
        /// values, not from the current rects, so repeated orientation changes do not stack
        /// offsets.
        /// </summary>
        private Vector2 questionPanelButtonRectOriginalPos, questionPanelButtonRectOriginalSize;
        private Vector2 questionDetailsConRectOriginalPos, questionDetailsConRectOriginalSize;
        private Vector2 questionPanelConRectOriginalPos, questionPanelOriginalSize;
        #endregion
        /// <summary>
        /// Holds the running coin animation so a newer coin change can stop it before it starts its
        /// own.
        /// </summary>
        private IEnumerator coinUpdateAnimationCoroutine;

        /// <summary>
        /// Last orientation seen. CheckScreenRotation compares against it, and
        /// SetSafeZoneUpdatedOrientation branches on it.
        /// </summary>
        private ScreenOrientation screenOrientation;
        #endregion

        #endregion

        #region Methods
        #region Setup
        private void Start()
        {
            // Cached before the layout calls so that SetSafeZoneUpdatedOrientation, reached
            // through SetSafeZoneOffsets, picks the branch for the current orientation.
            screenOrientation = Screen.orientation;

            // Screen.width minus the safe area width is the total inset of both sides together,
            // in pixels, so it is divided by the canvas scale factor to give canvas units. This
            // overwrites any value set in the Inspector. It must run before SetSafeZoneOffsets,
            // which reads both offsets.
            safeZoneXOffset = (Screen.width - Screen.safeArea.width) / turretPanelRect.GetComponentInParent<Canvas>().scaleFactor;
            // For example, a screen 1080 pixels high with a 1000 pixel safe area on a canvas of
            // scale factor 2 gives an offset of 40 canvas units.
            safeZoneYOffset = (Screen.height - Screen.safeArea.height) / turretPanelRect.GetComponentInParent<Canvas>().scaleFactor;
            
            PopulateDefaultTurretInfo();
            SetSafeZoneOffsets();

            // Sets the starting coin and wave text directly, with no count-up animation.
            UpdateCoinsTextStatic();
            UpdateWaveTextStatic();

            // The coroutine loops for as long as this component runs coroutines. Start launches it
            // only once.
            StartCoroutine(CheckScreenRotation());
        }

        /// <summary>
        /// Requests the next level from LoadingManager, like NextLevelButtonClicked, but it plays
        /// no sound and does not reset Time.timeScale.
        /// </summary>
        public void LoadTest()
        {
            LoadingManager.instance.RequestNewLevelLoad();
        }

        /// <summary>
        /// Polls every half second. WaitForSeconds runs on scaled time, so while Time.timeScale is
        /// 0 (paused or on an end panel) it does not check, and a rotation made then is applied
        /// after time resumes.
        /// </summary>
        private IEnumerator CheckScreenRotation()
        {
            while (true)
            {
                if (Screen.orientation != screenOrientation)
                {
                    screenOrientation = Screen.orientation;
                    SetSafeZoneUpdatedOrientation();
                }

                yield return new WaitForSeconds(.5f);
            }
        }

        /// <summary>
        /// Highlights the Assault button whatever prefab is selected. The cost, damage type and
        /// description come from the Turret on gameManager.selectedTurretType.
        /// </summary>
        private void PopulateDefaultTurretInfo()
        {
            Turret defaultTurret = gameManager.selectedTurretType.GetComponent<Turret>();

            turretAssaultButton.color = selectedColour;
            turretPanelCostAmount.text = defaultTurret.purchaseCost.ToString();
            turretPanelDamageType.text = defaultTurret.damageType.ToString();
            turretPanelDescription.text = defaultTurret.turretDescription;
        }
        #endregion

        #region SafeZoneSetup
        /// <summary>
        /// Sets the initial safe zone offsets based on current screen/safe area sizing.
        /// </summary>
        public void SetSafeZoneOffsets()
        {
            // The question panel rects are saved before any safe-area change is applied, so the
            // saved values are the layout as built.
            questionPanelButtonRectOriginalPos = questionPanelButtonRect.anchoredPosition;
            questionPanelButtonRectOriginalSize = questionPanelButtonRect.sizeDelta;

            questionDetailsConRectOriginalPos = questionDetailsContainerRect.anchoredPosition;
            questionDetailsConRectOriginalSize = questionDetailsContainerRect.sizeDelta;

            questionPanelConRectOriginalPos = questionPanelContainerRect.anchoredPosition;
            questionPanelOriginalSize = questionPanelRect.sizeDelta;

            // Each bottom panel moves up by half the Y offset and grows by the full offset. With
            // an offset of 40 that is 20 units up and 40 units taller. Start calls this method
            // once, and any further call would add the offset again and save already adjusted
            // values as the originals.
            turretPanelRect.anchoredPosition = new Vector2(turretPanelRect.anchoredPosition.x, turretPanelRect.anchoredPosition.y + (safeZoneYOffset / 2));
            turretPanelRect.sizeDelta = new Vector2(turretPanelRect.sizeDelta.x, turretPanelRect.sizeDelta.y + safeZoneYOffset);
            upgradesPanelRect.anchoredPosition = new Vector2(upgradesPanelRect.anchoredPosition.x, upgradesPanelRect.anchoredPosition.y + (safeZoneYOffset / 2));
            upgradesPanelRect.sizeDelta = new Vector2(upgradesPanelRect.sizeDelta.x, upgradesPanelRect.sizeDelta.y + safeZoneYOffset);

            // Applies the orientation-specific question panel layout right away, using the values
            // just saved.
            SetSafeZoneUpdatedOrientation();
        }

        /// <summary>
        /// Checks (active/not active state) if the questions panel needs to be adjusted in the origanl rect (edge of screen) or if there us safezone to utilize.
        /// </summary>
        public void UpdateButtonSize()
        {
            // An open panel gets the button's saved position and size. A closed panel moves it
            // left by X/8 and widens it by X/4, so an X offset of 60 gives 7.5 units left and 15
            // units wider. QuestionPanelManager can call this on open or close because it is
            // public.
            if (questionPanelManager.panelOpen)
            {
                questionPanelButtonRect.anchoredPosition = questionPanelButtonRectOriginalPos;
                questionPanelButtonRect.sizeDelta = questionPanelButtonRectOriginalSize;
            }
            else
            {
                questionPanelButtonRect.anchoredPosition = new Vector2((questionPanelButtonRectOriginalPos.x - (safeZoneXOffset / 8)), questionPanelButtonRectOriginalPos.y);
                questionPanelButtonRect.sizeDelta = new Vector2(questionPanelButtonRectOriginalSize.x + (safeZoneXOffset / 4), questionPanelButtonRectOriginalSize.y);
            }
        }

        private void SetSafeZoneUpdatedOrientation()
        {
            // Only the two landscape orientations are handled. With any other orientation the
            // rects keep their current values. As an example for LandscapeRight with an X offset
            // of 60, the bar widens by 15, and the details container moves left 15 and narrows by
            // 30.
            if (screenOrientation == ScreenOrientation.LandscapeRight)
            {
                UpdateButtonSize();
                questionPanelContainerRect.anchoredPosition = questionPanelConRectOriginalPos; // Back to default, unchanged.
                questionPanelRect.sizeDelta = new Vector2((questionPanelOriginalSize.x + (safeZoneXOffset / 4)), questionPanelOriginalSize.y);  // Size settings are the width of the bar, plus the application of safe zone offset.
                questionDetailsContainerRect.anchoredPosition = new Vector2((questionDetailsConRectOriginalPos.x - (safeZoneXOffset / 4)), questionDetailsConRectOriginalPos.y); // Position is the adjustment to the left from the overall panels original position.
                questionDetailsContainerRect.sizeDelta = new Vector2(questionDetailsConRectOriginalSize.x - (safeZoneXOffset / 2), questionDetailsConRectOriginalSize.y);  // Size settings are the width of the panel, minus the application of safe zone offset.
            }
            else if (screenOrientation == ScreenOrientation.LandscapeLeft)
            {
                UpdateButtonSize();
                questionPanelContainerRect.anchoredPosition = new Vector2(questionPanelConRectOriginalPos.x + (safeZoneXOffset / 8), questionPanelConRectOriginalPos.y); // Position is the adjustment to the right from the overall panels original position.
                questionPanelRect.sizeDelta = new Vector2((questionPanelOriginalSize.x - (safeZoneXOffset / 4)), questionPanelOriginalSize.y);  // Size settings are the width of the bar, minus the application of safe zone offset.
                questionDetailsContainerRect.anchoredPosition = questionDetailsConRectOriginalPos; // Back to default, unchanged.
                questionDetailsContainerRect.sizeDelta = new Vector2((questionDetailsConRectOriginalSize.x + (safeZoneXOffset / 8)), questionDetailsConRectOriginalSize.y);  // Size settings are the width of the panel, plus the application of safe zone offset.
            }
        }
        #endregion
        #region BuildModeMethods
        public void SwitchBuildMode()
        {
            // Entering build mode highlights the button, closes the turret and upgrades panels and
            // shows every spawn cube's mesh. Leaving it also hides the attack radius and deselects
            // each spawn point before hiding its mesh.
            if (gameManager.buildModeEnabled == false)
            {
                AudioManager.instance.PlaySoundClickMain();
                gameManager.buildModeEnabled = true;
                buildButtonImage.color = selectedColour;
                buildButtonText.color = buttonWhiteTextColour;

                SpawnButtonShow();
                TurretPanelDeactivate();
                UpgradesPanelDeactivate();

                foreach (GameObject spawnCube in gameManager.spawnCubes)
                {
                    spawnCube.GetComponent<MeshRenderer>().enabled = true;
                }
            }
            else if (gameManager.buildModeEnabled == true)
            {
                AudioManager.instance.PlaySoundClickBack();
                gameManager.attackRadius.gameObject.SetActive(false);
                gameManager.buildModeEnabled = false;
                buildButtonImage.color = deselectedColour;
                buildButtonText.color = buttonNormalTextColour;

                SpawnButtonHide();
                TurretPanelDeactivate();
                UpgradesPanelDeactivate();

                foreach (GameObject spawnCube in gameManager.spawnCubes)
                {
                    spawnCube.GetComponent<SpawnPoint>().DeselectSpawnPoint();
                    spawnCube.GetComponent<MeshRenderer>().enabled = false;
                }
            }
        }

        /// <summary>
        /// Called by the turret option buttons with a type string. Any string other than the four
        /// handled falls back to Assault. All four highlights are cleared first so that only one
        /// stays selected.
        /// </summary>
        public void TurretOptionPressed(string turretType)
        {
            AudioManager.instance.PlaySoundClickMain();

            turretAssaultButton.color = deselectedColour;
            turretBeamButton.color = deselectedColour;
            turretCorruptionButton.color = deselectedColour;
            turretLightningButton.color = deselectedColour;

            switch (turretType)
            {
                case "Assault":
                    gameManager.selectedTurretType = gameManager.turretPrefabAssault;
                    turretAssaultButton.color = selectedColour;
                    break;

                case "Beam":
                    gameManager.selectedTurretType = gameManager.turretPrefabBeam;
                    turretBeamButton.color = selectedColour;
                    break;

                case "Corruption":
                    gameManager.selectedTurretType = gameManager.turretPrefabCorruption;
                    turretCorruptionButton.color = selectedColour;
                    break;

                case "Lightning":
                    gameManager.selectedTurretType = gameManager.turretPrefabLightning;
                    turretLightningButton.color = selectedColour;
                    break;

                default:
                    gameManager.selectedTurretType = gameManager.turretPrefabAssault;
                    turretAssaultButton.color = selectedColour;
                    break;
            }

            // The info panel is refilled from the newly chosen prefab. The next call needs
            // gameManager.selectedSpawnPoint to be set, because it has no null check.
            // CheckIfSpawnable then re-tests coins against the new purchase cost.
            Turret selectedTurret = gameManager.selectedTurretType.GetComponent<Turret>();

            turretPanelCostAmount.text = selectedTurret.purchaseCost.ToString();
            turretPanelDamageType.text = selectedTurret.damageType.ToString();
            turretPanelDescription.text = selectedTurret.turretDescription;

            gameManager.selectedSpawnPoint.GetComponent<SpawnPoint>().UpdateAttackRadius();
            CheckIfSpawnable();
        }

        /// <summary>
        /// Greys the pip at currentHealthRemaining - 1 and recolours every pip below it by that
        /// same value. With a value of 5, pip 4 is greyed and pips 0 to 3 turn the warning colour.
        /// A value of 0 or less changes nothing.
        /// </summary>
        public void LoseHealthPip()
        {
            if (gameManager.currentHealthRemaining > 0)
            {
                healthPips[gameManager.currentHealthRemaining - 1].color = healthPipColorDisabled;
                Color pipColor;

                if (gameManager.currentHealthRemaining > 5)
                    pipColor = healthPipColorNormal;
                else if (gameManager.currentHealthRemaining > 3)
                    pipColor = healthPipColorWarning;
                else
                    pipColor = healthPipColorCritical;

                for (int i = 0; i < gameManager.currentHealthRemaining - 1; i++)
                {
                    healthPips[i].color = pipColor;
                }
            }
        }

        /// <summary>
        /// Spawns only when a spawn point is selected and holds no turret yet. Otherwise the click
        /// just plays the sound.
        /// </summary>
        public void SpawnButtonClicked()
        {
            AudioManager.instance.PlaySoundClickMain();

            if (gameManager.selectedSpawnPoint != null && gameManager.selectedSpawnPoint.GetComponent<SpawnPoint>().turretSpawned == false)
            {
                gameManager.selectedSpawnPoint.GetComponent<SpawnPoint>().SpawnTurret();
            }
        }

        /// <summary>
        /// Any pending refund confirmation is cancelled first, so a refund always needs two presses
        /// in a row.
        /// </summary>
        public void UpgradeButtonClicked()
        {
            AudioManager.instance.PlaySoundClickMain();

            RefundButtonUnconfirmed();
            
            if (gameManager.selectedSpawnPoint != null && gameManager.selectedSpawnPoint.GetComponent<SpawnPoint>().turretSpawned == true)
            {
                gameManager.selectedSpawnPoint.GetComponent<SpawnPoint>().childTurret.GetComponent<Turret>().UpgradeTurret();
            }
        }

        /// <summary>
        /// The first press only arms the confirmation. The second press refunds the selected spawn
        /// point's turret and resets the button. Nothing happens unless a spawn point with a turret
        /// is selected.
        /// </summary>
        public void RefundButtonClicked()
        {
            if (gameManager.selectedSpawnPoint != null && gameManager.selectedSpawnPoint.GetComponent<SpawnPoint>().turretSpawned == true)
            {
                if (turretRefundConfirm == false)
                {
                    AudioManager.instance.PlaySoundClickWarning();
                    RefundButtonConfirmed();
                }
                else
                {
                    AudioManager.instance.PlaySoundClickBack();
                    gameManager.selectedSpawnPoint.GetComponent<SpawnPoint>().childTurret.GetComponent<Turret>().RefundTurret();
                    RefundButtonUnconfirmed();
                }
            }
        }

        /// <summary>
        /// The building UI is hidden before time is frozen. ResumeButtonClicked brings back only
        /// the build button.
        /// </summary>
        public void PauseButtonClicked()
        {
            AudioManager.instance.PlaySoundClickMain();
            HideBuildingUI();
            Time.timeScale = 0;
            gameManager.cameraInteractable = false;
            pausedPanel.SetActive(true);
        }

        public void ResumeButtonClicked()
        {
            AudioManager.instance.PlaySoundClickMain();
            Time.timeScale = 1;
            gameManager.cameraInteractable = true;
            pausedPanel.SetActive(false);
            BuildButtonShow();
        }

        /// <summary>
        /// The next-level button is interactable only while LoadingManager still has entries in
        /// selectedLevels. ShowGameOverPanel applies the same rule to its own button.
        /// </summary>
        public void ShowLevelFinishedPanel()
        {
            AudioManager.instance.PlaySoundLevelWinLose(true);
            HideBuildingUI();
            Time.timeScale = 0;
            gameManager.cameraInteractable = false;
            levelFinishedPanel.SetActive(true);

            if (LoadingManager.instance.selectedLevels.Count > 0)
            {
                levelFinishedNextLevelButton.interactable = true;
            }
            else
            {
                levelFinishedNextLevelButton.interactable = false;
            }
        }

        public void ShowGameOverPanel()
        {
            AudioManager.instance.PlaySoundLevelWinLose(false);

            HideBuildingUI();
            Time.timeScale = 0;
            gameManager.cameraInteractable = false;
            gameOverPanel.SetActive(true);

            if (LoadingManager.instance.selectedLevels.Count > 0)
            {
                gameOverNextLevelButton.interactable = true;
            }
            else
            {
                gameOverNextLevelButton.interactable = false;
            }
        }

        /// <summary>
        /// These exits reset Time.timeScale to 1 because the pause and end panels left it at 0.
        /// </summary>
        public void RestartButtonClicked()
        {
            AudioManager.instance.PlaySoundClickMain();
            Time.timeScale = 1;
            gameManager.ReloadLevel();
        }

        public void NextLevelButtonClicked()
        {
            AudioManager.instance.PlaySoundClickMain();
            Time.timeScale = 1;
            LoadingManager.instance.RequestNewLevelLoad();
        }

        public void QuitButtonClicked()
        {
            AudioManager.instance.PlaySoundClickBack();
            Time.timeScale = 1;
            LoadingManager.instance.ReturnToMainMenu();
        }

        /// <summary>
        /// Shows the spawn button, then enables or disables it depending on whether the selected
        /// turret is affordable.
        /// </summary>
        public void TurretPanelActivate()
        {
            turretPanel.SetActive(true);
            SpawnButtonShow();
            CheckIfSpawnable();
        }

        public void TurretPanelDeactivate()
        {
            turretPanel.SetActive(false);
            SpawnButtonHide();
        }

        /// <summary>
        /// Changes only whether the spawn button can be pressed, not whether it is visible. With
        /// 100 coins and a purchase cost of 150, the button is disabled.
        /// </summary>
        private void CheckIfSpawnable()
        {
            if (gameManager.currentCoins >= gameManager.selectedTurretType.GetComponent<Turret>().purchaseCost)
            {
                SpawnButtonActivate();
            }
            else
            {
                SpawnButtonDeactivate();
            }
        }

        /// <summary>
        /// Closing plays no sound here. Opening plays the slide sound and hides all building UI
        /// before the panel opens.
        /// </summary>
        public void QuestionPanelToggle()
        {
            if (questionPanelManager.panelOpen)
            {
                questionPanelManager.ClosePanel();
            }
            else
            {
                AudioManager.instance.PlaySoundPanelSlide(true);
                HideBuildingUI();
                questionPanelManager.OpenPanel();
            }
        }

        /// <summary>
        /// Leaves build mode completely. It hides the attack radius, the build and spawn buttons
        /// and both panels, then deselects and hides every spawn cube.
        /// </summary>
        public void HideBuildingUI()
        {
            gameManager.attackRadius.gameObject.SetActive(false);
            gameManager.buildModeEnabled = false;
            BuildButtonHide();
            SpawnButtonHide();
            TurretPanelDeactivate();
            UpgradesPanelDeactivate();

            foreach (GameObject spawnCube in gameManager.spawnCubes)
            {
                spawnCube.GetComponent<SpawnPoint>().DeselectSpawnPoint();
                spawnCube.GetComponent<MeshRenderer>().enabled = false;
            }
        }

        /// <summary>
        /// The build button's colours are reset as it hides, so when it is shown again it looks
        /// unselected.
        /// </summary>
        public void BuildButtonHide()
        {
            buildButton.SetActive(false);
            buildButtonImage.color = deselectedColour;
            buildButtonText.color = buttonNormalTextColour;
        }

        public void BuildButtonShow() => buildButton.SetActive(true);

        public void SpawnButtonActivate() => spawnButton.GetComponent<Button>().interactable = true;

        public void SpawnButtonDeactivate() => spawnButton.GetComponent<Button>().interactable = false;

        public void SpawnButtonHide() => spawnButton.SetActive(false);

        public void SpawnButtonShow() => spawnButton.SetActive(true);

        /// <summary>
        /// Arms the refund. RefundButtonClicked checks the flag on the next press.
        /// </summary>
        public void RefundButtonConfirmed()
        {
            turretRefundConfirm = true;
            refundButton.GetComponent<Image>().color = buttonConfirmColour;
            refundButton.GetComponentInChildren<Text>().color = buttonWhiteTextColour;
            refundButton.GetComponentInChildren<Text>().text = "Confirm";
        }

        /// <summary>
        /// Returns the refund button to its normal colour and "Refund" label. This runs on each
        /// upgrade click, after a refund and whenever the upgrades panel closes.
        /// </summary>
        public void RefundButtonUnconfirmed()
        {
            turretRefundConfirm = false;
            refundButton.GetComponent<Image>().color = buttonNormalColour;
            refundButton.GetComponentInChildren<Text>().color = buttonNormalTextColour;
            refundButton.GetComponentInChildren<Text>().text = "Refund";
        }
        #endregion

        #region UpgradesMethods
        /// <summary>
        /// Needs gameManager.selectedSpawnPoint to hold a SpawnPoint with a childTurret. Both
        /// called methods read it without checks.
        /// </summary>
        public void UpgradesPanelActivate()
        {
            upgradesPanel.SetActive(true);
            UpdateTurretStatsText();
            CheckIfUpgradeable();
        }

        public void UpgradesPanelDeactivate()
        {
            upgradesPanel.SetActive(false);
            RefundButtonUnconfirmed();
        }

        /// <summary>
        /// Builds text such as "V2 | DMG: 15" from the turret's currentLevel and damagePerHit, and
        /// shows the turret's RefundValue.
        /// </summary>
        public void UpdateTurretStatsText()
        {
            Turret selectedTurret = gameManager.selectedSpawnPoint.GetComponent<SpawnPoint>().childTurret.GetComponent<Turret>();

            turretName.text = selectedTurret.turretName.ToString();
            turretStats.text = "V" + selectedTurret.currentLevel.ToString() + " | DMG: " + selectedTurret.damagePerHit.ToString();
            refundAmount.text = selectedTurret.RefundValue().ToString();
        }

        /// <summary>
        /// A turret that can still upgrade shows its UpgradeCost, and the button enables only if
        /// currentCoins covers that cost. A turret that cannot upgrade shows "Max Lvl" and keeps
        /// the button and details hidden.
        /// </summary>
        public void CheckIfUpgradeable()
        {
            Turret selectedTurret = gameManager.selectedSpawnPoint.GetComponent<SpawnPoint>().childTurret.GetComponent<Turret>();

            if (selectedTurret.Upgradeable())
            {
                upgradeCost.text = selectedTurret.UpgradeCost().ToString();

                if (gameManager.currentCoins >= selectedTurret.UpgradeCost())
                {
                    UpgradesButtonActivate(selectedTurret);
                }
                else
                {
                    UpgradesButtonDeactivate();
                }
            }
            else
            {
                upgradeCost.text = "Max Lvl";
                UpgradesButtonDeactivate();
            }
        }

        /// <summary>
        /// Shows the next-level preview, so a turret at currentLevel 2 reads "V2 &gt; V3". The
        /// damage comes from the turret's UpgradeDamage.
        /// </summary>
        public void UpgradesButtonActivate(Turret turret)
        {
            upgradeButton.GetComponent<Button>().interactable = true;
            upgradeDetailsPanel.SetActive(true);

            upgradeVersion.text = "V" + turret.currentLevel.ToString() + " > V" + (turret.currentLevel + 1).ToString();
            upgradeDamage.text = "DMG: " + turret.UpgradeDamage().ToString();
        }

        public void UpgradesButtonDeactivate()
        {
            upgradeButton.GetComponent<Button>().interactable = false;
            upgradeDetailsPanel.SetActive(false);
        }

        /// <summary>
        /// The new total is clamped to 0 to 999999 and stored before the text animates, so the
        /// affordability checks below already use it. For example, 120 coins with a change of -150
        /// stores 0, and the text counts down from 120 to 0.
        /// </summary>
        public void UpdateCoinsTextAnimated(int changeAmount)
        {
            int startAmount = gameManager.currentCoins;
            int targetAmount = startAmount + changeAmount;
            gameManager.currentCoins = Mathf.Clamp(targetAmount, 0, 999999);

            if (gameManager.buildModeEnabled && gameManager.selectedTurretType != null)
            {
                CheckIfSpawnable();
            }

            if (upgradesPanel.activeSelf)
            {
                CheckIfUpgradeable();
            }

            // An interrupted animation is dropped. The new one starts from
            // gameManager.currentCoins, which already holds the previous call's stored total, so
            // the text jumps to that value and counts on from there.
            if (coinUpdateAnimationCoroutine != null)
            {
                StopCoroutine(coinUpdateAnimationCoroutine);
            }

            coinUpdateAnimationCoroutine = AnimateCoinsText(startAmount, targetAmount);
            StartCoroutine(coinUpdateAnimationCoroutine);
        }

        /// <summary>
        /// Counts the text over half a second of scaled time. While Time.timeScale is 0,
        /// Time.deltaTime is 0, so the text stays mid-count until time resumes.
        /// </summary>
        private IEnumerator AnimateCoinsText(int startAmount, int targetAmount)
        {
            // Clamped again because the caller passes the unclamped target. A target of -30
            // therefore animates to 0.
            targetAmount = Mathf.Clamp(targetAmount, 0, 999999);

            for (float t = 0.0f; t < .5f; t += Time.deltaTime)
            {
                float progress = t / .5f;
                // The cast truncates, so counting from 0 to 100 shows 25 at a progress of 0.25.
                // Because t never reaches 0.5, the loop never shows the exact target itself.
                coinsText.text = "Coins: " + (int)Mathf.Lerp(startAmount, targetAmount, progress);
                yield return null;
            }

            // Writes the exact stored total after the loop, since the interpolated value stops
            // short of it.
            UpdateCoinsTextStatic();
        }

        private void UpdateCoinsTextStatic()
        {
            coinsText.text = "Coins: " + gameManager.currentCoins.ToString();
        }

        public void UpdateWaveTextStatic()
        {
            // Produces text such as "Wave: 3/10" from currentWave and wavesLimit.
            waveText.text = "Wave: " + gameManager.currentWave.ToString() + "/" + gameManager.wavesLimit;
        }
        #endregion
        #endregion
    }
}
