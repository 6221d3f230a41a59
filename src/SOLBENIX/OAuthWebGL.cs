/*
 * Starts an OAuth flow for a URL and returns a promise for the token. The promise is settled
 * through a registered external callback that parses the returned JSON into OAuthData.
 */
using System;
using UnityEngine;
using SOLBENIX.JSON;

namespace SOLBENIX
{
	public class OAuthWebGL : IOAuth
	{
		public OAuthWebGL()
		{
		}

		public Promise<string> Get(Uri url)
		{
			var oauthPromise = new Promise<string>();

			string callbackInfo = ServiceProvider.Get().externalCallback.Make(
				(dataStr) => {
					ObjectParser.Load<OAuthData>(dataStr)
					.Match(
						(data) => {
							if (data.error != null) {
								oauthPromise.Reject(new Error(data.error, "OW-1"));
							}	
							oauthPromise.Accept(data.token);
						},
						(error) => oauthPromise.Reject(error)
					);
				}
			);

			// The origin is the scheme, "://" and the host only, so the port and path are dropped.
			Start(url.ToString(), url.Scheme + "://" + url.Host, callbackInfo);

			return oauthPromise;
		}
		private static void Start(string url, string origin, string callbackInfo)
		{
		}

		private class OAuthData {
			public string token;
			public string error;
		}
	}
}
