using UnityEngine;

/// <summary>
/// Plays through the AudioSource on its object, whose clip is the music.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public static SoundManager instance;

    AudioSource source;

    void Awake()
    {
        instance = this;
        source = GetComponent<AudioSource>();
    }

    public void PlayOneShot(AudioClip clip, float volume)
    {
        source.PlayOneShot(clip, volume);
    }

    public void PlayMusic()
    {
        source.Play();
    }

    public void StopMusic()
    {
        source.Stop();
    }
}
