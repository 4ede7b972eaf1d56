/*
 * Runs a three-page tutorial panel on the main menu, with next and back buttons to step between
 * the pages. Which page object is active is the only state. Each button handler checks that state,
 * moves one page, and adjusts the back button's visibility, the next button's horizontal position
 * and its label. OpenPanel must run before the buttons are used, because it sets up page one with
 * the button layout that page needs.
 */
using UnityEngine.UI;
using UnityEngine;
using Fabric.Crashlytics;
using System.Diagnostics;

namespace CodeDefence.Gameplay
{
	public class TutorialManager : MonoBehaviour
	{
		[SerializeField]
		MenuPanel menuPanel;
		[SerializeField]
		Button nextButton;
		[SerializeField]
		Button backButton;
		[SerializeField]
		RectTransform nextButtonRect;
		[SerializeField]
		MainMenuManager mainMenuManager;
		[SerializeField]
		GameObject backgroundPanel;
		/// <summary>
		/// Expected to hold exactly three pages, because every method indexes 0 to 2 directly and
		/// fewer entries would throw.
		/// </summary>
		[SerializeField]
		GameObject[] tutorialPages = new GameObject[3];

		public void OpenPanel()
		{
			// Resets to the first page, because the panel may have been closed from a later page.
			tutorialPages[1].SetActive(false);
			tutorialPages[2].SetActive(false);
			tutorialPages[0].SetActive(true);


			backButton.gameObject.SetActive(false);
			// On page one the next button is centred at x 0. The next handler moves it to x 220
			// when the back button is shown.
			nextButtonRect.anchoredPosition = new Vector2(0, nextButtonRect.anchoredPosition.y);
			nextButton.GetComponentInChildren<Text>().text = "Next";
			menuPanel.AnimatePanelIn();
			backgroundPanel.SetActive(true);
		}

		public void ClosePanel(bool leaveBackgroundOn)
		{
			AudioManager.instance.PlaySoundClickBack();
			if (leaveBackgroundOn == false)
			{
				backgroundPanel.SetActive(false);
			}
			menuPanel.CloseButtonPressed();
		}

		public void TutorialBackButtonPressed()
        {
			AudioManager.instance.PlaySoundClickBack();
			// The back button is meant to be hidden on page one, so a press here only reports and
			// logs a warning and changes no page.
			if (tutorialPages[0].activeSelf == true)
            {
				Crashlytics.RecordCustomException("Warning: Tutorial Back Button Not Hidden", "Back button was pressed on the first page of the tutorial screen. This should be hidden on the first page", new StackTrace());
				UnityEngine.Debug.LogWarning("Back button should not be active on first page");
            } else if (tutorialPages[1].activeSelf == true)
            {
				tutorialPages[0].SetActive(true);
				tutorialPages[1].SetActive(false);
				backButton.gameObject.SetActive(false);
				nextButtonRect.anchoredPosition = new Vector2(0, nextButtonRect.anchoredPosition.y);
			} else if (tutorialPages[2].activeSelf == true)
            {
				tutorialPages[1].SetActive(true);
				tutorialPages[2].SetActive(false);
				nextButton.GetComponentInChildren<Text>().text = "Next";
			}

        }

		public void TutorialNextButtonPressed()
        {
			if (tutorialPages[0].activeSelf == true)
			{
				AudioManager.instance.PlaySoundClickMain();
				tutorialPages[0].SetActive(false);
				tutorialPages[1].SetActive(true);
				backButton.gameObject.SetActive(true);
				nextButtonRect.anchoredPosition = new Vector2(220, nextButtonRect.anchoredPosition.y);
			}
			else if (tutorialPages[1].activeSelf == true)
			{
				AudioManager.instance.PlaySoundClickMain();
				tutorialPages[1].SetActive(false);
				tutorialPages[2].SetActive(true);
				nextButton.GetComponentInChildren<Text>().text = "Done";
			}
			else if (tutorialPages[2].activeSelf == true)
			{
				// The check keeps TutorialCompleted from running again when the tutorial is
				// finished a second time.
				if (mainMenuManager.tutorialCompleted != true)
				{
					mainMenuManager.TutorialCompleted();
				}
				// Passing false also hides the background panel when the tutorial closes. ClosePanel
				// plays the back click.
				ClosePanel(false);
			}
		}
	}
}
