/*
 * Handles taps on a build site and places turrets there, sharing its selection through
 * GameManager.selectedSpawnPoint. A tap, ignored outside build mode, makes this site the selected
 * one. It then shows the turret panel for an empty site or the upgrades panel for a built one.
 * SpawnTurret spends the cost of GameManager.selectedTurretType, places that prefab here and
 * switches to the upgrades panel. Both paths end in UpdateAttackRadius, so the shared radius
 * marker follows each new choice.
 */
using CodeDefence.Units;
using UnityEngine;

namespace CodeDefence.Gameplay
{
    /// <summary>
    /// A place where one turret can be built. Tapping it in build mode selects it.
    /// </summary>
    public class SpawnPoint : MonoBehaviour
    {
        [SerializeField] private GameManager gameManager;
        [SerializeField] private UIManager uiManager;

        public bool turretSpawned = false;
        public GameObject childTurret;

        private void OnMouseDown()
        {
            if (gameManager.buildModeEnabled == false)
            {
                return;
            }

            AudioManager.instance.PlaySoundClickMain();
            gameManager.selectedSpawnPoint = gameObject;

            if (turretSpawned)
            {
                // A site that already holds a turret opens the upgrades panel instead of the
                // turret choice.
                uiManager.TurretPanelDeactivate();
                uiManager.UpgradesPanelActivate();
            }
            else
            {
                uiManager.UpgradesPanelDeactivate();
                uiManager.TurretPanelActivate();
            }

            UpdateAttackRadius();
        }

        public void DeselectSpawnPoint()
        {
            // Clearing only when this site is the selected one keeps a call on any other site from
            // dropping the current selection.
            if (gameManager.selectedSpawnPoint == gameObject)
            {
                gameManager.selectedSpawnPoint = null;
            }
        }

        /// <summary>
        /// Shows the marker at this point, sized to the range of the turret standing here or, where
        /// none stands, of the selected turret type.
        /// </summary>
        public void UpdateAttackRadius()
        {
            GameObject turretObject = turretSpawned ? childTurret : gameManager.selectedTurretType;
            // attackRange is doubled for the marker's x and z scale while y keeps its current
            // value; a range of 3 scales the marker to 6 by 6.
            float diameter = turretObject.GetComponent<Turret>().attackRange * 2;

            gameManager.attackRadius.gameObject.SetActive(true);
            gameManager.attackRadius.position = transform.position;
            gameManager.attackRadius.localScale = new Vector3(diameter, gameManager.attackRadius.localScale.y, diameter);
        }

        public void SpawnTurret()
        {
            // The cost is passed negated, so a purchaseCost of 100 reaches the coin display as
            // -100.
            uiManager.UpdateCoinsTextAnimated(-gameManager.selectedTurretType.GetComponent<Turret>().purchaseCost);

            childTurret = Instantiate(gameManager.selectedTurretType, transform.position, transform.rotation);
            // The new turret gets a back-reference to the site it stands on.
            childTurret.GetComponent<Turret>().parentSpawnPoint = this;
            turretSpawned = true;

            uiManager.TurretPanelDeactivate();
            uiManager.UpgradesPanelActivate();
            UpdateAttackRadius();
        }
    }
}
