/*
 * Controls one placed turret: its stats, its upgrade and refund coins, and which enemy it aims at.
 * Enemies in range are kept in targets. An overlap test fills that list at creation, and trigger
 * enter and exit on a capsule collider sized to attackRange keep it current after that. The turret
 * subscribes to each tracked enemy's enemyKilled event so that deaths remove the enemy from the
 * list. When the current target leaves or dies, FindNewTarget picks the tracked enemy closest to
 * its end node.
 */
using System.Collections.Generic;
using System.Diagnostics;
using CodeDefence.Gameplay;
using Fabric.Crashlytics;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace CodeDefence.Units
{
	public class Turret : MonoBehaviour
	{
		[Header("References")]
		[SerializeField]
		private AudioSource audioSourceSpawning;
		public SpawnPoint parentSpawnPoint;
		private UIManager uiManager;
		private CapsuleCollider attackCollider;
		private Animator anim;
		[Header("Turret Stats")]
		public TurretName turretName;
		/// <summary>
		/// Total coins put into the turret. It starts at purchaseCost in Awake, grows by each
		/// upgrade's cost, and RefundValue is based on it.
		/// </summary>
		public int currentValue;
		public bool finishedSpawning;
		public GameManager.AttackTypes damageType;
		[TextArea] public string turretDescription;
		public Transform currentTarget;
		public int purchaseCost = 100;
		public int currentLevel = 1;
		public int maxLevel = 3;
		public int attackRange = 20;
		public float damagePerHit = 20.0f;
		public List<Collider> targets = new List<Collider>();

		public enum TurretName
		{
			Assault,
			Beam,
			Corruption,
			Lightning
		}


		/* ==================
		 * Setup
		 * ==================
		 */

		private void Awake()
		{
			// Silences the spawn sound when sound effects are off.
			if (AudioManager.instance.sfxEnabled == false)
			{
				audioSourceSpawning.enabled = false;
			}

			currentValue = purchaseCost;
			uiManager = FindObjectOfType<UIManager>();
			anim = GetComponent<Animator>();
			attackCollider = GetComponent<CapsuleCollider>();
			attackCollider.radius = attackRange;
			StartSpawnAnimation();
			// Collects enemies already overlapping at creation, using a vertical capsule 40 units
			// tall centred on the turret with radius attackRange. Only colliders with an EnemyUnit
			// are kept, whereas OnTriggerEnter filters by the Robot tag.
			var collArray = Physics.OverlapCapsule(new Vector3(transform.position.x, transform.position.y - 20f, transform.position.z),
													new Vector3(transform.position.x, transform.position.y + 20f, transform.position.z), attackRange);

			foreach (var coll in collArray)
			{
				if (coll.GetComponent<EnemyUnit>() != null){
					targets.Add(coll);
					coll.GetComponent<EnemyUnit>().enemyKilled += EnemyKilled;
				}
			}
			
			FindNewTarget();
		}

		/* ==================
		 * Spawning
		 * ==================
		 */

		private void StartSpawnAnimation()
		{
			switch (turretName)
			{
				case TurretName.Assault:
					anim.SetTrigger("AssaultSpawn");
					break;
				case TurretName.Beam:
					anim.SetTrigger("BeamSpawn");
					break;
				case TurretName.Corruption:
					anim.SetTrigger("CorruptionSpawn");
					break;
				case TurretName.Lightning:
					anim.SetTrigger("LightningSpawn");
					break;
				default:
					Crashlytics.RecordCustomException("Warning: Turret Type Not Recognised", "Turret has been spawned, spawn animation trigger statement has not found a matching turret type, shader animation bypassed", new StackTrace());
					Debug.LogWarning("Turret type not recognised, manually forcing materials to be fully shaded, bypassing animation");
					// An unlisted type gets no spawn trigger, so its shader offsets are set
					// directly to the fully shaded value.
					var shaderSetters = GetComponentsInChildren<Assets.Scripts.Materialization.ShaderParameterSetter>();
					foreach (Assets.Scripts.Materialization.ShaderParameterSetter setter in shaderSetters)
					{
						setter.ParameterOffset = new Vector3(0, 0.5f, 0);
					}
					break;

			}

		}


		/* ==================
		 * Target checking
		 * ==================
		 */

		// Find new target when enemy enters range
		private void OnTriggerEnter(Collider coll)
		{
			if (coll.tag == "Robot")
			{
				if (targets.Contains(coll) == false)
				{
					targets.Add(coll);
					coll.GetComponent<EnemyUnit>().enemyKilled += EnemyKilled;
					// A newcomer only becomes the target when none is set, so the target is not
					// swapped for a closer enemy until FindNewTarget runs.
					if (currentTarget == null){
						currentTarget = coll.transform;
					}
				}
			}
		}

		// Remove target and find new target when enemy leaves range
		private void OnTriggerExit(Collider coll)
		{
			if (targets.Contains(coll))
			{
				targets.Remove(coll);
				coll.GetComponent<EnemyUnit>().enemyKilled -= EnemyKilled;
				
				if (coll.transform == currentTarget)
				{
					FindNewTarget();
				}
			}

		}

		public void EnemyKilled(Collider coll)
		{
			if (targets.Contains(coll))
			{
				targets.Remove(coll);
				
				if (coll.transform == currentTarget)
				{
					FindNewTarget();
				}
			}
		}

		public void FindNewTarget()
		{
			if (targets.Count > 0)
			{
				EnemyUnit target = targets[0].GetComponent<EnemyUnit>();
				foreach (var t in targets)
				{
					// Strict less-than keeps the earlier list entry on ties, so when distances are
					// equal the first tracked enemy wins.
					if (t.GetComponent<EnemyUnit>().DistanceToEndNode() < target.DistanceToEndNode())
					{
						target = t.GetComponent<EnemyUnit>();
					}
				}

				currentTarget = target.transform;
				// Unsubscribes first, so an enemy already subscribed when it was added to targets
				// stays subscribed once and leaving range unsubscribes it.
				currentTarget.GetComponent<EnemyUnit>().enemyKilled -= EnemyKilled;
				currentTarget.GetComponent<EnemyUnit>().enemyKilled += EnemyKilled;

			} else
			{
				currentTarget = null;
			}
		}

		/* ==================
		 * Turret Logic
		 * ==================
		 */

		public void UpgradeTurret()
		{
			if (Upgradeable() == false)
			{
				Crashlytics.RecordCustomException("Warning: Turret Upgrade Failed, Not Upgradeable", "Turret upgrade has been attempted when turret is not upgradeable, should not have reached this point", new StackTrace());
				Debug.LogWarning("Not upgradeable, should not have reached this point. Ending here to prevent upgrade completing");
				return;
			}

			// UpgradeCost is read before currentLevel is incremented, so the charge and the added
			// value use the same level. With purchaseCost 100 at level 1 both are 50, and
			// currentValue becomes 150.
			uiManager.UpdateCoinsTextAnimated(-UpgradeCost());
			damagePerHit = UpgradeDamage();
			currentValue += UpgradeCost();
			currentLevel++;
			uiManager.UpdateTurretStatsText();
			uiManager.CheckIfUpgradeable();

		}

		public void RefundTurret()
		{
			// Refund Turret
			uiManager.UpdateCoinsTextAnimated(RefundValue());
			parentSpawnPoint.childTurret = null;
			parentSpawnPoint.turretSpawned = false;
			uiManager.UpgradesPanelDeactivate();
			uiManager.TurretPanelActivate();
			// The enemies in range no longer report their deaths to the removed turret.
			foreach (Collider coll in targets)
			{
				coll.GetComponent<EnemyUnit>().enemyKilled -= EnemyKilled;
			}
			Destroy(gameObject);
		}

		public bool Upgradeable()
		{
			if (currentLevel < maxLevel)
			{
			return true;
			}
			else
			{
			return false;
			}
		}

		public int UpgradeCost()
		{
		// Half the base cost times the current level, rounded to the nearest 10. For example,
		// purchaseCost 150 at level 1 gives 75, and 75 / 10 = 7.5 rounds to 8, so the cost is 80.
		return (int)(Mathf.Round(((purchaseCost * currentLevel) * 0.5f) / 10) * 10);
		}

		public int UpgradeDamage()
		{
		// Damage grows by half with each upgrade: 20 becomes 30, then 45.
		return (int)(Mathf.Round(damagePerHit * 1.5f));
		}

		public int RefundValue()
		{
		// 35 percent of currentValue, rounded to the nearest 10. A value of 150 gives 52.5, and
		// 5.25 rounds to 5, so the refund is 50.
		return (int)(Mathf.Round((currentValue * 0.35f) / 10) * 10);
		}
		public void FinishSpawning()
		{
			finishedSpawning = true;
			anim.enabled = false;
		}
	}

}
