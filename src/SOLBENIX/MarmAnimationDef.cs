/*
 * Plain data classes filled from JSON: a per-attribute layout (element count, offset, stride, type
 * name) keyed by name, plus duration and track count, header size and names.
 */
using SOLBENIX;
using System.Collections.Generic;
using SOLBENIX.JSON;
using UnityEngine;

namespace SOLBENIX {
    public class MarmAnimationAttributeDef {
        public int elementCount;
        public int offset;
        public int stride;
        public string type;
    }

    public class MarmAnimationDef {
        public Dictionary<string, MarmAnimationAttributeDef> attributes;
        public float duration;
        public int trackCount;
        public int trackHeaderSize;
        public List<string> trackNames;
    }
}
