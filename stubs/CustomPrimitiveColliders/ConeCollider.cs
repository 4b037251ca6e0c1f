// Stand-in for the asset-store CustomPrimitiveColliders.ConeCollider (not rebuilt): ReCreate shapes the object's MeshCollider as the box around a cone along local +Z.
using UnityEngine;

namespace CustomPrimitiveColliders
{
    public class ConeCollider : MonoBehaviour
    {
        public float radius = 1f, length = 1f;

        public void ReCreate(float radius, float length)
        {
            this.radius = radius; this.length = length;
            MeshCollider mesh = GetComponent<MeshCollider>();
            if (mesh == null) mesh = gameObject.AddComponent<MeshCollider>();
            mesh.center = new Vector3(0f, 0f, length * 0.5f);
            mesh.size = new Vector3(radius * 2f, radius * 2f, length);
        }
    }
}
