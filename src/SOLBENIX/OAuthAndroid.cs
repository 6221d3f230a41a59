/*
 * Android sign-in. Get opens the authorization URL in the external browser and returns a pending
 * promise. The platform later calls ReceiveAndroidOAuthResponse with the encoded reply, which
 * settles that promise and clears it.
 */
using System;
using UnityEngine;

namespace SOLBENIX {
    class OAuthAndroid : MonoBehaviour, IOAuth {
        private Promise<string> oauthPromise;

        /// <summary>
        /// Calls made while a sign-in is pending return the same promise without opening the
        /// browser again.
        /// </summary>
        public Promise<string> Get(Uri url) {
            if (oauthPromise == null) {
                oauthPromise = new Promise<string>();
                Application.OpenURL(url.ToString());
            }
            return oauthPromise;
        }

        // Called by JNI
        public void ReceiveAndroidOAuthResponse(string encodedValues) {
            // Ignores responses that arrive when no sign-in is pending.
            if (oauthPromise == null) {
                return;
            }
            // The reply is query-string encoded: a "token" value accepts the promise; otherwise
            // the "error" value, or a generic message, rejects it.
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

            // Allow multiple android attempts
            oauthPromise = null;
        }
    }
}
