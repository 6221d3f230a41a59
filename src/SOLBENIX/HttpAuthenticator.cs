/*
 * Wraps an IHttp to require an OAuth token and add a Bearer header. A request counts as
 * authenticated when options is null or options.useAuthToken is true. Such a request fails with
 * HA-01 if no token is set; otherwise it is forwarded with an "authorization" header, but only
 * when the URL's host equals the bootstrap host. Other requests pass straight through without a
 * token check.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SOLBENIX {
  class HttpAuthenticator : IHttp {
    IHttp http;

    public HttpAuthenticator(IHttp http) {
      this.http = http;
    }

    public Promise<IHttpResponse> Get(Uri url, HttpOptions options = null) {
      // A null options counts as needing the token, while a default HttpOptions does not, because
      // useAuthToken defaults to false.
      if (options == null || options.useAuthToken) {
        // The request is wrapped in a lambda, so the token check runs before anything is sent.
        return MakeRequestIfValidToken(() => http.Get(url, GetHeaders(url, new Dictionary<string, string>()), options));
      } else {
        // Unauthenticated requests go through without any header added.
        return http.Get(url, options);
      }
    }
    public Promise<IHttpResponse> Get(Uri url, Dictionary<string, string> headers, HttpOptions options = null) {
      if (options == null || options.useAuthToken) {
        return MakeRequestIfValidToken(() => http.Get(url, GetHeaders(url, headers), options));
      } else {
        return http.Get(url, headers, options);
      }
    }
    public Promise<IHttpResponse> Post(Uri url, byte[] postData, HttpOptions options = null) {
      if (options == null || options.useAuthToken) {
        return MakeRequestIfValidToken(() => http.Post(url, postData, GetHeaders(url, new Dictionary<string, string>()), options));
      } else {
        return http.Post(url, postData, options);
      }
    }
    public Promise<IHttpResponse> Post(Uri url, byte[] postData, Dictionary<string, string> headers, HttpOptions options = null) {
      if (options == null || options.useAuthToken) {
        return MakeRequestIfValidToken(() => http.Post(url, postData, GetHeaders(url, headers), options));
      } else {
        return http.Post(url, postData, headers, options);
      }
    }

    private Promise<IHttpResponse> MakeRequestIfValidToken(Func<Promise<IHttpResponse>> func) {
      // Only a null token is rejected here; this check does not look at the target host.
      if (Settings.oauth.token == null) {
        Debug.Log("Error!");
        return Promise<IHttpResponse>.Err(new Error("No valid oauth token", "HA-01"));
      }
      return func();
    }

    private Dictionary<string, string> GetHeaders(Uri url, Dictionary<string, string> headers) {
      // Only attach the authorization header when communicating with the bootstrap host
      if (url.Host == ServiceProvider.Get().bootstrap.bootstrapUrl.Host &&
          Settings.oauth.token != null) {
        // The header is added to the caller's dictionary in place.
        headers["authorization"] = "Bearer " + Settings.oauth.token;
      }
      return headers;
    }
  }
}
