/*
 * Swaps the main texture of one material slot on a renderer. ChangeTexture applies the texture
 * from a chosen entry and starts that entry's countdown. Update runs the countdown down each frame
 * and, once it reaches zero, restores entry 0's texture.
 */
using UnityEngine;

public class TextureChangeAnimEvent : MonoBehaviour
{
    [Header("Texture Change Event")]
    [SerializeField] private TextureChangeAnimStruct[] _textureStructs;

    [SerializeField] private Renderer _render = null;
    [SerializeField] private int _matIndex = 0;

    private float _textureBufferTime = 0f;
    private bool _isTextureChanged = false;



    private void Update()
    {
        if(_textureBufferTime > 0)
        {
            _textureBufferTime -= Time.deltaTime;
        }

        if(_textureBufferTime <= 0 && _isTextureChanged)
        {
            // Renderer.materials returns a copy of the array, so the edited array must be assigned
            // back for the change to show.
            Material[] mats = _render.materials;
            mats[_matIndex].mainTexture = _textureStructs[0]._texture;
            _render.materials = mats;
            _isTextureChanged = false;
        }
    }

    public void ChangeTexture(int _value)
    {        
        Material[] mats = _render.materials;
        mats[_matIndex].mainTexture = _textureStructs[_value]._texture;
        _render.materials = mats;
        // Example: a buffer time of 0.5 keeps the swapped texture for about half a second before
        // Update reverts it.
        _textureBufferTime = _textureStructs[_value]._bufferTime;

        _isTextureChanged = true;
    }
}
