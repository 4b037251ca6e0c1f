/*
 * Holds a list of map data slots and a selected index. Setting the index through the property
 * wraps it around: below zero selects the last slot, past the end selects the first.
 */
using UnityEngine;
using Mirror;

public class WorldPortal : NetworkBehaviour
{
    [Header("World Portal Entity")]
    public ScriptableMapData[] _worldPortalSlots;
    public int _selectedPortalEntry = 0;

    public int _SelectedPortalEntry
    {
        get
        {
            return _selectedPortalEntry;
        }
        set
        {
            // Example with 3 slots: -1 becomes 2 and 3 becomes 0, but -4 also becomes 2 and 5
            // becomes 0, since this is not a modulo.
            if (value < 0)
            {
                value = _worldPortalSlots.Length - 1;
            }

            if (value > _worldPortalSlots.Length - 1)
            {
                value = 0;
            }

            _selectedPortalEntry = value;
        }
    }
}
