/*
 * A serializable set of a player's appearance choices: the race tag, body part indices, morph
 * weights, color profiles, armor dye indices and visibility toggles. Voice pitch starts at 1. The
 * three color profiles are created up front, so none is null on a fresh profile, and every other
 * number starts at zero.
 */
using System;

[Serializable]
public class PlayerAppearance_Profile
{
    public string _setRaceTag = string.Empty;

    // Indices of the body parts and texture the player has chosen.
    public int _setTexture;
    public int _setEye;
    public int _setMouth;
    public int _setHairStyle;
    public int _setEar;
    public int _setTail;
    public int _setMisc;

    public bool _displayBoobs;
    public float _voicePitch = 1f;

    // Weights for the body parts of a morphable race.
    public float _headWidth;
    public float _muzzleWeight;
    public float _heightWeight;
    public float _widthWeight;
    public float _torsoWeight;
    public float _armWeight;
    public float _boobWeight;
    public float _bellyWeight;
    public float _bottomWeight;

    /// <summary>
    /// Field initializers run per instance, so two new profiles never share color objects.
    /// </summary>
    public ColorAdjustShader_Profile _setSkinColorProfile = new ColorAdjustShader_Profile();
    public ColorAdjustShader_Profile _hairColorProfile = new ColorAdjustShader_Profile();
    public ColorAdjustShader_Profile _miscColorProfile = new ColorAdjustShader_Profile();
    public bool _hairIsBodyColor;

    public int _helmDyeIndex;
    public int _chestDyeIndex;
    public int _legsDyeIndex;
    public int _capeDyeIndex;

    public bool _hideHelm;
    public bool _hideCape;
}
