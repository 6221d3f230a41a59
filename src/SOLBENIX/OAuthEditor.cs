/*
 * In the editor, each sign-in is handed to an OAuthNative component, added to the same GameObject
 * on the first Get and reused afterwards.
 */
using System;
using UnityEngine;

namespace SOLBENIX {
    class OAuthEditor : MonoBehaviour, IOAuth {
        IOAuth nativeOAuth = null;
        public OAuthEditor() {
        }

        public Promise<string> Get(Uri url) {
            if(nativeOAuth == null) {
                nativeOAuth = gameObject.AddComponent<OAuthNative>();
            }
            return nativeOAuth.Get(url);
        }
    }
}
