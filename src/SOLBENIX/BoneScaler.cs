using System.Collections.Generic;
using UnityEngine;

namespace SOLBENIX {
    /// <summary>
    /// Applies per-bone scales to a skeleton. A scaled bone grows its own vertices and moves its
    /// children by its scale; bone rotations stay. Without a skeleton every scale is one and
    /// vertices are only weighted.
    /// </summary>
    public class BoneScaler {
        private Vector3[] scales = new Vector3[0];
        // Rest pose of each bone relative to the object, before and after scaling, in Unity
        // coordinates.
        private Vector3[] restPositions = new Vector3[0];
        private Quaternion[] restRotations = new Quaternion[0];
        private Vector3[] scaledPositions = new Vector3[0];

        public BoneScaler() {
        }

        public BoneScaler(SkeletonDef skeleton, Dictionary<string, Vector3> boneScales) {
            int count = skeleton.bones.Count;
            scales = new Vector3[count];
            restPositions = new Vector3[count];
            restRotations = new Quaternion[count];
            scaledPositions = new Vector3[count];
            for (int i = 0; i < count; i++) {
                BoneDef bone = skeleton.bones[i];
                scales[i] = boneScales != null && boneScales.ContainsKey(bone.name) ? boneScales[bone.name] : Vector3.one;
                Vector3 translation = SkeletonParser.ToUnity(bone.translation);
                Quaternion rotation = SkeletonParser.ToUnity(bone.rotation);
                // Parents come first, so their poses are already known.
                if (bone.parent >= 0) {
                    int p = bone.parent;
                    restPositions[i] = restPositions[p] + restRotations[p] * translation;
                    scaledPositions[i] = scaledPositions[p] + restRotations[p] * Vector3.Scale(scales[p], translation);
                    restRotations[i] = restRotations[p] * rotation;
                } else {
                    restPositions[i] = translation;
                    scaledPositions[i] = translation;
                    restRotations[i] = rotation;
                }
            }
        }

        /// <summary>
        /// The bone's own scale; one for unknown indexes.
        /// </summary>
        public Vector3 GetScale(int boneIndex) {
            return boneIndex >= 0 && boneIndex < scales.Length ? scales[boneIndex] : Vector3.one;
        }

        /// <summary>
        /// The weighted position of a rest-pose vertex once the bone is scaled; linear in weight,
        /// so a zero weight adds nothing.
        /// </summary>
        public Vector3 ScaleVertex(Vector3 vertex, int boneIndex, float weight) {
            if (boneIndex < 0 || boneIndex >= scales.Length) {
                return vertex * weight;
            }
            Vector3 local = Quaternion.Inverse(restRotations[boneIndex]) * (vertex - restPositions[boneIndex]);
            Vector3 scaled = scaledPositions[boneIndex] + restRotations[boneIndex] * Vector3.Scale(scales[boneIndex], local);
            return scaled * weight;
        }

        /// <summary>
        /// The inverse of each scaled bone's rest matrix, in bone index order.
        /// </summary>
        public Matrix4x4[] GetInvBindPose() {
            var poses = new Matrix4x4[scales.Length];
            for (int i = 0; i < poses.Length; i++) {
                poses[i] = Matrix4x4.TRS(scaledPositions[i], restRotations[i], Vector3.one).inverse;
            }
            return poses;
        }
    }
}
