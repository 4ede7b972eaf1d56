/*
 * Abstract base for a turret's gun. It holds aim angles that start from the parent Turret's
 * rotation and reapplies them every frame. Rotate sets the angles used on the next Update.
 */
namespace CodeDefence.Units
{
	using UnityEngine;

	public abstract class TurretGun : MonoBehaviour
	{
		private float AimRotationX;
		private float AimRotationY;

		protected virtual void Start()
		{
			Turret turret = GetComponentInParent<Turret>();
			AimRotationX = turret.transform.rotation.eulerAngles.x;
			AimRotationY = turret.transform.rotation.eulerAngles.y;
		}

		protected virtual void Update()
		{
			transform.rotation = Quaternion.Euler(AimRotationX, AimRotationY, 0);
		}

		public void Rotate(float x, float y)
		{
			AimRotationX = x;
			AimRotationY = y;
		}
	}
}
