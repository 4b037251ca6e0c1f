using System;

[Serializable]
public struct PlayerAppearanceStruct
{
    public string _setRaceTag;

    // These are the numerical indecies of body parts that the player has selected
    public int _eyeID;
    public int _mouthID;
    public int _hairStyleID;
    public int _earID;
    public int _tailID;
    public int _miscID;

    // Boolean that determines whether we want to render the girl's boobs or not
    public bool _displayBoobs;

    // Parameter for the player's voice pitch
    public float _voicePitch;

    // These are the numerical indecies of the dye we are currently using on the Helm
    public int _helmDyeIndex;
    public int _chestDyeIndex;
    public int _legsDyeIndex;
    public int _capeDyeIndex;

    // Weights for body parts of morphable race
    public float _headWidth;
    public float _muzzleWeight;
    public float _heightWeight;
    public float _widthWeight;
    public float _torsoWeight;
    public float _armWeight;
    public float _boobWeight;
    public float _bellyWeight;
    public float _bottomWeight;

    //Weights for skin and hair color of body
    public int _textureID;
    public float _bodyColorHue;
    public float _bodyColorBrightness;
    public float _bodyColorContrast;
    public float _bodyColorSaturation;
    public float _hairStyleHue;
    public float _hairStyleBrightness;
    public float _hairStyleContrast;
    public float _hairStyleSaturation;
    public bool _hairIsBodyColor;

    //Weights for the misc part (if it exists)
    public float _miscHue;
    public float _miscBrightness;
    public float _miscContrast;
    public float _miscSaturation;

    // Bool that determines whether or not we want to render the Player's helm or not
    public bool _hideHelm;

    // Bool that determines whether or not we want to render the Player's cape or not
    public bool _hideCape;
}
