/*
 * Inspector-edited settings for one named clip that match AudioSource options; the source field is
 * hidden so only code assigns it.
 */
using UnityEngine;
using System;

[Serializable]
public class Sound
{
    public string name;
    public AudioClip clip;

    [Range(0f, 1f)] public float volume = 1f;
    [Range(0.1f, 3f)] public float pitch = 1f;
    public bool loop;
    [Range(0, 256)] public int priority = 128;
    [Range(0f, 1f)] public float spatialBlend;
    public float minDistance = 1f;
    public float maxDistance = 500f;
    public AudioRolloffMode rollOff;

    [HideInInspector] public AudioSource source;
}
