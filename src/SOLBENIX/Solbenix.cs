using System;
using UnityEngine;

namespace SOLBENIX {
  /// <summary>
  /// Connecting the player's SOLBENIX account. The token is kept on the device under
  /// OAuthSettings.tokenKey, so a returning user is connected without signing in again.
  /// </summary>
  public static class Solbenix {
    /// <summary>
    /// True while a token is held or kept on the device.
    /// </summary>
    public static bool connected {
      get { return Settings.oauth.token != null || PlayerPrefs.HasKey(OAuthSettings.tokenKey); }
    }

    /// <summary>
    /// Resolves with the signed-in user. A kept token is used as it is; without one, signIn lets the
    /// platform's sign-in run (else the promise rejects with SOL-1).
    /// </summary>
    public static Promise<UserModel> Connect(bool signIn) {
      if (Settings.oauth.token == null && PlayerPrefs.HasKey(OAuthSettings.tokenKey)) {
        Settings.oauth.token = PlayerPrefs.GetString(OAuthSettings.tokenKey);
      }
      Promise<string> tokenPromise;
      if (Settings.oauth.token != null) {
        tokenPromise = Promise<string>.Val(Settings.oauth.token);
      } else if (signIn) {
        tokenPromise = PlatformOAuth().Get(AuthorizeUrl());
      } else {
        tokenPromise = Promise<string>.Err(new Error("Not signed in to SOLBENIX", "SOL-1"));
      }
      return tokenPromise.Then((token) => {
        Settings.oauth.token = token;
        PlayerPrefs.SetString(OAuthSettings.tokenKey, token);
        PlayerPrefs.Save();
        return ServiceProvider.Get().bootstrap.Get();
      }).Then((bootstrapModel) => bootstrapModel.GetUser());
    }

    /// <summary>
    /// Forgets the token, here and on the device, and what was loaded for the user.
    /// </summary>
    public static void Disconnect() {
      Settings.oauth.token = null;
      PlayerPrefs.DeleteKey(OAuthSettings.tokenKey);
      PlayerPrefs.Save();
      ServiceProvider.Get().restCache.Clear();
    }

    /// <summary>
    /// The service's authorize page (OAuthSettings.authorizeUrl) for this app, answering with a
    /// token at the platform's redirect URL.
    /// </summary>
    static Uri AuthorizeUrl() {
      return new Uri(Settings.oauth.authorizeUrl)
        .AddQueryParameter("client_id", Uri.EscapeDataString(Settings.oauth.appID))
        .AddQueryParameter("redirect_uri", Uri.EscapeDataString(Settings.oauth.redirectUrl))
        .AddQueryParameter("response_type", "token");
    }

    /// <summary>
    /// The editor signs in through OAuthEditor, Android and iOS through the system browser, WebGL
    /// through the page, other players through OAuthNative. The components go on the provider's
    /// object, where the replies arrive.
    /// </summary>
    static IOAuth PlatformOAuth() {
      GameObject gameObject = ServiceProvider.Get().gameObject;
      switch (Application.platform) {
        case RuntimePlatform.OSXEditor:
        case RuntimePlatform.WindowsEditor:
          return Component<OAuthEditor>(gameObject);
        case RuntimePlatform.Android:
          return Component<OAuthAndroid>(gameObject);
        case RuntimePlatform.IPhonePlayer:
          return Component<OAuthIOSNativeBrowser>(gameObject);
        case RuntimePlatform.WebGLPlayer:
          return new OAuthWebGL();
      }
      return Component<OAuthNative>(gameObject);
    }

    static T Component<T>(GameObject gameObject) where T : Component {
      T component = gameObject.GetComponent<T>();
      return component != null ? component : gameObject.AddComponent<T>();
    }
  }
}
