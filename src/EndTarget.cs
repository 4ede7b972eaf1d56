/*
 * Plays the end target's pulse animation and sound when an enemy arrives, and raises
 * enemyHitEndTarget for listeners. SignalLightOn turns an animator light on and starts a countdown
 * that turns it off. Calling it again restarts the countdown, so the light stays on until
 * secondsUntilLightOff seconds pass without a new call.
 */
using CodeDefence.Units;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EndTarget : MonoBehaviour
{
    [SerializeField]
    private Animator anim;
    [SerializeField]
    private AudioSource audioSource;
    [SerializeField]
    private int secondsUntilLightOff = 5;

    private IEnumerator lightOffCoroutine;

    public delegate void EnemyDespawnedDelegate();
    public event EnemyDespawnedDelegate enemyHitEndTarget;

    public void DataLinesPulse()
    {
        anim.SetTrigger("DataLinesPulse");
        audioSource.Play();

        // Trigger the enemyhitendtarget event if there are any listeners
        if (enemyHitEndTarget != null)
        {
            enemyHitEndTarget();
        }
    }

    public void SignalLightOn()
    {
        anim.SetBool("SignalLightOn", true);

        if (lightOffCoroutine != null)
        {
            StopCoroutine(lightOffCoroutine);
        }

        lightOffCoroutine = LightOffTimer();
        StartCoroutine(lightOffCoroutine);
    }

    public void SignalLightOff()
    {
        anim.SetBool("SignalLightOn", false);
    }

    public IEnumerator LightOffTimer()
    {
        int secondsElapsed = 0;

        // Counts whole one-second waits, so the default of 5 turns the light off about 5 seconds
        // after the last SignalLightOn.
        while (secondsElapsed < secondsUntilLightOff)
        {
            yield return new WaitForSeconds(1f);
            secondsElapsed += 1;
        }

        SignalLightOff();
    }
}
