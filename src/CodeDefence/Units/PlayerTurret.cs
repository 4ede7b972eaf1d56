using UnityEngine;

namespace CodeDefence.Units
{
    /// <summary>
    /// Turns a turret's gun toward its current target and tells the Weapon whether it can fire.
    /// </summary>
    public class PlayerTurret : TurretGun
    {
        public Turret turret;
        public AudioSource audioSource;
        public bool targetInFiringRange;
        public bool pointingAtTarget;
        public float distanceToTarget;

        [SerializeField] private float turnSpeed = 360f;    // Degrees per second on each axis.
        [SerializeField] private float aimTolerance = 5f;   // Degrees off the target that still count as pointing at it.

        private float aimX;
        private float aimY;

        protected override void Start()
        {
            base.Start();
            aimX = turret.transform.rotation.eulerAngles.x;
            aimY = turret.transform.rotation.eulerAngles.y;
        }

        protected override void Update()
        {
            if (turret.currentTarget == null)
            {
                targetInFiringRange = false;
                pointingAtTarget = false;
                base.Update();
                return;
            }

            Vector3 directionToTarget = turret.currentTarget.position - transform.position;
            Vector3 targetAngles = Quaternion.LookRotation(directionToTarget).eulerAngles;
            aimX = Mathf.MoveTowardsAngle(aimX, targetAngles.x, turnSpeed * Time.deltaTime);
            aimY = Mathf.MoveTowardsAngle(aimY, targetAngles.y, turnSpeed * Time.deltaTime);
            Rotate(aimX, aimY);
            base.Update();

            distanceToTarget = directionToTarget.magnitude;
            targetInFiringRange = distanceToTarget <= turret.attackRange;
            pointingAtTarget = Vector3.Angle(transform.forward, directionToTarget) <= aimTolerance;
        }
    }
}
