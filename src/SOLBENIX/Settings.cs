namespace SOLBENIX {
  /// <summary>
  /// The SDK's settings, each loaded on first use: oauth from the OAuthSettings asset, load from
  /// the LoadSettings asset with the values stored on this device (their keys end in the app ID).
  /// </summary>
  public static class Settings {
    static OAuthSettings _oauth;
    static LoadSettings _load;

    public static OAuthSettings oauth {
      get {
        if (_oauth == null) {
          _oauth = OAuthSettings.Load();
        }
        return _oauth;
      }
    }

    public static LoadSettings load {
      get {
        if (_load == null) {
          _load = LoadSettings.LoadWithLocalSettings();
        }
        return _load;
      }
    }
  }
}
