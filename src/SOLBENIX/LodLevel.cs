namespace SOLBENIX {
  /// <summary>
  /// Mesh detail levels. Hidden compares lowest and the top level is 3 (LodComponent). Hidden and
  /// Lod0 share None's value: nothing is requested or built for them (MeshLoader, AssetLoader).
  /// </summary>
  public enum LodLevel {
    Hidden = 0,
    None = Hidden,
    Lod0 = Hidden,
    Low = 1,
    Medium = 2,
    Maximum = 3
  }
}
