/*
 * Nine eye textures, one for each gaze direction or expression, kept as one serializable set of
 * the kind a race lists in _eyeTextures.
 */
using UnityEngine;
using System;

[Serializable]
public class EyeTextureGroup
{
    public Texture _center;
    public Texture _up;
    public Texture _down;
    public Texture _left;
    public Texture _right;
    public Texture _hurt;
    public Texture _happy;
    public Texture _pissed;
    public Texture _closed;
}
