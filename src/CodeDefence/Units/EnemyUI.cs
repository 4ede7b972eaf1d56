/*
 * Keeps an enemy's health bar turned toward the main camera and redraws it whenever the unit's
 * damageTaken event fires. The fade triggers are set from outside, for example by DataPort tiles.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CodeDefence.Units
{
    public class EnemyUI : MonoBehaviour
    {
        [SerializeField]
        private EnemyUnit enemyUnit;
        [SerializeField]
        private RawImage healthBarImage;

        private Camera mainCamera;
        private Animator animator;

        private void Start()
        {
            mainCamera = Camera.main;
            animator = GetComponent<Animator>();

            enemyUnit.damageTaken += UpdateHealthBar;
        }

        private void LateUpdate()
        {
            transform.LookAt(mainCamera.transform);
        }

        private void UpdateHealthBar()
        {
            // Slides a half-width window across the texture: full health gives x 0, half health
            // gives -0.25, and zero health gives -0.5.
            var xVec = (enemyUnit.HealthPercentage() / 2.0f) - 0.5f;
            healthBarImage.uvRect = new Rect(xVec, 0, 0.5f, 1);
        }

        public void FadeHealthBarIn()
        {
            animator.SetTrigger("FadeBarIn");
        }

        public void FadeHealthBarOut()
        {
            animator.SetTrigger("FadeBarOut");
        }
    }
}
