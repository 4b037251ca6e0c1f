/*
 * Serializable group pairing a tag string with five textures, one per body part.
 */
using UnityEngine;
using System;

[Serializable]
public class SkinTextureGroup
{
    public string _textureGroupTag = "new texture group";
    public Texture _headTexture;
    public Texture _bodyTexture;
    public Texture _legTexture;
    public Texture _tailTexture;
    public Texture _earTexture;
}
