/*
 * A component that holds an array of display GameObjects, empty by default rather than null.
 */
using UnityEngine;

public class EquipDisplayArray : MonoBehaviour
{
    public GameObject[] _displayArray = new GameObject[0];
}
