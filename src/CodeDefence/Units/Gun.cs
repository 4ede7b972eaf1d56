using UnityEngine;

namespace CodeDefence.Units
{
    /// <summary>
    /// A gun that turns about the vertical axis only.
    /// </summary>
    public class Gun : MonoBehaviour
    {
        private float aimRotationY;

        protected virtual void Update()
        {
            transform.rotation = Quaternion.Euler(0, aimRotationY, 0);
        }

        public void Rotate(float y)
        {
            aimRotationY = y;
        }
    }
}
