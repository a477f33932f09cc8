using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Melvimex.Tests.Api
{
	/// <summary>
	/// A listener on a free localhost port that plays the backend: it answers one request at a time and records it.
	/// </summary>
	internal sealed class LocalBackend : IDisposable
	{
		private readonly HttpListener _listener = new HttpListener();

		public LocalBackend()
		{
			int port = FreePort();
			BaseAddress = new Uri($"http://localhost:{port}/api/");
			_listener.Prefixes.Add(BaseAddress.ToString());
			_listener.Start();
		}

		/// <summary>A port on localhost that nothing listens on now.</summary>
		public static int FreePort()
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		public Uri BaseAddress { get; }
		public string Method { get; private set; }
		public string Path { get; private set; }
		public string RawUrl { get; private set; }
		public string Body { get; private set; }
		public string Authorization { get; private set; }

		/// <summary>
		/// Answers the next request with the given status and JSON body, and records the request. With a path ending, a
		/// request to another path (the client's own background work) is answered 404 first, unrecorded.
		/// </summary>
		public async Task Answer(HttpStatusCode status, string json, string pathEnding = null)
		{
			var context = await _listener.GetContextAsync();
			while (pathEnding != null && !context.Request.Url.AbsolutePath.EndsWith(pathEnding))
			{
				context.Response.StatusCode = (int)HttpStatusCode.NotFound;
				context.Response.Close();
				context = await _listener.GetContextAsync();
			}

			Method = context.Request.HttpMethod;
			Path = context.Request.Url.AbsolutePath;
			RawUrl = context.Request.RawUrl;
			Authorization = context.Request.Headers["Authorization"];
			using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
				Body = await reader.ReadToEndAsync();
			var bytes = Encoding.UTF8.GetBytes(json);
			context.Response.StatusCode = (int)status;
			context.Response.ContentType = "application/json";
			context.Response.ContentLength64 = bytes.Length;
			await context.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
			context.Response.Close();
		}

		public void Dispose() => _listener.Close();
	}
}
