/*
 * Fetches the URL through the shared http service and resolves with a decoded texture. It rejects
 * with TL-1 for an error or a non-2xx status, TL-2 for an empty body and TL-3 for bytes that do
 * not decode; when the http promise itself rejects, its error is passed on unchanged.
 */
using System;
using UnityEngine;

namespace SOLBENIX {
    /// <summary>
    /// Loads an image over HTTP into a texture.
    /// </summary>
    class TextureLoader {
        public Promise<Texture2D> Load(Uri url) {
            var promise = new Promise<Texture2D>();
            ServiceProvider.Get().http.Get(url, null).Match(response => {
                // Only statuses 200 to 299 pass, so a 304 or a 404 rejects as TL-1 even when it
                // carries a body.
                if (response.error != null || response.status < 200 || response.status > 299) {
                    promise.Reject(new Error("Texture URL " + url + " failed to load with status code " + response.status + ": " + response.error, "TL-1"));
                    return;
                }
                if (response.bodyBytes == null || response.bodyBytes.Length == 0) {
                    promise.Reject(new Error("Texture URL " + url + " contained no response body", "TL-2"));
                    return;
                }
                // The size is replaced by the image's own when it decodes.
                var texture = new Texture2D(2, 2);
                if (!texture.LoadImage(response.bodyBytes)) {
                    promise.Reject(new Error("Texture URL " + url + " is not a readable image", "TL-3"));
                    return;
                }
                promise.Accept(texture);
            }, err => promise.Reject(err));
            // The returned promise is still pending here and is settled later by one of the
            // callbacks.
            return promise;
        }
    }
}
