/*
 * Keeps cookies across requests made through a wrapped IHttp, because the underlying transport
 * does not handle them. Every Get or Post first writes the stored cookies for the URL into a
 * "cookie" header. It then forwards the request. When the response succeeds, its Set-Cookie
 * headers are parsed into the shared CookieContainer, so later requests to matching URLs carry
 * those cookies.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Globalization;
using System.Text.RegularExpressions;

namespace SOLBENIX {
  class Cookies : IHttp {
    /// <summary>
    /// The one cookie store for this wrapper; it is filled by ParseCookies and read by
    /// AddCookieHeader on every request.
    /// </summary>
    CookieContainer _cookieContainer = new CookieContainer();
    IHttp _http;

    public Cookies(IHttp http)
    {
      _http = http;
    }

    public Promise<IHttpResponse> Get(Uri url, HttpOptions options = null)
    {
      return Get(url, new Dictionary<string, string>(), options);
    }

    public Promise<IHttpResponse> Get(Uri url, Dictionary<string, string> headers, HttpOptions options = null)
    {
      // Cookies are attached before the request goes out and parsed from the response afterwards,
      // so a cookie set by this response only reaches the next request.
      return ListenToParseCookies(_http.Get(url, AddCookieHeader(headers, url), options), url);
    }

    public Promise<IHttpResponse> Post(Uri url, byte[] postData, HttpOptions options = null)
    {
      return Post(url, postData, new Dictionary<string, string>(), options);
    }

    public Promise<IHttpResponse> Post(Uri url, byte[] postData, Dictionary<string, string> headers, HttpOptions options = null)
    {
      return ListenToParseCookies(_http.Post(url, postData, AddCookieHeader(headers, url), options), url);
    }

    Dictionary<string, string> AddCookieHeader(Dictionary<string, string> headers, Uri url)
    {
      // This overwrites any "cookie" header the caller supplied and changes the caller's
      // dictionary in place.
      headers["cookie"] = _cookieContainer.GetCookieHeader(url);
      return headers;
    }

    Promise<IHttpResponse> ListenToParseCookies(Promise<IHttpResponse> promise, Uri url)
    {
      // MatchVal only reacts to a successful response; the same promise is returned, so callers
      // get the response unchanged.
      promise.MatchVal((response) => {
        List<string> setCookieHeaders;
        if (response.headers.TryGetValue("set-cookie", out setCookieHeaders)) {
          ParseCookies(setCookieHeaders, url.Host);
        }
      });
      return promise;
    }

    void ParseCookies(List<string> cookies, string strHost) {
      // Cookie parsing happens here because Unity seems to ignore them for us.
      // http://cgi.netscape.com/newsref/std/cookie_spec.html

        // Used to treat multiple comma seperated Set-Cookies as a single Set-Cookie.
      const string COMMA_BETWEEN_COOKIES = @",\s(?!\d)";

      Dictionary<string, HandleCookieValue> cookieHandlers = new Dictionary<string, HandleCookieValue>() {
        {"expires", (name, value, cookie) => {
          // Substring(5) skips a leading weekday and comma such as "Wed, ", leaving e.g.
          // "09-Jun-21 10:18:14 UTC" or "09 Jun 2021 10:18:14 GMT".
          DateTime d = DateTime.ParseExact(value.Substring(5), new[] { "d-MMM-y HH:mm:ss 'UTC'", "d MMM yyyy HH:mm:ss 'GMT'" }, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);
          // A parsed year before 2000 is moved forward a century, e.g. 1921 becomes 2021.
          if (d.Year < 2000)  {
            d = d.AddYears(100);
          }
          cookie.Expires = d;
        }},
		{"max-age", (name, value, cookie) => {
		}},
		{"domain", (name, value, cookie) => {
			cookie.Domain = value;
		}},
		{"path", (name, value, cookie) => {
			cookie.Path = value;
		}}
      };

      // Any key that is not a known attribute is taken as the cookie's name and value, so if a
      // string has several such pairs, the last one wins.
      HandleCookieValue defaultHandler = (name, value, cookie) => {
        cookie.Name = name;
        cookie.Value = value;
      };

      // The comma must be followed by whitespace and a non-digit, so "a=1, b=2" splits into two
      // cookies, while "expires=Wed, 09-Jun-21 ..." stays whole because a digit follows "Wed, ".
      Regex commaMatcher = new Regex(COMMA_BETWEEN_COOKIES);

      foreach (string rawCookie in cookies) {
        if (rawCookie == null) {
          // A server apparently sent an empty Set-Cookie
          continue;
        }

        string[] splitCookies = commaMatcher.Split(rawCookie);

        foreach (string cookieString in splitCookies) {
          Cookie cookie = new Cookie();
          // The domain defaults to the request host and is replaced only if a "domain" attribute
          // is present.
          cookie.Domain = strHost;

          foreach (string cookieMetaData in cookieString.Split(';')) {
            string[] keyValueSets = cookieMetaData.Split(new char[] {'='}, 2);
            // Parts without '=', such as a bare flag attribute, are skipped.
            if (keyValueSets.Length == 2) {
              // The lookup is case-insensitive through ToLower, but the handler receives the
              // untrimmed-case key, so the cookie name keeps its original casing.
              string attributeName = keyValueSets[0].Trim().ToLower();
              string attributeValue = keyValueSets[1].Trim();
              HandleCookieValue handler;
              if (!cookieHandlers.TryGetValue(attributeName, out handler)) {
                handler = defaultHandler;
              }
              handler(keyValueSets[0].Trim(), attributeValue, cookie);
            }
          }
          _cookieContainer.Add(cookie);
        }
      }
    }

    private delegate void HandleCookieValue(string name, string value, Cookie cookie);
  }
}
