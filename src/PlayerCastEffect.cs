/*
 * Drives the client-side lights, particles and audio for a player's spell channel, cast and
 * interrupt. Play_ChannelEffect records the skill, clears _isOff, sets up the ground glyph light
 * and spawns two charge effects; each frame, Update then snaps these to the race model's hand
 * bones and eases the glyph and channel audio toward their targets. Play_CastEffect needs that
 * recorded skill: it spawns two cast effects, plays the cast sound and ends the channel through
 * Stop_ChannelEffect. Once the channel ends, Update stops the charge particles and fades the glyph
 * and audio to zero. Every public method and the per-frame work return early on a server-only
 * player.
 */
using UnityEngine;
using Mirror;

public class PlayerCastEffect : MonoBehaviour
{
    private Player _player;
    
    // Skill whose cast is currently being channelled
    private ScriptableSkill _currentSkill = null;
    
    [Header("Spell Charging")]
    [SerializeField] private Light _groundGlyphObject = null;
    [SerializeField] private ParticleSystem _interruptCastEffect = null;
    [SerializeField] private AudioSource _chargeAsrc = null;
    private GameObject _leftSpellCharge;
    private GameObject _rightSpellCharge;
    
    // Fade out audio
    private bool _fadeChannelASrc = false;
    /// <summary>
    /// While false, Update reads _currentSkill and both charge objects, so it is cleared only after
    /// Play_ChannelEffect has assigned them.
    /// </summary>
    private bool _isOff = true;
    
    [Header("Spell Casting")]
    [SerializeField] private AudioSource _castAsrc = null;
    private GameObject _leftSpellCast;
    private GameObject _rightSpellCast;
    [SerializeField] private AudioSource _castInterruptAsrc = null;

    private void Awake() {
        // Cache components
        _player = GetComponentInParent<Player>();
    }
    
    private void Start() {
        // Begins dark and silent with the audio fading toward zero, so nothing shows or plays
        // before the first channel.
        _groundGlyphObject.intensity = 0f;
        _chargeAsrc.volume = 0f;
        _fadeChannelASrc = true;
        _isOff = true;
    }

    private void Update() {
        Handle_CastEffectConditions();
    }
    private void Handle_CastEffectConditions() {
        if (_player.isServerOnly) { return; }
        
        // Looked up every frame, so a swapped race model's hand bones are picked up at once.
        PlayerRaceModel _raceModel = GetComponentInParent<PlayerVisual>()._playerRaceModel;
        // following the transform
        if (_leftSpellCast) {
            _leftSpellCast.transform.position = _raceModel._leftHandBone.position;
        }
        if (_rightSpellCast) {
            _rightSpellCast.transform.position = _raceModel._rightHandBone.position;   
        }
        
        // The Lerp factor 2.5 * deltaTime is about 0.042 at 60 fps, so each frame the volume
        // closes roughly 4% of its gap to 0.55 or to 0.
        if (!_fadeChannelASrc) {
            _chargeAsrc.volume = Mathf.Lerp(_chargeAsrc.volume, 0.55f, 2.5f * Time.deltaTime);
        } else {
            _chargeAsrc.volume = Mathf.Lerp(_chargeAsrc.volume, 0f, 2.5f * Time.deltaTime);   
        }

        if (!_isOff) {
            CastEffectCollection _collection = _currentSkill._castEffectCollection;
            
            // Grounded charge glyph with texture
            if (_collection._channelGroundGlyphTexture && _currentSkill._useGlyphEffect) {
                // The angle starts at 179 from Play_ChannelEffect and narrows toward the
                // collection's size, giving a shrinking glyph.
                _groundGlyphObject.spotAngle =
                    Mathf.Lerp(_groundGlyphObject.spotAngle, _collection._groundGlyphSpotAngleSize, 14.5f * Time.deltaTime);
                _groundGlyphObject.intensity =
                    Mathf.Lerp(_groundGlyphObject.intensity, _collection._groundGlyphIntensity, 4.5f * Time.deltaTime);
            }
        
            // No null check is needed, because _isOff is false only after both charge objects were
            // instantiated.
            _leftSpellCharge.transform.position = _raceModel._leftHandBone.position;
            _rightSpellCharge.transform.position = _raceModel._rightHandBone.position;
            
        } else {
            // Runs every frame while off; the null checks cover the time before the first channel.
            if (_leftSpellCharge) {
                _leftSpellCharge.GetComponent<ParticleSystem>().Stop();
            }
            if (_rightSpellCharge) {
                _rightSpellCharge.GetComponent<ParticleSystem>().Stop();
            }
            // The factor 28.5 is much larger than the 4.5 used for fading in, so the glyph goes
            // dark far faster than it lit.
            _groundGlyphObject.intensity =
                Mathf.Lerp(_groundGlyphObject.intensity, 0f, 28.5f * Time.deltaTime);
        }
    }

    public void Play_InterruptEffect() {
        if (_player.isServerOnly) { return; }
        
        _interruptCastEffect.Play();
        // Audio
        _castInterruptAsrc.pitch = Random.Range(1, 1.105f);
        _castInterruptAsrc.Play();
    }

    public void Play_ChannelEffect(ScriptableSkill _skill) {
        if (_player.isServerOnly) { return; }
        
        // A skill without a collection shows nothing and leaves the previous state untouched.
        if (!_skill._castEffectCollection) {
            return;
        }
        
        CastEffectCollection _collection = _skill._castEffectCollection;
        _currentSkill = _skill;
        _isOff = false;
        
        // Grounded charge glyph with texture
        if (_collection._channelGroundGlyphTexture && _currentSkill._useGlyphEffect) {
            // Starts at the widest spot angle so that Update can shrink it toward the configured
            // size.
            _groundGlyphObject.spotAngle = 179;

            _groundGlyphObject.GetComponent<RotateObject>()
                .Alter_RotationValues(new Vector3(0, 0, _collection._channelGroundGlyphRotationSpeed));

            _groundGlyphObject.cookie = _collection._channelGroundGlyphTexture;
            _groundGlyphObject.color = _collection._groundGlyphColor;
        }
        
        // Both copies spawn at this object's position as its children; Update then moves each to a
        // hand bone.
        _leftSpellCharge = Instantiate(_skill._castEffectCollection._chargeSkillEffect, transform.position, Quaternion.identity, transform);
        _rightSpellCharge = Instantiate(_skill._castEffectCollection._chargeSkillEffect, transform.position, Quaternion.identity, transform);
        
        // Sound
        if (_collection._channelSound) {
            _chargeAsrc.clip = _collection._channelSound;
            _chargeAsrc.pitch = Random.Range(_collection._channelSoundPitch, _collection._channelSoundPitch + 0.0105f);
            _chargeAsrc.Play();
            
            // Only a skill with a channel sound fades the audio in.
            _fadeChannelASrc = false;
        }
    }

    public void Stop_ChannelEffect() {
        if (_player.isServerOnly) { return; }
        
        // Clearing the skill makes a later Play_CastEffect return early until the next channel.
        _currentSkill = null;
        _fadeChannelASrc = true;
        _isOff = true;
    }
    
    public void Play_CastEffect() {
        if (_player.isServerOnly) { return; }
        
        // A cast effect needs a preceding Play_ChannelEffect to have set the skill.
        if (!_currentSkill) {
            return;
        }
        
        if (!_currentSkill._castEffectCollection) {
            return;
        }

        CastEffectCollection _collection = _currentSkill._castEffectCollection;
        
        _leftSpellCast = Instantiate(_collection._castSkillEffect, transform.position, Quaternion.identity, transform);
        _rightSpellCast = Instantiate(_collection._castSkillEffect, transform.position, Quaternion.identity, transform);
        
        if (_collection._castSound) {
            _castAsrc.pitch = Random.Range(_collection._castSoundPitch, _collection._castSoundPitch + 0.0105f);
            if (_castAsrc.enabled) {
                // PlayOneShot lets overlapping casts sound together, and it is skipped while the
                // source is disabled.
                _castAsrc.PlayOneShot(_collection._castSound);
            }
        }
        
        // Ends the channel only after the cast effects exist; these keep following the hands
        // because Update tracks them separately from _isOff.
        Stop_ChannelEffect();
    }
}
