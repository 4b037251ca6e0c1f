using System.Collections.Generic;
using Mirror;
using UnityEngine;
using UnityEngine.UI;

public class ZoneSelectionManager : MonoBehaviour
{
    private enum ZoneSelectionFilter
    {
        All,
        Field,
        Dungeon,
        Arena,
        Safe
    }

    public WorldPortal _worldPortal = null;
    public static ZoneSelectionManager _current;

    List<GameObject> _zoneSelectPrefabs = new List<GameObject>();
    List<GameObject> _zoneSelectContentContainers = new List<GameObject>();

    [Header("Zone Select Management")]
    [SerializeField] private MenuElement _zoneSelectElement = null;
    [SerializeField] private GameObject _zoneSelectPrefab = null;
    [SerializeField] private GameObject _contentContainerPrefab = null;
    [SerializeField] private Transform _mainContainer = null;

    [SerializeField] private Button _previousPageButton;
    [SerializeField] private Button _nextPageButton;

    [SerializeField] private ZoneSelectionFilter _currentSelectionFilter = ZoneSelectionFilter.All;
    [SerializeField] private GameObject[] _filterTabToolTips;

    private int _currentZoneSelectionPage = 0;
    public int _CurrentZoneSelectionPage
    {
        get => _currentZoneSelectionPage;

        set
        {
            // Not allowed below 'Zero'
            if (value <= 0)
            {
                _currentZoneSelectionPage = 0;
                _previousPageButton.interactable = false;
            }

            // Not allowed higher than the last container object index value.
            if (value >= _zoneSelectContentContainers.Count - 1)
            {
                value = _zoneSelectContentContainers.Count - 1;
                _nextPageButton.interactable = false;
            }

            _currentZoneSelectionPage = value;
        }
    }

    public bool _isOpen = false;

    // --------------
    // INITIALIZATION
    void Awake()
    {
        _current = this;
    }

    void Start()
    {
        for (int i = 0; i < _filterTabToolTips.Length; i++)
        {
            _filterTabToolTips[i].SetActive(false);
        }
    }

    // Every frame.
    void Update()
    {
        if (!Player._mainPlayer) return;

        _zoneSelectElement.isEnabled = _isOpen && Player._mainPlayer._bufferingStatus == false;

        for(int i = 0; i < _zoneSelectPrefabs.Count; i++)
        {
            if(i == _worldPortal._selectedPortalEntry)
            {
                _zoneSelectPrefabs[i].GetComponent<ZoneSelectionEntry>()._isSelected = true;
            }
            else
            {
                _zoneSelectPrefabs[i].GetComponent<ZoneSelectionEntry>()._isSelected = false;
            }
        }
    }

    // --------------
    // FILTER
    // Called from the Zone Selection Filter Button's Object inside the Inspector.
    public void Select_ZoneFilter(int _value) 
    {
        _currentSelectionFilter = (ZoneSelectionFilter)_value;

        switch (_currentSelectionFilter)
        {
            case ZoneSelectionFilter.All:

                break;

            case ZoneSelectionFilter.Field:

                break;

            case ZoneSelectionFilter.Dungeon:

                break;

            case ZoneSelectionFilter.Arena:

                break;

            case ZoneSelectionFilter.Safe:

                break;
        }

        for (int i = 0; i < _filterTabToolTips.Length; i++)
        {
            _filterTabToolTips[i].SetActive(false);
        }
    }

    // -------------------------
    // REFRESH ZONE SELECT ENTRY
    // Called from the "Select Teleportable Location" button within the Inspector.
    public void Refresh_ZoneEntries()
    {
        if (!_worldPortal) return;

        // Resets the current selection page.
        _currentZoneSelectionPage = 0;

        // Kills existing zone entry and content containers back to index zero.
        for (int i = 0; i < _zoneSelectPrefabs.Count; i++)
        {
            Destroy(_zoneSelectPrefabs[i]);
        }

        for (int i = 0; i < _zoneSelectContentContainers.Count; i++)
        {
            Destroy(_zoneSelectContentContainers[i]);
        }

        _zoneSelectPrefabs.Clear();
        _zoneSelectContentContainers.Clear();

        // Spawn the initial container prefab.
        GameObject newContainerPrefab = Instantiate(_contentContainerPrefab, _mainContainer);
        Transform containerObject = newContainerPrefab.transform;
        _zoneSelectContentContainers.Add(newContainerPrefab);

        // Generate new prefabs through world map zone slot indexes.
        for (int idx = 0; idx < _worldPortal._worldPortalSlots.Length; idx++)
        {
            // Swap over to new container prefab after exceeding every eight iterations.
            if (idx % 8 == 0 && _zoneSelectContentContainers[0].transform.childCount >= 8)
            {
                GameObject newContainerObject = Instantiate(_contentContainerPrefab, _mainContainer);
                containerObject = newContainerObject.transform;
                _zoneSelectContentContainers.Add(newContainerObject);

                // Deactivate a new container.
                newContainerObject.SetActive(false);
            }

            // Creates a Zone Select Data Entry Object.
            GameObject newEntryObject = Instantiate(_zoneSelectPrefab, containerObject);
            ZoneSelectionEntry newEntryData = newEntryObject.GetComponent<ZoneSelectionEntry>();

            newEntryData._zoneTitleText.text = _worldPortal._worldPortalSlots[idx]._mapCaptionTitle;
            newEntryData._zoneType = _worldPortal._worldPortalSlots[idx]._mapZoneType;
            newEntryData._dataID = idx;

            _zoneSelectPrefabs.Add(newEntryObject);
        }

        // Update navigation arrow button states.
        _previousPageButton.interactable = false;
        _nextPageButton.interactable = false;

        if (_zoneSelectContentContainers.Count > 1)
            _nextPageButton.interactable = true;
    }

    // -----------------
    // CHANGE ZONE PAGE
    // Called from the Zone Select Panel's "Change Page" Buttons within the Inspector. Uses value indicated.
    public void Change_ZoneSelectionPage(int _value)
    {
        _previousPageButton.interactable = true;
        _nextPageButton.interactable = true;

        _CurrentZoneSelectionPage += _value; // Incease/Decease value via button press.

        // For Every Content Grid Item and Prefab Container.
        for (int i = 0; i < _zoneSelectContentContainers.Count; i++)
        {
            if(i == _currentZoneSelectionPage)
            {
                _zoneSelectContentContainers[i].SetActive(true);

                // Update the current selected portal entry.
                _worldPortal._SelectedPortalEntry = (8 * i);
            }
            else
            {
                _zoneSelectContentContainers[i].SetActive(false);
            }
        }
    }
    // -----------
    // CLASS ENDS
}
