using System;

namespace SOLBENIX {
  /// <summary>
  /// A platform's sign-in: opens the service's authorize page and resolves with the token the
  /// service hands back to the redirect URL.
  /// </summary>
  public interface IOAuth {
    Promise<string> Get(Uri authorizeUrl);
  }
}
