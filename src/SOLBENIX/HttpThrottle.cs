/*
 * Limits how many requests run at once through a wrapped IHttp. A request starts at once while
 * fewer than max are outstanding. Otherwise its details and promise wait in a FIFO queue. Each
 * finished request calls Resolve, which lowers the count and starts the oldest queued request.
 * That request's result is then forwarded to the promise the caller already holds.
 */
using System;
using System.Collections.Generic;

namespace SOLBENIX {
  public class HttpThrottle : IHttp {
    IHttp http;

    Queue<RequestData> queue;
    /// <summary>
    /// The number of requests started but not yet settled; it stays at most max.
    /// </summary>
    int outstanding;
    int max;

    public HttpThrottle(IHttp http, int max) {
      this.http = http;

      this.queue = new Queue<RequestData>();
      this.outstanding = 0;
      this.max = max;
    }

    public Promise<IHttpResponse> Get(Uri url, HttpOptions options = null) {
      return Get(url, new Dictionary<string, string>(), options);
    }

    public Promise<IHttpResponse> Get(Uri url, Dictionary<string, string> headers, HttpOptions options = null) {
      return Request(RequestType.GET, url, headers, null, options);
    }

    public Promise<IHttpResponse> Post(Uri url, byte[] postData, HttpOptions options = null) {
      return Post(url, postData, new Dictionary<string, string>(), options);
    }

    public Promise<IHttpResponse> Post(Uri url, byte[] postData, Dictionary<string, string> headers, HttpOptions options = null) {
      return Request(RequestType.POST, url, headers, postData, options);
    }

    private Promise<IHttpResponse> Request(RequestType type, Uri url, Dictionary<string, string> headers, byte[] postData, HttpOptions options) {
      Promise<IHttpResponse> promise = new Promise<IHttpResponse>();
      // With max of 0 or less nothing starts here, and requests only queue.
      if (outstanding < max) {
        ++outstanding;

        Promise<IHttpResponse> promiseFromRequest = null;
        if (type == RequestType.GET) {
          promiseFromRequest = http.Get(url, headers, options);
        } else if (type == RequestType.POST) {
          promiseFromRequest = http.Post(url, postData, headers, options);
        }
        
        promiseFromRequest.Match((response) => {
          // Resolve runs before the caller's promise settles, so the slot is freed and the next
          // queued request started first.
          Resolve();
          promise.Accept(response);
        }, (error) => {
          Resolve();
          promise.Reject(error);
        });
      } else {
        queue.Enqueue(new RequestData() {
          type = type,
          url = url,
          headers = headers,
          options = options,
          postData = postData,
          promise = promise
        });
      }
      return promise;
    }

    private void Resolve() {
      // The decrement comes first, so the Get or Post below passes the outstanding-below-max check
      // in Request and starts at once instead of queueing again.
      --outstanding;
      if (queue.Count > 0) {
        RequestData request = queue.Dequeue();
        if (request.type == RequestType.GET) {
          Get(request.url, request.headers, request.options).Match((response) => {
            request.promise.Accept(response);
          }, (error) => {
            request.promise.Reject(error);
          });
        } else {
          Post(request.url, request.postData, request.headers, request.options).Match((response) => {
            request.promise.Accept(response);
          }, (error) => {
            request.promise.Reject(error);
          });
        }
      }
    }

    /// <summary>
    /// A queued request, with everything needed to start it later and the promise already returned
    /// to its caller.
    /// </summary>
    private class RequestData {
      public RequestType type;
      public Uri url;
      public Dictionary<string, string> headers;
      public HttpOptions options;
      public byte[] postData;
      public Promise<IHttpResponse> promise;
    }
    private enum RequestType {
      GET,
      POST
    }
  }
}
