using System.Collections.Generic;
using UnityEngine;

namespace SOLBENIX {
    /// <summary>
    /// An object's skeleton reference: the skeleton document's URL and the scale of each named
    /// bone, e.g. {"url": "skeletons/body.json", "boneScales": {"Head": [1, 1.1, 1]}}.
    /// </summary>
    public class SkeletonInfoDef {
        public string url;
        public Dictionary<string, Vector3> boneScales;
    }
}
