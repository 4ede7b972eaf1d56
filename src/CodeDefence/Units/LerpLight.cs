using UnityEngine;

namespace CodeDefence.Units
{
    /// <summary>
    /// A muzzle flash: TriggerOn lights it at full intensity, then it fades out.
    /// </summary>
    public class LerpLight : MonoBehaviour
    {
        [SerializeField] private Light flashLight;
        [SerializeField] private float maxIntensity = 3f;
        [SerializeField] private float defaultDuration = 0.2f;

        private float duration;
        private float timeRemaining;

        /// <summary>
        /// A negative duration uses defaultDuration.
        /// </summary>
        public void TriggerOn(float seconds)
        {
            duration = seconds < 0 ? defaultDuration : seconds;
            timeRemaining = duration;
            flashLight.intensity = maxIntensity;
            flashLight.enabled = true;
        }

        private void Update()
        {
            if (timeRemaining <= 0)
            {
                return;
            }

            timeRemaining -= Time.deltaTime;
            flashLight.intensity = Mathf.Lerp(0, maxIntensity, timeRemaining / duration);
            if (timeRemaining <= 0)
            {
                flashLight.enabled = false;
            }
        }
    }
}
