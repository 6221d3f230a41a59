/*
 * Pairs a detail level with the largest screen coverage percent at which LodComponent will choose
 * it.
 */
using System;

namespace SOLBENIX {
    [Serializable]
    public class LodSetting {
        public LodLevel lodLevel;
        public float maxCoveragePercent;

        public LodSetting() {
        }

        public LodSetting(LodLevel lodLevel, float maxCoveragePercent) {
            this.lodLevel = lodLevel;
            this.maxCoveragePercent = maxCoveragePercent;
        }
    }
}
