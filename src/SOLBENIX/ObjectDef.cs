/*
 * Parsed definition of one object: an optional skeleton, a parent bone name, named actions,
 * effects, tags and materials, and lists of meshes and mesh groups. ObjectLoader fetches the
 * skeleton, mesh groups, stage textures and effect animations listed here.
 */
using System.Collections.Generic;

namespace SOLBENIX {
    public class ObjectDef {
        public SkeletonInfoDef skeleton;
        public string parentBone;
        public Dictionary<string, ActionDef> actions = new Dictionary<string, ActionDef>();
        public Dictionary<string, EffectDef> effects = new Dictionary<string, EffectDef>();
        public Dictionary<string, List<string>> tags = new Dictionary<string, List<string>>();
        public Dictionary<string, MaterialDef> materials = new Dictionary<string, MaterialDef>();
        public List<MeshInfoDef> meshes = new List<MeshInfoDef>();
        public List<MeshGroupInfoDef> meshGroups = new List<MeshGroupInfoDef>();
    }
}
