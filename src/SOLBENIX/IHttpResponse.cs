using System;
using System.Collections.Generic;

namespace SOLBENIX {
  /// <summary>
  /// A finished request. status is 0 when no response arrived; error is null on success. Header
  /// names are lower case, and a header sent several times is one value joined with commas.
  /// </summary>
  public interface IHttpResponse {
    Uri url { get; }
    int status { get; }
    string error { get; }
    Dictionary<string, List<string>> headers { get; }
    string bodyText { get; }
    byte[] bodyBytes { get; }
  }
}
