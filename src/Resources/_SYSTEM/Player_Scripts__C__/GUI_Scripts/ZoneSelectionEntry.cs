/*
 * Shows one zone in the zone selection list. ZoneSelectionManager sets its title, type and _dataID
 * when it spawns it, and marks _isSelected each frame. Update then shows the selector highlight
 * and picks the icon for the zone type. Clicking it stores _dataID as the portal's selected entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZoneSelectionEntry : MonoBehaviour
{
    public ZoneType _zoneType = ZoneType.Explorable;

    [SerializeField] private Sprite _fieldZoneIcon = null, _dungeonZoneIcon = null, _arenaZoneIcon = null, _safeZoneIcon = null;
    public Text _zoneTitleText = null;
    public Image _zoneIcon = null;
    public GameObject _zoneSelector = null;
    public bool _isSelected = false;

    /// <summary>
    /// Index of this zone's slot in the world portal's slot array.
    /// </summary>
    public int _dataID = 0;

    // --------------
    // INITIALIZATION
    void Awake()
    {
        _zoneSelector.SetActive(false);
    }

    void Update()
    {
        _zoneSelector.SetActive(_isSelected);

        // A zone type with no matching case keeps the previous sprite.
        switch (_zoneType)
        {
            case ZoneType.Explorable:
                _zoneIcon.sprite = _fieldZoneIcon;
                break;

            case ZoneType.Dungeon:
                _zoneIcon.sprite = _dungeonZoneIcon;
                break;

            case ZoneType.Arena:
                _zoneIcon.sprite = _arenaZoneIcon;
                break;

            case ZoneType.Safe:
                _zoneIcon.sprite = _safeZoneIcon;    
                break;
        }
    }

    // --------------
    // SELECT ENTRY
    // Called from the Zone Selection Entry Prefab's Button Object Component inside the Inspector.
    public void Select_Entry()
    {
        // The manager marks this entry as selected on its next Update.
        ZoneSelectionManager._current._worldPortal._SelectedPortalEntry = _dataID;
    }
}
