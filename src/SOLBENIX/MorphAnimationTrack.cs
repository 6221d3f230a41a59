/*
 * Returns a morph track's weight at a given time by linear interpolation between its keys, holding
 * the first or last weight outside their range.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SOLBENIX {
    public class MorphAnimationTrack : AnimationTrack {
        public List<MorphAnimationKey> keys = new List<MorphAnimationKey> ();
        /// <summary>
        /// Expects at least one key, sorted by ascending time. With keys (0,0) and (2,1), t=0.5
        /// gives percent 0.5/2 = 0.25 and weight 0 + 1*0.25 = 0.25.
        /// </summary>
        public float getWeight (float t) {
            float weight = 1.0f;
            if (t <= keys [0].time) {
                weight = keys [0].weight;
            } else if (t >= keys [keys.Count - 1].time) {
                weight = keys [keys.Count-1].weight;
            } else {
                for (int i = 0; i < keys.Count - 1; ++i) {
                    if (t < keys [i + 1].time) {
                        float percent = (t - keys [i].time) / (keys [i + 1].time - keys [i].time);
                        weight = keys [i].weight + (keys [i + 1].weight - keys [i].weight) * percent;
                        break;
                    }
                }
            }
            return weight;
        }
    }
}
