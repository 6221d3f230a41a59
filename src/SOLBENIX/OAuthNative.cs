/*
 * Desktop and editor sign-in through a local HTTP listener. Get opens the authorization URL in the
 * browser and listens on the configured redirect URL. The listener callback runs on a worker
 * thread, so it only stores the token or error in fields; Update then settles the promise on the
 * main thread and clears it. The browser's first request to the redirect URL gets a page whose
 * script resends the URL fragment as a query to a token path, because the fragment never reaches
 * the server. The reply to that token path stops the listener.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using SOLBENIX.JSON;
using UnityEngine;

// Should be used for standalone builds, all platforms except iOS/Android
namespace SOLBENIX {
    class OAuthNative : MonoBehaviour, IOAuth {
        private Promise<string> oauthPromise;
        /// <summary>
        /// Written by the listener thread, then read and cleared by Update. A non-null value means
        /// a reply is waiting to be delivered.
        /// </summary>
        private string token = null;
        private Error error = null;

        public Promise<string> Get(Uri url) {
            if (oauthPromise == null) {
                oauthPromise = new Promise<string>();
                StartHttpListener();
                // Browser will redirect from /authorize to redirect_uri with fragment info
                Application.OpenURL(url.ToString());
            }
            return oauthPromise;
        }

        /// <summary>
        /// The token takes priority when both fields are set. Each branch clears the promise, so a
        /// later Get starts a new listener.
        /// </summary>
        private void Update() {
            if(token  != null) {
                oauthPromise.Accept(token);
                token = null;
                oauthPromise = null;
            }
            else if(error != null) {
                oauthPromise.Reject(error);
                error = null;
                oauthPromise = null;
            }
        }

        /// <summary>
        /// If HttpListener is unsupported, the promise is rejected at once, and Get still returns
        /// it. The redirect URL must be a valid listener prefix ending in '/', or Add throws.
        /// </summary>
        void StartHttpListener() {
            if (!HttpListener.IsSupported) {
                oauthPromise.Reject(new Error("HttpListener is not available", "OAN-2"));
                return;
            }

            // remote url + localhost port
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(Settings.oauth.redirectUrl);
            listener.Start();
            listener.BeginGetContext(ListenerCallback, listener);

        }

        private void ListenerCallback(IAsyncResult result) {
            // The listener travels in AsyncState, so each callback either re-arms or closes the
            // same instance.
            var listener = (HttpListener)result.AsyncState;

            var context = listener.EndGetContext(result);

            var request = context.Request;
            var response = context.Response;

            // The query and fragment are dropped before comparing, and the comparison is an exact
            // string match. The redirect setting must therefore be written exactly as Uri formats
            // it. For example, a request to the redirect URL plus "token/?token=abc" reduces to
            // the redirect URL plus "token/".
            var currentUrl = request.Url.GetLeftPart(UriPartial.Path);
            bool restart = true;

            // First leg: the page script builds the redirect URL plus "token/?" plus the fragment
            // without its '#', and navigates there.
            if(Settings.oauth.redirectUrl == currentUrl) {
                // cannot access urlFragment. get around this restriction by taking it off fragment and routing it to a token url.
                string responseString = @"
                    <HTML>
                        <BODY> 
                            <script language='javascript'>
                                window.location.assign(
                                    """ + Settings.oauth.redirectUrl + @"token/?"" + window.location.hash.substring(1)
                                );
                            </script>
                        </BODY>
                    </HTML>";

                WriteResponse(response, responseString);
            }
            else if (Settings.oauth.redirectUrl + "token/" == currentUrl) {
                // Second leg: answer the browser, stop listening, and hand Update the token, or an
                // Error built from the "error" value, which may be null.
                string responseString = @"
                    <HTML>
                        <BODY>
                            Connection successful. You can close this window and return to your app.
                        </BODY>
                    </HTML>";

                WriteResponse(response, responseString);
                restart = false;
                if (request.QueryString.Get("token") != null) {
                    token = request.QueryString.Get("token");
                }
                else {
                    error = new Error(request.QueryString.Get("error"), "OAN-1");
                }
            }
            else {
                // Any other path gets an empty 200, and the listener keeps waiting.
                response.StatusCode = 200;
                context.Response.StatusDescription = "OK";
            }
            context.Response.Close();

            if (restart) {
                listener.BeginGetContext(ListenerCallback, listener);
            }
            else {
                listener.Close();
            }
        }

        /// <summary>
        /// The length is set before writing; the stream is closed later by the caller's
        /// Response.Close.
        /// </summary>
        void WriteResponse(HttpListenerResponse response, string responseString) {
            var buffer = Encoding.UTF8.GetBytes(responseString);
            response.ContentLength64 = buffer.Length;
            var output = response.OutputStream;
            output.Write(buffer, 0, buffer.Length);
        }
    }
}
