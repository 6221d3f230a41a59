using System;

namespace SOLBENIX {
  public class UserModel : RestModel<UserInfo> {
    /// <summary>
    /// The URL of the user's avatar asset, read from the user's look.
    /// </summary>
    public Promise<Uri> GetAssetUrl() {
      return ServiceProvider.Get().jsonLoader.Load<Look>(info.lookUrl).Then((look) => Promise<Uri>.Val(look.assetUrl));
    }
  }
}
