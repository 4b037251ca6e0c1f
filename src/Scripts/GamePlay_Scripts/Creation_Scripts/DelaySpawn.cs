/*
 * Serializable settings pairing an object to spawn with a delay and pool flag.
 */
using UnityEngine;

[System.Serializable]
public class DelaySpawn {
    [Header ("Delay Spawn")]
    public GameObject _objectToSpawn = null;
    public float _timeDelay = 1f;
    public bool _useObjectPool = true;
}
