using System.Collections.Generic;
using UnityEngine;

namespace SOLBENIX {
    /// <summary>
    /// A skeleton document: bones listed parents first, so a bone's index is its global bone index
    /// in meshes and bind poses, e.g. {"bones": [{"name": "Root", "parent": -1, "translation":
    /// [0, 0, 0], "rotation": [0, 0, 0, 1]}]}. Rest poses are in the source coordinates of meshes
    /// and animations.
    /// </summary>
    public class SkeletonDef {
        public List<BoneDef> bones = new List<BoneDef>();
    }

    public class BoneDef {
        public string name;
        /// <summary>
        /// Index of the parent bone in the list; -1 for a bone directly under the object.
        /// </summary>
        public int parent = -1;
        public Vector3 translation = Vector3.zero;
        public Quaternion rotation = Quaternion.identity;
    }
}
