using CodeDefence.Units;
using UnityEngine;

namespace CodeDefence.Gameplay
{
    public class DataPort : MonoBehaviour
    {
        private enum DataPortType
        {
            INPUT,
            OUTPUT
        }

        private DataPortType dataPortType;

        // Determines whether this port is an input or an output
        private void Start()
        {
            // Spawner is checked first, so a tile holding both counts as an input.
            if (gameObject.GetComponentInChildren<Spawner>() != null)
            {
                dataPortType = DataPortType.INPUT;
                return;
            }
            
            if (gameObject.GetComponentInChildren<EndTarget>() != null)
            {
                dataPortType = DataPortType.OUTPUT;
                return;
            }

            // dataPortType keeps its default of INPUT, the enum's first value.
            Debug.LogWarning("Data port doesn't have a spawner or end target, defaulting type to input to allow game to continue");
        }


        // Triggered when a unit leaves the data port tile
        private void OnTriggerExit(Collider collider)
        {
            // Display the enemy unit's health bar once they have left the start tile
            if (dataPortType == DataPortType.INPUT)
            {
                // Every collider leaving an input tile must have an EnemyUI below it, or this call
                // throws.
                collider.GetComponentInChildren<EnemyUI>().FadeHealthBarIn();
            }
        }

        // Triggered when a unit enters the same tile
        private void OnTriggerEnter(Collider collider)
        {
            if (dataPortType == DataPortType.OUTPUT)
            {
                collider.GetComponentInChildren<EnemyUI>().FadeHealthBarOut();
            }
        }
    }
}
