/*
 * Marks a ground object with its GroundMaterial, Basic unless set otherwise.
 */
using UnityEngine;

public class GroundType : MonoBehaviour
{
    public GroundMaterial groundMaterial = GroundMaterial.Basic;
}
