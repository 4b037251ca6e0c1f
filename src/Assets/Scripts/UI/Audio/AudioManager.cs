using UnityEngine.Audio;
using UnityEngine;
using System;

public class AudioManager : MonoBehaviour
{
    public static AudioManager instance;

    // ~~~~ if true, make sure this is an actual gameobject (outside of DDOL) so we can call DDOL on it's Awake.
    public bool isGlobalAudioManager = false;

    public Sound[] sounds;

    private void Awake()
    {
        if (isGlobalAudioManager == true)
        {
            if (instance == null)
            {
                instance = this; // reference this instance
                DontDestroyOnLoad(this);
            }

            else
            {
                Destroy(gameObject);
                return;
            }
        }      

        foreach (Sound s in sounds)
        {
            s.source = gameObject.AddComponent<AudioSource>();
            s.source.playOnAwake = false;

            s.source.clip = s.clip;
            s.source.volume = s.volume;
            s.source.pitch = s.pitch;
            s.source.loop = s.loop;
            s.source.priority = s.priority;
            s.source.spatialBlend = s.spatialBlend;
            s.source.minDistance = s.minDistance;
            s.source.maxDistance = s.maxDistance;
            s.source.rolloffMode = s.rollOff;

            s.source.dopplerLevel = 0; // no doppler for me
        }
    }

    public void Play (string name)
    {
        // ~~~~ Find Sound
        Sound s = Array.Find(sounds, sound => sound.name == name);

        // ~~~~ null ref check
        if (s == null)
        {
            Debug.LogWarning("Sound: " + name + " not found!");
            return;
        }        

        s.source.Play(); // play
    }

    public void Stop(string name)
    {
        // ~~~~ Find Sound
        Sound s = Array.Find(sounds, sound => sound.name == name);

        // ~~~~ null ref check
        if (s == null)
        {
            Debug.LogWarning("Sound: " + name + " not found!");
            return;
        }

        s.source.Stop(); // stop
    }

    // ~~~~ stop looping sounds
    public void StopAllLoops() 
    {
        // ~~~~ assume that we should stop all the loops on new scene initialization
        foreach (Sound s in sounds)
            if (s.loop == true)
                s.source.Stop();
    }
}
