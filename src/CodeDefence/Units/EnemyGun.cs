using UnityEngine;

namespace CodeDefence.Units
{
    public class EnemyGun : Gun
    {
        private EnemyUnit unit;

        private void Awake()
        {
            // Find the reference to the EnemyUnit component - storing it reduces the need to use the expensive FindObjectOfType() method
            unit = GetComponentInParent<EnemyUnit>();
        }

        // Override the update function and remove projectile firing capabilities
        protected override void Update()
        {
            // Only the yaw is used, so the gun turns horizontally toward the end target whatever
            // the height difference.
            Vector3 directionToEndTarget = unit.endTargetTransform.position - transform.position;
            Quaternion lookRotation = Quaternion.LookRotation(directionToEndTarget, Vector3.up);
            Rotate(lookRotation.eulerAngles.y);

            base.Update();
        }
    }
}
