using System.Collections.Generic;
using UnityEngine;

namespace SOLBENIX {
    /// <summary>
    /// Keyframes of one bone, already in Unity coordinates; name is the bone name.
    /// </summary>
    public class SkelAnimationTrack : AnimationTrack {
        public List<SkelAnimationKey> keys = new List<SkelAnimationKey>();
    }

    public class SkelAnimationKey {
        public Quaternion rotation;
        public Vector3 translation;
        public float time;
    }
}
