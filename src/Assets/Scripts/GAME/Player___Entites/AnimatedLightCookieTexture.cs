/*
 * Swaps a light's cookie through a list of textures on a timer, from a coroutine started once in
 * Start that loops without end.
 */
using System.Collections;
using UnityEngine;

public class AnimatedLightCookieTexture : MonoBehaviour
{
    [SerializeField] private Light _lightSource = null;
    [SerializeField] private Texture[] _lightCookieTextures = new Texture[1];
    /// <summary>
    /// Seconds each texture stays on, not frames per second: 0.1 gives ten changes a second.
    /// </summary>
    [SerializeField] private float _framerate = 0.1f;

    private int _currentTexIndex = 0;

    private void Start()
    {
        StartCoroutine(AnimateTextures());
    }

    private IEnumerator AnimateTextures()
    {
        while (true)
        {
            // ~~~~ change
            _lightSource.cookie = _lightCookieTextures[_currentTexIndex];

            // ~~~~ animation framerate
            yield return new WaitForSeconds(_framerate);

            // ~~~~ increment
            _currentTexIndex++;

            // Wraps back to the first texture; with three textures the index runs 0, 1, 2, 0.
            if (_currentTexIndex >= _lightCookieTextures.Length)
                _currentTexIndex = 0;
        }
    }
}
