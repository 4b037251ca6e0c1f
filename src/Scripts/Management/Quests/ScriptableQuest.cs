/*
 * A quest asset type that the editor's Create menu makes, named quest_ by default.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "quest_", menuName = "ScriptableObjects/Game Logic/Quest", order = 0)]
public class ScriptableQuest : ScriptableObject
{
}
