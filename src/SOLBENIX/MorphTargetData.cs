/*
 * Runtime morph target: a type string and per-vertex position and normal offsets, which
 * MorphController scales by a track weight and adds to the base mesh.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SOLBENIX {
    public class MorphTargetData {

        public MorphTargetData(string newType) {
            type = newType;
            vertexOffsets = new List<VertexOffset>();
        }

        public string type { get; private set; }

        public List<VertexOffset> vertexOffsets { get; private set; }

        public class VertexOffset {
            public Vector3 position;
            public Vector3 normal;
            public int vertexIndex;
        }

        /// <summary>
        /// Appends without checking for a repeated index; repeated indices add their offsets twice
        /// in MorphController.
        /// </summary>
        public void addVertexOffset(Vector3 pos, Vector3 norm, int index) {
            vertexOffsets.Add(new VertexOffset {
                position = pos,
                normal = norm,
                vertexIndex = index
            });
        }
    }
}
