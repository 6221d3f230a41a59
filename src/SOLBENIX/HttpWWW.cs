/*
 * Sends GET and POST requests with Unity's WWW class, run as a coroutine on this MonoBehaviour.
 * Each public method returns a promise. The request coroutine fills that promise once the request
 * finishes. HttpOptions are accepted but ignored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SOLBENIX {
  public class HttpWWW : MonoBehaviour, IHttp {
    public Promise<IHttpResponse> Get(Uri url, HttpOptions options = null) {
      return Request("GET", url);
    }
    public Promise<IHttpResponse> Get(Uri url, Dictionary<string, string> headers, HttpOptions options = null) {
      return Request("GET", url, headers);
    }
    public Promise<IHttpResponse> Post(Uri url, byte[] postData, HttpOptions options = null) {
      return Request("POST", url, new Dictionary<string, string>(), postData);
    }
    public Promise<IHttpResponse> Post(Uri url, byte[] postData, Dictionary<string, string> headers, HttpOptions options = null) {
      return Request("POST", url, headers, postData);
    }

    private Promise<IHttpResponse> Request(string method, Uri url) {
      return Request(method, url, new Dictionary<string, string>());
    }
    private Promise<IHttpResponse> Request(string method, Uri url, Dictionary<string, string> headers, byte[] postData = null) {
      Promise<IHttpResponse> promise = new Promise<IHttpResponse>();
      StartCoroutine(RequestCoroutine(method, url, headers, promise, postData));
      return promise;
    }
    private IEnumerator RequestCoroutine(string method, Uri url, Dictionary<string, string> headers, Promise<IHttpResponse> promise, byte[] postData = null) {
      // The method is passed as a "METHOD" header entry, which also writes into the caller's
      // dictionary.
      headers["METHOD"] = method;
      WWW wwwRequest = new WWW(url.AbsoluteUri, postData, headers);
      // Yielding the WWW object makes the coroutine resume after the request completes.
      while (!wwwRequest.isDone) {
        yield return wwwRequest;
      }
      // The promise is only ever accepted, never rejected here, so failures reach the caller
      // inside the wrapped response.
      promise.Accept(new HttpWWWResponse(wwwRequest));
    }
  }
}
