/*
 * Definition-side morph data: a target type and a list of per-vertex offsets, each with a position
 * and normal that default to zero.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SOLBENIX {
    public class MorphTargetDef {
        public string type;
        public List<MorphVertexDef> vertexOffsets = new List<MorphVertexDef>();
    };

    public class MorphVertexDef {
        public int vertexIndex;
        public Vector3 normal = Vector3.zero;
        public Vector3 position = Vector3.zero;
    };
}
