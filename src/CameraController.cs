/*
 * Applies the saved graphics quality to the camera's two image effects once on Awake. It then lets
 * the player pan the camera by dragging with the left mouse button, but only while
 * gameManager.cameraInteractable is true. Each frame moves the camera by the mouse movement since
 * the previous frame, which is tracked in lastPosition.
 */
using CodeDefence.Gameplay;
using UnityEngine;

public class CameraController : MonoBehaviour
{
    [SerializeField]
    private GameManager gameManager;
    [SerializeField]
    private UnityEngine.PostProcessing.PostProcessingBehaviour cameraPostProcessingBehaviour;
    [SerializeField]
    private FXAA fxaaComponent;

    /// <summary>
    /// Turns pixels of drag into movement. The sign is inverted on use, so a 100 pixel drag to the
    /// right moves the camera 5 units along its local -x.
    /// </summary>
    public float mouseSensitivity = 0.05f;

    private Vector3 lastPosition;

    private void Awake()
    {
        // With no saved quality, both components keep the state they were given in the scene.
        if (PrefsManager.SettingsQualityExists())
        {
            switch (PrefsManager.SettingsQualityGet())
            {
                case 0: // Low
                    fxaaComponent.enabled = false;
                    cameraPostProcessingBehaviour.enabled = false;
                    break;
                case 1: // Medium
                    fxaaComponent.enabled = true;
                    cameraPostProcessingBehaviour.enabled = false;
                    break;
                case 2: // High
                    fxaaComponent.enabled = true;
                    cameraPostProcessingBehaviour.enabled = true;
                    break;
                case 3: // Very High
                    fxaaComponent.enabled = true;
                    cameraPostProcessingBehaviour.enabled = true;
                    break;
                default:
                    Debug.LogWarning("Unknown option passed into quality button function. Defaulting to mid quality");
                    fxaaComponent.enabled = true;
                    cameraPostProcessingBehaviour.enabled = false;
                    break;
            }
        }
    }

    void Update()
    {
        if (gameManager.cameraInteractable)
        {
            if (Input.GetMouseButtonDown(0))
            {
                // Resetting on the press frame stops the first drag frame from jumping by the
                // distance moved since the last drag.
                lastPosition = Input.mousePosition;
            }
            if (Input.GetMouseButton(0))
            {
                Vector3 positionDelta = Input.mousePosition - lastPosition;
                // Translate uses the camera's local axes: horizontal mouse motion maps to local x,
                // vertical motion to local z, and local y never changes.
                transform.Translate(positionDelta.x * -mouseSensitivity, 0, positionDelta.y * -mouseSensitivity);
                lastPosition = Input.mousePosition;
            }
        }        
    }
}
