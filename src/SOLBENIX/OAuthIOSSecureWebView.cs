/*
 * iOS sign-in inside a secure web view. Get creates the promise and a SecureWebViewIOS instance by
 * type name. The native side calls RecieveIOSOpenUrl with the redirect URL, which dismisses the
 * view and settles the promise from the fragment. It may instead call OnSecureWebView, the
 * callback name handed to the view, which rejects the promise as declined.
 */
using System;
using UnityEngine;

namespace SOLBENIX {
    class OAuthIOSSecureWebView : MonoBehaviour, IOAuth {
        protected Promise<string> oauthPromise;
        ISecureWebView webView = null;
        public Promise<string> Get(Uri url) {
            if (oauthPromise == null) {
                oauthPromise = new Promise<string>();
                // The view is created from its type name. Initialize gives it this object's name
                // and the callback method to message.
                webView = Utility.InstantiateClass<ISecureWebView>("SOLBENIX.SecureWebViewIOS");
                webView.Initialize(gameObject.name, "OnSecureWebView", url);
            }
            return oauthPromise;
        }

        // Called by ObjC
        void RecieveIOSOpenUrl(string urlString) {
            if(oauthPromise == null) {
                return;
            }
            // The view is dismissed before parsing, so it closes even when the reply then rejects.
            webView.Dismiss();
            webView = null;
            var uri = new Uri(urlString);
            string encodedValues = uri.Fragment.Substring(1); // remove '#'
            var results = HttpUtil.ParseQueryParameters(encodedValues);
            string accessToken;
            if (results.TryGetValue("token", out accessToken)) {
                oauthPromise.Accept(accessToken);
            } else {
                string error;
                if (results.TryGetValue("error", out error)) {
                    oauthPromise.Reject(new Error(error, "OASIOS-1"));
                } else {
                    oauthPromise.Reject(new Error("The sign-in reply holds neither a token nor an error", "OASIOS-1"));
                }
            }
            oauthPromise = null;
        }

        // Called by ObjC
        void OnSecureWebView() {
            // Rejects as declined and clears all state, so the next Get builds a new view.
            oauthPromise.Reject(new Error("User declined to authorize", "OAIOSSWV-1"));
            oauthPromise = null;
            webView = null;
        }
    }
}
