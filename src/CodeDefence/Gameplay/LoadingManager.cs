using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace CodeDefence.Gameplay
{
    /// <summary>
    /// Loads levels in the order chosen from level select. One instance lives across scene loads.
    /// </summary>
    public class LoadingManager : MonoBehaviour
    {
        public static LoadingManager instance;

        [SerializeField] private string mainMenuScene = "MainMenu";
        // Scene names still to play, the next one first.
        public List<string> selectedLevels = new List<string>();

        private void Awake()
        {
            if (instance != null && instance != this)
            {
                Destroy(gameObject);
                return;
            }

            instance = this;
            DontDestroyOnLoad(gameObject);
        }

        public void RequestNewLevelLoad()
        {
            string nextLevel = selectedLevels[0];
            selectedLevels.RemoveAt(0);
            SceneManager.LoadScene(nextLevel);
        }

        public void ReturnToMainMenu()
        {
            SceneManager.LoadScene(mainMenuScene);
        }
    }
}
