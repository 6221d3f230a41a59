namespace SOLBENIX {
  /// <summary>
  /// The asset loaders, one each, for the loads that go through the provider.
  /// </summary>
  internal partial class ServiceProvider {
    public readonly AssetLoader assetLoader = new AssetLoader();
    public readonly ObjectLoader objectLoader = new ObjectLoader();
    public readonly MeshLoader meshLoader = new MeshLoader();
    public readonly AnimationLoader animationLoader = new AnimationLoader();
    public readonly SkeletonLoader skeletonLoader = new SkeletonLoader();
    public readonly TextureLoader textureLoader = new TextureLoader();
  }
}
