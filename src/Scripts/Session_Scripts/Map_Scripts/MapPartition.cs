/*
 * Serializable description of one map partition: its object, tag, minimap camera, portals and
 * session containers.
 */
using UnityEngine;
using Mirror;

[System.Serializable]
public class MapPartition
{
    public GameObject _partitionObject;
    public string _partitionTag = "A1";
    public Camera _partitionMinimapCam = null;
    public FieldZonePortal[] _fieldZonePortals;
    public GameSessionContainer[] _sessionContainers;
}
