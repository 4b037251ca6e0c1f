/*
 * Serializable pairing of a container transform with the network objects to enable.
 */
using UnityEngine;
using Mirror;

[System.Serializable]
public class GameSessionContainer {
    public NetworkIdentity[] _networkObjectsToEnable;
    public Transform _sessionContainer = null;
}
