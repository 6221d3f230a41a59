using System.Collections.Generic;
using UnityEngine;

namespace SOLBENIX {
    /// <summary>
    /// The bones built for one object, in bone index order, with their paths relative to it.
    /// </summary>
    public class SkeletonData {
        public Avatar avatar;
        public Transform[] bones;
        private Dictionary<string, int> indexes = new Dictionary<string, int>();
        private Dictionary<string, string> paths = new Dictionary<string, string>();

        public SkeletonData(Avatar avatar, Transform[] bones, List<string> bonePaths) {
            this.avatar = avatar;
            this.bones = bones;
            for (int i = 0; i < bones.Length; i++) {
                indexes[bones[i].name] = i;
                paths[bones[i].name] = bonePaths[i];
            }
        }

        public bool HasBone(string name) {
            return indexes.ContainsKey(name);
        }

        public Transform GetBone(string name) {
            return HasBone(name) ? bones[indexes[name]] : null;
        }

        /// <summary>
        /// -1 for a bone the skeleton lacks.
        /// </summary>
        public int GetBoneIndex(string name) {
            return HasBone(name) ? indexes[name] : -1;
        }

        /// <summary>
        /// e.g. "Root/Spine/Head"; an unknown name is returned as it is.
        /// </summary>
        public string GetBonePath(string name) {
            return HasBone(name) ? paths[name] : name;
        }
    }
}
