using System;
using UnityEngine;

namespace SOLBENIX {
    /// <summary>
    /// iOS sign-in in an embedded web view that reports the redirect to OnWebView.
    /// </summary>
    class OAuthWebViewIOS : MonoBehaviour, IOAuth {
        private Promise<string> oauthPromise;
        IWebView webView = null;

        public Promise<string> Get(Uri url) {
            if(oauthPromise == null) {
                oauthPromise = new Promise<string>();
                webView = Utility.InstantiateClass<IWebView>("SOLBENIX.WebViewIOS");
                webView.Initialize(gameObject.name, "OnWebView", new Uri(Settings.oauth.iosRedirectUrl, UriKind.Relative));
                webView.SetVisibility(true);
                webView.LoadUrl(url);
            }
            return oauthPromise;
        }

        /// <summary>
        /// Name differs from Unity's OnDestroy, so Unity never calls it.
        /// </summary>
        void OnDestory() {
            webView.OnDestroy();
        }

        void OnWebView(string oauthUrlString) {
            webView.SetVisibility(false);
            // Parsed as relative and the fragment is read, which requires a "#" in the string.
            var uri             = new Uri(oauthUrlString, UriKind.Relative);
            string encodedValues = uri.Fragment.Substring(1); // remove '#'
            var results = HttpUtil.ParseQueryParameters(encodedValues);
            string accessToken;
            if(results.TryGetValue("token", out accessToken)) {
                oauthPromise.Accept(accessToken);
            } else {
                string error;
                if (results.TryGetValue("error", out error)) {
                    oauthPromise.Reject(new Error(error, "OAI-1"));
                }
            }
            oauthPromise = null;
        }
    }
}
