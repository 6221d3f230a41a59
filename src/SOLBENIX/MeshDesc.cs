/*
 * Pairs a built Unity Mesh with its material slot name and its morph target data keyed by name.
 */
namespace SOLBENIX {

    using System;
    using System.Collections.Generic;

    using UnityEngine;

    using Object = System.Object;
    using Math = System.Math;

    public class MeshDesc {

        public Mesh mesh;
        public string materialSlot;
        public Dictionary<string, MorphTargetData> morphTargets;

        public MeshDesc() { }
    }
}
