/*
 * A serializable set of five mouth textures, one for each mouth state or expression.
 */
using UnityEngine;
using System;

[Serializable]
public class MouthTextureGroup
{
    public Texture _closed;
    public Texture _open;
    public Texture _hurt;
    public Texture _happy;
    public Texture _pissed;
}
