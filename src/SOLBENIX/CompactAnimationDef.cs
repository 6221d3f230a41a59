using System.Collections.Generic;

namespace SOLBENIX {
    /// <summary>
    /// JSON header of a compact animation: eight [min, max] ranges and quantization limits, one
    /// per packed channel.
    /// </summary>
    public class CompactAnimationDef {
        public float duration;
        public List<CompactAnimationTrackDef> tracks = new List<CompactAnimationTrackDef>();
        public List<List<float>> ranges = new List<List<float>>();
        public List<float> maxQuantizedValues = new List<float>();
    }

    public class CompactAnimationTrackDef {
        public string name;
        public int keyframeCount;
    }
}
