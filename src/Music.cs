using UnityEngine;

/// <summary>
/// The background music track, a child of the persistent music object: its looping AudioSource plays
/// from the start, at the volume the options set.
/// </summary>
public class Music : MonoBehaviour
{
    AudioSource source;

    void Awake()
    {
        source = GetComponent<AudioSource>();
    }

    void Start()
    {
        source.Play();
    }

    public void updateVolume(float volume)
    {
        source.volume = volume;
    }
}
