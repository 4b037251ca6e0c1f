/*
 * Groups a creep's sound clips and pitch setting, serializable so Unity's inspector can edit them.
 */
using UnityEngine;

[System.Serializable]
public class GeneralCreepAudio
{
    public AudioClip _aggroSfx;
    public AudioClip _painSfx;
    public AudioClip _deathSfx;
    /// <summary>
    /// Starts with one empty slot, which the inspector shows as an element to fill.
    /// </summary>
    public AudioClip[] _idleSfx = new AudioClip[1];
    public AudioClip[] _attackSfx = new AudioClip[1];
    
    [Range(-3, 3)] public float _dynamicAudioPitch = 1;
}
