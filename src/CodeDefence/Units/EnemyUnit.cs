/*
 * Moves an enemy toward the scene's EndTarget and tracks its health. Start requests a path, and
 * OnPathFound builds a WaypointPath and runs FollowPath, which advances pathIndex across turn
 * boundaries and, after the finish line, steers straight at the end target. TakeDamage applies
 * type modifiers, raises damageTaken, starts radiation particles or electricity damage over time,
 * then calls CheckDeath. Both death and reaching the target raise enemyKilled and ask GameManager
 * to check whether the level is finished; only death awards coins.
 */
using CodeDefence.Gameplay;
using CodeDefence.Pathfinding;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

namespace CodeDefence.Units
{
    public class EnemyUnit : MonoBehaviour, IDamageable
    {
        public enum EnemyName
        {
            Breacher,
            Pulser,
            Rusher,
            Streamer
        }

        [Header("References")]
        private GameManager gameManager;
        private UIManager uiManager;
        private EndTarget endTarget;
        public GameObject uiAnchor;
        [HideInInspector]
        public Transform endTargetTransform;
        [SerializeField]
        private ParticleSystem radiationParticles;
        [SerializeField] // serialized for testing
        private GameManager.AttackTypes attackTypeWeakAgainst = GameManager.AttackTypes.Electricity;
        [SerializeField] // serialized for testing
        private GameManager.AttackTypes attackTypeStrongAgainst = GameManager.AttackTypes.Radiation;
        [SerializeField]
        private Animator voxelCubesAnimator;
  
        [Header("Unit Stats")]
        public EnemyName enemyName;
        public int killValue = 10;
        public float maxHealth = 100f;
        public float currentHealth;
        public float speed = 15f;
        public float turnSpeed = 3f;
        public float turnDst = 5f;
        /// <summary>
        /// At zero, FollowPath never scales the speed down near the finish.
        /// </summary>
        public float stoppingDistance;
        [SerializeField]
        private int despawnRangeLimit = 2;

        private const float minPathUpdateTime = 0.2f;
        private const float pathUpdateMoveThreshold = 0.5f;

        /// <summary>
        /// Index into path.turnBoundaries and path.lookPoints of the segment being followed.
        /// FollowPath only ever increases it.
        /// </summary>
        private int pathIndex;
        private bool finalTargetSelected;
        private WaypointPath path;
        private IEnumerator followPath;
        private IEnumerator takeResidualDamage;
        private IEnumerator triggerRadiationParticles;

        public delegate void TakeDamageDelegate();
        public delegate void DeathDelegate(Collider coll);
        public event TakeDamageDelegate damageTaken;
        /// <summary>
        /// Raised with the unit's collider both when the unit dies and when it reaches the end
        /// target.
        /// </summary>
        public event DeathDelegate enemyKilled;

        // Use this for initialization
        private void Start()
        {
            gameManager = FindObjectOfType<GameManager>();
            uiManager = FindObjectOfType<UIManager>();
            endTarget = FindObjectOfType<EndTarget>();
            endTargetTransform = endTarget.transform;

            currentHealth = maxHealth;

            // The unit stays still until OnPathFound receives a successful path.
            PathRequestManager.RequestPath(new PathRequest(transform.position, endTargetTransform.position, OnPathFound));
        }

        public void TakeDamage(float damageAmount, GameManager.AttackTypes attackType, bool isResidualDamage)
        {
            // CheckDeath disables a dead unit, which stays for its death animation: later hits
            // must not start timers or report its death again.
            if (!enabled)
            {
                return;
            }

            float newDamage = damageAmount;

            // Residual ticks skip the modifiers because their amount comes from an already
            // modified hit. With the defaults, a 20 point Electricity hit becomes 30, and its
            // three ticks then deal 10 each.
            if (!isResidualDamage)
            {
                if (attackType == attackTypeWeakAgainst)
                {
                    newDamage *= 1.5f;
                }
                else if (attackType == attackTypeStrongAgainst)
                {
                    newDamage *= 0.5f;
                }
            }

            // Keeps health between 0 and maxHealth, so overkill stops at 0 and a negative amount
            // cannot heal past the maximum.
            currentHealth = Mathf.Clamp(currentHealth - newDamage, 0, maxHealth);

            // Trigger the unit hp bar to update
            if (damageTaken != null)
            {
                damageTaken();
            }

            // Trigger radiation particle effects
            if (attackType == GameManager.AttackTypes.Radiation)
            {
                // Restarting means the particles stop 3 seconds after the latest radiation hit
                // rather than the first.
                if (triggerRadiationParticles != null)
                {
                    StopCoroutine(triggerRadiationParticles);
                }

                triggerRadiationParticles = TriggerRadiationParticles();
                StartCoroutine(triggerRadiationParticles);
            }

            // If a turret with electricity damage hits target, apply residual damage over 3 seconds
            if (attackType == GameManager.AttackTypes.Electricity && !isResidualDamage)
            {
                takeResidualDamage = TakeResidualDamage(newDamage);
                StartCoroutine(takeResidualDamage);
            }

            // Check if the enemy has died, last, so that a killing hit's timers end with the rest
            CheckDeath();
        }

        /// <summary>
        /// Unlike a death, this awards no coins and destroys the unit at once.
        /// </summary>
        public void HitEndTarget()
        {
            if (enemyKilled != null)
            {
                enemyKilled(GetComponent<Collider>());
            }

            endTarget.DataLinesPulse(); // Pulse the data lines, play the sound effect and notify listeners
            gameManager.CheckLevelFinished();

            Destroy(gameObject);
        }

        private IEnumerator TakeResidualDamage(float damageAmount)
        {
            // Ticks land after 1, 2 and 3 seconds, and each deals a third of the amount.
            int secondsToDealDamageOver = 3;

            for (int i = 0; i < secondsToDealDamageOver; i++)
            {
                yield return new WaitForSeconds(1f);
                TakeDamage(damageAmount / secondsToDealDamageOver, GameManager.AttackTypes.Electricity, true);
            }
        }

        private void CheckDeath()
        {
            if (currentHealth <= 0)
            {
                // The one-second delay leaves time for the death animation. Disabling the collider
                // stops the dead unit from being hit or triggering again.
                Destroy(gameObject, 1f);
                gameObject.GetComponent<BoxCollider>().enabled = false;

                if (enemyKilled != null)
                {
                    enemyKilled(GetComponent<Collider>());
                }

                uiManager.UpdateCoinsTextAnimated(killValue);

                // hide children
                foreach (Transform child in transform)
                {
                    child.gameObject.SetActive(false);
                }

                radiationParticles.IsAlive(false);
                TriggerDeathAnimation();

                gameManager.CheckLevelFinished();

                // Ends path following, damage ticks and the radiation timer, so nothing moves or
                // damages the unit during its delayed destroy.
                StopAllCoroutines();
                enabled = false;
            }
        }

        private IEnumerator TriggerRadiationParticles()
        {
            if (!radiationParticles.isPlaying)
            {
                radiationParticles.Play();
            }
            
            yield return new WaitForSeconds(3);
            radiationParticles.Stop();
        }

        /// <summary>
        /// A failed request changes nothing, so a unit with no earlier path stays where it is.
        /// </summary>
        public void OnPathFound(Vector3[] waypoints, bool pathSuccessful)
        {
            if (pathSuccessful)
            {
                path = new WaypointPath(waypoints, transform.position, turnDst, stoppingDistance);

                if (followPath != null)
                {
                    StopCoroutine(followPath);
                }

                followPath = FollowPath();

                StartCoroutine(followPath);
            }
        }

        private IEnumerator FollowPath()
        {
            bool followingPath = true;

            float speedPercent = 1;

            transform.LookAt(path.lookPoints[0]); // Look towards first point of new path to prevent weird behaviour

            while (followingPath)
            {
                Vector2 pos2D = new Vector2(transform.position.x, transform.position.z);

                // While we have crossed the line
                while (path.turnBoundaries[pathIndex].HasCrossedLine(pos2D))
                {
                    if (pathIndex == path.finishLineIndex)
                    {
                        finalTargetSelected = true;
                        endTarget.SignalLightOn();
                        break;
                    }
                    else
                    {
                        pathIndex++;
                    }
                }

                if (followingPath)
                {
                    // Speed falls with distance to the finish line. With stoppingDistance 4 and 2
                    // units left, speedPercent is 0.5; below 0.01 the loop ends after this frame.
                    if (pathIndex >= path.slowDownIndex && stoppingDistance > 0)
                    {
                        speedPercent = Mathf.Clamp01(path.turnBoundaries[path.finishLineIndex].DistanceFromPoint(pos2D) / stoppingDistance);
                        if (speedPercent < 0.01f)
                        {
                            followingPath = false;
                        }
                    }

                    if (finalTargetSelected)
                    {
                        if (Vector3.Distance(transform.position, endTargetTransform.position) <= despawnRangeLimit)
                        {
                            // HitEndTarget destroys this object, which also ends this coroutine.
                            HitEndTarget();
                        }
                        else
                        {
                            Quaternion targetRotation = Quaternion.LookRotation(endTargetTransform.position - transform.position);
                            transform.rotation = Quaternion.Lerp(transform.rotation, targetRotation, Time.deltaTime * turnSpeed);
                            // Moving along the unit's own forward axis while its rotation lerps
                            // toward the target makes turns curve rather than snap; a higher
                            // turnSpeed tightens them.
                            transform.Translate(Vector3.forward * Time.deltaTime * speed * speedPercent, Space.Self);
                        }
                    }
                    else
                    {
                        Quaternion targetRotation = Quaternion.LookRotation(path.lookPoints[pathIndex] - transform.position);
                        transform.rotation = Quaternion.Lerp(transform.rotation, targetRotation, Time.deltaTime * turnSpeed);
                        transform.Translate(Vector3.forward * Time.deltaTime * speed * speedPercent, Space.Self);
                    }
                }
                yield return null;
            }
        }

        /// <summary>
        /// Needs a path, so it only makes sense after OnPathFound succeeds. It sums the segment
        /// lengths from the current look point to the last, then adds the gap to the current look
        /// point. At index 1 of four points 5 apart, standing 2 units from point 1, it returns 10 +
        /// 2 = 12.
        /// </summary>
        public float DistanceToEndNode()
        {
            float distance = 0;

            for (int i = pathIndex; i < path.lookPoints.Length - 1; i++)
            {
                distance += Vector3.Distance(path.lookPoints[i], path.lookPoints[i + 1]);
            }

            distance += Vector3.Distance(transform.position, path.lookPoints[pathIndex]);

            return distance;
        }

        /// <summary>
        /// Stays between 0 and 1 because TakeDamage clamps currentHealth.
        /// </summary>
        public float HealthPercentage()
        {
            return currentHealth / maxHealth;
        }

        private void TriggerDeathAnimation()
        {
            // Show the voxel cubes and pick a random destruction animation
            voxelCubesAnimator.gameObject.SetActive(true);

            // The integer overload excludes the upper bound, so the value is 0, 1 or 2.
            int randomAnim = Random.Range(0, 3);
            voxelCubesAnimator.SetInteger("RandomAnimation", randomAnim);

            switch (enemyName)
            {
                case EnemyName.Breacher:
                    voxelCubesAnimator.SetTrigger("BreacherDestroy");
                    break;
                case EnemyName.Pulser:
                    voxelCubesAnimator.SetTrigger("PulserDestroy");
                    break;
                case EnemyName.Rusher:
                    voxelCubesAnimator.SetTrigger("RusherDestroy");
                    break;
                case EnemyName.Streamer:
                    voxelCubesAnimator.SetTrigger("StreamerDestroy");
                    break;
                // Reached only by values outside the four named members. The problem is reported
                // and logged, and the cubes are hidden so the unit simply disappears.
                default:
                    Fabric.Crashlytics.Crashlytics.RecordCustomException("Warning: Enemy Type Unknown", "Enemy name not recognised in the death animation trigger statement, bypassing animation and immediately hiding enemy unit", new StackTrace());
                    UnityEngine.Debug.LogWarning("Enemy name not found, ignoring death animation, disabling voxel cubes");
                    voxelCubesAnimator.gameObject.SetActive(false);
                    break;
            }
        }
    }
}
