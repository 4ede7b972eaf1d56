/*
 * Plays the game through the example's scenes, one test per feature. Each test builds a Game,
 * which launches the main menu on a prefs file of its own and may load a level, then drives it
 * with clicks, taps, frame steps and direct field writes and checks objects, texts, animator flags
 * and saved values. Game.Click throws unless a button of that name is active and interactable, so
 * every click is also an assertion, and each click or tap runs one 1/30 s frame after it. Game
 * swaps the console and resets the static host, so the assembly runs tests one at a time and each
 * test disposes its Game through using. Private serialized fields are read and written by
 * reflection through Game.Get and Game.Set.
 */
using System.Collections.Generic;
using CodeDefence.Example;
using CodeDefence.Gameplay;
using CodeDefence.Units;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;
using Xunit;

namespace CodeDefence.Tests
{
    // One test for each feature, played through the example's scenes.
    public class FeatureTests
    {
        /// <summary>
        /// Saved prefs lines for runs past the first launch: with them Play is interactable at
        /// launch, while a launch with no prefs finds it disabled.
        /// </summary>
        private const string TutorialDone = "OnetimeTutorialCompleted=1\nOnetimeQualityAutoset=1\n";

        /* Main menu */

        [Fact]
        public void Launch_shrinks_panels_and_spawns_digits()
        {
            // The saved defaults are checked in RuleTests.
            using Game game = new Game();
            Assert.False(game.Button("Play").interactable);
            // The safe area is 264 px narrower and 63 px shorter: half of each comes off every panel.
            RectTransform settingsRect = Game.Get<RectTransform>(Game.Find<MainMenuManager>(), "settingsPanelRect");
            Assert.Equal(new Vector2(1800 - 132, 900 - 31.5f), settingsRect.sizeDelta);
            // MatrixText has four digit children right after launch.
            Assert.Equal(4, GameObject.Find("MatrixText").transform.childCount);
            // A phone of twice the density scales its canvas by two: the same canvas units come off.
            Host.SetScreen(4872, 2250, new Rect(264, 126, 4344, 2124), ScreenOrientation.LandscapeLeft);
            // The menu is laid out again by a fresh launch. 4872 − 4344 = 528 px and 2250 − 2124 =
            // 126 px come off, twice the first case, yet the expected sizes stay the same.
            game.Launch();
            settingsRect = Game.Get<RectTransform>(Game.Find<MainMenuManager>(), "settingsPanelRect");
            Assert.Equal(new Vector2(1800 - 132, 900 - 31.5f), settingsRect.sizeDelta);
        }

        [Fact]
        public void Digits_fall_and_are_recycled_above_the_screen()
        {
            using Game game = new Game();
            // The first digit is followed, and its height is read in canvas units through
            // anchoredPosition.
            RectTransform digit = (RectTransform)GameObject.Find("MatrixText").transform.GetChild(0);
            float y = digit.anchoredPosition.y;
            game.Frames(1);
            // One frame is 1/30 s, so a fall of 7 to 11 units means about 210 to 330 units a
            // second.
            Assert.InRange(y - digit.anchoredPosition.y, 7, 11);
            // Without recycling a digit falls over 2000 units in 200 frames.
            game.Frames(200);
            // At 7 units or more a frame, 200 frames would carry the digit at least 1400 units
            // down, far past this band of ±622.5, so staying inside shows it was moved back up.
            Assert.InRange(digit.anchoredPosition.y, -562.5f - 60, 562.5f + 60);
        }

        [Fact]
        public void Tutorial_done_enables_play_for_later_launches()
        {
            using Game game = new Game();
            // The first pass closes the tutorial from its second page, and the 0.6 s wait gives
            // the panel time to go before it is opened again.
            game.Click("Tutorial");
            game.Click("Next");
            game.Click("CloseTutorial");
            game.Wait(0.6f);
            game.Click("Tutorial");
            // Opening the tutorial again starts over: the second page cannot be found.
            Assert.Null(GameObject.Find("TutorialPage2"));
            game.Click("Next");
            game.Click("Back");
            game.Click("Next");
            game.Click("Next");
            // After Next, Back, Next, Next the last page is shown, and there the Next button reads
            // Done.
            Assert.Equal("Done", game.Text("NextLabel"));
            game.Click("Next");
            // Finishing with Done enables Play at once, without a relaunch.
            Assert.True(game.Button("Play").interactable);
            game.Wait(0.6f);
            Assert.Null(GameObject.Find("TutorialPanel"));

            // A relaunch keeps only the saved prefs, so Play staying enabled shows that the
            // finished tutorial was written to the prefs file.
            game.Launch();
            Assert.True(game.Button("Play").interactable);
        }

        [Fact]
        public void Credits_pages_links_and_close()
        {
            using Game game = new Game();
            game.Click("Credits");
            // Next on the first credits page turns the same button into Back, and the later click
            // on it returns to the first page.
            game.Click("CreditsNextBack");
            Assert.Equal("Back", game.Text("CreditsNextBackLabel"));
            game.Click("Dradeto Studios");
            game.Click("CreditsNextBack");
            game.Click("Contact Me");
            // This is called directly because no button has this name; an unknown name gives the
            // warning checked below.
            Game.Find<CreditsManager>().CreditsLinkButtonPressed("Nobody");
            // The OpenURL stub only logs, so the links are checked in the captured console output.
            Assert.Contains("OpenURL: http://www.studio-site.example/", game.Log.ToString());
            Assert.Contains("OpenURL: mailto:contact@developer-site.example?subject=CodeDefence", game.Log.ToString());
            Assert.Contains("Warning: Unknown button pressed", game.Log.ToString());
            // Closing removes both the credits panel and the background panel.
            game.Click("CloseCredits");
            Assert.Null(GameObject.Find("CreditsPanel"));
            Assert.Null(GameObject.Find("BackgroundPanel"));
        }

        [Fact]
        public void Settings_open_and_saved_quality_and_fps_apply_at_launch()
        {
            using Game game = new Game(prefs: "SettingsQuality=3\nSettingsFPS=1\n" + TutorialDone);
            // These are checked before any click, so the saved quality and frame-rate prefs take
            // effect during launch; SettingsFPS=1 gives a target of 60.
            Assert.Equal(3, QualitySettings.GetQualityLevel());
            Assert.Equal(60, Application.targetFrameRate);
            game.Click("Settings");
            // The opening of settings is seen only through the panel animator's flag.
            Assert.True(GameObject.Find("SettingsPanel").GetComponent<Animator>().GetBool("Panel In"));
        }

        [Fact]
        public void Play_opens_level_select_and_a_level_loads_with_the_rest_queued()
        {
            using Game game = new Game(prefs: TutorialDone);
            game.Click("Play");
            // Click runs a frame and a load happens at the start of the next one, so Level1 is
            // active already, with Level2 left in the queue.
            game.Click("Level 1");
            Assert.Equal("Level1", SceneManager.GetActiveScene().name);
            Assert.Equal(new List<string> { "Level2" }, LoadingManager.instance.selectedLevels);
        }

        /* Level */

        [Fact]
        public void Level_start_fills_the_hud_and_follows_the_safe_area()
        {
            using Game game = new Game(Scenes.Levels[0]);
            // A fresh level starts with 300 coins, two waves and a turret price of 100.
            Assert.Equal("Coins: 300", game.Text("CoinsText"));
            Assert.Equal("Wave: 0/2", game.Text("WaveText"));
            Assert.Equal("100", Game.Get<UnityEngine.UI.Text>(Game.Find<UIManager>(), "turretPanelCostAmount").text);
            // The safe area begins 63 px up from the bottom, and the upgrades frame is 300 plus
            // those 63.
            Assert.Equal(300 + 63, ((RectTransform)GameObject.Find("UpgradesFrame").transform).sizeDelta.y);
            RectTransform questionPanel = (RectTransform)GameObject.Find("QuestionPanelContainer").transform.GetChild(0);
            // With integer division 264 / 4 = 66, the panel is 634 wide in LandscapeLeft and 766
            // after the turn to LandscapeRight below.
            Assert.Equal(700 - 264 / 4, questionPanel.sizeDelta.x);
            Host.SetScreen(2436, 1125, new Rect(132, 63, 2172, 1062), ScreenOrientation.LandscapeRight);
            // No reload is needed: the level picks up the new orientation while frames run.
            game.Wait(0.6f);
            Assert.Equal(700 + 264 / 4, questionPanel.sizeDelta.x);
            // On a phone of twice the density the bottom panels grow by the same canvas units.
            Host.SetScreen(4872, 2250, new Rect(264, 126, 4344, 2124), ScreenOrientation.LandscapeLeft);
            // The level is loaded again so that it lays out on the new screen; its 126 px bottom
            // inset is the same 63 canvas units.
            game.Load(Scenes.Levels[0]);
            Assert.Equal(300 + 63, ((RectTransform)GameObject.Find("UpgradesFrame").transform).sizeDelta.y);
        }

        [Fact]
        public void Waves_walk_around_the_wall_to_the_end_target_and_cost_health()
        {
            using Game game = new Game(Scenes.Levels[0]);
            GameManager gameManager = Game.Find<GameManager>();
            // 3.5 s lets the first wave begin, and the enemy found now is the one followed below.
            game.Wait(3.5f);
            EnemyUnit enemy = Game.Find<EnemyUnit>();
            Assert.Equal("Wave: 1/2", game.Text("WaveText"));
            float highest = 0;
            // The loop runs for at most 600 frames, 20 s, until health drops from its starting 8,
            // and keeps the widest |z| the enemy reaches on the way.
            for (int i = 0; i < 600 && gameManager.currentHealthRemaining == 8; i++)
            {
                game.Frames(1);
                // Frames where the enemy tests false are skipped.
                if (enemy)
                    highest = Mathf.Max(highest, Mathf.Abs(enemy.transform.position.z));
            }
            // One enemy reaching the end costs one health: 8 becomes 7.
            Assert.Equal(7, gameManager.currentHealthRemaining);
            // The wall spans z -15..15, so the way round passes beyond it.
            Assert.True(highest > 15, "detour " + highest);
            // The arrival leaves these animator flags set on the enemy's UI anchor and on the end
            // target.
            Assert.True(enemy.uiAnchor.GetComponent<Animator>().GetBool("FadeBarIn"));
            Animator endTarget = Game.Find<EndTarget>().GetComponent<Animator>();
            Assert.True(endTarget.GetBool("DataLinesPulse"));
            Assert.True(endTarget.GetBool("SignalLightOn"));
        }

        [Fact]
        public void Build_mode_shows_and_hides_the_spawn_points()
        {
            using Game game = new Game(Scenes.Levels[0]);
            // Build toggles: the first click shows the spawn points' renderers and the second
            // hides them.
            game.Click("Build");
            Assert.True(GameObject.Find("SpawnPoint1").GetComponent<MeshRenderer>().enabled);
            game.Click("Build");
            Assert.False(GameObject.Find("SpawnPoint1").GetComponent<MeshRenderer>().enabled);
        }

        [Fact]
        public void Tapping_a_spawn_point_in_build_mode_selects_it()
        {
            using Game game = new Game(Scenes.Levels[0]);
            // Outside build mode a tap selects nothing.
            game.Tap("SpawnPoint1");
            Assert.Null(Game.Find<GameManager>().selectedSpawnPoint);
            game.Click("Build");
            game.Tap("SpawnPoint1");
            Assert.Equal(GameObject.Find("SpawnPoint1"), Game.Find<GameManager>().selectedSpawnPoint);
            Assert.NotNull(GameObject.Find("TurretPanel"));
            Transform radius = GameObject.Find("AttackRadius").transform;
            Assert.Equal(GameObject.Find("SpawnPoint1").transform.position, radius.position);
            // The attack radius marker moves to the chosen spawn point and is scaled to 24 along
            // x.
            Assert.Equal(24, radius.localScale.x);
        }

        [Fact]
        public void Choosing_a_turret_shows_it_and_checks_the_coins()
        {
            using Game game = new Game(Scenes.Levels[0]);
            game.Click("Build");
            game.Tap("SpawnPoint1");
            // Beam shows its cost and damage type; 300 coins cover the cost of 150, so Spawn is
            // enabled.
            game.Click("Beam");
            Assert.Equal("150", game.Text("TurretCost"));
            Assert.Equal("Laser", game.Text("TurretDamageType"));
            Assert.True(game.Button("Spawn").interactable);
            Game.Find<GameManager>().currentCoins = 149;
            // 149 is one coin short of 150, and clicking Beam again runs the check anew, so Spawn
            // turns disabled.
            game.Click("Beam");
            Assert.False(game.Button("Spawn").interactable);
        }

        [Fact]
        public void Spawning_pays_and_plays_the_spawn_animation()
        {
            using Game game = new Game(Scenes.Levels[0]);
            game.Click("Build");
            game.Tap("SpawnPoint1");
            // The turret spawned here costs 100, the price shown on a fresh level, so 300 coins
            // become 200 at once.
            game.Click("Spawn");
            Assert.Equal(200, Game.Find<GameManager>().currentCoins);
            Turret turret = Game.Find<Turret>();
            Assert.True(turret.GetComponent<Animator>().GetBool("AssaultSpawn"));
            Assert.NotNull(GameObject.Find("UpgradesPanel"));
            // After 1.1 s the spawn has finished and the coins text shows the new total.
            game.Wait(1.1f);
            Assert.Equal("Coins: 200", game.Text("CoinsText"));
            Assert.True(turret.finishedSpawning);
        }

        [Fact]
        public void Turrets_kill_enemies_for_coins()
        {
            using Game game = new Game(Scenes.Levels[0]);
            game.Click("Build");
            game.Tap("SpawnPoint1");
            game.Click("Spawn");
            GameManager gameManager = Game.Find<GameManager>();
            // The loop runs for at most 900 frames, 30 s, until the first kill changes the coins;
            // that kill pays 10.
            for (int i = 0; i < 900 && gameManager.currentCoins == 200; i++)
                game.Frames(1);
            Assert.Equal(210, gameManager.currentCoins);
            // A killed enemy stays in the scene with its component disabled, and that is how it is
            // found.
            EnemyUnit dead = System.Array.Find(Object.FindObjectsOfType<EnemyUnit>(), enemy => !enemy.enabled);
            Assert.Equal(0, dead.currentHealth);
            Assert.True(Game.Get<Animator>(dead, "voxelCubesAnimator").gameObject.activeSelf);
        }

        [Fact]
        public void Upgrade_then_refund_with_two_presses()
        {
            using Game game = new Game(Scenes.Levels[0]);
            game.Click("Build");
            game.Tap("SpawnPoint1");
            game.Click("Spawn");
            // The upgrade costs 50 (200 down to 150) and raises the turret to level 2 with 30
            // damage per hit.
            game.Click("Upgrade");
            Turret turret = Game.Find<Turret>();
            Assert.Equal(2, turret.currentLevel);
            Assert.Equal(30, turret.damagePerHit);
            Assert.Equal(150, Game.Find<GameManager>().currentCoins);
            // The first Refund press does not remove the turret; the second one does.
            game.Click("Refund");
            Assert.True(turret);
            game.Click("Refund");
            Assert.False(turret);
            // Coins go from 150 back to 200, a refund of 50, and the spawn point no longer counts
            // a turret.
            Assert.Equal(200, Game.Find<GameManager>().currentCoins);
            Assert.False(GameObject.Find("SpawnPoint1").GetComponent<SpawnPoint>().turretSpawned);
        }

        [Fact]
        public void Pause_stops_time_and_the_camera_until_resumed()
        {
            using Game game = new Game(Scenes.Levels[0]);
            Transform camera = Camera.main.transform;
            Vector3 start = camera.position;
            game.Click("Pause");
            // Pause sets timeScale to 0, and the drag below leaves the camera where it was.
            Assert.Equal(0, Time.timeScale);
            Drag(game);
            Assert.Equal(start, camera.position);
            game.Click("Resume");
            Drag(game);
            Assert.NotEqual(start, camera.position);
        }

        /// <summary>
        /// The mouse is pressed at x 1000, moved 100 px right while held, then released, with one
        /// frame for each step.
        /// </summary>
        private static void Drag(Game game)
        {
            Host.SetMouse(new Vector3(1000, 500, 0), true);
            game.Frames(1);
            Host.SetMouse(new Vector3(1100, 500, 0), true);
            game.Frames(1);
            Host.SetMouse(new Vector3(1100, 500, 0), false);
            game.Frames(1);
        }

        [Fact]
        public void End_panels_restart_go_on_and_quit()
        {
            using Game game = new Game(prefs: TutorialDone);
            game.Click("Play");
            game.Click("Level 1");
            // With one health left, a pulse of the end target ends the level, and Next Level can
            // then be clicked.
            Game.Find<GameManager>().currentHealthRemaining = 1;
            Game.Find<EndTarget>().DataLinesPulse();
            game.Click("Next Level");
            Assert.Equal("Level2", SceneManager.GetActiveScene().name);
            Game.Find<GameManager>().currentHealthRemaining = 1;
            Game.Find<EndTarget>().DataLinesPulse();
            // Level2 is the last queued level, so Next Level is present but not interactable.
            Assert.False(game.Button("Next Level").interactable);
            Game.Find<GameManager>().currentCoins = 5;
            // Restart reloads the level with its starting 300 coins, undoing the 5 set above.
            game.Click("Restart");
            Assert.Equal(300, Game.Find<GameManager>().currentCoins);
            // The finished panel is opened directly, only to reach its Quit button.
            Game.Find<UIManager>().ShowLevelFinishedPanel();
            game.Click("Quit");
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            // Quitting brings back the main menu with the time scale at 1.
            Assert.Equal(1, Time.timeScale);
        }

        [Fact]
        public void Question_panel_toggles_and_hides_the_building_ui()
        {
            using Game game = new Game(Scenes.Levels[0]);
            game.Click("Question");
            Assert.NotNull(GameObject.Find("QuestionPanel"));
            // While the question panel is open, the Build button cannot be found.
            Assert.Null(GameObject.Find("Build"));
            game.Click("Question");
            Assert.Null(GameObject.Find("QuestionPanel"));
            Assert.NotNull(GameObject.Find("Build"));
        }

        [Theory]
        [InlineData(0, false, false)]
        [InlineData(1, true, false)]
        [InlineData(2, true, true)]
        [InlineData(5, true, false)]
        public void Camera_effects_follow_the_saved_quality(int quality, bool fxaa, bool postProcessing)
        {
            using Game game = new Game(Scenes.Levels[0], "SettingsQuality=" + quality + "\n" + TutorialDone);
            // In these rows only quality 2 turns on post-processing, and every quality above 0
            // turns on FXAA.
            Assert.Equal(fxaa, Camera.main.GetComponent<FXAA>().enabled);
            Assert.Equal(postProcessing, Camera.main.GetComponent<PostProcessingBehaviour>().enabled);
        }

        /* No scene of its own */

        [Fact]
        public void Waypoint_follower_walks_its_list_and_stays_at_the_end()
        {
            using Game game = new Game();
            Transform[] points = { new GameObject("A").transform, new GameObject("B").transform };
            points[0].position = new Vector3(2, 0, 0);
            points[1].position = new Vector3(2, 0, 3);
            Enemy walker = new GameObject("Walker").AddComponent<Enemy>();
            // The waypoint list is a private serialized field, so it is set by reflection after
            // AddComponent, as the Inspector would set it.
            Game.Set(walker, "waypoints", new List<Transform>(points));
            // 3 s is about 90 frames; after that the follower must sit exactly on the last point,
            // neither short of it nor past it.
            game.Wait(3);
            Assert.Equal(points[1].position, walker.transform.position);
        }
    }
}
