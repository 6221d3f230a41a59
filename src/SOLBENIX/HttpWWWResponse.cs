using System;
using System.Collections.Generic;
using UnityEngine;

namespace SOLBENIX {
  /// <summary>
  /// The response of a finished WWW. The status comes from the "STATUS" line WWW puts among the
  /// response headers, e.g. "HTTP/1.1 404 Not Found", and is 0 without one.
  /// </summary>
  class HttpWWWResponse : IHttpResponse {
    public HttpWWWResponse(WWW www) {
      url = new Uri(www.url);
      error = www.error;
      bodyText = www.text;
      bodyBytes = www.bytes;
      headers = new Dictionary<string, List<string>>();
      foreach (var header in www.responseHeaders) {
        headers[header.Key.ToLowerInvariant()] = new List<string> { header.Value };
      }
      string statusLine;
      if (www.responseHeaders.TryGetValue("STATUS", out statusLine)) {
        string[] parts = statusLine.Split(' ');
        int code;
        if (parts.Length > 1 && int.TryParse(parts[1], out code)) {
          status = code;
        }
      }
    }

    public Uri url { get; private set; }
    public int status { get; private set; }
    public string error { get; private set; }
    public Dictionary<string, List<string>> headers { get; private set; }
    public string bodyText { get; private set; }
    public byte[] bodyBytes { get; private set; }
  }
}
