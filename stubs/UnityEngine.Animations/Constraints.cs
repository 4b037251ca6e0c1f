// Stand-in for UnityEngine.Animations' ParentConstraint and ConstraintSource (engine, not rebuilt): while active, the object takes its first source's position and rotation each frame.
using System.Collections.Generic;
namespace UnityEngine.Animations
{
    public struct ConstraintSource
    {
        public Transform sourceTransform { get; set; }
        public float weight { get; set; }
    }

    // A MonoBehaviour here (a Behaviour in Unity) so the player loop drives it.
    public class ParentConstraint : MonoBehaviour
    {
        List<ConstraintSource> Sources = new List<ConstraintSource>();
        public bool constraintActive { get; set; }
        public int AddSource(ConstraintSource source) { Sources.Add(source); return Sources.Count - 1; }

        void LateUpdate()
        {
            if (!constraintActive || Sources.Count == 0 || !Sources[0].sourceTransform) return;
            transform.SetPositionAndRotation(Sources[0].sourceTransform.position, Sources[0].sourceTransform.rotation);
        }
    }
}
