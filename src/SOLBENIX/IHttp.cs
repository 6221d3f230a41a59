using System;
using System.Collections.Generic;

namespace SOLBENIX {
  /// <summary>
  /// An HTTP client. HttpWWW and HttpWebGL send the requests; the decorators wrap another IHttp.
  /// Null options count as wanting the oauth token (HttpAuthenticator).
  /// </summary>
  public interface IHttp {
    Promise<IHttpResponse> Get(Uri url, HttpOptions options = null);
    Promise<IHttpResponse> Get(Uri url, Dictionary<string, string> headers, HttpOptions options = null);
    Promise<IHttpResponse> Post(Uri url, byte[] postData, HttpOptions options = null);
    Promise<IHttpResponse> Post(Uri url, byte[] postData, Dictionary<string, string> headers, HttpOptions options = null);
  }
}
