/*
 * Runs the level's waves from one coroutine started in Start. After secondsBeforeFirstWave, each
 * wave raises GameManager.currentWave and refreshes the wave text. It then creates enemiesPerWave
 * random prefabs at this object's position, secondsBetweenEnemies apart, counting each one into
 * enemiesRemaining. Waves are secondsBetweenWaves apart until currentWave reaches wavesLimit.
 */
using System.Collections;
using UnityEngine;

namespace CodeDefence.Gameplay
{
    /// <summary>
    /// Sits under the input data port and sends out the level's waves of enemies.
    /// </summary>
    public class Spawner : MonoBehaviour
    {
        [SerializeField] private GameManager gameManager;
        [SerializeField] private UIManager uiManager;
        [SerializeField] private GameObject[] enemyPrefabs = new GameObject[0];
        [SerializeField] private int enemiesPerWave = 5;
        [SerializeField] private float secondsBeforeFirstWave = 3f;
        [SerializeField] private float secondsBetweenEnemies = 1.5f;
        [SerializeField] private float secondsBetweenWaves = 10f;

        private void Start()
        {
            StartCoroutine(SpawnWaves());
        }

        private IEnumerator SpawnWaves()
        {
            yield return new WaitForSeconds(secondsBeforeFirstWave);

            while (true)
            {
                gameManager.currentWave++;
                uiManager.UpdateWaveTextStatic();

                for (int i = 0; i < enemiesPerWave; i++)
                {
                    // No wait comes before the first enemy, so with the defaults a wave of 5 takes
                    // 4 × 1.5 = 6 seconds.
                    if (i > 0)
                    {
                        yield return new WaitForSeconds(secondsBetweenEnemies);
                    }

                    // The int overload of Random.Range excludes its upper bound, so any index from
                    // 0 to Length - 1 can be picked.
                    GameObject enemyPrefab = enemyPrefabs[Random.Range(0, enemyPrefabs.Length)];
                    Instantiate(enemyPrefab, transform.position, transform.rotation);
                    gameManager.enemiesRemaining++;
                }

                // Checked after a wave rather than before, so a wavesLimit of 3 gives exactly
                // three waves with no wait after the last, and a limit of 0 or 1 still gives one.
                if (gameManager.currentWave >= gameManager.wavesLimit)
                {
                    break;
                }

                yield return new WaitForSeconds(secondsBetweenWaves);
            }

            // Set as the last enemy appears, so the level can finish as soon as it is gone.
            gameManager.lastWaveSpawned = true;
        }
    }
}
