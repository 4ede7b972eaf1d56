using Fabric.Crashlytics;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using CodeDefence.Gameplay;

namespace CodeDefence.Units
{
    /// <summary>
    /// Drives one turret's attacks from its PlayerTurret's damage type, target and range state, and
    /// plays the matching particles, lights, sound and barrel recoil.
    /// </summary>
    public class Weapon : MonoBehaviour
    {
        #region References

        [SerializeField] private PlayerTurret playerTurret;

        #endregion

        #region Variables

        [Header("Game")]
        [SerializeField] private float attackFrequency = 1f;
        /// <summary>
        /// Upper bound of the random delay added to each shot. With attackFrequency 1 and a gap of
        /// 0.5, shots land 1 to 1.5 seconds apart.
        /// </summary>
        [SerializeField] private float randomTimeGap;
        /// <summary>
        /// Multiplier applied to laser damage after every hit on the same target. A value of 1
        /// keeps the damage flat.
        /// </summary>
        [SerializeField] private float laserDamageIncreasePercentage = 1.35f;

        [Header("System")]
        [SerializeField] private AnimationCurve lerpCurveF = AnimationCurve.EaseInOut(0, -0.4f, 0.4f, 0f);
        [SerializeField] private LerpLight shootLight;

        [Header("Component")]
        [SerializeField] private ParticleSystem[] particleSystems = new ParticleSystem[0];
        [SerializeField] private List<Transform> turretBarrelModels = new List<Transform>();
        [SerializeField] private Light laserLight;

        /// <summary>
        /// Starting at negative infinity lets the very first readiness check pass at once.
        /// </summary>
        private float prevAttackTime = -Mathf.Infinity;
        /// <summary>
        /// Filled once in Awake and read by index in ModelUpdate, so turretBarrelModels must not
        /// change length after Awake.
        /// </summary>
        private List<Vector3> initLocalPos = new List<Vector3>();

        private bool laserParticlesFiring = false;
        private Transform lastTarget = null;
        private float lastDamageValue;
        /// <summary>
        /// Counts laser attacks on the current target, not elapsed time. It stops rising at 3.
        /// </summary>
        private int secondsLaserOnTarget = 0;

        #endregion

        #region Data Retrieval

        /// <summary>
        /// True once attackFrequency seconds have passed since prevAttackTime. prevAttackTime may
        /// lie in the future because of the random gap.
        /// </summary>
        public bool readyToShoot
        {
            get
            {
                if (prevAttackTime + attackFrequency > Time.time)
                {
                    return false;
                }
                return true;
            }
        }

        private bool ReadyToFireElectricity()
        {
            if (readyToShoot && playerTurret.targetInFiringRange && playerTurret.pointingAtTarget)
                return true;
            else
                return false;
        }

        private bool ReadyToFireLaser()
        {
            if (readyToShoot && playerTurret.targetInFiringRange && playerTurret.pointingAtTarget)
                return true;
            else
                return false;
        }

        private bool ReadyToFireProjectile()
        {
            if (readyToShoot && playerTurret.targetInFiringRange && playerTurret.pointingAtTarget)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Radiation ignores range and aim and only needs at least one entry in the turret's target
        /// list.
        /// </summary>
        private bool ReadyToFireRadiation()
        {
            if (readyToShoot && playerTurret.turret.targets.Count > 0)
                return true;
            else
                return false;
        }

        #endregion

        #region Unity Funcs

        private void Awake()
        {
            //Set initial models position
            for (int i = 0; i < turretBarrelModels.Count; i++)
                initLocalPos.Add(turretBarrelModels[i].localPosition);

            // Reads playerTurret.turret.damageType, so playerTurret must already be assigned when
            // Awake runs.
            StopAllParticles();
        }

        /// <summary>
        /// The laser range check runs before firing, and ModelUpdate runs last so recoil uses this
        /// frame's prevAttackTime.
        /// </summary>
        private void Update()
        {
            UpdateLaserParticleSystem();
            CheckIfShouldFire();
            ModelUpdate();
        }

        /// <summary>
        /// This function updates the laser particle effects
        /// </summary>
        private void UpdateLaserParticleSystem()
        {
            if (playerTurret.turret.damageType == GameManager.AttackTypes.Laser)
            {
                // This runs every frame the target is out of range or off aim. Clearing the flag
                // lets PlayAllParticles restart the laser later.
                if (!playerTurret.targetInFiringRange || !playerTurret.pointingAtTarget)
                {
                    //Need to stop the particles if we've got a target out of range or not being pointed at
                    laserParticlesFiring = false;
                    StopAllParticles();
                }

                //Perform updates on laser to keep it at correct length w.r.t. target
                if (laserParticlesFiring)
                {
                    foreach (ParticleSystem ps in particleSystems)
                    {
                        // Stretches the beam along local Y to the current target distance.
                        ps.transform.localScale = new Vector3(ps.transform.localScale.x, playerTurret.distanceToTarget, ps.transform.localScale.z);
                    }
                }
            }
        }

        #endregion

        #region Weapon Firing

        /// <summary>
        /// This function checks if the turret should be firing (based on firing ready characteristics - distances and pointing direction, types of firings)
        /// </summary>
        private void CheckIfShouldFire()
        {
            switch (playerTurret.turret.damageType)
            {
                case GameManager.AttackTypes.Electricity:
                    if (ReadyToFireElectricity())
                    {
                        AttackWithElectricity();
                    }
                    break;
                case GameManager.AttackTypes.Laser:
                    if (ReadyToFireLaser())
                    {
                        AttackWithLaser();
                    }
                    break;
                case GameManager.AttackTypes.Projectile:
                    if (ReadyToFireProjectile())
                    {
                        AttackWithProjectile();
                    }
                    break;
                case GameManager.AttackTypes.Radiation:
                    if (ReadyToFireRadiation())
                    {
                        AttackWithRadiation();
                    }
                    break;
                // Unknown types use the projectile rules. This runs on every Update, so the
                // Crashlytics report and the warning repeat each frame.
                default:
                    Crashlytics.RecordCustomException("Warning: Turret Damage Type Unknown", "Attacking turret's damage type doesn't match any known types in the weapon script, reverting to projectile-based firing readiness test", new StackTrace());
                    UnityEngine.Debug.LogWarning("Unknown damage type found on turret, forcing projectile firing type to prevent crash");
                    if (ReadyToFireProjectile())
                    {
                        AttackWithProjectile();
                    }
                    break;
            }
        }

        /// <summary>
        /// This function removes the damage on the current target
        /// </summary>
        private void AttackWithElectricity()
        {
            //Remove damage from currently targetted object
            if (playerTurret.turret.currentTarget != null)
            {
                IDamageable damageableTarget = playerTurret.turret.currentTarget.GetComponent<IDamageable>();
                if (damageableTarget != null)
                {
                    damageableTarget.TakeDamage(playerTurret.turret.damagePerHit, playerTurret.turret.damageType, false);
                }
            }

            //Play effects
            TriggerLightOn();
            PlayAllParticles();
            // The cooldown below resets even when there was no target or nothing damageable to
            // hit.
            if (AudioManager.instance.sfxEnabled)
                PlayWeaponSound();

            //Get ready for next shot
            prevAttackTime = Time.time + Random.Range(0, randomTimeGap);
        }

        /// <summary>
        /// This function removes the damage on the current target
        /// </summary>
        private void AttackWithLaser()
        {
            // A new target resets the size, light, pitch and damage charge. Later hits on the same
            // target build up effects for three attacks only.
            if (playerTurret.turret.currentTarget != null)
            {
                //Determine if target has changed
                if (playerTurret.turret.currentTarget != lastTarget)
                {
                    //New target, restore laser sizes and reset its energy charging
                    foreach (ParticleSystem ps in particleSystems)
                    {
                        ps.transform.localScale = new Vector3(ps.transform.localScale.x, playerTurret.distanceToTarget, ps.transform.localScale.z);
                        var main = ps.main;
                        main.startSizeX = 0.1f;
                        main.startSizeZ = 0.1f;
                    }
                    laserLight.range = 2f;
                    laserLight.intensity = 3f;
                    secondsLaserOnTarget = 0;
                    lastTarget = playerTurret.turret.currentTarget;
                    // Damage starts from the turret's base value again for each new target.
                    lastDamageValue = playerTurret.turret.damagePerHit;

                     if (AudioManager.instance.sfxEnabled)
                    {
                        SetLaserSoundPitch(1f);
                        PlayWeaponSound();
                    }
                }
                else if (secondsLaserOnTarget < 3)
                {
                    //Continuing attacking target, increment seconds timer and boost damage/effects
                    secondsLaserOnTarget += 1;
                    foreach (ParticleSystem ps in particleSystems)
                    {
                        ps.transform.localScale = new Vector3(ps.transform.localScale.x, playerTurret.distanceToTarget, ps.transform.localScale.z);
                        var main = ps.main;
                        // Beam width goes 0.1, 0.4, 0.7, 1.0 across the three boosted attacks.
                        main.startSizeX = main.startSizeX.constant + 0.3f;
                        main.startSizeZ = main.startSizeZ.constant + 0.3f;
                    }
                    // Range goes 2 to 6.5 and intensity 3 to 7.5 after three boosts. Pitch goes
                    // 1.0 to 1.3.
                    laserLight.range += 1.5f;
                    laserLight.intensity += 1.5f;
                    if (AudioManager.instance.sfxEnabled)
                        SetLaserSoundPitch(GetLaserSoundPitch() + 0.1f);
                }

                // The sound stops with the particles when the target leaves range or aim, so it
                // starts again with them when the same target comes back.
                if (laserParticlesFiring == false && AudioManager.instance.sfxEnabled)
                    PlayWeaponSound();

                // Damage is dealt on every laser attack, including after the visual boost has
                // stopped at 3.
                IDamageable damageableTarget = playerTurret.turret.currentTarget.GetComponent<IDamageable>();
                if (damageableTarget != null)
                {
                    damageableTarget.TakeDamage(lastDamageValue, playerTurret.turret.damageType, false);
                    // Compounds with no cap. With a base of 10 and a multiplier of 1.35, hits deal
                    // 10, 13.5, 18.225 and so on while the target is held.
                    lastDamageValue = lastDamageValue * laserDamageIncreasePercentage;
                }
            }

            //Play effects
            PlayAllParticles();

            //Get ready for next shot
            prevAttackTime = Time.time + Random.Range(0, randomTimeGap);
        }

        /// <summary>
        /// This function removes the damage on the current target
        /// </summary>
        private void AttackWithProjectile()
        {
            if (playerTurret.turret.currentTarget != null)
            {
                IDamageable damageableTarget = playerTurret.turret.currentTarget.GetComponent<IDamageable>();
                if (damageableTarget != null)
                {
                    damageableTarget.TakeDamage(playerTurret.turret.damagePerHit, playerTurret.turret.damageType, false);
                }
            }

            //Play effects
            TriggerLightOn();
            PlayAllParticles();
            if (AudioManager.instance.sfxEnabled)
                PlayWeaponSound();

            //Get ready for next shot
            prevAttackTime = Time.time + Random.Range(0, randomTimeGap);
        }

        /// <summary>
        /// This function removes the damage on the current target
        /// </summary>
        private void AttackWithRadiation()
        {
            // Every listed target takes full damagePerHit. Each entry must be non-null for
            // GetComponent. The list is walked from its end, as a kill takes its target out of it.
            if (playerTurret.turret.targets != null)
            {
                for (int i = playerTurret.turret.targets.Count - 1; i >= 0; i--)
                {
                    IDamageable damageableTarget = playerTurret.turret.targets[i].GetComponent<IDamageable>();
                    if (damageableTarget != null)
                    {
                        damageableTarget.TakeDamage(playerTurret.turret.damagePerHit, playerTurret.turret.damageType, false);
                    }
                }
            }

            //Play effects
            TriggerLightOn();
            PlayAllParticles();

            //No sound effects due to sound being constant instead

            //Get ready for next shot
            prevAttackTime = Time.time + Random.Range(0, randomTimeGap);
        }

        #endregion

        #region Sounds

        private void PlayWeaponSound()
        {
            playerTurret.audioSource.Play();
        }

        /// <summary>
        /// Use this to stop the laser sounds specifically
        /// </summary>
        private void StopWeaponSound()
        {
            playerTurret.audioSource.Stop();
        }

        /// <summary>
        /// This function sets the pitch of the audio source for the weapon (to be used with lasers to emulate charge increasing)
        /// </summary>
        /// <param name="pitch">The pitch to set the audiosource to</param>
        private void SetLaserSoundPitch(float pitch)
        {
            playerTurret.audioSource.pitch = pitch;
        }

        /// <summary>
        /// This function gets the pitch of the audio source for the weapon
        /// </summary>
        private float GetLaserSoundPitch()
        {
           return playerTurret.audioSource.pitch;
        }

        #endregion

        #region Model and Particle Updates

        /// <summary>
        /// This function updates the model of the barrel to ensure it is pulled back upon launching projectiles
        /// </summary>
        private void ModelUpdate()
        {
            // Before any attack this is infinite. While the random gap has pushed prevAttackTime
            // ahead of now, it is negative.
            float time = Time.time - prevAttackTime;
            for (int i = 0; i < turretBarrelModels.Count; i++)
                turretBarrelModels[i].localPosition = initLocalPos[i] + Vector3.forward * lerpCurveF.Evaluate(time);
        }

        /// <summary>
        /// This function plays all the particles; some particles may take special booleans to trigger looping (e.g. laser effects)
        /// </summary>
        private void PlayAllParticles()
        {
            for (int i = 0; i < particleSystems.Length; i++)
            {
                if (playerTurret.turret.damageType == GameManager.AttackTypes.Laser)
                {
                    // Once set after the loop, further shots do not replay the laser. Only
                    // UpdateLaserParticleSystem clears it.
                    if (laserParticlesFiring == false)
                    {
                        laserLight.enabled = true;//Enable light and even though particle play multiple times will only enable effect once due to check above
                        particleSystems[i].Play();
                    }
                }
                else //Normal particles
                    particleSystems[i].Play();
            }
            if (playerTurret.turret.damageType == GameManager.AttackTypes.Laser)
                laserParticlesFiring = true;
        }

        /// <summary>
        /// This function stops all the particles; some particles may take special booleans to trigger looping (e.g. laser effects)
        /// </summary>
        private void StopAllParticles()
        {
            for (int i = 0; i < particleSystems.Length; i++)
            {
                // For lasers, stopping also stops the turret's audio source and the laser light.
                if (playerTurret.turret.damageType == GameManager.AttackTypes.Laser)
                {
                    laserLight.enabled = false;
                    particleSystems[i].Stop();
                    StopWeaponSound();
                }
                else //Normal particles
                    particleSystems[i].Stop();
            }
        }

        private void TriggerLightOn()
        {
            // shootLight is optional, and the shot goes ahead without it.
            if (shootLight)
                shootLight.TriggerOn(-1f);
        }

        #endregion
    }
}
