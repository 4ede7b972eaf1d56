/*
 * Checks the example game's rules by driving its scenes through a `Game` harness: saved settings
 * and their fallbacks, turret costs and refunds, damage types, weapon targeting, waypoint and A*
 * pathfinding, health pips and the end of a level. Most tests open level 1 through `Level`, which
 * stops the spawner so that robots placed by `Enemy` are the only targets. They then act through
 * the UI with `Click` and `Tap`, or by calling game methods directly. Time advances only through
 * `Wait` and `Frames`, so every assertion sees the state after a known number of frames. Private
 * fields are reached by reflection where the UI hides them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CodeDefence.Example;
using CodeDefence.Gameplay;
using CodeDefence.Pathfinding;
using CodeDefence.Units;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace CodeDefence.Tests
{
    // The rules the features rest on, played through the example's scenes.
    public class RuleTests
    {
        /// <summary>
        /// Button names for the quality options, indexed by the integer saved under
        /// SettingsQuality, so index 0 to 3 matches `(int)currentQualitySetting`.
        /// </summary>
        private static readonly string[] Qualities = { "Low", "Mid", "High", "Ultra" };

        /* Saved settings */

        [Fact]
        public void First_launch_saves_each_default_and_auto_quality()
        {
            using Game game = new Game();
            // Expected value for each key on a first launch. SettingsQuality is left out because
            // auto quality picks it, and OnetimeQualityAutoset = 1 marks that pick as done.
            var saved = new Dictionary<string, int> { ["SettingsFPS"] = 0, ["SettingsAudioSFX"] = 1, ["SettingsAudioMusic"] = 1,
                ["OnetimeTutorialCompleted"] = 0, ["OnetimeFPSWarningAccepted"] = 0, ["OnetimeQualityAutoset"] = 1 };
            // Checking `HasKey` as well guards against `GetInt` returning 0 for an absent key,
            // which would pass every key expected to be 0.
            foreach (var pair in saved)
                Assert.True(PlayerPrefs.HasKey(pair.Key) && PlayerPrefs.GetInt(pair.Key) == pair.Value, pair.Key);
            // Auto quality overwrote the default with its own pick, and applied it.
            int quality = PlayerPrefs.GetInt("SettingsQuality");
            // The chosen quality must agree in all three places: the saved int, the settings
            // panel's enum, and Unity's active quality level.
            Assert.Equal(quality, (int)Settings().currentQualitySetting);
            Assert.Equal(quality, QualitySettings.GetQualityLevel());
            // SettingsFPS = 0 corresponds to 30 frames per second. The fallback test treats a
            // target of 60 as setting 1.
            Assert.Equal(30, Application.targetFrameRate);
            // A clean first launch must log no Crashlytics warning. Those are only expected for
            // unknown saved codes.
            Assert.DoesNotContain("Crashlytics", game.Log.ToString());
        }

        [Fact]
        public void Saved_autoset_flag_skips_auto_quality_on_later_launches()
        {
            using Game game = new Game();
            // Adding 2 modulo 4 always gives a quality that differs from the auto pick. For
            // example, a saved 3 gives 1 and a saved 1 gives 3.
            int other = (PlayerPrefs.GetInt("SettingsQuality") + 2) % 4;
            game.Click("Settings");
            game.Click(Qualities[other]);
            // Relaunching reads the saved prefs again. Because the autoset flag is already 1, the
            // user's pick must survive instead of being replaced by auto quality.
            game.Launch();
            Assert.Equal(other, PlayerPrefs.GetInt("SettingsQuality"));
            Assert.Equal(other, (int)Settings().currentQualitySetting);
            Assert.Equal(other, QualitySettings.GetQualityLevel());
        }

        // The autoset flag is saved as done, so the fallback is not overwritten by auto quality.
        [Theory]
        [InlineData("SettingsQuality", 7, "Quality Setting Unknown", 1)]
        [InlineData("SettingsFPS", 5, "FPS Setting Unknown", 0)]
        [InlineData("SettingsAudioSFX", 9, "SFX Setting Unknown", 1)]
        [InlineData("SettingsAudioMusic", 4, "Music Setting Unknown", 1)]
        [InlineData("OnetimeTutorialCompleted", 3, "Tutorial Status Unknown", 0)]
        [InlineData("OnetimeFPSWarningAccepted", 2, "FPS Warning Status Unknown", 0)]
        public void Unknown_saved_code_is_reported_and_falls_back_without_rewrite(string key, int code, string report, int fallback)
        {
            using Game game = new Game(prefs: "OnetimeQualityAutoset=1\n" + key + "=" + code + "\n");
            // Each row saves an out-of-range code under one key, with the autoset flag already set
            // so auto quality cannot mask the quality fallback.
            SettingsManager settings = Settings();
            // Reads the value the game actually uses for each key. For the tutorial key, either
            // the flag or an interactable Play button counts as completed.
            int used = key switch
            {
                "SettingsQuality" => QualitySettings.GetQualityLevel(),
                "SettingsFPS" => Application.targetFrameRate == 60 ? 1 : 0,
                "SettingsAudioSFX" => AudioManager.instance.sfxEnabled ? 1 : 0,
                "SettingsAudioMusic" => AudioManager.instance.musicEnabled ? 1 : 0,
                "OnetimeTutorialCompleted" => Game.Find<MainMenuManager>().tutorialCompleted || game.Button("Play").interactable ? 1 : 0,
                _ => settings.fpsWarningAcknowledged ? 1 : 0,
            };
            Assert.Equal(fallback, used);
            // The bad code must stay in PlayerPrefs: the fallback is applied only in memory, not
            // written back.
            Assert.Equal(code, PlayerPrefs.GetInt(key));
            // `Assert.Single` requires exactly one Crashlytics line. A second report, for example
            // from another key, fails the test.
            string reported = Assert.Single(game.Log.ToString().Split('\n'), line => line.StartsWith("Crashlytics"));
            Assert.StartsWith("Crashlytics: Warning: " + report + ":", reported);
        }

        [Fact]
        public void Quality_button_with_unknown_code_gives_mid_and_saves_1()
        {
            using Game game = new Game();
            // Calls the button handler directly, because no quality button carries an unknown
            // code.
            SettingsManager settings = Settings();
            // Pressing Ultra (3) first moves the setting away from Mid, so the Mid seen afterwards
            // comes from the fallback and not from a leftover value.
            settings.QualityButtonPressed(3);
            settings.QualityButtonPressed(6);
            Assert.Equal(SettingsManager.QualityOptions.Mid, settings.currentQualitySetting);
            Assert.Equal(1, PlayerPrefs.GetInt("SettingsQuality"));
            Assert.Equal(1, QualitySettings.GetQualityLevel());
            Assert.Contains("Unknown option passed into quality button function", game.Log.ToString());
        }

        /* Turret economy */

        [Fact]
        public void Upgrades_round_cost_damage_and_refund_up_to_max_level()
        {
            using Game game = Level();
            // Level 1 starts with 300 coins, as the kill test shows. Building Lightning leaves
            // 150, so it costs 150.
            GameManager manager = Game.Find<GameManager>();
            Turret turret = Build(game, "Lightning");
            Assert.Equal(150, manager.currentCoins);
            // 150 x 0.5 = 75 rounds to 80; 15 x 1.5 = 22.5 rounds to even, 22; 150 x 0.35 = 52.5 gives 50.
            Assert.Equal(("80", "DMG: 22", "50", "V1 > V2"), (game.Text("UpgradeCost"), game.Text("UpgradeDamage"), game.Text("RefundAmount"), game.Text("UpgradeVersion")));
            // Paying 80 leaves 70 coins, which is below the next upgrade cost of 150, so the
            // button turns non-interactable.
            game.Click("Upgrade");
            Assert.Equal((70, 2, 22f), (manager.currentCoins, turret.currentLevel, turret.damagePerHit));
            Assert.Equal(("V2 | DMG: 22", "150", "80"), (game.Text("TurretStats"), game.Text("UpgradeCost"), game.Text("RefundAmount")));
            Assert.False(game.Button("Upgrade").interactable);

            // Adds 100 coins, giving 170. The damage preview for level 3 shows 22 × 1.5 = 33.
            Game.Find<UIManager>().UpdateCoinsTextAnimated(100);
            Assert.Equal("DMG: 33", game.Text("UpgradeDamage"));
            // 170 − 150 = 20 coins left, at level 3, which is the maximum.
            game.Click("Upgrade");
            Assert.Equal((20, 3, 33f), (manager.currentCoins, turret.currentLevel, turret.damagePerHit));
            Assert.Equal(("V3 | DMG: 33", "Max Lvl", "130"), (game.Text("TurretStats"), game.Text("UpgradeCost"), game.Text("RefundAmount")));
            Assert.False(turret.Upgradeable());
            Assert.False(game.Button("Upgrade").interactable);
            // At max level the upgrade details object is gone from the scene, not just hidden
            // behind a disabled button.
            Assert.Null(GameObject.Find("UpgradeDetails"));
            // A direct call at max level must change neither coins nor level.
            turret.UpgradeTurret();
            Assert.Equal((20, 3), (manager.currentCoins, turret.currentLevel));
        }

        [Fact]
        public void Refund_takes_two_presses_and_upgrade_disarms_it()
        {
            using Game game = Level();
            // Building Assault takes the coins from 300 to 200, so it costs 100.
            GameManager manager = Game.Find<GameManager>();
            Turret turret = Build(game, "Assault");
            SpawnPoint point = turret.parentSpawnPoint;
            // The first press only arms the refund: the label becomes Confirm and no coins move.
            game.Click("Refund");
            Assert.Equal(("Confirm", 200), (game.Text("RefundLabel"), manager.currentCoins));
            // An upgrade while armed costs 50 (200 → 150), resets the label to Refund, and
            // recomputes the refund amount.
            game.Click("Upgrade");
            Assert.Equal(("Refund", 150, "50"), (game.Text("RefundLabel"), manager.currentCoins, game.Text("RefundAmount")));
            // Because the upgrade disarmed it, this press only re-arms: the turret and its spawn
            // point stay occupied.
            game.Click("Refund");
            Assert.True(turret && point.turretSpawned);
            Assert.Equal(("Confirm", 150), (game.Text("RefundLabel"), manager.currentCoins));
            // The second press in a row pays the 50 shown and removes the turret, leaving the
            // spawn point free to build on.
            game.Click("Refund");
            Assert.Equal(("Refund", 200), (game.Text("RefundLabel"), manager.currentCoins));
            Assert.False(turret || point.turretSpawned || point.childTurret);
            Assert.NotNull(GameObject.Find("TurretPanel"));
        }

        /// <summary>
        /// −1000 from 300 clamps to 0. +2,000,000 clamps to 999999, so six digits are the cap.
        /// </summary>
        [Theory]
        [InlineData(-1000, 0)]
        [InlineData(2000000, 999999)]
        public void Coins_stay_between_0_and_999999(int change, int coins)
        {
            using Game game = Level();
            Game.Find<UIManager>().UpdateCoinsTextAnimated(change);
            // One second lets the animated coin text reach its final value before the text is
            // compared.
            game.Wait(1);
            Assert.Equal(coins, Game.Find<GameManager>().currentCoins);
            Assert.Equal("Coins: " + coins, game.Text("CoinsText"));
        }

        /* Damage */

        [Theory]
        [InlineData(GameManager.AttackTypes.Projectile, 80, 0)]
        [InlineData(GameManager.AttackTypes.Radiation, 90, 0)]
        [InlineData(GameManager.AttackTypes.Electricity, 70, 10)]
        public void Damage_type_scales_a_hit_and_electricity_leaves_three_residual_ticks(GameManager.AttackTypes type, float health, float tick)
        {
            using Game game = Level();
            // The robot is held at (0, −18), away from the level's turrets, so only the direct
            // hits below touch it.
            EnemyUnit enemy = Enemy(game, 0, -18);
            // A hit of 20 becomes 20 for projectile, 10 for radiation (halved) and 30 for
            // electricity (× 1.5).
            enemy.TakeDamage(20, type, false);
            Assert.Equal(health, enemy.currentHealth);
            // After 0.5 s no tick has landed yet. The loop then checks at 1.5, 2.5 and 3.5 s for
            // 0, 1 and 2 ticks.
            game.Wait(0.5f);
            for (int second = 1; second <= 3; second++)
            {
                Assert.Equal(health - (second - 1) * tick, enemy.currentHealth, 3);
                game.Wait(1);
            }
            // At 5.5 s exactly three ticks have landed (70 − 30 = 40 for electricity), so the
            // timer stops after three.
            game.Wait(2);
            Assert.Equal(health - 3 * tick, enemy.currentHealth, 3);
        }

        [Fact]
        public void Kill_pays_kill_value_once_and_disables_the_unit()
        {
            using Game game = Level();
            GameManager manager = Game.Find<GameManager>();
            EnemyUnit enemy = Enemy(game, 0, -18);
            // 90 projectile damage leaves 10 health and pays nothing, so coins stay at the level's
            // 300.
            enemy.TakeDamage(90, GameManager.AttackTypes.Projectile, false);
            Assert.Equal(300, manager.currentCoins);
            // An electricity kill too: its residual timer must not pay again.
            enemy.TakeDamage(30, GameManager.AttackTypes.Electricity, false);
            // 30 electricity becomes 45, which kills the robot. Health is floored at 0 rather than
            // going negative, and the kill value is paid once.
            Assert.Equal((0f, 300 + enemy.killValue), (enemy.currentHealth, manager.currentCoins));
            Assert.False(enemy.enabled || enemy.GetComponent<BoxCollider>().enabled);
            // Hit again during its death animation, it neither pays again nor starts a timer.
            enemy.TakeDamage(20, GameManager.AttackTypes.Electricity, false);
            Assert.Equal(300 + enemy.killValue, manager.currentCoins);
            game.Wait(2);
            // Unity's bool conversion of a destroyed object is false, so the robot is removed
            // within two seconds of dying.
            Assert.False(enemy);
            Assert.Equal(300 + enemy.killValue, manager.currentCoins);
        }

        /* Weapons of turrets built in the level (at SpawnPoint1, -5,0,6) */

        [Fact]
        public void Laser_compounds_on_one_target_and_resets_on_the_next()
        {
            using Game game = Level();
            // Robot a stands nearer the turret at SpawnPoint1 (−5, 0, 6), and both stand in its
            // range.
            EnemyUnit a = Enemy(game, -5, 3), b = Enemy(game, -8, 6);
            Build(game, "Beam");
            // Five seconds of frames, with each health drop recorded in order.
            List<(EnemyUnit unit, float damage)> hits = Hits(game, 5, a, b);
            // Hits of 10, 13.5, 18.225... on the first target; the sixth kills it.
            for (int i = 0; i < 6; i++)
            {
                Assert.Same(hits[0].unit, hits[i].unit);
                // The first five hits sum to about 99.54, so a robot with 100 health survives them
                // and the sixth hit takes it to 0.
                if (i < 5)
                    Assert.Equal(10 * System.Math.Pow(1.35, i), hits[i].damage, 0.01);
            }
            Assert.Equal(0, hits[5].unit.currentHealth);
            Assert.NotSame(hits[0].unit, hits[6].unit);
            // The new target starts again from the base 10 damage, then grows by 1.35 as before.
            Assert.Equal(10, hits[6].damage, 0.01);
            Assert.Equal(13.5, hits[7].damage, 0.01);
        }

        [Fact]
        public void Laser_plays_every_beam_and_its_sound_again_when_its_target_comes_back()
        {
            using Game game = Level();
            EnemyUnit a = Enemy(game, -5, 3);
            Weapon weapon = Build(game, "Beam").GetComponentInChildren<Weapon>();
            // Reflection swaps in a second, freshly created beam, so the test shows that every
            // beam in the array is restarted, not just the first.
            ParticleSystem[] beams = { Game.Get<ParticleSystem[]>(weapon, "particleSystems")[0], new GameObject("Beam2").AddComponent<ParticleSystem>() };
            Game.Set(weapon, "particleSystems", beams);
            AudioSource sound = weapon.GetComponent<PlayerTurret>().audioSource;
            game.Wait(1);
            Assert.True(sound.isPlaying);
            // Moving the target to z = −30 puts it out of range. Within half a second the beam and
            // its sound stop.
            a.transform.position = new Vector3(-5, 0, -30);
            game.Wait(0.5f);
            Assert.False(beams[0].isPlaying || sound.isPlaying);
            // When the target returns, both beams and the sound must play again within 0.3 s.
            a.transform.position = new Vector3(-5, 0, 3);
            game.Wait(0.3f);
            Assert.True(beams[0].isPlaying && beams[1].isPlaying && sound.isPlaying);
        }

        [Fact]
        public void Radiation_hits_every_target_in_range()
        {
            using Game game = Level();
            EnemyUnit a = Enemy(game, -5, 2), b = Enemy(game, -9, 6), far = Enemy(game, -5, -5);
            // With 4 health, a dies to the single halved hit of 4.
            a.currentHealth = 4;
            Build(game, "Corruption");
            game.Wait(0.5f);
            // 8 radiation damage, halved by the robots' strength against it: a dies, and b after it in the list is still hit.
            Assert.Equal((0f, 96f, 100f), (a.currentHealth, b.currentHealth, far.currentHealth));
        }

        [Fact]
        public void Turret_targets_the_enemy_with_the_shortest_path_to_the_end()
        {
            using Game game = Level();
            // The wall makes both go round its top end: a is nearer the end in a straight line,
            // b along the path; a comes first in the turret's list.
            EnemyUnit a = Enemy(game, -8, 4), b = Enemy(game, -10, 10);
            // Checked before building, so the choice rests on the path distance and not on the
            // straight-line distance.
            Assert.True(b.DistanceToEndNode() < a.DistanceToEndNode());
            Turret turret = Build(game, "Assault");
            // The turret picks b as soon as it is built, even though a is listed first.
            Assert.Same(b.transform, turret.currentTarget);
            List<(EnemyUnit unit, float damage)> hits = Hits(game, 2, a, b);
            // Guards against `Assert.All` passing vacuously on an empty list.
            Assert.NotEmpty(hits);
            Assert.All(hits, hit => Assert.Same(b, hit.unit));
        }

        /* Pathfinding */

        [Fact]
        public void Waypoint_path_turn_boundaries_and_finish_line()
        {
            // Boundaries turnDst before each turn: z = 8, then x = 8; the finish line z = 20 runs through the last point.
            WaypointPath path = new WaypointPath(new[] { new Vector3(0, 0, 10), new Vector3(10, 0, 8), new Vector3(8, 0, 20) }, Vector3.zero, 2, 0);
            // With three points, the finish line is the boundary at index 2, the last point.
            Assert.Equal(2, path.finishLineIndex);
            // Points 0.1 short of and 0.1 past each boundary: z = 8, x = 8 and z = 20.
            Vector2[] before = { new Vector2(0, 7.9f), new Vector2(7.9f, 8), new Vector2(8, 19.9f) };
            Vector2[] after = { new Vector2(0, 8.1f), new Vector2(8.1f, 8), new Vector2(8, 20.1f) };
            for (int i = 0; i < 3; i++)
            {
                Assert.False(path.turnBoundaries[i].HasCrossedLine(before[i]), "before " + i);
                Assert.True(path.turnBoundaries[i].HasCrossedLine(after[i]), "after " + i);
            }
            // (8, 17) lies 3 units before the finish line z = 20.
            Assert.Equal(3, path.turnBoundaries[2].DistanceFromPoint(new Vector2(8, 17)), 3);
        }

        // Segments from the end: 12.17, then 10.2; slowing starts at the first one that passes stoppingDst.
        [Theory]
        [InlineData(15, 1)]
        [InlineData(30, 0)]
        public void Waypoint_path_slows_down_from_the_segment_past_the_stopping_distance(float stoppingDst, int slowDownIndex)
        {
            // With 15, the last segment alone (12.17) falls short and 22.37 passes, giving 1. With
            // 30 the sum never reaches it, and the asserted index is 0.
            WaypointPath path = new WaypointPath(new[] { new Vector3(0, 0, 10), new Vector3(10, 0, 8), new Vector3(8, 0, 20) }, Vector3.zero, 2, stoppingDst);
            Assert.Equal(slowDownIndex, path.slowDownIndex);
        }

        [Fact]
        public void AStar_path_detours_around_the_level_wall()
        {
            using Game game = Level();
            // From the InputPort to the end target, on opposite sides of the wall.
            Vector3 start = GameObject.Find("InputPort").transform.position, end = Game.Find<EndTarget>().transform.position;
            (Vector3[] waypoints, bool found) = Path(game, start, end);
            // The last waypoint must lie within 1 unit of the end, because waypoints sit on grid
            // nodes rather than on the exact position.
            Assert.True(found);
            Assert.True(Vector3.Distance(waypoints.Last(), end) < 1);
            // Wall1: x -1..1, z -15..15.
            Vector3 from = start;
            foreach (Vector3 to in waypoints)
            {
                // Samples each segment at 101 points, from its start to its end, so a segment that
                // crosses the wall between waypoints is caught.
                for (float t = 0; t <= 1; t += 0.01f)
                {
                    Vector3 p = from + (to - from) * t;
                    Assert.False(Mathf.Abs(p.x) <= 1 && Mathf.Abs(p.z) <= 15, "segment " + from + " > " + to + " crosses the wall");
                }
                from = to;
            }
        }

        [Fact]
        public void AStar_reports_no_path_to_a_walled_in_end()
        {
            using Game game = new Game();
            // A minimal scene: a 12 × 12 grid of 1-unit nodes, whose walls on layer 8 are the only
            // unwalkable objects.
            SceneManager.RegisterScene("WalledIn", () =>
            {
                GameObject grid = new GameObject("PathGrid");
                PathGrid pathGrid = grid.AddComponent<PathGrid>();
                pathGrid.unwalkableMask = 1 << 8;
                pathGrid.gridWorldSize = new Vector2(12, 12);
                pathGrid.nodeRadius = 0.5f;
                grid.AddComponent<PathRequestManager>();
                // A ring of walls round (3, 3).
                foreach ((float x, float z, float sx, float sz) in new[] { (1f, 3f, 0.4f, 4.4f), (5f, 3f, 0.4f, 4.4f), (3f, 1f, 4.4f, 0.4f), (3f, 5f, 4.4f, 0.4f) })
                {
                    // The walls are 0.4 thick and 4.4 long, so their ends overlap at the corners
                    // and leave no gap into the square around (3, 3).
                    GameObject wall = new GameObject("Wall") { layer = 8 };
                    wall.transform.position = new Vector3(x, 0, z);
                    wall.AddComponent<BoxCollider>().size = new Vector3(sx, 2, sz);
                }
            });
            game.Load("WalledIn");
            Assert.False(Path(game, new Vector3(-4, 0, -4), new Vector3(3, 0, 3)).found);
            // A goal outside the ring is still reachable, so the failure above comes from the
            // walls and not from a broken grid.
            Assert.True(Path(game, new Vector3(-4, 0, -4), new Vector3(4, 0, -4)).found);
        }

        /* Health and the end of the level */

        // After each loss the lost pips are grey and the rest take the colour chosen by the count
        // before the loss: more than 5 normal, more than 3 warning, else critical.
        [Fact]
        public void Lost_pips_grey_and_the_rest_turn_warning_then_critical()
        {
            using Game game = Level();
            // Colour of the remaining pips after the nth loss, read at index n − 1. Losses 1–3
            // leave 7, 6 and 5 pips blue; losses 4–5 turn them yellow; losses 6–7 turn them red.
            Color[] lit = { Color.blue, Color.blue, Color.blue, Color.yellow, Color.yellow, Color.red, Color.red };
            for (int lost = 1; lost <= 7; lost++)
            {
                // Each pulse removes one of the 8 health points.
                Game.Find<EndTarget>().DataLinesPulse();
                Assert.Equal(8 - lost, Game.Find<GameManager>().currentHealthRemaining);
                for (int pip = 1; pip <= 8; pip++)
                    Assert.Equal(pip <= 8 - lost ? lit[lost - 1] : Color.gray, GameObject.Find("HealthPip" + pip).GetComponent<Image>().color);
            }
            // One point is left after seven losses, so no game over yet.
            Assert.Null(GameObject.Find("GameOverPanel"));
        }

        [Fact]
        public void Level_finishes_only_after_the_last_wave_once_no_enemy_is_left()
        {
            using Game game = new Game(Scenes.Levels[0]);
            GameManager manager = Game.Find<GameManager>();
            // The first wave walks into the end target: every enemy is gone, but more are to come.
            for (int frame = 0; frame < 900 && manager.currentWave < 2; frame++)
                game.Frames(1);
            // Four robots of the first wave reached the end, leaving 4 health. One robot already
            // on the scene belongs to the second wave.
            Assert.Equal((2, 4, 1), (manager.currentWave, manager.currentHealthRemaining, UnityEngine.Object.FindObjectsOfType<EnemyUnit>().Length));
            Assert.Null(GameObject.Find("LevelFinishedPanel"));
            // The second wave is held where it appears, then killed one by one.
            for (int frame = 0; frame < 300 && !manager.lastWaveSpawned; frame++)
            {
                // Speed is zeroed every frame, so that each robot spawned since the last frame is
                // frozen too.
                foreach (EnemyUnit enemy in UnityEngine.Object.FindObjectsOfType<EnemyUnit>())
                    enemy.speed = 0;
                game.Frames(1);
            }
            // One more frame lets the last spawned robot appear before the count.
            game.Frames(1);
            EnemyUnit[] wave = UnityEngine.Object.FindObjectsOfType<EnemyUnit>();
            Assert.Equal(4, wave.Length);
            foreach (EnemyUnit enemy in wave)
            {
                // The finished panel must stay closed while any robot is alive, even after the
                // last wave has spawned.
                Assert.Null(GameObject.Find("LevelFinishedPanel"));
                enemy.TakeDamage(1000, GameManager.AttackTypes.Projectile, false);
            }
            Assert.NotNull(GameObject.Find("LevelFinishedPanel"));
            Assert.Null(GameObject.Find("GameOverPanel"));
        }

        [Fact]
        public void Losing_the_last_health_opens_game_over_not_level_finished()
        {
            using Game game = new Game(Scenes.Levels[0]);
            GameManager manager = Game.Find<GameManager>();
            // The spawner runs unchecked, so robots reach the end until health is gone. The loop
            // is capped at 60 simulated seconds.
            for (int second = 0; second < 60 && manager.currentHealthRemaining > 0; second++)
                game.Wait(1);
            Assert.True(manager.lastWaveSpawned);
            Assert.Equal(0, manager.currentHealthRemaining);
            Assert.NotNull(GameObject.Find("GameOverPanel"));
            Assert.Null(GameObject.Find("LevelFinishedPanel"));
            // Pip 1 is the last to go grey, so all 8 are lost.
            Assert.Equal(Color.gray, GameObject.Find("HealthPip1").GetComponent<Image>().color);
        }

        /* Helpers */

        // The settings panel, hidden at launch, so found through the menu.
        private static SettingsManager Settings() => (SettingsManager)typeof(MainMenuManager)
            .GetField("settingsManager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game.Find<MainMenuManager>());

        // Level 1 with its spawner stopped: the tests place their own robots.
        private static Game Level()
        {
            // The spawner is stopped right after loading, before any frame runs.
            Game game = new Game(Scenes.Levels[0]);
            Game.Find<Spawner>().StopAllCoroutines();
            return game;
        }

        // A Breacher (100 health, weak to electricity, strong against radiation) held in place.
        private static EnemyUnit Enemy(Game game, float x, float z)
        {
            Spawner spawner = Game.Find<Spawner>();
            // The spawner's private prefab array is read by reflection. Entry 0 is the Breacher
            // used by every robot test.
            GameObject prefab = ((GameObject[])typeof(Spawner).GetField("enemyPrefabs", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(spawner))[0];
            EnemyUnit enemy = UnityEngine.Object.Instantiate(prefab, new Vector3(x, 0, z), Quaternion.identity).GetComponent<EnemyUnit>();
            // Speed 0 keeps the robot at its position, so ranges and distances in the tests stay
            // fixed.
            enemy.speed = 0;
            game.Frames(1);
            return enemy;
        }

        private static Turret Build(Game game, string turret)
        {
            // Opens build mode, picks SpawnPoint1, chooses the turret type by its button name,
            // then confirms with Spawn.
            game.Click("Build");
            game.Tap("SpawnPoint1");
            game.Click(turret);
            game.Click("Spawn");
            // Returns the turret found in the scene, so each test builds only one.
            return Game.Find<Turret>();
        }

        // Each health loss of the given enemies, frame by frame, in order.
        private static List<(EnemyUnit unit, float damage)> Hits(Game game, float seconds, params EnemyUnit[] units)
        {
            var hits = new List<(EnemyUnit, float)>();
            float[] health = units.Select(unit => unit.currentHealth).ToArray();
            // The number of frames is the duration divided by the harness frame time, for example
            // 5 s at 1/60 s per frame gives 300 frames.
            for (int frame = 0; frame < seconds / Game.FrameTime; frame++)
            {
                game.Frames(1);
                for (int i = 0; i < units.Length; i++)
                    if (units[i].currentHealth < health[i])
                    {
                        hits.Add((units[i], health[i] - units[i].currentHealth));
                        health[i] = units[i].currentHealth;
                    }
            }
            return hits;
        }

        private static (Vector3[] waypoints, bool found) Path(Game game, Vector3 from, Vector3 to)
        {
            (Vector3[], bool) result = (null, false);
            // The callback stores the result only when the request answers. If it has not answered
            // after one frame, the default (null, false) is returned.
            PathRequestManager.RequestPath(new PathRequest(from, to, (waypoints, found) => result = (waypoints, found)));
            game.Frames(1);
            return result;
        }
    }
}
