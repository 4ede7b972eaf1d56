/*
 * Runs a two-page credits panel whose single button flips between the pages and relabels itself
 * "Next" or "Back". Other buttons close the panel or open external links. Every action plays a
 * click sound through AudioManager.instance. OnEnable resets the panel to the first page, so
 * reopening it after ClosePanel always starts there.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CodeDefence.Gameplay
{
    public class CreditsManager : MonoBehaviour
    {
        [SerializeField]
        private Text nextBackButtonText;
        [SerializeField]
        private GameObject backgroundPanel;
        /// <summary>
        /// Index 0 is the first page and index 1 the second. The code reads both indices, so the
        /// array needs at least two entries.
        /// </summary>
        [SerializeField]
        private GameObject[] creditsPages = new GameObject[2];

        public void OnEnable()
        {
            // When the panel is displayed, start at the first page with the next button
            creditsPages[1].SetActive(false);
            creditsPages[0].SetActive(true);
            nextBackButtonText.text = "Next";
        }

        /// <summary>
        /// Hides both the shared background and this panel. Showing the panel again runs OnEnable,
        /// which resets the pages.
        /// </summary>
        public void ClosePanel()
        {
            AudioManager.instance.PlaySoundClickBack();
            backgroundPanel.SetActive(false);
            gameObject.SetActive(false);
        }

        public void CreditsNextBackButtonPressed()
        {
            // The current page is read from whether page 0 is active rather than stored. If both
            // pages were hidden, this takes the else branch and shows page 0.
            if (creditsPages[0].activeSelf)
            {
                AudioManager.instance.PlaySoundClickMain();
                creditsPages[0].SetActive(false);
                creditsPages[1].SetActive(true);
                nextBackButtonText.text = "Back";
            }
            else
            {
                AudioManager.instance.PlaySoundClickBack();
                creditsPages[0].SetActive(true);
                creditsPages[1].SetActive(false);
                nextBackButtonText.text = "Next";
            }
        }

        public void CreditsLinkButtonPressed(string button)
        {
            AudioManager.instance.PlaySoundClickMain();
            // The argument is compared exactly, case included, with the four labels. Any other
            // string still plays the click sound above but opens nothing.
            switch (button)
            {
                case "My Website":
                    Application.OpenURL("http://www.developer-site.example/");
                    break;
                case "Contact Me":
                    Application.OpenURL("mailto:contact@developer-site.example?subject=CodeDefence");
                    break;
                case "Dradeto Studios":
                    Application.OpenURL("http://www.studio-site.example/");
                    break;
                case "Dradeto FB Page":
                    Application.OpenURL("https://www.facebook.com/studio-page/");
                    break;
                default:
                    Debug.LogWarning("Unknown button pressed, ignoring input");
                    break;
            }
        }
    }
}
