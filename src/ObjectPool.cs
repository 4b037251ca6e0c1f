/*
 * Serializable data for one pool: the prefab, tag, container, instances, disable timer and
 * inactivity countdown that PoolManager uses.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ObjectPool {
	public string _poolTag;
	public GameObject _spawnedPrefab;
    public GameObject _objectContainer;
	public List<GameObject> _objectPool;
	public int _objectCount;
    public float _timer;
    public float _inactivityTimer = 0f;

    public bool _flaggedInactivity = false;
}
