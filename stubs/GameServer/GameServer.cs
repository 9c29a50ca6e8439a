// Stand-in for the maker's game network service: answers the game's service calls over HTTP on this machine, keeping everything in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using SkyVu.Common.Api;
using SkyVu.Common.Enums;
using SkyVu.Common.Models;
using SkyVuEngine.Core.Crypto;

namespace SkyVu.StandIn
{
	/// <summary>
	/// Listens on 127.0.0.1 and speaks the protocol of SkyVu.Common.Api.ServiceTable: a GET service
	/// reads the encrypted entity appended to its path, a POST service the form field Data. A request
	/// for no known service, or whose entity does not decrypt, is answered 404 or 400.
	/// </summary>
	public partial class GameServer
	{
		private readonly object _lock = new object();
		private readonly StandardEncryption _encryption = new StandardEncryption();
		private HttpListener _listener;

		/// <summary>
		/// The address to point the game at (SKYVU_SERVICE_URL).
		/// </summary>
		public string Url { get; private set; }

		/// <summary>
		/// Starts listening on the port, or on a free one when port is 0.
		/// </summary>
		public void Start(int port)
		{
			if (port == 0)
			{
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}

			Url = "http://127.0.0.1:" + port;
			_listener = new HttpListener();
			_listener.Prefixes.Add(Url + "/");
			_listener.Start();
			_listener.BeginGetContext(OnRequest, null);
		}

		public void Stop()
		{
			_listener.Close();
		}

		private void OnRequest(IAsyncResult result)
		{
			HttpListenerContext context;
			try
			{
				context = _listener.EndGetContext(result);
				_listener.BeginGetContext(OnRequest, null);
			}
			catch (Exception)
			{
				// The listener was stopped.
				return;
			}

			try
			{
				int status = 200;
				string reply;
				lock (_lock)
				{
					reply = Answer(context.Request, ref status);
				}

				byte[] body = Encoding.UTF8.GetBytes(reply);
				context.Response.StatusCode = status;
				context.Response.ContentType = "text/plain; charset=utf-8";
				context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.Close();
			}
			catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is IOException)
			{
				// The listener was stopped, or the client left, while the request was read or answered.
			}
		}

		private string Answer(HttpListenerRequest request, ref int status)
		{
			string path = request.RawUrl.TrimStart('/');
			bool isGet = request.HttpMethod == "GET";
			Services service;
			string payload;
			if (!FindService(path, isGet, out service, out payload))
			{
				status = 404;
				return "No such service";
			}

			if (!isGet)
			{
				ReadForm(request).TryGetValue("Data", out payload);
			}

			string json = null;
			if (!string.IsNullOrEmpty(payload))
			{
				try
				{
					json = _encryption.Decrypt(payload);
				}
				catch (Exception)
				{
					status = 400;
					return "The entity does not decrypt";
				}
			}
			else if (!isGet)
			{
				status = 400;
				return "No entity";
			}

			string answer = Handle(service, json);

			// A bare GET (no entity) is answered in plain text, as is a POST's integer status. A GET
			// with an entity answers "null" for nothing found and encrypts everything else.
			int code;
			if (json == null || (!isGet && int.TryParse(answer, out code)))
			{
				return answer;
			}
			if (answer == null)
			{
				return "null";
			}
			return _encryption.Encrypt(answer);
		}

		/// <summary>
		/// The service whose path the request's path is (POST) or starts with (GET: the rest is the
		/// entity, '+' written as '_' and '/' as '!').
		/// </summary>
		private static bool FindService(string path, bool isGet, out Services service, out string payload)
		{
			foreach (Services candidate in Enum.GetValues(typeof(Services)))
			{
				ServiceRoute route = ServiceTable.GetRoute(candidate);
				if (route.IsGetMethod != isGet)
				{
					continue;
				}

				bool found = isGet ? path.StartsWith(route.Path, StringComparison.Ordinal) && (route.Path.EndsWith("/") || path == route.Path) : path == route.Path;
				if (found)
				{
					service = candidate;
					payload = path.Substring(route.Path.Length);
					return true;
				}
			}

			service = Services.HelloWorld;
			payload = null;
			return false;
		}

		private static Dictionary<string, string> ReadForm(HttpListenerRequest request)
		{
			Dictionary<string, string> fields = new Dictionary<string, string>();
			string body;
			using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
			{
				body = reader.ReadToEnd();
			}

			foreach (string pair in body.Split('&'))
			{
				int split = pair.IndexOf('=');
				if (split > 0)
				{
					fields[WebUtility.UrlDecode(pair.Substring(0, split))] = WebUtility.UrlDecode(pair.Substring(split + 1));
				}
			}
			return fields;
		}
	}
}
