/*
 * Acts as a scene-wide sound player: the first instance to wake becomes the static instance and
 * gives each Sound its own AudioSource with the Sound's settings, and Play then starts a clip
 * looked up by name.
 */
using UnityEngine.Audio;
using System;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    public Sound[] sounds;
    public static AudioManager instance;
    public float volume = 1;

    void Awake()
    {
        if (instance == null)
            instance = this;
        else
        {
            // Returning here keeps a duplicate from adding sources.
            Destroy(gameObject); 
            return;
        }

        foreach (Sound s in sounds)
        {
            s.source = gameObject.AddComponent<AudioSource>();
            s.source.clip = s.clip;
            s.source.volume = s.volume;
            s.source.pitch = s.pitch;
            s.source.loop = s.loop;
        }

    }
    void Start()
    {
    }

    public void Play(string name)
    {
        Sound s = Array.Find(sounds, sound => sound.name == name);
        s.source.Play();
    }
}
