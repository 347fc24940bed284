/*
 * Plays shared UI sound clips through the main camera; SetupManager must load the clips first.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

// Handling all sounds
// ===================
public class SoundManager : Singleton<SoundManager>
{
    // System
    public static bool setup = false;

    // Sound Clips
    public static AudioClip buttonClick;
    public static AudioClip popClick;

    public void SetupManager(){
        // Setup all sounds here:
        buttonClick = Resources.Load<AudioClip>("Sounds/ButtonClick");
        popClick = Resources.Load<AudioClip>("Sounds/Pop");
    }

    /// <summary>
    /// Reuses the main camera's AudioSource, adding one if missing; PlayOneShot lets clips overlap.
    /// </summary>
    public void PlaySound(AudioClip clip){
        AudioSource source = Camera.main.GetComponent<AudioSource>();
        if(source == null){
            source = Camera.main.gameObject.AddComponent<AudioSource>();
        }

        source.PlayOneShot(clip);
    }
}
