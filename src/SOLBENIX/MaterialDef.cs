/*
 * Holds material settings as plain public fields: a list of stage definitions plus alpha-test,
 * blending, vertex-color, self-illumination, fog and two-sided options.
 */
namespace SOLBENIX {

    using System;
    using System.Collections.Generic;

    using Object = System.Object;

    public class MaterialDef {

        public List<StageDef> stages = new List<StageDef>();
        public float alphaTestValue;
        public string blendMode;
        public bool enableBlending;
        public bool enableVertexColors;
        public bool selfIlluminated;
        public float fogMultiplier;
        public bool twoSided;

        public MaterialDef() { }
    }
}
