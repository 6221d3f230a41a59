using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SOLBENIX {
    public static class SkeletonParser {
        /// <summary>
        /// SDK bone names of the bones a humanoid needs, and their human bone names. A skeleton
        /// with all of them gets a human avatar.
        /// </summary>
        private static readonly Dictionary<string, string> boneMap = new Dictionary<string, string> {
            {"pelvis", "Hips"}, {"spine", "Spine"}, {"head", "Head"},
            {"l_upperarm", "LeftUpperArm"}, {"l_forearm", "LeftLowerArm"}, {"l_hand", "LeftHand"},
            {"r_upperarm", "RightUpperArm"}, {"r_forearm", "RightLowerArm"}, {"r_hand", "RightHand"},
            {"l_thigh", "LeftUpperLeg"}, {"l_calf", "LeftLowerLeg"}, {"l_foot", "LeftFoot"},
            {"r_thigh", "RightUpperLeg"}, {"r_calf", "RightLowerLeg"}, {"r_foot", "RightFoot"}
        };

        public static Dictionary<string, string> GetBoneMap() {
            return boneMap;
        }

        /// <summary>
        /// Source to Unity coordinates, as for meshes and animations: x is mirrored.
        /// </summary>
        internal static Vector3 ToUnity(Vector3 v) {
            return new Vector3(-v.x, v.y, v.z);
        }

        internal static Quaternion ToUnity(Quaternion q) {
            return new Quaternion(q.x, -q.y, -q.z, q.w);
        }

        /// <summary>
        /// Builds the bones under target in the scaled rest pose. Without a skeleton the result
        /// has no bones and a generic avatar.
        /// </summary>
        public static SkeletonData Parse(SkeletonDef desc, GameObject target, BoneScaler scaler) {
            var bones = new List<Transform>();
            var paths = new List<string>();
            if (desc != null) {
                foreach (BoneDef def in desc.bones) {
                    var bone = new GameObject(def.name).transform;
                    Vector3 translation = ToUnity(def.translation);
                    if (def.parent >= 0) {
                        bone.parent = bones[def.parent];
                        translation = Vector3.Scale(scaler.GetScale(def.parent), translation);
                        paths.Add(paths[def.parent] + "/" + def.name);
                    } else {
                        bone.parent = target.transform;
                        paths.Add(def.name);
                    }
                    bone.localPosition = translation;
                    bone.localRotation = ToUnity(def.rotation);
                    bone.localScale = Vector3.one;
                    bones.Add(bone);
                }
            }
            var avatar = new Avatar {
                name = target.name,
                isHuman = boneMap.Keys.All(name => bones.Any(bone => bone.name == name))
            };
            return new SkeletonData(avatar, bones.ToArray(), paths);
        }
    }
}
