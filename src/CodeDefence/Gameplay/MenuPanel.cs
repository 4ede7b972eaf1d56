using UnityEngine;

namespace CodeDefence.Gameplay
{
    /// <summary>
    /// Shared open and close behaviour for a menu panel driven by Animator triggers.
    /// </summary>
    public class MenuPanel : MonoBehaviour
    {
        [SerializeField] private Animator animator;

        public void AnimatePanelIn()
        {
            // Trigger names must match the Animator controller exactly.
            animator.SetTrigger("Panel In");
        }

        private void AnimatePanelOut()
        {
            animator.SetTrigger("Panel Out");
        }

        /// <summary>
        /// Only starts the out animation; the panel is deactivated later by AnimateOutFinished.
        /// </summary>
        public void CloseButtonPressed()
        {
            AnimatePanelOut();
        }
        
        //ANIMATION EVENT instead of closing straight away this way the animation can be played through
        public void AnimateOutFinished()
        {
            gameObject.SetActive(false);
        }
    }
}
