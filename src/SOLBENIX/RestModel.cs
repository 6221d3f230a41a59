namespace SOLBENIX {
  /// <summary>
  /// A single resource of the web API.
  /// </summary>
  public abstract class RestModel<InfoT> : RestEndpoint<InfoT> {
  }
}
