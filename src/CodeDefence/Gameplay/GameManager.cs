using UnityEngine;
using UnityEngine.SceneManagement;

namespace CodeDefence.Gameplay
{
    /// <summary>
    /// Holds the level's state: coins, waves, health, build mode and the turret choice.
    /// </summary>
    public class GameManager : MonoBehaviour
    {
        public enum AttackTypes
        {
            Projectile,
            Laser,
            Electricity,
            Radiation
        }

        [Header("References")]
        [SerializeField] private UIManager uiManager;
        [SerializeField] private EndTarget endTarget;
        public Transform attackRadius;
        public GameObject[] spawnCubes = new GameObject[0];

        [Header("Turrets")]
        public GameObject turretPrefabAssault;
        public GameObject turretPrefabBeam;
        public GameObject turretPrefabCorruption;
        public GameObject turretPrefabLightning;
        public GameObject selectedTurretType;
        public GameObject selectedSpawnPoint;

        [Header("State")]
        public bool cameraInteractable = true;
        public bool buildModeEnabled = false;
        // One per health pip.
        public int currentHealthRemaining = 8;
        public int currentCoins = 300;
        public int currentWave = 0;
        public int wavesLimit = 3;
        // Kept by the Spawner: enemies out in the level, and whether the last wave is all out.
        public int enemiesRemaining = 0;
        public bool lastWaveSpawned = false;

        private void Awake()
        {
            // UIManager.Start reads the selected type to fill in the turret panel.
            selectedTurretType = turretPrefabAssault;
            endTarget.enemyHitEndTarget += EnemyHitEndTarget;
        }

        private void EnemyHitEndTarget()
        {
            // LoseHealthPip reads the count that still includes the pip being lost.
            uiManager.LoseHealthPip();
            currentHealthRemaining--;
            if (currentHealthRemaining == 0)
            {
                uiManager.ShowGameOverPanel();
            }
        }

        public void ReloadLevel()
        {
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }

        /// <summary>
        /// Called once by each enemy as it is removed, by death or by reaching the end target.
        /// </summary>
        public void CheckLevelFinished()
        {
            enemiesRemaining--;
            if (lastWaveSpawned && enemiesRemaining <= 0 && currentHealthRemaining > 0)
            {
                uiManager.ShowLevelFinishedPanel();
            }
        }
    }
}
