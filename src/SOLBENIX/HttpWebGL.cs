/*
 * Implements IHttp for WebGL by funnelling every GET and POST overload into Request. Request
 * serialises headers and options to strings, registers a callback with the external callback
 * service and returns a promise. The promise is accepted with an HttpWebGLResponse when that
 * callback fires; it is never rejected here.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SOLBENIX.JSON;

namespace SOLBENIX
{
	public class HttpWebGL : IHttp
	{
		public HttpWebGL()
		{
		}

		public Promise<IHttpResponse> Get(Uri url, HttpOptions options = null)
		{
			return Request("GET", url, new Dictionary<string, string>(), null, options);
		}

		public Promise<IHttpResponse> Get(Uri url, Dictionary<string, string> headers, HttpOptions options = null)
		{
			return Request("GET", url, headers, null, options);
		}

		public Promise<IHttpResponse> Post(Uri url, byte[] postData, HttpOptions options = null)
		{
			return Request("POST", url, new Dictionary<string, string>(), postData, options);
		}

		public Promise<IHttpResponse> Post(Uri url, byte[] postData, Dictionary<string, string> headers, HttpOptions options = null)
		{
			return Request("POST", url, headers, postData, options);
		}

		private Promise<IHttpResponse> Request(string method, Uri url, Dictionary<string, string> headers, byte[] postData = null, HttpOptions options = null)
		{
			// Null options become defaults, so ObjectParser.Save always has an object to
			// serialise.
			options = (options == null) ? new HttpOptions() : options;

			var promise = new Promise<IHttpResponse>();

			string headersStr = ObjectParser.Save(headers);
			string optionsStr = ObjectParser.Save(options);

			int requestId = 0;

			// The lambda captures requestId as a variable, so it reports the id assigned after the
			// request call, not the initial 0.
			string callbackInfo = ServiceProvider.Get().externalCallback.Make(
				(data) => promise.Accept(new HttpWebGLResponse(requestId, url))
			);

			if (method == "GET")
			{
				requestId = MakeGetRequest(url.AbsoluteUri, headersStr, optionsStr, callbackInfo);
			}
			else if (method == "POST")
			{
				// POST needs non-null postData because its Length is read here.
				requestId = MakePostRequest(url.AbsoluteUri, headersStr, postData, postData.Length, optionsStr, callbackInfo);
			}

			return promise;
		}

		private static int MakeGetRequest(string url, string headers, string options, string callbackInfo)
		{
			return 0;
		}


		private static int MakePostRequest(string url, string headers, byte[] postData, int size, string options, string callbackInfo)
		{
			return 0;
		}
	}
}
