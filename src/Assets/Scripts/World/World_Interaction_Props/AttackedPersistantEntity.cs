/*
 * Serializable record pairing a GameObject with a float buffer value.
 */
using UnityEngine;

[System.Serializable]
public class AttackedPersistantEntity
{
    public GameObject _entity;
    public float _currentOutputBuffer;
}
