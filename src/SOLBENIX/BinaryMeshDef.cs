/*
 * Plain data classes describing a binary mesh: named vertex attributes with offset, stride,
 * element count, type and conversion, the index block, influence data and morph targets; nothing
 * here reads or checks the values.
 */
namespace SOLBENIX {
    public class BinaryMeshAttributeDef {
        public string conversion;
        public int element_count;
        public int offset;
        public int stride;
        public string type;
    }

    public class BinaryMeshDef {
        /// <summary>
        /// Attributes and morph targets are keyed by name.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, BinaryMeshAttributeDef> attributes;
        public BinaryMeshIndexDef indices;
        public int[] influenceMap;
        public bool isStatic;
        public string materialSlot;
        public int vertexCount;
        public int quality;
        public int maximumInfluenceCount;
        public System.Collections.Generic.Dictionary<string, BinaryMeshMorphTargetDef> morphTargets;
    }

    public class BinaryMeshIndexDef {
        public int count;
        public int offset;
        public string type;
    }

    public class BinaryMeshMorphTargetDef {
        public int count;
        public int offset;
        public string type;
    }
}
