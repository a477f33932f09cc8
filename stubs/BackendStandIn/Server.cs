// Stand-in for the product's backend: the listener, the router (verb + path pattern -> handler), the
// accounts and sign-in sessions it holds in memory. The areas' handlers are in Api.cs, Sign.cs and Scim.cs.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BackendStandIn
{
	/// <summary>One request as the handlers see it.</summary>
	public class Req
	{
		public string Method;
		public string Path;
		public Dictionary<string, string> Args = new Dictionary<string, string>();
		public NameValueCollection Query;
		public NameValueCollection Headers;
		public string ContentType;
		public byte[] Body;
		public string RemoteAddress;
		public Account User;
		public Session Session;
		public string Arg(string name) => Args.TryGetValue(name, out var v) ? v : null;
		public string Text => Encoding.UTF8.GetString(Body ?? new byte[0]);
		public JObject Json => Body == null || Body.Length == 0 ? new JObject() : JObject.Parse(Text);
		public NameValueCollection Form => HttpUtility.ParseQueryString(Text);
	}

	/// <summary>One answer: status, content type and body.</summary>
	public class Resp
	{
		public int Status = 200;
		public string ContentType;
		public byte[] Body;
		public Dictionary<string, string> Headers = new Dictionary<string, string>();

		public static Resp Json(JToken json, int status = 200, string contentType = "application/json") =>
			new Resp { Status = status, ContentType = contentType, Body = Encoding.UTF8.GetBytes(json.ToString(Formatting.None)) };
		public static Resp Bytes(byte[] body, string contentType = "application/octet-stream") => new Resp { ContentType = contentType, Body = body };
		public static Resp Empty(int status = 204) => new Resp { Status = status };
		public static Resp Error(int status, string message) => Json(new JObject { ["error"] = message, ["message"] = message }, status);
	}

	/// <summary>An account: a user the server was started with, or a guest that a message was sent to.</summary>
	public class Account
	{
		public string Uuid = Guid.NewGuid().ToString();
		public string Email;
		public string Password;
		public JObject Profile;
		public JObject Settings = new JObject();
		public List<JObject> Contacts = new List<JObject>();
		public List<string> Aliases = new List<string>();
		public DateTime Created = DateTime.UtcNow;
		/// <summary>Who may act for this account (the accounts it is delegated to).</summary>
		public List<string> Delegates = new List<string>();
		/// <summary>Second factors: where the code goes, "email" or a phone number.</summary>
		public List<(string Id, string To)> Factors = new List<(string, string)>();
		public bool MfaSetupMissing;
		public bool Sso;
		public bool SsoForced;
		public bool SsoAdopted;
		public bool Registered => Password != null || Sso;
	}

	/// <summary>A sign-in: its access and refresh tokens and whose they are.</summary>
	public class Session
	{
		public string Id = Guid.NewGuid().ToString();
		public string AccessToken = Tokens.New();
		public string RefreshToken = Tokens.New();
		public Account Account;
		public DateTime Created = DateTime.UtcNow;
		public DateTime AccessExpiry;
		public string UserAgent;
		public string RemoteAddress;
		/// <summary>Signed in with a password, the second factor still to come: only sign-in routes answer.</summary>
		public bool MfaPending;
		/// <summary>For a delegated sign-in: the account that acts for Account.</summary>
		public Account Owner;
	}

	/// <summary>Tokens in the three-part form the API client's validators ask for (eyJ....eyJ....sig); the stand-in only looks them up.</summary>
	public static class Tokens
	{
		public static string New()
		{
			string part(string json) => Convert.ToBase64String(Encoding.UTF8.GetBytes(json)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
			return part("{\"alg\":\"none\",\"typ\":\"JWT\"}") + "." + part("{\"jti\":\"" + Guid.NewGuid().ToString("N") + "\"}") + "." + Guid.NewGuid().ToString("N");
		}
	}

	public partial class StandInServer : IDisposable
	{
		private readonly List<TcpListener> _listeners = new List<TcpListener>();
		private readonly List<TcpClient> _clients = new List<TcpClient>();
		private readonly List<(string Method, Regex Pattern, bool Open, Func<Req, Resp> Handler)> _routes = new List<(string, Regex, bool, Func<Req, Resp>)>();
		private readonly object _lock = new object();
		private readonly StandInOptions _options;
		private bool _running;

		public readonly List<Account> Accounts = new List<Account>();
		public readonly List<Session> Sessions = new List<Session>();
		/// <summary>Every request received, as "METHOD path".</summary>
		public readonly List<string> Received = new List<string>();
		/// <summary>This many SCIM writes are still to be answered 429 (--rate-limit).</summary>
		public int RateLimitedWrites;
		public const int AccessSeconds = 3600;

		public StandInServer(StandInOptions options)
		{
			_options = options;
			RateLimitedWrites = options.RateLimitedWrites;
			foreach (var user in options.Users)
				Accounts.Add(NewAccount(user.Key, string.IsNullOrEmpty(user.Value) ? null : user.Value, options.Has.TryGetValue(user.Key, out var has) ? has : null));
			MapApi();
			MapSign();
			MapScim();
			MapCollector();
		}

		public string BaseUrl => $"http://localhost:{_options.Port}/";

		/// <summary>Listens on the loopback addresses only (IPv4 and, where there is one, IPv6).</summary>
		public void Start()
		{
			var ports = new List<int> { _options.Port };
			if (_options.CollectorPort.HasValue && _options.CollectorPort != _options.Port)
				ports.Add(_options.CollectorPort.Value);
			foreach (var port in ports)
			{
				var v4 = new TcpListener(IPAddress.Loopback, port);
				v4.Start();
				_listeners.Add(v4);
				if (Socket.OSSupportsIPv6)
				{
					try
					{
						var v6 = new TcpListener(IPAddress.IPv6Loopback, port);
						v6.Start();
						_listeners.Add(v6);
					}
					catch (SocketException) { }
				}
			}
			_running = true;
			foreach (var listener in _listeners)
				Task.Run(() => Loop(listener));
		}

		public void Dispose()
		{
			_running = false;
			foreach (var listener in _listeners)
				listener.Stop();
			lock (_clients)
				foreach (var client in _clients)
					client.Close();
		}

		private async Task Loop(TcpListener listener)
		{
			while (_running)
			{
				TcpClient client;
				try { client = await listener.AcceptTcpClientAsync(); }
				catch (Exception) { if (_running) continue; return; }
				lock (_clients) _clients.Add(client);
				_ = Task.Run(() =>
				{
					try { Connection(client); }
					catch (Exception) { }
					finally
					{
						lock (_clients) _clients.Remove(client);
						client.Close();
					}
				});
			}
		}

		/// <summary>Serves the HTTP/1.1 requests of one connection (keep-alive), or hands it to the websocket.</summary>
		private void Connection(TcpClient client)
		{
			var stream = client.GetStream();
			var remote = ((IPEndPoint)client.Client.RemoteEndPoint).Address.ToString();
			while (_running)
			{
				var requestLine = ReadLine(stream);
				if (string.IsNullOrEmpty(requestLine)) return;
				var parts = requestLine.Split(' ');
				var headers = new NameValueCollection(StringComparer.OrdinalIgnoreCase);
				for (var line = ReadLine(stream); !string.IsNullOrEmpty(line); line = ReadLine(stream))
				{
					var colon = line.IndexOf(':');
					if (colon > 0) headers.Add(line.Substring(0, colon).Trim(), line.Substring(colon + 1).Trim());
				}
				var target = parts.Length > 1 ? parts[1] : "/";
				var question = target.IndexOf('?');
				if ((headers["Upgrade"] ?? "").Equals("websocket", StringComparison.OrdinalIgnoreCase))
				{
					ServeWebSocket(stream, Uri.UnescapeDataString(question < 0 ? target : target.Substring(0, question)), headers);
					return;
				}
				if ((headers["Expect"] ?? "").Equals("100-continue", StringComparison.OrdinalIgnoreCase))
					Write(stream, Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n"));
				var req = new Req
				{
					Method = parts[0].ToUpperInvariant(),
					Path = Uri.UnescapeDataString(question < 0 ? target : target.Substring(0, question)).TrimStart('/'),
					Query = HttpUtility.ParseQueryString(question < 0 ? "" : target.Substring(question + 1)),
					Headers = headers,
					ContentType = headers["Content-Type"],
					RemoteAddress = remote,
					Body = ReadBody(stream, headers),
				};
				lock (Received) Received.Add(req.Method + " " + req.Path);
				Resp resp;
				try { resp = Route(req); }
				catch (Exception ex) { resp = Resp.Error(500, ex.Message); }
				var head = new StringBuilder($"HTTP/1.1 {resp.Status} {HttpWorkerRequest.GetStatusDescription(resp.Status)}\r\n");
				if (resp.Body != null) head.Append($"Content-Type: {resp.ContentType}\r\n");
				foreach (var header in resp.Headers) head.Append($"{header.Key}: {header.Value}\r\n");
				var close = (headers["Connection"] ?? "").Equals("close", StringComparison.OrdinalIgnoreCase);
				head.Append($"Content-Length: {resp.Body?.Length ?? 0}\r\nConnection: {(close ? "close" : "keep-alive")}\r\n\r\n");
				Write(stream, Encoding.ASCII.GetBytes(head.ToString()));
				if (resp.Body != null) Write(stream, resp.Body);
				if (close) return;
			}
		}

		private static string ReadLine(Stream stream)
		{
			var bytes = new List<byte>();
			for (int b = stream.ReadByte(); b >= 0; b = stream.ReadByte())
			{
				if (b == '\n') return Encoding.UTF8.GetString(bytes.ToArray()).TrimEnd('\r');
				bytes.Add((byte)b);
			}
			return bytes.Count > 0 ? Encoding.UTF8.GetString(bytes.ToArray()) : null;
		}

		private static byte[] ReadExactly(Stream stream, long count)
		{
			var buffer = new byte[count];
			for (int read = 0, n; read < count; read += n)
				if ((n = stream.Read(buffer, read, (int)count - read)) <= 0) throw new EndOfStreamException();
			return buffer;
		}

		private static byte[] ReadBody(Stream stream, NameValueCollection headers)
		{
			if ((headers["Transfer-Encoding"] ?? "").IndexOf("chunked", StringComparison.OrdinalIgnoreCase) >= 0)
			{
				var body = new MemoryStream();
				for (var size = Convert.ToInt32(ReadLine(stream).Split(';')[0].Trim(), 16); size > 0; size = Convert.ToInt32(ReadLine(stream).Split(';')[0].Trim(), 16))
				{
					var chunk = ReadExactly(stream, size);
					body.Write(chunk, 0, chunk.Length);
					ReadLine(stream);
				}
				while (!string.IsNullOrEmpty(ReadLine(stream))) { }
				return body.ToArray();
			}
			return long.TryParse(headers["Content-Length"], out var length) && length > 0 ? ReadExactly(stream, length) : new byte[0];
		}

		private static void Write(Stream stream, byte[] bytes)
		{
			lock (stream) stream.Write(bytes, 0, bytes.Length);
		}

		/// <summary>Adds a route; the pattern names path segments in braces, e.g. "api/drafts/{draft_uuid}".</summary>
		private void Map(string method, string pattern, Func<Req, Resp> handler, bool open = false)
		{
			var regex = "^" + Regex.Replace(Regex.Escape(pattern).Replace(@"\{", "{"), @"\{(\w+)}", "(?<$1>[^/]+)") + "/?$";
			_routes.Add((method, new Regex(regex, RegexOptions.IgnoreCase), open, handler));
		}

		/// <summary>Finds the handler; all routes but the open ones need a valid access token (SCIM its API key).</summary>
		public Resp Route(Req req)
		{
			var pathMatched = false;
			foreach (var route in _routes)
			{
				var match = route.Pattern.Match(req.Path);
				if (!match.Success) continue;
				pathMatched = true;
				if (route.Method != req.Method) continue;
				foreach (var name in route.Pattern.GetGroupNames().Where(n => !int.TryParse(n, out _)))
					req.Args[name] = Uri.UnescapeDataString(match.Groups[name].Value);
				lock (_lock)
				{
					if (!route.Open)
					{
						var auth = req.Headers?["Authorization"] ?? "";
						var token = auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? auth.Substring(7).Trim() : null;
						if (req.Path.StartsWith("api/scim/", StringComparison.OrdinalIgnoreCase))
						{
							if (token == null || !_options.ApiKeys.Contains(token))
								return Resp.Json(ScimError(401, "invalid API key"), 401, ScimMediaType);
							if (req.Method != "GET" && RateLimitedWrites > 0)
							{
								RateLimitedWrites--;
								var busy = Resp.Json(ScimError(429, "too many requests"), 429, ScimMediaType);
								busy.Headers["Retry-After"] = "1";
								return busy;
							}
						}
						else
						{
							req.Session = Sessions.FirstOrDefault(s => s.AccessToken == token && s.AccessExpiry > DateTime.UtcNow);
							if (req.Session == null)
								return Resp.Error(401, "invalid_token");
							if (req.Session.MfaPending && !req.Path.StartsWith("api/authentication/", StringComparison.OrdinalIgnoreCase) && !req.Path.StartsWith("api/profile/progress", StringComparison.OrdinalIgnoreCase))
								return Resp.Error(403, "mfa_required");
							req.User = req.Session.Account;
						}
					}
					return route.Handler(req);
				}
			}
			return pathMatched ? Resp.Error(405, "method not allowed") : Resp.Error(404, "not found: " + req.Path);
		}

		private Account NewAccount(string email, string password, IEnumerable<string> has = null)
		{
			var account = new Account { Email = email.Trim().ToLowerInvariant(), Password = password };
			foreach (var item in has ?? Enumerable.Empty<string>())
			{
				var parts = item.Split(new[] { '=' }, 2);
				var value = parts.Length > 1 ? parts[1].Trim() : null;
				switch (parts[0].Trim().ToLowerInvariant())
				{
					case "mfa" when value == "setup": account.MfaSetupMissing = true; break;
					case "mfa" when !string.IsNullOrEmpty(value): account.Factors.Add((Guid.NewGuid().ToString(), value)); break;
					case "sso": account.Sso = true; account.SsoForced = value == "forced"; break;
					case "delegate" when !string.IsNullOrEmpty(value): account.Delegates.Add(value.ToLowerInvariant()); break;
					case "alias" when !string.IsNullOrEmpty(value): account.Aliases.Add(value.ToLowerInvariant()); break;
					default: throw new ArgumentException($"{email}: unknown '{item}' (mfa=email|PHONE|setup, sso[=forced], delegate=EMAIL, alias=EMAIL)");
				}
			}
			var name = account.Email.Split('@')[0];
			account.Profile = new JObject
			{
				["uuid"] = account.Uuid,
				["email"] = account.Email,
				["fullName"] = name,
				["nickName"] = name,
				["language"] = "en",
				["timezone"] = "Europe/Amsterdam",
				["accountType"] = account.Registered ? "business" : "guest",
				["registered"] = account.Registered,
				["organizationName"] = account.Registered ? account.Email.Split('@').Last() : null,
				["organizationId"] = account.Registered ? OrgId(account.Email) : null,
				["phoneNumber"] = null,
				["picture"] = null,
				["showRealSender"] = false,
				["showRealSenderDefault"] = false,
			};
			return account;
		}

		private static string OrgId(string email)
		{
			var domain = email.Split('@').Last().ToLowerInvariant();
			using (var md5 = System.Security.Cryptography.MD5.Create())
				return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(domain))).ToString();
		}

		/// <summary>The account of an address, made a guest account the first time a message is sent to it.</summary>
		public Account AccountFor(string email)
		{
			email = email?.Trim().ToLowerInvariant();
			var account = Accounts.FirstOrDefault(a => a.Email == email || a.Aliases.Contains(email));
			if (account == null)
			{
				account = NewAccount(email, null);
				Accounts.Add(account);
			}
			return account;
		}

		private static string Iso(DateTime time) => time.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'");
	}
}
