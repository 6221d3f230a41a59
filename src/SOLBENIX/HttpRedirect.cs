/*
 * Follows HTTP redirects over a wrapped IHttp. Each response with a 3xx status and a "location"
 * header causes a new request to that location through this class. That request can redirect
 * again. The result is the first response that is not such a redirect. POST requests are resent as
 * POST with the same body, except on 303, which becomes a GET.
 */
using System;
using System.Collections.Generic;

namespace SOLBENIX {
  public class HttpRedirect : IHttp {
    IHttp http;

    public HttpRedirect(IHttp http) {
      this.http = http;
    }

    public Promise<IHttpResponse> Get(Uri url, HttpOptions options = null) {
      return Get(url, new Dictionary<string, string>(), options);
    }

    public Promise<IHttpResponse> Get(Uri url, Dictionary<string, string> headers, HttpOptions options = null) {
      return http.Get(url, headers, options).Then((response) => {
        List<string> locationHeaders = null;
        // A 3xx response without a location header is returned as it is; only the first location
        // value is used.
        if (response.status >= 300 && response.status < 400 && response.headers.TryGetValue("location", out locationHeaders)) {
          // A relative location is resolved against the URL that was asked for.
          return Get(new Uri(url, locationHeaders[0]), headers, options);
        } else {
          // Non-redirect responses are wrapped in a resolved promise so both branches return the
          // same type for Then.
          return Promise<IHttpResponse>.Val(response);
        }
      });
    }

    public Promise<IHttpResponse> Post(Uri url, byte[] postData, HttpOptions options = null) {
      return Post(url, postData, new Dictionary<string, string>(), options);
    }

    public Promise<IHttpResponse> Post(Uri url, byte[] postData, Dictionary<string, string> headers, HttpOptions options = null) {
      return http.Post(url, postData, headers, options).Then((response) => {
        List<string> locationHeaders = null;
        if (response.status >= 300 && response.status < 400 && response.headers.TryGetValue("location", out locationHeaders)) {
          if (response.status == 303) {
            // 303 changes method to GET
            return Get(new Uri(url, locationHeaders[0]), headers, options);
          } else {
            // Other 3xx codes resend the same body and headers to the new location.
            return Post(new Uri(url, locationHeaders[0]), postData, headers, options);
          }
        } else {
          return Promise<IHttpResponse>.Val(response);
        }
      });
    }
  }
}
