using UnityEngine;

/// <summary>
/// The Game scene's music player; needs an AudioSource on its object.
/// </summary>
public class BaseRhythmGame : MonoBehaviour
{
    public static AudioSource musicSource;
    public static float musicBpm;

    // Seconds per beat.
    public float musicBpmTick
    {
        get { return 60f / musicBpm; }
    }

    void Awake()
    {
        musicSource = GetComponent<AudioSource>();
    }

    public void SetAudioClip(AudioClip clip)
    {
        musicSource.clip = clip;
    }
}
