using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pools prefab instances per ObjectPool entry. Pools created on demand expire after a stretch
/// without requests.
/// </summary>
public class PoolManager : MonoBehaviour {
	public static PoolManager _current;
	
	public Transform containerParent = null;
	public GameObject _emptyContainerFab = null;
	public List<ObjectPool> objectPools = new List<ObjectPool>();
    private ObjectPool requestedObjectPool;

    /// <summary>
    /// Only the first instance becomes _current; any later one destroys its whole GameObject.
    /// </summary>
    void Awake() {
		if (_current == null) {
			_current = this;
        } else {
			Destroy(gameObject);
		}
	}

	private void Start() {
		Initialize_PoolManager();
	}

	
	/// <summary>
	/// The flag is set only while the timer is above zero, so a pool whose timer never rises above
	/// zero is never removed.
	/// </summary>
	private void Update() {
		for(int i = 0; i < objectPools.Count; i++) {
            if (objectPools[i]._inactivityTimer > 0f) {
                objectPools[i]._flaggedInactivity = true;
                objectPools[i]._inactivityTimer -= Time.deltaTime;
            }

            // Destroying the container also destroys the pooled objects parented under it.
            if (objectPools[i]._inactivityTimer <= 0f && objectPools[i]._flaggedInactivity == true) {
                Destroy(objectPools[i]._objectContainer);
                objectPools.RemoveAt(i);
            }
        }
	}

	private void Initialize_PoolManager() {
        for (int i = 0; i < objectPools.Count; i++) {
			objectPools[i]._objectPool = GenerateObjects(objectPools[i]._objectCount, objectPools[i]); 
		}
	}

    /// <summary>
    /// Appends to the pool's existing list and returns that same list, so the list must not be null
    /// beforehand.
    /// </summary>
    List<GameObject> GenerateObjects(int numOfObjects, ObjectPool objPool)
    {
        for (int i = 0; i < numOfObjects; i++)
        {
            GameObject _newObject = GameObject.Instantiate(objPool._spawnedPrefab);
            // Drops the "(Clone)" suffix Instantiate adds, so Init_ReturnObjectToContainer can
            // match the object to its pool by name.
            _newObject.name = objPool._spawnedPrefab.name;

                if (objPool._objectContainer) {
                    _newObject.transform.SetParent(objPool._objectContainer.transform);
                }

                _newObject.SetActive(false);

            objPool._objectPool.Add(_newObject);
        }

        return objPool._objectPool;
    }

    public GameObject GenerateObject(GameObject _requestedObject, string _tag, float _time) {
        // Runs one step past the last pool. Reaching i == Count means no pool matched by prefab or
        // tag, so a new one is made.
        for (int i = 0; i <= objectPools.Count; i++) {
            if (i < objectPools.Count && (objectPools[i]._spawnedPrefab == _requestedObject || objectPools[i]._poolTag == _tag)) {
                requestedObjectPool = objectPools[i];
                break;
            } else if (i == objectPools.Count) {
                GameObject containerObj = Instantiate(_emptyContainerFab, transform.position, Quaternion.identity);
                    containerObj.transform.SetParent(containerParent);
                    containerObj.name = "_container" + _requestedObject.name;
    
                // Creates a new "pool" instance of the requested object.
                ObjectPool newPool = new ObjectPool() { _poolTag = _requestedObject.name, _objectContainer = containerObj, _objectPool = new List<GameObject>(), _spawnedPrefab = _requestedObject, _objectCount = 3, _timer = 0f, _inactivityTimer = 85f };
                // A new pool starts empty. _objectCount does not pre-fill it here, so its objects
                // are instantiated one request at a time.
                objectPools.Add(newPool);
                requestedObjectPool = newPool;
                break;
            }
        }

        // Goes through requested pool, returns first object in the pool list that is disabled in hierarchy
        for (int i = 0; i < requestedObjectPool._objectPool.Count; i++) { 
            // Entries destroyed elsewhere read as null and are skipped, but they stay in the list.
            if (requestedObjectPool._objectPool[i] != null) {
                GameObject returnedObjInPool = requestedObjectPool._objectPool[i];
                    if (returnedObjInPool.activeInHierarchy == false) {
                        returnedObjInPool.SetActive(true);

                        // Replenish the inactivity timer, so pool is not destroyed
                        if (requestedObjectPool._flaggedInactivity) {
                            requestedObjectPool._inactivityTimer = 85f;
                        }
                        // Run timer for disabling objects dynamically as needed.
                        if (_time > 0f) {
                            StartCoroutine(DisableObject_Timer(returnedObjInPool, _time));
                        }

                        return returnedObjInPool;
                    }
            }
        }

        // Else an object wasn't returned via a disabled object in hierarchy (not in pool), generate a new object if needed (new requests)
        GameObject newObject = GameObject.Instantiate(requestedObjectPool._spawnedPrefab);
            // Objects made here are not deactivated, so they come back in the prefab's own active
            // state.
            newObject.name = requestedObjectPool._spawnedPrefab.name;

            // Sets proper parent container, when wanting to organize spawns/pool in hierarchy
            if (requestedObjectPool._objectContainer) {
                newObject.transform.SetParent(requestedObjectPool._objectContainer.transform);
            }

            // Adds the new object to the proper pool
            requestedObjectPool._objectPool.Add(newObject);

        // Handles the timed requests needed, if for example a requested object is a foot step sfx or something like that 
        if (_time > 0f) {
            StartCoroutine(DisableObject_Timer(newObject, _time));
        } else if (requestedObjectPool._timer > 0f) {
            // The pool's own _timer applies only when the caller gives no time, and only on this
            // new-object path.
            StartCoroutine(DisableObject_Timer(newObject, requestedObjectPool._timer));
        }

        // Replenish the inactivity timer, so pool is not destroyed
        if (requestedObjectPool._flaggedInactivity) {
            requestedObjectPool._inactivityTimer = 85f;
        }

        return newObject;
    }

    // Handles coroutine for disabling objects after a delay, for desired timed events.
    IEnumerator DisableObject_Timer(GameObject _obj, float _timer) {
        yield return new WaitForSeconds(_timer);
        
        // The object may have been destroyed during the wait, for instance along with its pool
        // container, and Unity then reports it as null.
        if (_obj == null) {
            yield break;
        }

        Init_ReturnObjectToContainer(_obj);
    }

    public void Init_ReturnObjectToContainer(GameObject _obj) {
        if (_obj == null) {
            return;
        }

        for(int i = 0; i < objectPools.Count; i++) {
            // Matching is by name, so pooled objects must keep their prefab's name. An object that
            // no pool matches is not reparented but is still disabled below.
            if(objectPools[i]._spawnedPrefab.name == _obj.name) {
                _obj.transform.SetParent(objectPools[i]._objectContainer.transform);

                // Replenish the inactivity timer, so pool is not destroyed
                if (objectPools[i]._flaggedInactivity) {
                    objectPools[i]._inactivityTimer = 85f;
                }
                break;
            }
        }

        // Handles particles that need to stop
        if (_obj.GetComponentInChildren<ConditionObject>()) {
            // Particle objects are not deactivated at once. The stop action deactivates the
            // GameObject holding the first child ParticleSystem after its particles have finished.
            // A ParticleSystem is expected wherever a ConditionObject is found.
            var ma = _obj.GetComponentInChildren<ParticleSystem>().main;
            ma.stopAction = ParticleSystemStopAction.Disable;
            _obj.GetComponentInChildren<ParticleSystem>().Stop();
        } else {
            _obj.SetActive(false);
        }
    }

}
