using UnityEngine;

namespace SOLBENIX {
  /// <summary>
  /// The SDK's services, made on first use. Its components sit on one object named "SOLBENIX",
  /// kept across scenes, which native code and the browser call back by name.
  /// </summary>
  internal partial class ServiceProvider {
    /// <summary>
    /// Requests in flight at once; more wait in HttpThrottle.
    /// </summary>
    const int MaxRequests = 8;

    static ServiceProvider instance;

    public static ServiceProvider Get() {
      if (instance == null) {
        instance = new ServiceProvider();
      }
      return instance;
    }

    public readonly GameObject gameObject;
    /// <summary>
    /// Outside in: the token, the request limit, a retry, redirects and cookies, then the platform's
    /// requests (the browser's in WebGL, else WWW).
    /// </summary>
    public readonly IHttp http;
    public readonly ExternalCallback externalCallback;
    public readonly JsonLoader jsonLoader = new JsonLoader();
    public readonly RestCache restCache = new RestCache();
    public readonly BootstrapService bootstrap = new BootstrapService();

    ServiceProvider() {
      gameObject = new GameObject("SOLBENIX");
      Object.DontDestroyOnLoad(gameObject);
      IHttp platformHttp = Application.platform == RuntimePlatform.WebGLPlayer ? (IHttp)new HttpWebGL() : gameObject.AddComponent<HttpWWW>();
      http = new HttpAuthenticator(new HttpThrottle(new HttpRetry(new HttpRedirect(new Cookies(platformHttp))), MaxRequests));
      externalCallback = gameObject.AddComponent<ExternalCallback>();
    }
  }
}
