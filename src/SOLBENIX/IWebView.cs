using System;

namespace SOLBENIX {
  /// <summary>
  /// An embedded web view that reports a load of callback_url to functionName on the named object.
  /// </summary>
  public interface IWebView {
    void Initialize(string gameObjectName, string functionName, Uri callback_url);
    void OnDestroy();
    void SetVisibility(bool visibility);
    void LoadUrl(Uri url);
  }
}
