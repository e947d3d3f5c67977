/*
 * Replaces whatever the sibling AudioSource is playing with the fight music and loops it.
 */
using UnityEngine;

public class BackgroundAudioManager : MonoBehaviour
{
    public AudioClip InFightMusic;

    public void StartInFightMusic()
    {
        AudioSource audioSource = GetComponent<AudioSource>();
        audioSource.clip = InFightMusic;
        audioSource.loop = true;
        audioSource.Play();
    }
}
