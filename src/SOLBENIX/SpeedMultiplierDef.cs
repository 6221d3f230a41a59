namespace SOLBENIX {
    /// <summary>
    /// An effect's speed multiplier object; no value of it is used.
    /// </summary>
    public class SpeedMultiplierDef {
    }
}
