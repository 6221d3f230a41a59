namespace SOLBENIX {
    /// <summary>
    /// One texture stage of a material; the texture URL is relative to the asset server and the
    /// animator may be null.
    /// </summary>
    public class StageDef {
        public string texture;
        public AnimatorDef animator;
    }
}
