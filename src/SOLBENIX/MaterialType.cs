namespace SOLBENIX {
  /// <summary>
  /// Which materials AssetLoader builds; stored as a JSON string, e.g. "Lit".
  /// </summary>
  public enum MaterialType {
    Unlit,
    Lit,
    PhysicallyLit
  }
}
