/*
 * iOS sign-in inside an embedded web view. Get creates the view, shows it and loads the
 * authorization URL, and the view reports back through OnWebView. That callback hides the view,
 * settles the promise from the reply's fragment, and clears the promise so a new attempt can
 * start.
 */
using System;
using UnityEngine;

namespace SOLBENIX {
    class OAuthWebViewIOS : MonoBehaviour, IOAuth {
        private Promise<string> oauthPromise;
        IWebView webView = null;

        public Promise<string> Get(Uri url) {
            if(oauthPromise == null) {
                oauthPromise = new Promise<string>();
                webView = Utility.InstantiateClass<IWebView>("SOLBENIX.WebViewIOS");
                webView.Initialize(gameObject.name, "OnWebView", new Uri(Settings.oauth.iosRedirectUrl));
                webView.SetVisibility(true);
                webView.LoadUrl(url);
            }
            return oauthPromise;
        }

        /// <summary>
        /// Unity calls it when the object goes; the view exists only once Get has run.
        /// </summary>
        void OnDestroy() {
            webView?.OnDestroy();
        }

        void OnWebView(string oauthUrlString) {
            // The view is hidden, not destroyed, so the instance stays until OnDestroy or until a
            // later Get replaces it.
            webView.SetVisibility(false);
            // The fragment is read, which requires a "#" in the string.
            var uri             = new Uri(oauthUrlString);
            string encodedValues = uri.Fragment.Substring(1); // remove '#'
            // A "token" value accepts the promise; otherwise the "error" value, or a generic
            // message, rejects it.
            var results = HttpUtil.ParseQueryParameters(encodedValues);
            string accessToken;
            if(results.TryGetValue("token", out accessToken)) {
                oauthPromise.Accept(accessToken);
            } else {
                string error;
                if (results.TryGetValue("error", out error)) {
                    oauthPromise.Reject(new Error(error, "OAI-1"));
                } else {
                    oauthPromise.Reject(new Error("The sign-in reply holds neither a token nor an error", "OAI-1"));
                }
            }
            oauthPromise = null;
        }
    }
}
