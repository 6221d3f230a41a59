using UnityEngine;

namespace SOLBENIX {
    /// <summary>
    /// A pose in source coordinates: rotation as [x, y, z, w], translation as [x, y, z].
    /// </summary>
    public class TransformDef {
        public Quaternion rotation = Quaternion.identity;
        public Vector3 translation = Vector3.zero;
    }
}
