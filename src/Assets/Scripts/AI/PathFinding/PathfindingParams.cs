/*
 * Plain serializable tuning data for pathfinding: stopping distance, normal and aggro speeds, turn
 * speed, gravity scale and wandering settings. A component holding it shows and saves these values
 * in Unity's inspector.
 */
using UnityEngine;

[System.Serializable]
public class PathfindingParams
{
    public float _stoppingDistance = 10.65f;
    [Header("Speed")]
    public float _movementSpeed = 35.5f, _aggroMovementSpeed = 65.5f, _turnSpeed = 12.65f;
    /// <summary>
    /// Space adds a gap before each new Header group in the inspector.
    /// </summary>
    [Header("Gravity")][Space]
    public float _gravityScale = 485.25f;
    [Header("Wanderer Params")][Space]
    public bool _wanderingPathfinder = true;
    public float _wanderingRadius = 45.5f;
    public float _wanderResetFloor = 2.5f;
    public float _wanderResetCeiling = 12.85f;
}
