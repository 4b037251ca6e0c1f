/*
 * Tracks on the server which of three dungeon keys a player holds. Each flag is a SyncVar so
 * clients see it; Recieve_DungeonKey sets one flag and Clear_AllDungeonData resets all three.
 */
using UnityEngine;
using Mirror;

public class PlayerDungeoneering : NetworkBehaviour
{
    [Header("Dungeon Keys")]
    [SyncVar] public bool _hasRubyKey = false;
    [SyncVar] public bool _hasSapphireKey = false;
    [SyncVar] public bool _hasEmeraldKey = false;

    [ServerCallback]
    public void Recieve_DungeonKey(DungeonKey_Type _keyType)
    {
        // A key type that has no case here leaves every flag unchanged.
        switch (_keyType)
        {
            case DungeonKey_Type.Ruby: _hasRubyKey = true; break;
            case DungeonKey_Type.Sapphire: _hasSapphireKey = true; break;
            case DungeonKey_Type.Emerald: _hasEmeraldKey = true; break;
        }
    }

    // Keys only last for the dungeon they were found in.
    [ServerCallback]
    public void Clear_AllDungeonData()
    {
        _hasRubyKey = false;
        _hasSapphireKey = false;
        _hasEmeraldKey = false;
    }
}
