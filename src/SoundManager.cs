/*
 * Plays each SoundList value through the AudioSource at that index in Sources, so Sources needs
 * one entry per value. PlaySound sets volume, pitch and loop before playing. Instance keeps the
 * first manager that wakes.
 */
using UnityEngine;

/// <summary>
/// Plays each sound of SoundList through its own AudioSource, Sources[(int)Sound].
/// </summary>
public class SoundManager : MonoBehaviour
{
    public static SoundManager Instance;

    public enum SoundList
    {
        MenuMusic
    }

    public AudioSource[] Sources;

    void Awake()
    {
        Instance = Instance == null ? this : Instance;
    }

    public void PlaySound(SoundList Sound, float Volume, float Pitch, bool Loop)
    {
        AudioSource Source = Sources[(int)Sound];
        Source.volume = Volume;
        Source.pitch = Pitch;
        Source.loop = Loop;
        Source.Play();
    }

    public void PauseSound(SoundList Sound)
    {
        Sources[(int)Sound].Pause();
    }

    public void UnPauseSound(SoundList Sound)
    {
        Sources[(int)Sound].UnPause();
    }
}
