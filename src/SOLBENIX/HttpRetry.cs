/*
 * Retries a GET once on a server error or a zero status, which is treated as a failed request. The
 * wrapper returns its own promise. It resolves with the first response if that response is fine,
 * or otherwise with the single retry's result, whatever that is. POST requests pass through
 * without any retry.
 */
using System;
using System.Collections.Generic;

namespace SOLBENIX {
  public class HttpRetry : IHttp {
    IHttp http;

    public HttpRetry(IHttp http) {
      this.http = http;
    }

    public Promise<IHttpResponse> Get(Uri url, HttpOptions options = null) {
      return Get(url, new Dictionary<string, string>(), options);
    }

    public Promise<IHttpResponse> Get(Uri url, Dictionary<string, string> headers, HttpOptions options = null) {
      // We return a new Promise here to represent retries
      Promise<IHttpResponse> promise = new Promise<IHttpResponse>();

      http.Get(url, headers, options).Match((response) => {
        // The server may be temporarily busy, retry
        if ((response.status >= 500 && response.status < 600) || response.status == 0) {
          if (response.error != null) {
            UnityEngine.Debug.Log("Loading "+url+" failed with status code "+response.status+": "+response.error+"\nRetrying...");
          } else {
            UnityEngine.Debug.Log("Loading "+url+" failed with status code "+response.status+"\nRetrying...");
          }

          http.Get(url, headers, options).Match((retryResponse) => {
            // The retry's response is accepted even if it is another error status, so there are at
            // most two attempts.
            promise.Accept(retryResponse);
          }, (error) => {
            promise.Reject(error);
          });
        } else {
          promise.Accept(response);
        }
      }, (error) => {
        // A rejected promise, as opposed to an error status, is passed on without retrying.
        promise.Reject(error);
      });

      return promise;
    }

    public Promise<IHttpResponse> Post(Uri url, byte[] postData, HttpOptions options = null) {
      // POST bodies are not retried.
      return http.Post(url, postData, options);
    }
    public Promise<IHttpResponse> Post(Uri url, byte[] postData, Dictionary<string, string> headers, HttpOptions options = null) {
      return http.Post(url, postData, headers, options);
    }
  }
}
