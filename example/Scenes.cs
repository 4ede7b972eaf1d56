// The scenes of the game, built in code as Unity would load them from its scene files: each
// object with its components, their serialized fields wired as the scenes wire them, and the
// buttons' onClick calls. Nothing is drawn and no art is made.
using System;
using System.Collections.Generic;
using System.Reflection;
using CodeDefence.Gameplay;
using CodeDefence.Pathfinding;
using CodeDefence.Units;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace CodeDefence.Example
{
    /// <summary>
    /// Each scene is registered as a builder method under its name, so SceneManager builds it when
    /// that name is loaded. Fields are wired by reflection through Set, which throws if a name does
    /// not match a field.
    /// </summary>
    public static class Scenes
    {
        public const string MainMenu = "MainMenu";
        /// <summary>
        /// The index of a name here is what each level button passes to the level-select handler,
        /// and the same array is wired into LevelSelectManager as its levels.
        /// </summary>
        public static readonly string[] Levels = { "Level1", "Level2" };
        private const int UnwalkableLayer = 8;

        public static void Register()
        {
            // The level builders are lambdas, so BuildLevel runs only when its scene loads. Level
            // 1 has 2 waves of 4 enemies; Level 2 has 3 waves of 5.
            SceneManager.RegisterScene(MainMenu, BuildMainMenu);
            // Level 1: one long wall across the middle. Level 2: two staggered walls, so the path zigzags.
            SceneManager.RegisterScene(Levels[0], () => BuildLevel(2, 4, new[] { new Vector3(0, 0, 0) }, new Vector3(2, 2, 30)));
            // Each wall is 30 long on z and centred at its position. The Level 1 wall spans z -15
            // to 15. In Level 2, the wall at z 5 spans -10 to 20 and the one at z -5 spans -20 to
            // 10, so their open ends are on opposite sides.
            SceneManager.RegisterScene(Levels[1], () => BuildLevel(3, 5, new[] { new Vector3(-5, 0, 5), new Vector3(5, 0, -5) }, new Vector3(2, 2, 30)));
        }

        /* Main menu */

        private static void BuildMainMenu()
        {
            // Created first, so their Awake sets the instances before the menu's Awake reads them.
            GameObject audioObject = new GameObject("AudioManager");
            // All eight sources sit on the same object, one for each AudioManager field. The
            // strings must match those field names exactly, or Set throws.
            AudioManager audioManager = audioObject.AddComponent<AudioManager>();
            foreach (string source in new[] { "music", "clickMain", "clickBack", "clickWarning", "levelWin", "levelLose", "panelSlideIn", "panelSlideOut" })
            {
                Set(audioManager, source, audioObject.AddComponent<AudioSource>());
            }
            new GameObject("LoadingManager").AddComponent<LoadingManager>();

            // A null parent leaves the canvas at the root of the scene.
            GameObject canvas = Ui("Canvas", null, 2436, 1125);
            // Scaled with the screen, as a canvas scaler with a 2436x1125 reference would.
            canvas.AddComponent<Canvas>().scaleFactor = Screen.height / 1125f;
            MainMenuManager mainMenu = canvas.AddComponent<MainMenuManager>();
            GameObject matrixContainer = Ui("MatrixText", canvas, 2436, 1125);
            // The digit template has no parent. It is turned into a prefab and later wired as
            // matrixTextPrefab, along with the MatrixText container and a limit of 4 objects.
            GameObject digit = Ui("MatrixDigit", null, 40, 60);
            digit.AddComponent<Text>();
            Host.MakePrefab(digit);
            Ui("Title", canvas).AddComponent<Text>().text = "CodeDefence";
            // The background starts hidden and is shared by the tutorial, the credits panel and
            // the Credits button.
            GameObject background = Ui("BackgroundPanel", canvas, 2436, 1125, false);
            background.AddComponent<Image>();

            // Tutorial: three pages, Next/Back, and a close button that hides the background too.
            GameObject tutorialPanel = Ui("TutorialPanel", canvas, 1800, 900, false);
            TutorialManager tutorial = tutorialPanel.AddComponent<TutorialManager>();
            GameObject[] tutorialPages =
            {
                Page("TutorialPage1", tutorialPanel, true, "Robots walk from the input port to the end target."),
                Page("TutorialPage2", tutorialPanel, false, "Press Build, tap a spawn point and spawn a turret."),
                Page("TutorialPage3", tutorialPanel, false, "Each robot that reaches the end target costs one health pip."),
            };
            // Back starts hidden because the tutorial opens on page 1, the only page created
            // active.
            Button next = MakeButton("Next", tutorialPanel, tutorial.TutorialNextButtonPressed, "Next");
            Button back = MakeButton("Back", tutorialPanel, tutorial.TutorialBackButtonPressed, "Back");
            back.gameObject.SetActive(false);
            MakeButton("CloseTutorial", tutorialPanel, () => tutorial.ClosePanel(false), "Close");
            // MenuPanelOn adds the Animator and MenuPanel to the tutorial panel itself. The button
            // fields get the Button's transform, which is a RectTransform because Ui creates every
            // object with one.
            Wire(tutorial, ("menuPanel", MenuPanelOn(tutorialPanel)), ("nextButton", next), ("backButton", back),
                ("nextButtonRect", next.transform), ("mainMenuManager", mainMenu), ("backgroundPanel", background), ("tutorialPages", tutorialPages));

            // Credits: two pages, each with two link buttons.
            GameObject creditsPanel = Ui("CreditsPanel", canvas, 1800, 900, false);
            CreditsManager credits = creditsPanel.AddComponent<CreditsManager>();
            GameObject creditsPage1 = Page("CreditsPage1", creditsPanel, true, "Design and code");
            GameObject creditsPage2 = Page("CreditsPage2", creditsPanel, false, "Published by the studio");
            // A foreach variable is new on each pass, so each lambda passes its own link name
            // without needing a copy.
            foreach (string link in new[] { "My Website", "Contact Me" })
            {
                MakeButton(link, creditsPage1, () => credits.CreditsLinkButtonPressed(link), link);
            }
            foreach (string link in new[] { "Dradeto Studios", "Dradeto FB Page" })
            {
                MakeButton(link, creditsPage2, () => credits.CreditsLinkButtonPressed(link), link);
            }
            Button creditsNextBack = MakeButton("CreditsNextBack", creditsPanel, credits.CreditsNextBackButtonPressed, "Next");
            MakeButton("CloseCredits", creditsPanel, credits.ClosePanel, "Close");
            // The label is child 0 because MakeButton adds exactly one child, the label. The
            // credits panel gets no MenuPanel; its Close button calls CreditsManager directly.
            Wire(credits, ("nextBackButtonText", creditsNextBack.transform.GetChild(0).GetComponent<Text>()), ("backgroundPanel", background),
                ("creditsPages", new[] { creditsPage1, creditsPage2 }));

            // Settings: the four quality buttons and a close button.
            GameObject settingsPanel = Ui("SettingsPanel", canvas, 1800, 900, false);
            SettingsManager settings = settingsPanel.AddComponent<SettingsManager>();
            MenuPanel settingsMenuPanel = MenuPanelOn(settingsPanel);
            Set(settings, "menuPanel", settingsMenuPanel);
            Ui("SettingsTitle", settingsPanel).AddComponent<Text>().text = "Quality";
            string[] qualityNames = { "Low", "Mid", "High", "Ultra" };
            for (int i = 0; i < qualityNames.Length; i++)
            {
                // The copy is needed because a for variable is shared by every lambda made in the
                // loop. Without it, each button would pass the final value, 4.
                int option = i;
                MakeButton(qualityNames[i], settingsPanel, () => settings.QualityButtonPressed(option), qualityNames[i]);
            }
            MakeButton("CloseSettings", settingsPanel, settingsMenuPanel.CloseButtonPressed, "Close");
            // The quality setter lives on its own object. It points at the settings manager and is
            // also handed to MainMenuManager below.
            AutoQualitySetter autoQuality = new GameObject("AutoQualitySetter").AddComponent<AutoQualitySetter>();
            Set(autoQuality, "settingsManager", settings);

            // Level select: one button a level; the handler queues that level and the ones after it.
            GameObject levelSelectPanel = Ui("LevelSelectPanel", canvas, 1800, 900, false);
            LevelSelectManager levelSelect = levelSelectPanel.AddComponent<LevelSelectManager>();
            MenuPanel levelSelectMenuPanel = MenuPanelOn(levelSelectPanel);
            Wire(levelSelect, ("menuPanel", levelSelectMenuPanel), ("levels", Levels));
            for (int i = 0; i < Levels.Length; i++)
            {
                // As with option above, this copy gives each button its own index: 0 for "Level 1"
                // and 1 for "Level 2".
                int level = i;
                MakeButton("Level " + (i + 1), levelSelectPanel, () => levelSelect.LevelButtonPressed(level), "Level " + (i + 1));
            }
            MakeButton("CloseLevelSelect", levelSelectPanel, levelSelectMenuPanel.CloseButtonPressed, "Close");

            // These two panels stay empty; only their transforms are wired into MainMenuManager.
            GameObject fpsWarningPanel = Ui("FPSWarningPanel", canvas, 1200, 600, false);
            GameObject profilePanel = Ui("ProfilePanel", canvas, 1800, 900, false);

            Button play = MakeButton("Play", canvas, mainMenu.PlayButtonPressed, "Play");
            // While Play is not interactable, "click Play" reports that there is no such button,
            // because Program's Click only presses interactable buttons.
            play.interactable = false;
            MakeButton("Tutorial", canvas, mainMenu.TutorialButtonPressed, "Tutorial");
            MakeButton("Settings", canvas, mainMenu.SettingsButtonPressed, "Settings");
            // The Credits button bypasses MainMenuManager. It plays the click through
            // AudioManager.instance and shows the background and the credits panel directly.
            MakeButton("Credits", canvas, () =>
            {
                AudioManager.instance.PlaySoundClickMain();
                background.SetActive(true);
                creditsPanel.SetActive(true);
            }, "Credits");

            // MainMenuManager is wired last, after every object it refers to exists.
            Wire(mainMenu, ("canvas", canvas.GetComponent<Canvas>()), ("autoQualitySetter", autoQuality), ("levelSelectManager", levelSelect),
                ("tutorialManager", tutorial), ("settingsManager", settings), ("playButton", play),
                ("levelSelectRect", levelSelectPanel.transform), ("tutorialPanelRect", tutorialPanel.transform), ("settingsPanelRect", settingsPanel.transform),
                ("fpsWarningPanelRect", fpsWarningPanel.transform), ("profilePanelRect", profilePanel.transform), ("creditsPanelRect", creditsPanel.transform),
                ("maxTextObjects", 4), ("matrixTextPrefab", digit), ("matrixTextContainer", matrixContainer));
        }

        /* Levels */

        private static void BuildLevel(int wavesLimit, int enemiesPerWave, Vector3[] walls, Vector3 wallSize)
        {
            GameManager gameManager = new GameObject("GameManager").AddComponent<GameManager>();
            // wavesLimit is set directly, while GameManager's other fields are wired by name at
            // the end.
            gameManager.wavesLimit = wavesLimit;

            GameObject cameraObject = new GameObject("Main Camera");
            // The MainCamera tag is what makes this camera Camera.main, whose position Program
            // prints.
            cameraObject.tag = "MainCamera";
            cameraObject.transform.position = new Vector3(0, 30, -25);
            // The camera sits 30 up and 25 back, pitched 50 degrees downward.
            cameraObject.transform.rotation = Quaternion.Euler(50, 0, 0);
            cameraObject.AddComponent<Camera>();
            Wire(cameraObject.AddComponent<CameraController>(), ("gameManager", gameManager),
                ("cameraPostProcessingBehaviour", cameraObject.AddComponent<PostProcessingBehaviour>()), ("fxaaComponent", cameraObject.AddComponent<FXAA>()));

            // The path grid covers the board; the walls stand on the unwalkable layer.
            GameObject gridObject = new GameObject("PathGrid");
            // The PathRequestManager shares the grid's object.
            PathGrid grid = gridObject.AddComponent<PathGrid>();
            grid.unwalkableMask = 1 << UnwalkableLayer;
            grid.gridWorldSize = new Vector2(40, 40);
            grid.nodeRadius = 0.5f;
            gridObject.AddComponent<PathRequestManager>();
            for (int i = 0; i < walls.Length; i++)
            {
                GameObject wall = new GameObject("Wall" + (i + 1));
                // Placing the wall on layer 8 is what makes the grid's mask treat it as
                // unwalkable.
                wall.layer = UnwalkableLayer;
                wall.transform.position = walls[i];
                wall.AddComponent<BoxCollider>().size = wallSize;
            }

            // The HUD.
            GameObject hud = Ui("HUD", null, 2436, 1125);
            // This uses the same scale rule as the main menu canvas.
            hud.AddComponent<Canvas>().scaleFactor = Screen.height / 1125f;
            UIManager uiManager = hud.AddComponent<UIManager>();
            QuestionPanelManager questionPanelManager = hud.AddComponent<QuestionPanelManager>();
            Text coins = Ui("CoinsText", hud).AddComponent<Text>();
            Text wave = Ui("WaveText", hud).AddComponent<Text>();
            Image[] healthPips = new Image[8];
            for (int i = 0; i < healthPips.Length; i++)
            {
                healthPips[i] = Ui("HealthPip" + (i + 1), hud).AddComponent<Image>();
                // All eight pips start blue.
                healthPips[i].color = Color.blue;
            }

            Button build = MakeButton("Build", hud, uiManager.SwitchBuildMode, "Build");
            Button spawn = MakeButton("Spawn", hud, uiManager.SpawnButtonClicked, "Spawn");
            // Spawn starts inactive, so it is missing from Print's button list and cannot be
            // clicked until something activates it.
            spawn.gameObject.SetActive(false);
            MakeButton("Pause", hud, uiManager.PauseButtonClicked, "Pause");

            GameObject turretPanel = Ui("TurretPanel", hud, 600, 300, false);
            Image[] turretButtons = new Image[4];
            string[] turretNames = { "Assault", "Beam", "Corruption", "Lightning" };
            for (int i = 0; i < turretNames.Length; i++)
            {
                string turretName = turretNames[i];
                // The panel keeps each turret button's Image rather than its Button. The for-loop
                // copy in turretName again gives each lambda its own name.
                turretButtons[i] = MakeButton(turretName, turretPanel, () => uiManager.TurretOptionPressed(turretName), turretName).GetComponent<Image>();
            }

            // The refund button sits beside the upgrades panel, not in it: UIManager resets its text
            // right after hiding the panel, and only active children are searched for it.
            GameObject upgradesFrame = Ui("UpgradesFrame", hud, 600, 300);
            // The panel starts hidden inside an always-active frame, and the frame's transform is
            // what gets wired as upgradesPanelRect.
            GameObject upgradesPanel = Ui("UpgradesPanel", upgradesFrame, 600, 300, false);
            Button upgrade = MakeButton("Upgrade", upgradesPanel, uiManager.UpgradeButtonClicked, "Upgrade");
            Button refund = MakeButton("Refund", upgradesFrame, uiManager.RefundButtonClicked, "Refund");
            GameObject upgradeDetails = Ui("UpgradeDetails", upgradesPanel);

            GameObject pausedPanel = Ui("PausedPanel", hud, 1200, 600, false);
            MakeButton("Resume", pausedPanel, uiManager.ResumeButtonClicked, "Resume");
            MakeButton("Quit", pausedPanel, uiManager.QuitButtonClicked, "Quit");
            Button[] nextLevelButtons = new Button[2];
            GameObject[] endPanels = new GameObject[2];
            string[] endTitles = { "Level Finished", "Game Over" };
            for (int i = 0; i < endPanels.Length; i++)
            {
                // Removing the spaces gives the names LevelFinishedPanel and GameOverPanel.
                endPanels[i] = Ui(endTitles[i].Replace(" ", "") + "Panel", hud, 1200, 600, false);
                Ui("Title", endPanels[i]).AddComponent<Text>().text = endTitles[i];
                // The Restart, Next Level and Quit names repeat across panels (Quit also appears
                // in PausedPanel). Click acts on the first active, interactable match, and buttons
                // inside hidden panels are not found.
                MakeButton("Restart", endPanels[i], uiManager.RestartButtonClicked, "Restart");
                nextLevelButtons[i] = MakeButton("Next Level", endPanels[i], uiManager.NextLevelButtonClicked, "Next Level");
                MakeButton("Quit", endPanels[i], uiManager.QuitButtonClicked, "Quit");
            }

            // The question panel slides in from the right edge; its button stays beside it.
            Button questionButton = MakeButton("Question", hud, uiManager.QuestionPanelToggle, "?");
            GameObject questionContainer = Ui("QuestionPanelContainer", hud, 700, 900);
            // The panel starts hidden inside an active container; both transforms, and the details
            // transform, are wired separately below.
            GameObject questionPanel = Ui("QuestionPanel", questionContainer, 700, 900, false);
            GameObject questionDetails = Ui("QuestionDetails", questionPanel, 600, 800);
            Ui("QuestionText", questionDetails).AddComponent<Text>().text = "Which data type holds a whole number?";
            Wire(questionPanelManager, ("uiManager", uiManager), ("questionPanel", questionPanel));

            // The Label calls in this argument list create their Text objects on the spot, under
            // the panels named, as the arguments are evaluated.
            Wire(uiManager, ("gameManager", gameManager), ("questionPanelManager", questionPanelManager),
                ("turretPanel", turretPanel), ("upgradesPanel", upgradesPanel), ("upgradeDetailsPanel", upgradeDetails), ("pausedPanel", pausedPanel),
                ("levelFinishedPanel", endPanels[0]), ("gameOverPanel", endPanels[1]),
                ("turretPanelRect", turretPanel.transform), ("upgradesPanelRect", upgradesFrame.transform),
                ("questionPanelButtonRect", questionButton.transform), ("questionPanelContainerRect", questionContainer.transform),
                ("questionPanelRect", questionPanel.transform), ("questionDetailsContainerRect", questionDetails.transform),
                ("buildButton", build.gameObject), ("spawnButton", spawn.gameObject), ("upgradeButton", upgrade.gameObject), ("refundButton", refund.gameObject),
                ("levelFinishedNextLevelButton", nextLevelButtons[0]), ("gameOverNextLevelButton", nextLevelButtons[1]),
                ("turretAssaultButton", turretButtons[0]), ("turretBeamButton", turretButtons[1]),
                ("turretCorruptionButton", turretButtons[2]), ("turretLightningButton", turretButtons[3]),
                ("buildButtonImage", build.GetComponent<Image>()), ("healthPips", healthPips),
                ("coinsText", coins), ("waveText", wave), ("buildButtonText", build.GetComponentInChildren<Text>()),
                ("turretPanelCostAmount", Label("TurretCost", turretPanel)), ("turretPanelDamageType", Label("TurretDamageType", turretPanel)),
                ("turretPanelDescription", Label("TurretDescription", turretPanel)),
                ("turretName", Label("TurretName", upgradesPanel)), ("turretStats", Label("TurretStats", upgradesPanel)),
                ("upgradeCost", Label("UpgradeCost", upgradesPanel)), ("refundAmount", Label("RefundAmount", upgradesPanel)),
                ("upgradeVersion", Label("UpgradeVersion", upgradeDetails)), ("upgradeDamage", Label("UpgradeDamage", upgradeDetails)));

            // The data ports: enemies come out of the input and head for the end target in the output.
            GameObject enemyA = EnemyPrefab("Breacher", EnemyUnit.EnemyName.Breacher, 100, 5);
            GameObject enemyB = EnemyPrefab("Rusher", EnemyUnit.EnemyName.Rusher, 60, 7);
            GameObject inputPort = DataPortTile("InputPort", new Vector3(-15, 0, 0));
            GameObject spawnerObject = new GameObject("Spawner");
            // The spawner is parented at local zero, so it sits at the port's position, (-15, 0,
            // 0).
            spawnerObject.transform.SetParent(inputPort.transform);
            spawnerObject.transform.localPosition = Vector3.zero;
            // The prefabs are passed in the order Breacher, then Rusher.
            Wire(spawnerObject.AddComponent<Spawner>(), ("gameManager", gameManager), ("uiManager", uiManager),
                ("enemyPrefabs", new[] { enemyA, enemyB }), ("enemiesPerWave", enemiesPerWave));
            GameObject outputPort = DataPortTile("OutputPort", new Vector3(15, 0, 0));
            GameObject endTargetObject = new GameObject("EndTarget");
            // As with the spawner, the end target takes its port's position, (15, 0, 0).
            endTargetObject.transform.SetParent(outputPort.transform);
            endTargetObject.transform.localPosition = Vector3.zero;
            EndTarget endTarget = endTargetObject.AddComponent<EndTarget>();
            Wire(endTarget, ("anim", endTargetObject.AddComponent<Animator>()), ("audioSource", endTargetObject.AddComponent<AudioSource>()));

            // Spawn points on both sides of the path, with their markers hidden until build mode.
            GameObject[] spawnCubes = new GameObject[4];
            // The points sit 6 above and below z 0 at x of plus or minus 5, clear of the ports on
            // the z 0 line.
            Vector3[] spawnPositions = { new Vector3(-5, 0, 6), new Vector3(5, 0, 6), new Vector3(-5, 0, -6), new Vector3(5, 0, -6) };
            for (int i = 0; i < spawnCubes.Length; i++)
            {
                spawnCubes[i] = new GameObject("SpawnPoint" + (i + 1));
                spawnCubes[i].transform.position = spawnPositions[i];
                // The renderer is present but disabled. The BoxCollider on the next line gives a
                // tap something to hit.
                spawnCubes[i].AddComponent<MeshRenderer>().enabled = false;
                spawnCubes[i].AddComponent<BoxCollider>();
                Wire(spawnCubes[i].AddComponent<SpawnPoint>(), ("gameManager", gameManager), ("uiManager", uiManager));
            }
            GameObject attackRadius = new GameObject("AttackRadius");
            attackRadius.AddComponent<MeshRenderer>();
            // The radius marker starts inactive; only its transform is handed to GameManager.
            attackRadius.SetActive(false);

            // The turret arguments are cost, damage per hit, range, attack frequency and
            // description. For example, Assault costs 100, hits for 20, reaches 12 and has
            // frequency 1.
            Wire(gameManager, ("uiManager", uiManager), ("endTarget", endTarget), ("attackRadius", attackRadius.transform), ("spawnCubes", spawnCubes),
                ("turretPrefabAssault", TurretPrefab(Turret.TurretName.Assault, GameManager.AttackTypes.Projectile, 100, 20, 12, 1f, "Fires projectiles at the robot nearest the end.")),
                ("turretPrefabBeam", TurretPrefab(Turret.TurretName.Beam, GameManager.AttackTypes.Laser, 150, 10, 10, 0.5f, "A laser whose damage charges up while it holds its target.")),
                ("turretPrefabCorruption", TurretPrefab(Turret.TurretName.Corruption, GameManager.AttackTypes.Radiation, 200, 8, 8, 1f, "Radiation hurts every robot in range.")),
                ("turretPrefabLightning", TurretPrefab(Turret.TurretName.Lightning, GameManager.AttackTypes.Electricity, 150, 15, 10, 1f, "Electricity keeps hurting a robot for three seconds.")));
        }

        private static GameObject DataPortTile(string name, Vector3 position)
        {
            GameObject port = new GameObject(name);
            port.transform.position = position;
            BoxCollider tile = port.AddComponent<BoxCollider>();
            // The tile is a 4x2x4 trigger, so it registers overlaps without blocking movement.
            tile.isTrigger = true;
            tile.size = new Vector3(4, 2, 4);
            port.AddComponent<DataPort>();
            return port;
        }

        private static GameObject TurretPrefab(Turret.TurretName turretName, GameManager.AttackTypes damageType, int cost, float damage, int range, float attackFrequency, string description)
        {
            // An enum name plus "Turret" gives names such as AssaultTurret.
            GameObject root = new GameObject(turretName + "Turret");
            Animator animator = root.AddComponent<Animator>();
            // The FinishSpawning event goes on the clip named after the turret plus "Spawn", for
            // example AssaultSpawn.
            animator.AddClipEvent(turretName + "Spawn", "FinishSpawning", 1f);
            root.AddComponent<CapsuleCollider>().isTrigger = true;
            Turret turret = root.AddComponent<Turret>();
            Set(turret, "audioSourceSpawning", root.AddComponent<AudioSource>());
            turret.turretName = turretName;
            turret.damageType = damageType;
            turret.purchaseCost = cost;
            turret.damagePerHit = damage;
            turret.attackRange = range;
            turret.turretDescription = description;

            GameObject gun = Child("Gun", root);
            // The gun sits 1 above the root. Its PlayerTurret links back to the root's Turret.
            gun.transform.localPosition = new Vector3(0, 1, 0);
            PlayerTurret playerTurret = gun.AddComponent<PlayerTurret>();
            playerTurret.turret = turret;
            playerTurret.audioSource = gun.AddComponent<AudioSource>();
            GameObject flash = Child("MuzzleFlash", gun);
            LerpLight shootLight = flash.AddComponent<LerpLight>();
            Set(shootLight, "flashLight", flash.AddComponent<Light>());
            GameObject effects = Child("Effects", gun);
            // The Weapon gets one particle system, one laser light and a single barrel, all on
            // children of the gun.
            Wire(gun.AddComponent<Weapon>(), ("playerTurret", playerTurret), ("attackFrequency", attackFrequency), ("shootLight", shootLight),
                ("particleSystems", new[] { effects.AddComponent<ParticleSystem>() }), ("laserLight", effects.AddComponent<Light>()),
                ("turretBarrelModels", new List<Transform> { Child("Barrel", gun).transform }));
            Host.MakePrefab(root);
            return root;
        }

        private static GameObject EnemyPrefab(string name, EnemyUnit.EnemyName enemyName, float health, float speed)
        {
            GameObject root = new GameObject(name);
            // Enemies are tagged "Robot".
            root.tag = "Robot";
            root.AddComponent<BoxCollider>();
            root.AddComponent<Rigidbody>();
            GameObject healthBar = Child("HealthBar", root);
            // The health bar sits 2 above the root and is also the unit's uiAnchor.
            healthBar.transform.localPosition = new Vector3(0, 2, 0);
            healthBar.AddComponent<Animator>();
            Child("Gun", root).AddComponent<EnemyGun>();
            GameObject voxelCubes = Child("VoxelCubes", root);
            // The VoxelCubes child starts inactive; only its Animator is wired into EnemyUnit.
            voxelCubes.SetActive(false);
            EnemyUnit unit = root.AddComponent<EnemyUnit>();
            unit.enemyName = enemyName;
            unit.maxHealth = health;
            unit.speed = speed;
            unit.turnDst = 2;
            unit.uiAnchor = healthBar;
            Wire(unit, ("radiationParticles", Child("RadiationParticles", root).AddComponent<ParticleSystem>()),
                ("voxelCubesAnimator", voxelCubes.AddComponent<Animator>()));
            // The EnemyUI on the health bar points back at the unit and draws its bar on a
            // RawImage child.
            Wire(healthBar.AddComponent<EnemyUI>(), ("enemyUnit", unit), ("healthBarImage", Child("Bar", healthBar).AddComponent<RawImage>()));
            Host.MakePrefab(root);
            return root;
        }

        /* Building helpers */

        private static GameObject Child(string name, GameObject parent)
        {
            GameObject child = new GameObject(name);
            child.transform.SetParent(parent.transform);
            // Setting the local position to zero after parenting puts the child exactly at its
            // parent's position.
            child.transform.localPosition = Vector3.zero;
            return child;
        }

        private static GameObject Ui(string name, GameObject parent, float width = 200, float height = 80, bool active = true)
        {
            // Every UI object is made with a RectTransform, so the cast below and the Rect fields
            // wired elsewhere rely on this.
            GameObject ui = new GameObject(name, typeof(RectTransform));
            if (parent != null)
            {
                ui.transform.SetParent(parent.transform);
            }
            ((RectTransform)ui.transform).sizeDelta = new Vector2(width, height);
            // Activation comes last, once the object is parented and sized. The default size is
            // 200x80.
            ui.SetActive(active);
            return ui;
        }

        private static GameObject Page(string name, GameObject panel, bool active, string text)
        {
            // Pages are 1600x700 and hold a single text child named after the page.
            GameObject page = Ui(name, panel, 1600, 700, active);
            Ui(name + "Text", page).AddComponent<Text>().text = text;
            return page;
        }

        /// <summary>
        /// Labels take Ui's default size of 200x80.
        /// </summary>
        private static Text Label(string name, GameObject parent) => Ui(name, parent).AddComponent<Text>();

        private static Button MakeButton(string name, GameObject parent, UnityAction onClick, string label)
        {
            GameObject buttonObject = Ui(name, parent);
            buttonObject.AddComponent<Image>();
            Button button = buttonObject.AddComponent<Button>();
            // The label added next is the button's only child. Print reads it through
            // GetComponentInChildren.
            button.onClick.AddListener(onClick);
            Label(name + "Label", buttonObject).text = label;
            return button;
        }

        // A panel that animates in and out; the out clip ends with the AnimateOutFinished event.
        private static MenuPanel MenuPanelOn(GameObject panel)
        {
            Animator animator = panel.AddComponent<Animator>();
            // The "Panel Out" clip gets its AnimateOutFinished event at 0.5.
            animator.AddClipEvent("Panel Out", "AnimateOutFinished", 0.5f);
            MenuPanel menuPanel = panel.AddComponent<MenuPanel>();
            Set(menuPanel, "animator", animator);
            return menuPanel;
        }

        // Sets serialized fields as the Inspector does, private ones included.
        private static void Wire(object target, params (string field, object value)[] fields)
        {
            // Fields are set in the order given. If a name fails, Set throws, and the fields set
            // before it keep their new values.
            foreach ((string field, object value) in fields)
            {
                Set(target, field, value);
            }
        }

        private static void Set(object target, string field, object value)
        {
            // The search walks from the runtime type up through each base class. DeclaredOnly
            // together with NonPublic is what finds private fields declared on base classes, which
            // a single lookup on the derived type would miss.
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo info = type.GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (info != null)
                {
                    // The field found first, the one nearest the runtime type, is the one set.
                    // SetValue throws if the value's type does not fit the field.
                    info.SetValue(target, value);
                    return;
                }
            }
            // The error names the runtime type even when the search went through its base classes.
            throw new ArgumentException(target.GetType().Name + " has no field " + field);
        }
    }
}
