/*
 * Opens and closes the question panel and keeps panelOpen in step with the panel's active state,
 * so other code can check it without touching the GameObject. Both directions end with
 * UIManager.UpdateButtonSize.
 */
using UnityEngine;

namespace CodeDefence.Gameplay
{
    public class QuestionPanelManager : MonoBehaviour
    {
        [SerializeField] private UIManager uiManager;
        [SerializeField] private GameObject questionPanel;

        public bool panelOpen = false;

        public void OpenPanel()
        {
            panelOpen = true;
            questionPanel.SetActive(true);
            uiManager.UpdateButtonSize();
        }

        /// <summary>
        /// Shows the build button again, which UIManager.HideBuildingUI hid when the panel opened.
        /// </summary>
        public void ClosePanel()
        {
            // Only closing plays a slide sound here; OpenPanel leaves any sound to its caller.
            AudioManager.instance.PlaySoundPanelSlide(false);
            panelOpen = false;
            questionPanel.SetActive(false);
            uiManager.BuildButtonShow();
            uiManager.UpdateButtonSize();
        }
    }
}
