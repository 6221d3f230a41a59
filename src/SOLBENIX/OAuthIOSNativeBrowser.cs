/*
 * iOS sign-in through the system browser. Get creates a pending promise and opens the
 * authorization URL. The native side later passes the redirect URL to RecieveIOSOpenUrl, which
 * settles the promise from the URL's fragment and clears it.
 */
using System;
using UnityEngine;

namespace SOLBENIX {
    class OAuthIOSNativeBrowser : MonoBehaviour, IOAuth {
        protected Promise<string> oauthPromise;

        public Promise<string> Get(Uri url) {
            if (oauthPromise == null) {
                oauthPromise = new Promise<string>();
                // The browser opens only when the "url" player preference is null or empty;
                // otherwise the promise waits for a reply without a new launch.
                bool skip = !String.IsNullOrEmpty(PlayerPrefs.GetString("url"));
                if(!skip) {
                Application.OpenURL(url.ToString());}
            }
            return oauthPromise;
        }

        // Called by ObjC
        void RecieveIOSOpenUrl(string urlString) {
            if (oauthPromise == null) {
                return;
            }
            var uri = new Uri(urlString);
            // The redirect URL must carry a fragment, because Substring(1) on an empty Fragment
            // throws.
            string encodedValues = uri.Fragment.Substring(1); // remove '#'
            var results = HttpUtil.ParseQueryParameters(encodedValues);
            string accessToken;
            if (results.TryGetValue("token", out accessToken)) {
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
