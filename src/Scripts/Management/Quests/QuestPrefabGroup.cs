/*
 * Component holding inspector-assigned references to a MapInstance, a ScriptableQuest and an array
 * of spawn point transforms.
 */
using UnityEngine;

public class QuestPrefabGroup : MonoBehaviour
{
    [Header("Quest Prefab Group")]
    [SerializeField] private MapInstance _mapInstance = null;
    [SerializeField] private ScriptableQuest _scriptableQuest = null;
    public Transform[] _overrideSpawnPoints;
}
