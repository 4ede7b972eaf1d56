/*
 * Routes every sound effect through a single gate and keeps the background music in step with a
 * flag. Both flags are read fresh each time, never cached. Other code reaches it through the
 * static instance and flips sfxEnabled or musicEnabled. Update polls musicEnabled every frame and
 * starts or stops the music source to match. Each PlaySound method picks a source and hands it to
 * PlaySfx, which plays it only while sfxEnabled is true.
 */
using UnityEngine;

namespace CodeDefence.Gameplay
{
    /// <summary>
    /// Plays the menu and game sounds. One instance lives across scene loads; a later copy removes
    /// itself.
    /// </summary>
    public class AudioManager : MonoBehaviour
    {
        public static AudioManager instance;

        public bool sfxEnabled = true;
        public bool musicEnabled = true;
        // False while saved settings are being loaded or applied, so settings code can stay silent.
        public bool completedLoadingSettings = false;

        [Header("Sources")]
        [SerializeField] private AudioSource music;
        [SerializeField] private AudioSource clickMain;
        [SerializeField] private AudioSource clickBack;
        [SerializeField] private AudioSource clickWarning;
        [SerializeField] private AudioSource levelWin;
        [SerializeField] private AudioSource levelLose;
        [SerializeField] private AudioSource panelSlideIn;
        [SerializeField] private AudioSource panelSlideOut;

        private void Awake()
        {
            // A second AudioManager, arriving with a newly loaded scene, finds the first one
            // already set and destroys its own object; returning early stops it from overwriting
            // instance.
            if (instance != null && instance != this)
            {
                Destroy(gameObject);
                return;
            }

            instance = this;
            // Keeps this object through scene loads, so the static instance stays usable from
            // every scene.
            DontDestroyOnLoad(gameObject);
        }

        private void Update()
        {
            // Because this is polled each frame, a change to musicEnabled takes effect on the next
            // frame with no call needed; it also restarts the music whenever the clip has stopped
            // while music is on.
            if (musicEnabled && !music.isPlaying)
            {
                music.Play();
            }
            else if (!musicEnabled && music.isPlaying)
            {
                music.Stop();
            }
        }

        public void PlaySoundClickMain() => PlaySfx(clickMain);

        public void PlaySoundClickBack() => PlaySfx(clickBack);

        public void PlaySoundClickWarning() => PlaySfx(clickWarning);

        public void PlaySoundLevelWinLose(bool levelWon) => PlaySfx(levelWon ? levelWin : levelLose);

        public void PlaySoundPanelSlide(bool slideIn) => PlaySfx(slideIn ? panelSlideIn : panelSlideOut);

        /// <summary>
        /// With sfxEnabled false, a call is dropped rather than queued, and music is unaffected.
        /// </summary>
        private void PlaySfx(AudioSource source)
        {
            if (sfxEnabled)
            {
                source.Play();
            }
        }
    }
}
