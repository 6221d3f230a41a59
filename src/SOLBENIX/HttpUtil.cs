/*
 * Helpers for building and reading URL query strings.
 */
using System;
using System.Collections.Generic;

namespace SOLBENIX {
  public static class HttpUtil {
    public static Uri AddQueryParameter(this Uri url, string name, string val) {
      // The URL is split at its first '?' only, so a '?' inside the query stays part of the query.
      string[] urlQP = url.ToString().Split(new char[] {'?'}, 2);
      return new Uri(urlQP[0]+"?"+
        ((urlQP.Length < 2 || urlQP[1].Length == 0) ? "" : urlQP[1]+"&")+
        name+"="+val,
        url.IsAbsoluteUri ? UriKind.Absolute : UriKind.Relative
      );
    }

    public static Dictionary<string, string> ParseQueryParameters(string queryParamStr) {
      Dictionary<string, string> queryParams = new Dictionary<string, string>();
      // An empty input yields one entry with an empty name and an empty value.
      string[] encodedParams = queryParamStr.Split('&');
      foreach (string encodedParam in encodedParams) {
        string[] nameValuePair = encodedParam.Split(new char[] {'='}, 2);
        // A name without '=' gets an empty value. Later duplicates overwrite earlier ones.
        queryParams[nameValuePair[0]] = nameValuePair.Length > 1 ? nameValuePair[1] : "";
      }
      return queryParams;
    }
  }
}
