/*
 * One keyframe of a morph track: a time and the morph weight that holds at that time.
 */
using UnityEngine;

namespace SOLBENIX {
    public class MorphAnimationKey {
        public float time;
        public float weight;

        public override string ToString() {
            return string.Format("time={0,7:F4}, weight={1,8:F4}", time, weight);
        }
    }
}
