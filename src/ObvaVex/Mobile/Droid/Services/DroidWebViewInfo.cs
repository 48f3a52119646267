/*
 * Reports the package name and version of the WebView implementation, returning null for both when
 * it cannot be found.
 */
using System;

using Android.Bluetooth;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Webkit;
using Java.Lang;
using ObvaVex.Mobile.Contracts;

namespace ObvaVex.Mobile.Services
{
	public class DroidWebViewInfo : IWebViewInfo
	{
		public ObvaVex.Mobile.Contracts.WebViewInfo GetCurrent()
		{
			PackageInfo info = null;

			// From API 26 the platform exposes the WebView package directly.
			if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
				info = WebView.CurrentWebViewPackage;
			else
			{
				WebView webView = null;

				try
				{
					webView = new WebView(Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity);
					// On older versions a WebView is created, and then
					// WebViewFactory.getLoadedPackageInfo is called through reflection. Any
					// failure is swallowed and leaves info null.
					info = (PackageInfo)Class.ForName("android.webkit.WebViewFactory").GetMethod("getLoadedPackageInfo").Invoke(null);
				}
				catch (System.Exception) { }
				finally
				{
					webView?.Dispose();
					webView = null;
				}
			}

			return new ObvaVex.Mobile.Contracts.WebViewInfo(info?.PackageName, info?.VersionName);
		}
	}
}
