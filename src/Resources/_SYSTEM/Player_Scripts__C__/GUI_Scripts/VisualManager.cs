using Mirror;
using UnityEngine;
using UnityEngine.SceneManagement;

public class VisualManager : MonoBehaviour
{
    // ---------------
    // FILTERING MODE
    public void Apply_FilteringMode(FilterMode _filterMode)
    {
        // Set the filtering mode for all graphic textures in the resources.
        var _textures = Resources.LoadAll<Texture>("_GRAPHIC/");

        foreach(var _t in _textures)
        {
            _t.anisoLevel = 16;
            _t.filterMode = _filterMode;
        }
    }
}
