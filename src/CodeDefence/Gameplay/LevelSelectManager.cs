using UnityEngine;

namespace CodeDefence.Gameplay
{
    public class LevelSelectManager : MonoBehaviour
    {
        [SerializeField] private MenuPanel menuPanel;
        // Level scene names in play order.
        [SerializeField] private string[] levels = new string[0];

        public void OpenPanel()
        {
            menuPanel.AnimatePanelIn();
        }

        /// <summary>
        /// The chosen level and every level after it are queued, so Next Level carries on from it.
        /// </summary>
        public void LevelButtonPressed(int levelIndex)
        {
            AudioManager.instance.PlaySoundClickMain();
            LoadingManager.instance.selectedLevels.Clear();
            for (int i = levelIndex; i < levels.Length; i++)
            {
                LoadingManager.instance.selectedLevels.Add(levels[i]);
            }

            LoadingManager.instance.RequestNewLevelLoad();
        }
    }
}
