/*
 * Keeps the audio sources and clips for a networked player and mutes remote players who are in
 * another scene. Start caches every child AudioSource, and each frame Update enables or disables
 * that cached set by comparing this object's scene with the main player's scene. The voice pitch
 * is a SyncVar, kept in step across the network.
 */
using Mirror;
using UnityEngine;

public class PlayerSound : NetworkBehaviour
{
    AudioSource[] _cachedAudioSources = null;

    [Header("General Audio")]
    public AudioSource _aSrcGeneral = null;
    public AudioClip _teleport = null;
    public AudioClip _attributeGlyph = null;
    public AudioClip _equipSound = null;
    public AudioClip _unEquipSound = null;
    
    public AudioClip[] _generalSounds;
    
    [Header("Footstep Audio")]
    public AudioSource _aSrcFootstep = null;
    public AudioClip _waterWalkStep = null;
    
    public AudioClip[] _footstepSounds;
    public AudioClip[] _landSounds;
    
    [Header("Water Enter/Exit Audio")]
    public AudioClip _waterEnter = null;
    public AudioClip _waterExit = null;
    
    [Header("Combat Audio")]
    public AudioClip _airAttackInitSound = null;
    public AudioClip _weaponQuickSwitchSfx = null;
    public AudioClip _knockbackSlapSfx = null;
    public AudioClip _lowHealthPulseSfx = null;
    public AudioClip _lowHealthWarning = null;
    public AudioClip _pvpFlagSound = null;
    public AudioClip _pvpOffSound = null;
    
    [Header("Targeting Audio")]
    public AudioSource _aSrcTargeting = null;
    public AudioClip _lockonSound;
    public AudioClip _lockoutSound;

    [Header("Character Voice Audio")]
    [SyncVar]
    public float _voicePitch = 1.0f;

    [Header("Lexicon Audio")]
    public AudioSource _aSrcLexicon = null;
    public AudioClip _lexiconBell;
    public AudioClip _lexiconOpen;
    public AudioClip _lexiconClose;

    [Header("Interaction Audio")]
    public AudioSource _aSrcItemPickup = null;
    public AudioSource _aSrcInteractBlip = null;
    public AudioClip _portalInteract = null;

    [Header("Dynamic UI")]
    public AudioSource _aSrcPlayerUI = null;

    private void Start()
    {
        ReCache_AudioSources();
    }

    private void Update()
    {
        Handle_AudioSourceCheck();
    }

    void Handle_AudioSourceCheck()
    {
        // With no main player yet, there is no scene to compare against, so nothing is toggled.
        if (!Player._mainPlayer)
            return;

        // The local player's own sources are never toggled here.
        if (isLocalPlayer)
            return;

        for (int i = 0; i < _cachedAudioSources.Length; i++)
        {
            // Example: a remote player in another loaded scene has all its sources disabled.
            _cachedAudioSources[i].enabled = this.gameObject.scene == Player._mainPlayer.gameObject.scene;
        }
    }

    public void ReCache_AudioSources()
    {
        // Passing true also caches sources on inactive children. Call this again after child
        // sources change, or new ones won't be toggled.
        _cachedAudioSources = this.GetComponentsInChildren<AudioSource>(true);
    }
}
