using UnityEngine;
using Mirror;

[RequireComponent(typeof(RaycastPathFinder))]
public class WanderBehavior : NetworkBehaviour
{
    private RaycastPathFinder _pathFindCtrl = null;
    private Transform _wanderPositionTarget;

    [Header("Wandering Behavior")]
    public float _wanderingRadius = 7.5f;
    public float _wanderResetFloor = 2.5f; //The fastest amount for creep to reset their wander position in seconds.
    public float _wanderResetCeiling = 12.85f; //The slowest amount for creep to reset their wander position in seconds.
    private float _wanderResetTimer;
    private float _currentWanderResetTimer = 0f;

    public bool _disableWanderBehavior = false; //used for unique situations.


    private void Awake() => _pathFindCtrl = GetComponent<RaycastPathFinder>();

    /// <summary>
    /// Runs every frame, but ServerCallback keeps the wandering logic on the server only.
    /// </summary>
    private void Update() => Handle_WanderingBehavior();

    //When enabled, will assign the creep wander AI from target "WP4W" to a wandering position.
    [ServerCallback]
    private void Handle_WanderingBehavior()
    {
        if(_disableWanderBehavior)
        {
            return;
        }

        // Only a target with a NetworkIdentity pauses wandering. The wander positioner has none,
        // so it never blocks itself.
        if(_pathFindCtrl._target)
        {
            //Can't wander when following a target.
            if(_pathFindCtrl._target.GetComponent<NetworkIdentity>())
            {
                return;
            }
        }
        
        //Check wander position and create one if one doesn't exist.
        if(_wanderPositionTarget == null)
        {
            // Starts as a child of the creep. New_WanderPosition detaches it so the point stays
            // fixed while the creep walks to it.
            GameObject wp4w = new GameObject(string.Format("[netID: {0}] _wanderPositioner", GetComponent<NetworkIdentity>().netId));
            wp4w.transform.SetParent(transform);
            wp4w.transform.position = Vector3.zero;
            _wanderPositionTarget = wp4w.transform;
        }

        //Update wander reset time and create new position when under timer.
        _currentWanderResetTimer += Time.deltaTime;
        // _wanderResetTimer starts at 0, so the first server frame picks a position at once. Later
        // waits fall between the floor and the ceiling.
        if (_currentWanderResetTimer >= _wanderResetTimer)
        {
            New_WanderPosition();

            //Reset Wander Timers.
            _wanderResetTimer = Random.Range(_wanderResetFloor, _wanderResetCeiling);
            _currentWanderResetTimer = 0f;
        }
    }

    [ServerCallback]
    private void New_WanderPosition()
    {
        Vector3 wanderPos = RandomNavSphere(transform.position, _wanderingRadius, LayerMask.GetMask("AI_Navigation"));
        _pathFindCtrl._target = _wanderPositionTarget;
        _wanderPositionTarget.transform.SetParent(null);
        _wanderPositionTarget.position = wanderPos;
    }

    [ServerCallback]
    private Vector3 RandomNavSphere(Vector3 origin, float dist, int layermask)
    {
        PhysicsScene currentScene = gameObject.scene.GetPhysicsScene();
        // The point is flattened to the creep's height, then a ray is cast down from 35.85 units
        // above onto the AI_Navigation layer. On a miss, the creep's own position is used.
        Vector3 desiredPos = origin + UnityEngine.Random.insideUnitSphere * dist;
        desiredPos.y = transform.position.y;
        desiredPos += Vector3.up * 35.85f;
        RaycastHit hit;
        if (currentScene.Raycast(desiredPos, Vector3.down, out hit, Mathf.Infinity, layermask))
        {
            return hit.point;
        }
        else
        {
            return transform.position;
        }
    }

    /// <summary>
    /// A detached positioner is not destroyed along with the creep, so it is removed here.
    /// </summary>
    private void OnDestroy()
    {
        if(_wanderPositionTarget != null)
        {
            Destroy(_wanderPositionTarget.gameObject);
        }
    }
}
