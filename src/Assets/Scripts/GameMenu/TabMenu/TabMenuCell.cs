/*
 * Abstract base for tab menu cells: Awake caches the required MenuElement and the RectTransform,
 * and each frame Update either clears the spawned list entries when no GameManager or main player
 * exists, or caches the player and hands off to the subclass's Handle_CellUpdate.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(MenuElement))]
public abstract class TabMenuCell : MonoBehaviour
{
    [Header("In Game Menu Cell")]
    public string _menuCell_tag = string.Empty;
    [HideInInspector] public Player _mainPlayer;
    [HideInInspector] public MenuElement _menuCellElement = null;
    [HideInInspector] public RectTransform _menuCellRect = null;

    [Header("Menu Cell Scrollview List")]
    public GameObject _listDataObject_prefab = null;
    public Transform _cell_ScrollViewContent = null;
    public List<ListDataEntry> _listDataEntries = new List<ListDataEntry>();
    public bool _bufferCommandRequest = false;

    public abstract void Handle_CellUpdate();

    private void Awake()
    {
        _menuCellElement = GetComponent<MenuElement>();
        _menuCellRect = GetComponent<RectTransform>();
    }

    private void Update()
    {
        // Cancels Menu Cell update if Player doesn't exist.
        if (!GameManager._current || !Player._mainPlayer)
        {
            Clear_ListData();
            return;
        }

        if (_mainPlayer == null) { _mainPlayer = Player._mainPlayer; }
        Handle_CellUpdate();
    }

    public void Clear_ListData()
    {
        if (_listDataEntries.Count <= 0) { return; }
        // Destroys each entry's GameObject before emptying the list, so the list never keeps
        // references to destroyed rows.
        for (int e = 0; e < _listDataEntries.Count; e++) { Destroy(_listDataEntries[e].gameObject); }
        _listDataEntries.Clear();
    }

    public void Init_CommandBuffer(float time)
    {
        // A call while a reset is already pending is ignored rather than restarting the timer, so
        // Init_CommandBuffer(0.5) at t=0 and again at t=0.3 still clears the flag at t=0.5.
        if (!IsInvoking("Refresh_CommandBufferRequester"))
        {
            Invoke("Refresh_CommandBufferRequester", time);
            _bufferCommandRequest = true;
        }
    }
    private void Refresh_CommandBufferRequester() => _bufferCommandRequest = false;
}
