using System;
using SOLBENIX.JSON;
namespace SOLBENIX {

/// a service that fetches JSON blobs over HTTP and deserializes them into DefT values.
internal class JsonLoader {
    public JsonLoader() {
    }

    /// load a URL, deserialize it from JSON, and resolves the resulting DefT.
    public Promise<DefT> Load<DefT>(Uri url) where DefT : class {
      // The second argument to Get is passed as null; the pending response is handed to the
      // overload below, so both entry points report errors the same way.
      Promise<IHttpResponse> httpPromise = ServiceProvider.Get().http.
          Get(url, null);
      return Load<DefT>(httpPromise, url);
    }

    /// given a pending http load, and the url it's loading, deserialize what
    /// it loads from JSON and resolves the resulting DefT.
    public Promise<DefT> Load<DefT>(Promise<IHttpResponse> httpPromise, Uri url) where DefT : class {
      // The returned promise settles exactly once: rejected with one of the JL codes, or accepted
      // with the parsed value.
      Promise<DefT> defLoaded = new Promise<DefT>();
      httpPromise.Match(delegate(IHttpResponse response) {
        // A transport error takes precedence over the status code, so JL-1 is reported even when
        // the status looks like a success.
        if (response.error != null) {
          defLoaded.Reject(new Error(
              "JSON URL "+url+" failed to load with status code "+response.status+": "+response.error,
              "JL-1"));
        } else if (response.status < 200 || response.status >= 300) {
          defLoaded.Reject(new Error(
              "JSON URL "+url+" failed to load with status code "+response.status+": "+response.error,
              "JL-2"));
        } else {
          string text = response.bodyText;
          // A null or empty body is rejected before parsing, so the parser never sees an empty
          // document.
          if (text == null || text == "") {
            defLoaded.Reject(new Error(
                "JSON URL " + url + " with status code " + response.status + " contained no response body",
                "JL-3"));
          } else {
            ObjectParser.Load<DefT>(text).
            Match(delegate(DefT def) {
              defLoaded.Accept(def);
            }, delegate(Error err)
            {
              // Parser errors are wrapped so the caller sees which URL failed, under code JL-4.
              defLoaded.Reject(new Error("JSON URL "+url+" failed to parse: "+err, "JL-4"));
            });
          }
        }
      }, defLoaded.Reject);
      return defLoaded;
    }
}
}
