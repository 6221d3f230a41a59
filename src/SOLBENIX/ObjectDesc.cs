/*
 * Loaded result for one ObjectDef, filled in by ObjectLoader. Meshes are keyed by LOD level, then
 * by the mesh group URL as written; textures by raw texture path; animations by effect name.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SOLBENIX {
    class ObjectDesc {
        public ObjectDef def;
        public SkeletonDef skeleton;
        public BoneScaler scaler;
        public Dictionary<LodLevel, Dictionary<string,List<MeshDesc>>> meshes = new Dictionary<LodLevel, Dictionary<string, List<MeshDesc>>>();
        public Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();
        public Dictionary<string, SolbenixAnimationDef> animations = new Dictionary<string, SolbenixAnimationDef>();

        public ObjectDesc(ObjectDef def) {
            this.def = def;
            this.skeleton = null;
        }
    }
}
