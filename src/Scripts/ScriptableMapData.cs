/*
 * A map asset, created from the editor's asset menu, holding the scene to load, display text,
 * spawn tag, zone type, level range and lock ID; OnValidate keeps the level range consistent
 * whenever the asset is edited.
 */
using UnityEngine;
using Mirror;

[CreateAssetMenu(fileName = "mapData_", menuName = "ScriptableObjects/Map Data", order = 0)]
public class ScriptableMapData : ScriptableObject
{
    [Header("Scriptable Map Data")]
    [Scene] public string _subScene = string.Empty;
    public string _mapCaptionTitle = "";
    public string _spawnPointTag = "startPoint";
    public ZoneType _mapZoneType = ZoneType.Explorable;
    [TextArea(4, 10)] public string _mapDescription = "";
    public int _minimumLevel = 1;
    public int _maximumLevel = 1;
    public string _mapLockID = "";

    private void OnValidate()
    {
        // Zero or negative minimums are reset to 1, so the lowest allowed minimum is 1.
        if (!(_minimumLevel > 0))
        {
            _minimumLevel = 1;
        }

        if (_maximumLevel < _minimumLevel)
        {
            // The maximum jumps one past the minimum instead of matching it: minimum 5 with
            // maximum 3 becomes maximum 6.
            _maximumLevel = _minimumLevel + 1;
        }
    }
}
