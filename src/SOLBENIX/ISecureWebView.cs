using System;

namespace SOLBENIX {
  /// <summary>
  /// A system sign-in view showing url; closing it calls functionName on the named object.
  /// </summary>
  interface ISecureWebView {
    void Initialize(string gameObjectName, string functionName, Uri url);
    void Dismiss();
  }
}
