/*
 * Wraps a native web view handle for iOS. Initialize stores the handle from Init. Each other
 * public method does nothing while the handle is zero, which is before initialising or after
 * OnDestroy.
 */
using System;

namespace SOLBENIX
{
	public class WebViewIOS : IWebView
	{
		private IntPtr webView;

		public WebViewIOS() {}

		private static IntPtr Init(string gameObject, string functionName, string callback_url)
		{
			return IntPtr.Zero;
		}

		private static void Destroy(IntPtr instance)
		{
		}

		private static void SetVisibility(IntPtr instance, bool visibility)
		{
		}

		private static void LoadURL(IntPtr instance, string url)
		{
		}

		public void Initialize(string gameObjectName, string functionName, Uri callback_url)
		{
			webView = Init(gameObjectName, functionName, callback_url.AbsoluteUri);
		}

		public void OnDestroy()
		{
			if (webView == IntPtr.Zero)
			{
				return;
			}

			Destroy(webView);
			// Clearing the handle makes repeat OnDestroy calls and later calls no-ops.
			webView = IntPtr.Zero;
		}

		public void SetVisibility(bool v)
		{
			if (webView == IntPtr.Zero)
			{
				return;
			}

			SetVisibility(webView, v);
		}

		public void LoadUrl(Uri url)
		{
			if (webView == IntPtr.Zero)
			{
				return;
			}

			LoadURL(webView, url.AbsoluteUri);
		}
	}
}
