using System;
using SOLBENIX.JSON;

namespace SOLBENIX {
  public class Look {
    /// <summary>
    /// The JSON key is "assetURL", which differs from the field name.
    /// </summary>
    [JsonName("assetURL")]
    public Uri assetUrl;

    /// Retrieves the Look Object for the given OutfitInfo
    public static Promise<Look> Get(OutfitModel outfit) {
      JsonLoader jsonLoader = ServiceProvider.Get().jsonLoader;
      // The request goes through the shared JsonLoader, so failures carry its JL error codes.
      return jsonLoader.Load<Look>(outfit.info.lookUrl);
    }
  }
}
