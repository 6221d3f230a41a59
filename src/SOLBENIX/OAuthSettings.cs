/*
 * Project asset that holds the sign-in configuration: an app id and redirect URL each for the
 * editor, iOS, Android, WebGL, Windows and macOS, plus the authorization and bootstrap URLs. The
 * appID and redirectUrl properties pick the pair for the running platform. Load returns a copy of
 * the asset from Resources, or a fresh default instance when none exists.
 */
using System;
using UnityEngine;

namespace SOLBENIX {
    [Serializable]
    public class OAuthSettings : ScriptableObject {
        public string editorAppID;
        public string editorRedirectUrl = "http://localhost:8888/";
        public string iosAppID;
        public string iosRedirectUrl;

        public string androidAppID;
        public string androidRedirectUrl;

        public string webglAppID;
        public string webglRedirectUrl;

        public string winAppID;
        public string winRedirectUrl = "http://localhost:8888/";

        public string macAppID;
        public string macRedirectUrl = "http://localhost:8888/";

        /// <summary>
        /// The web service: its sign-in page and the web API's entry point, whose host gets the token.
        /// </summary>
        public string authorizeUrl;
        public string bootstrapUrl;

        /// <summary>
        /// Both editor platforms share the editor values. Any platform not listed, such as Linux,
        /// gets null.
        /// </summary>
        public  string appID {
            get {
                switch (Application.platform) {
                    case RuntimePlatform.OSXEditor:
                    case RuntimePlatform.WindowsEditor:
                        return editorAppID;
                    case RuntimePlatform.IPhonePlayer:
                        return iosAppID;
                    case RuntimePlatform.Android:
                        return androidAppID;
                    case RuntimePlatform.WebGLPlayer:
                        return webglAppID;
                    case RuntimePlatform.WindowsPlayer:
                        return winAppID;
                    case RuntimePlatform.OSXPlayer:
                        return macAppID;
                }
                return null;
            } }

            /// <summary>
            /// Same platform mapping as appID. OAuthNative uses this value as its listener prefix
            /// and to match incoming request paths.
            /// </summary>
            public  string redirectUrl {
                get {
                switch (Application.platform) {
                    case RuntimePlatform.OSXEditor:
                    case RuntimePlatform.WindowsEditor:
                        return editorRedirectUrl;
                    case RuntimePlatform.IPhonePlayer:
                        return iosRedirectUrl;
                    case RuntimePlatform.Android:
                        return androidRedirectUrl;
                    case RuntimePlatform.WebGLPlayer:
                        return webglRedirectUrl;
                    case RuntimePlatform.WindowsPlayer:
                        return winRedirectUrl;
                    case RuntimePlatform.OSXPlayer:
                        return macRedirectUrl;
                }
                return null;
            }
        }


        /// <summary>
        /// Built from the current platform's app id, so each app id gets its own key. It reads
        /// Settings.oauth, which must be loaded before this is used.
        /// </summary>
        public static string tokenKey { get { return "solbenix_oauth_token_" + Settings.oauth.appID; } }

        // In the special case of the editor OAuthSettings instance,
        // return a clone of it so the user can make adjustments.
        // Assumes that OAuthSettings was initialized by either
        //   [MenuItem("SOLBENIX/Initialize OAuthSettings...")] or
        //   [CreateAssetMenu] in OAuthSettingsEditor.cs
        public static OAuthSettings Load() {
            // Resources.Load takes a path relative to a Resources folder, without the extension,
            // so the bare asset name is used.
            var instance = Resources.Load<OAuthSettings>(assetFile);
            if(instance == null) {
                // When no asset is found, a new instance keeps the field defaults: every app id is
                // null, and only the editor, Windows and macOS redirect URLs have values.
                return CreateInstance<OAuthSettings>();
            }
            // The clone is shallow, but its fields are strings, so assigning new values on the
            // copy leaves the loaded asset unchanged.
            return instance.MemberwiseClone() as OAuthSettings;
        }
        public const string assetFile = "OAuthSettings";
        public const string assetPath = "Assets/SytaLix/Resources/OAuthSettings.asset";

        /// <summary>
        /// Kept out of serialization, so a token held at runtime is not saved into the asset.
        /// </summary>
        [NonSerialized]
        internal string token = null;
    }
}
