using System;
using System.Collections.Generic;

namespace SOLBENIX {
  // The info parts of the web API's resources, with the fields the SDK reads.

  public class CollectionInfo<ModelT> {
    public List<ModelT> items;
  }

  public class UserInfo {
    public string username;
    /// <summary>
    /// The user's look, which leads to the avatar asset.
    /// </summary>
    public Uri lookUrl;
  }

  public class OutfitInfo {
    public List<string> pids;
    public Uri lookUrl;
  }

  public class ProductInfo {
  }

  class PhotoInfo {
  }

  class LookInfo {
  }

  class FeedInfo {
  }

  public class FeedElementInfo {
  }

  class BootstrapInfo {
    /// <summary>
    /// Base of every asset URL.
    /// </summary>
    public Uri assetServer;
  }
}
