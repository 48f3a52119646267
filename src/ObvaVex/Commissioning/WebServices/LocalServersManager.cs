/*
 * Runs an HttpListener on a loopback address and a port picked at startup. Each request goes to
 * the registered request managers in turn, and when none takes it, the file at that path under
 * FilesRootPath is served. The address and port are cached in static fields, so every instance and
 * GetBaseUri share one base URI until a failed start resets them. StartListen registers two
 * IoC-resolved managers, starts the listener and arms one accept, which ListenerCallback re-arms
 * while IsActive holds.
 */
using ObvaVex.Commissioning.WebServices.Atvise;
using ObvaVex.Commissioning.WebServices.Contracts;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.IO;
using Environment = System.Environment;
using ObvaVex.Commissioning.WebServices.PriberoCGI;
using System.Linq;

namespace ObvaVex.Commissioning.WebServices
{
	public class LocalServersManager : DisposableEntity
	{
		public static string LocalIpAddress
		{
			get
			{
				// Cached after the first lookup, and StartListen sets the field back to null to
				// force a new one.
				return localIpAddress ?? (localIpAddress = GetLocalIpAddress());
			}
		}

		public static int CurrentPort
		{
			get
			{
				// -1 means no port is chosen yet, and a failed start resets it to -1 so the next
				// read picks a fresh port.
				if (currentPort != -1)
					return currentPort;
				return currentPort = GetLocalFreePort();
			}
		}

		public static string FilesRootPath
		{
			get;
			set;
		}

		public bool IsActive
		{
			get;
			private set;
		}

		private IList<IRequestManager> RegisteredRequestManager { get; }
		private HttpListener Listener { get; }

		public event EventHandler ListenStart;
		protected void NotifyListenStart() => ListenStart?.Invoke(this, EventArgs.Empty);
		public event EventHandler ListenStop;
		protected void NotifyListenStop() => ListenStop?.Invoke(this, EventArgs.Empty);

		private const int MaxStartAttempts = 3;
		private static string localIpAddress = null;
		private static int currentPort = -1;

		public LocalServersManager()
		{
			RegisteredRequestManager = new List<IRequestManager>();

			Listener = new HttpListener
			{
				AuthenticationSchemes = AuthenticationSchemes.None,
				IgnoreWriteExceptions = true,
			};
			Listener.Prefixes.Add(GetBaseUri().ToString());
		}

		private static string GetLocalIpAddress()
		{
			// Binds to loopback only to read the endpoint back, so the result is the loopback
			// address as text.
			var listener = new TcpListener(IPAddress.Loopback, 0);
			try
			{
				listener.Start();
				return ((IPEndPoint)listener.LocalEndpoint).Address.ToString();
			}
			finally
			{
				listener.Stop();
			}
		}

		private static int GetLocalFreePort()
		{
			// Port 0 makes the OS pick a free port, which is read back and then released when the
			// socket stops.
			var listener = new TcpListener(IPAddress.Loopback, 0);
			try
			{
				listener.Start();
				return ((IPEndPoint)listener.LocalEndpoint).Port;
			}
			finally
			{
				listener.Stop();
			}
		}

		private bool TryServeFile(HttpListenerContext ctx)
		{
			// The URL path is appended as is, so root "C:/web" with path "/index.htm" gives
			// "C:/web/index.htm".
			var filePath = FilesRootPath + ctx.Request.Url.AbsolutePath;
			if (!File.Exists(filePath))
				return false;

			using (var fs = new FileStream(filePath, FileMode.Open))
			{
				// check if file is gzipped or not.
				if (fs.Length > 2)
				{
					// 0x1F 0x8B are the gzip magic bytes. If the first byte differs, the second is
					// not read, and the position is reset either way before copying.
					if (fs.ReadByte() == 0x1F
					&& fs.ReadByte() == 0x8B)
					{
						// A gzip file is sent unchanged with Content-Encoding: gzip. A client
						// without gzip in Accept-Encoding gets this exception instead of the file.
						if (!ClientAcceptGzip(ctx.Request))
							throw new ApplicationException("The files are gzip compressed but the client can't manage compressed files");
						ctx.Response.AddHeader(Constants.CONTENT_ENCODING, Constants.GZIP);
					}

					fs.Position = 0;
				}

				ctx.Response.ContentLength64 = fs.Length;
				ctx.Response.ContentType = MimeTypes.GetMimeType(ctx.Request.Url.AbsolutePath);
				fs.CopyTo(ctx.Response.OutputStream);
			}
			return true;
		}

		private bool ClientAcceptGzip(HttpListenerRequest request)
		{
			var encode = request.Headers[Constants.ACCEPT_ENCODING];
			if (encode != null && encode.Contains(Constants.GZIP))
				return true;
			return false;
		}

		#region Static methods
		public static Uri GetBaseUri()
		{
			return new UriBuilder
			{
				Scheme = Uri.UriSchemeHttp,
				Host = LocalIpAddress,
				Port = CurrentPort,
				Path = "/",
			}.Uri;
		} 
		#endregion

		public void StartListen()
		{
			if (IsActive)
				return;

			RegisterRequestManagers(IoC.Instance.Resolve<AtviseRequestManager>());
			RegisterRequestManagers(IoC.Instance.Resolve<PriberoCGIRequestManager>());

			// A start that keeps failing on fresh addresses is not a taken port: its error is thrown
			int attempts = 0;
			while (!IsActive)
			{
				try
				{
					Listener.Start();
					IsActive = true;
				}
				catch (Exception) when (++attempts < MaxStartAttempts)
				{
					// The exception filter lets attempt counts 1 and 2 retry with a fresh address,
					// port and prefix, so the third failed Start propagates.
					localIpAddress = null;
					currentPort = -1;
					Listener.Prefixes.Clear();
					Listener.Prefixes.Add(GetBaseUri().ToString());
				}
			}

			// Only one accept is pending at a time, and ListenerCallback arms the next one.
			Listener.BeginGetContext(ListenerCallback, Listener);
			NotifyListenStart();
		}

		public void StopListen()
		{
			if (!IsActive)
				return;
			ClearRequestManagers();
			// IsActive is cleared before Stop, so a callback arriving during shutdown returns
			// early or does not re-arm.
			IsActive = false;
			Listener.Stop();
			NotifyListenStop();
		}

		public void RegisterRequestManagers(IRequestManager requestManager)
		{
			if (RegisteredRequestManager.Contains(requestManager))
				return;
			RegisteredRequestManager.Add(requestManager);
		}

		public void UnRegisterRequestManagers(IRequestManager requestManager)
		{
			if (!RegisteredRequestManager.Contains(requestManager))
				return;
			RegisteredRequestManager.Remove(requestManager);
		}

		public void ClearRequestManagers()
		{
			RegisteredRequestManager?.Clear();
		}

		public void ListenerCallback(IAsyncResult result)
		{
			if (!IsActive)
			{
				// return if manager is not active
				return;
			}

			HttpListenerContext context = null;
			try
			{
				context = Listener.EndGetContext(result);
				context.Response.KeepAlive = false;
				bool manageRequest = false;
				// Managers are tried in registration order, and the first whose ManageRequest
				// returns true owns the response, so later ones are skipped.
				foreach (IRequestManager requestManager in RegisteredRequestManager)
				{
					if (requestManager.ManageRequest(context))
					{
						manageRequest = true;
						break;
					}
				}
				// check if requested file exists on our folder
				if (!manageRequest && TryServeFile(context))
				{
					context.Response.Close();
					return;
				}
			}
			finally
			{
				// A handler (or TryServeFile) may have closed the response already: keep listening anyway
				try { context?.Response?.OutputStream?.Close(); context?.Response?.Close(); } catch (ObjectDisposedException) { }

				// Re-arming sits in finally, so the next request is still accepted after an
				// exception from a manager or TryServeFile, which then leaves this callback.
				if (IsActive)
				{
					Listener.BeginGetContext(ListenerCallback, Listener);
				}
			}
		}
	}
}
