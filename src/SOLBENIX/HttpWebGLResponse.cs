using System;
using System.Collections.Generic;
using System.Text;
using SOLBENIX.JSON;

namespace SOLBENIX {
  /// <summary>
  /// The reply to a request HttpWebGL sent through the browser. Its parts are read from the browser
  /// by request id, after which the browser lets the request go.
  /// </summary>
  class HttpWebGLResponse : IHttpResponse {
    public HttpWebGLResponse(int requestId, Uri url) {
      this.url = url;
      status = GetStatus(requestId);
      error = GetError(requestId);
      bodyBytes = GetBody(requestId);
      bodyText = bodyBytes == null ? null : Encoding.UTF8.GetString(bodyBytes);
      headers = new Dictionary<string, List<string>>();
      ObjectParser.Load<Dictionary<string, string>>(GetHeaders(requestId)).MatchVal((received) => {
        foreach (var header in received) {
          headers[header.Key.ToLowerInvariant()] = new List<string> { header.Value };
        }
      });
      Release(requestId);
    }

    public Uri url { get; private set; }
    public int status { get; private set; }
    public string error { get; private set; }
    public Dictionary<string, List<string>> headers { get; private set; }
    public string bodyText { get; private set; }
    public byte[] bodyBytes { get; private set; }

    // Browser side of a WebGL build; outside the browser they answer as for a request that got no
    // response.
    private static int GetStatus(int requestId) {
      return 0;
    }

    private static string GetError(int requestId) {
      return null;
    }

    /// <summary>
    /// The headers as one JSON object of names and values.
    /// </summary>
    private static string GetHeaders(int requestId) {
      return "{}";
    }

    private static byte[] GetBody(int requestId) {
      return null;
    }

    private static void Release(int requestId) {
    }
  }
}
