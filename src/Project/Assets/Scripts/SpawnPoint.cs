/*
 * Marks a spawn position with a tag string, startPoint unless changed.
 */
using UnityEngine;

public class SpawnPoint : MonoBehaviour
{
    public string _spawnPointTag = "startPoint";
}
