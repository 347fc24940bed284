/*
 * Fades a UI Image's alpha to zero over a set time, then hands the spotlight back to the playback
 * that owns it. The fade follows that playback's pause state and speed. One Setup overload binds
 * it to a reading or gaze playback and records the Image's colour for later restoring, and
 * StartSpotlight restarts the fade from that colour.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SpotlightDecay : MonoBehaviour {

    float decayTime;
    Color startingColour;

    ReadingGameplay readingPlayback;
    GazeStimulusPlayback gazeStimulusPlayback;
    Coroutine decayRoutine;

    public void Setup(ReadingGameplay _readingPlayback, float _decayTime)
    {
        readingPlayback = _readingPlayback;

        decayTime = _decayTime;

        startingColour = transform.GetComponent<Image>().color;
    }

    public void Setup(GazeStimulusPlayback _gazeStimulusPlayback, float _decayTime)
    {
        gazeStimulusPlayback = _gazeStimulusPlayback;

        decayTime = _decayTime;

        startingColour = transform.GetComponent<Image>().color;
    }

    public void StartSpotlight()
    {
        // Stopping first restores the starting colour and cancels any running fade, so a restart
        // never stacks coroutines.
        StopSpotlight();

        decayRoutine = StartCoroutine(Decay());
    }

    public void StopSpotlight()
    {
        ResetColour();

        if (decayRoutine != null)
        {
            StopCoroutine(decayRoutine);
            decayRoutine = null;
        }
    }

    public void ResetColour()
    {
        transform.GetComponent<Image>().color = startingColour;
    }

    IEnumerator Decay()
    {
        // With decayTime 0 the loop is skipped and the spotlight is handed back at once.
        float timer = decayTime;

        Color initialColour = transform.GetComponent<Image>().color;

        while (timer > 0)
        {
            yield return null;

            if ((readingPlayback != null && !readingPlayback.IsPlaybackPaused()) || (gazeStimulusPlayback != null && !gazeStimulusPlayback.IsPlaybackPaused()))
            {
                // At decayTime 2 and speed 2, the fade ends after about one unpaused second.
                float playbackSpeed = (readingPlayback != null ? readingPlayback.GetPlaybackSpeed() : (gazeStimulusPlayback != null ? gazeStimulusPlayback.GetPlaybackSpeed() : 1));

                timer -= Time.deltaTime * playbackSpeed;

                transform.GetComponent<Image>().color = new Color(initialColour.r, initialColour.g, initialColour.b, initialColour.a * (timer / decayTime));
            }
        }

        if (readingPlayback != null)
        {
            readingPlayback.ResetSpotlight(transform);
        }

        if (gazeStimulusPlayback != null)
        {
            gazeStimulusPlayback.ResetSpotlight(transform);
        }
    }
}
