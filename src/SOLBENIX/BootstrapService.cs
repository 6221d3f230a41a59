using System;

namespace SOLBENIX {
  /// <summary>
  /// The web API's entry point, its address a setting (OAuthSettings.bootstrapUrl). Its document
  /// names the asset server and leads to the signed-in user, the photos and the feed.
  /// </summary>
  internal class BootstrapService {
    /// <summary>
    /// Requests to this URL's host carry the bearer token.
    /// </summary>
    public Uri bootstrapUrl {
      get { return new Uri(Settings.oauth.bootstrapUrl); }
    }

    /// <summary>
    /// Loaded once per signed-in user (the RestCache keeps it until Disconnect).
    /// </summary>
    public Promise<BootstrapModel> Get() {
      return ServiceProvider.Get().restCache.Get<BootstrapModel, BootstrapInfo>(bootstrapUrl);
    }
  }
}
