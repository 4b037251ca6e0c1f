/*
 * Serializable hue, saturation, brightness and contrast values, with Inspector sliders that keep
 * each one within its range.
 */
using UnityEngine;

[System.Serializable]
public class ColorAdjustShader_Profile
{
    [Range(-360, 360)] public float _hue;
    [Range(0, 2)] public float _saturation;
    [Range(-1, 1)] public float _brightness;
    [Range(0, 2)] public float _contrast;
}
