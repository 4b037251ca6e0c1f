using UnityEngine;
using Mirror;

// Climbing component of the player prefab; PlayerMove only looks it up.
public class PlayerClimbing : NetworkBehaviour
{
}
