using System;

namespace SOLBENIX {
  /// <summary>
  /// Wraps the native iOS secure sign-in view through an opaque handle, as WebViewIOS does; an
  /// IntPtr.Zero handle means there is no view. Created by name in OAuthIOSSecureWebView.
  /// </summary>
  class SecureWebViewIOS : ISecureWebView {
    private IntPtr view;

    // Native side of an iOS build; outside iOS no view opens.
    private static IntPtr Init(string gameObject, string functionName, string url) {
      return IntPtr.Zero;
    }

    private static void Dismiss(IntPtr instance) {
    }

    public void Initialize(string gameObjectName, string functionName, Uri url) {
      view = Init(gameObjectName, functionName, url.AbsoluteUri);
    }

    public void Dismiss() {
      if (view == IntPtr.Zero) {
        return;
      }
      Dismiss(view);
      view = IntPtr.Zero;
    }
  }
}
