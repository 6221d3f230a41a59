namespace SOLBENIX {
  /// <summary>
  /// A list resource of the web API, its items embedded in its info.
  /// </summary>
  public abstract class RestCollection<ModelT, InfoT> : RestEndpoint<CollectionInfo<ModelT>>
      where ModelT : RestEndpoint<InfoT>, new() {
    protected abstract bool collapsed { get; }
  }
}
