/*
 * Holds one mesh's raw data as plain public lists of colors, indices, influences, normals,
 * positions and texture coordinates, plus a material slot and static flag.
 */
namespace SOLBENIX {

    using System;
    using System.Collections.Generic;

    using Object = System.Object;

    public class MeshDef {

        public List<uint> colors = new List<uint>();
        public List<int> indices = new List<int>();
        public List<List<float>> influences = new List<List<float>>();
        public List<int> influenceMap = new List<int>();
        public bool isStatic;
        public int maximumInfluenceCount;
        public List<float> normals = new List<float>();
        public List<float> positions = new List<float>();
        public string materialSlot;
        public List<float> tex0 = new List<float>();
        /// <summary>
        /// Unlike the other collections, this starts null rather than empty.
        /// </summary>
        public Dictionary<string, MorphTargetDef> morphTargets = null;

        public MeshDef() { }
    }
}
