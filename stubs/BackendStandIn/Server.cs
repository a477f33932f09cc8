// Stand-in for the product's backend: the listener, the router (verb + path pattern -> handler), the
// accounts and sign-in sessions it holds in memory. The areas' handlers are in Api.cs, Sign.cs and Scim.cs.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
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
	}

	/// <summary>A sign-in: its access and refresh tokens and whose they are.</summary>
	public class Session
	{
		public string Id = Guid.NewGuid().ToString();
		public string AccessToken = Guid.NewGuid().ToString("N");
		public string RefreshToken = Guid.NewGuid().ToString("N");
		public Account Account;
		public DateTime Created = DateTime.UtcNow;
		public DateTime AccessExpiry;
		public string UserAgent;
		public string RemoteAddress;
	}

	public partial class StandInServer : IDisposable
	{
		private readonly HttpListener _listener = new HttpListener();
		private readonly List<(string Method, Regex Pattern, bool Open, Func<Req, Resp> Handler)> _routes = new List<(string, Regex, bool, Func<Req, Resp>)>();
		private readonly object _lock = new object();
		private readonly StandInOptions _options;
		private bool _running;

		public readonly List<Account> Accounts = new List<Account>();
		public readonly List<Session> Sessions = new List<Session>();
		public const int AccessSeconds = 3600;

		public StandInServer(StandInOptions options)
		{
			_options = options;
			foreach (var user in options.Users)
				Accounts.Add(NewAccount(user.Key, user.Value));
			MapApi();
			MapSign();
			MapScim();
			MapCollector();
		}

		public string BaseUrl => $"http://localhost:{_options.Port}/";

		public void Start()
		{
			_listener.Prefixes.Add(BaseUrl);
			if (_options.CollectorPort.HasValue && _options.CollectorPort != _options.Port)
				_listener.Prefixes.Add($"http://localhost:{_options.CollectorPort}/");
			_listener.Start();
			_running = true;
			Task.Run(Loop);
		}

		public void Dispose()
		{
			_running = false;
			try { _listener.Close(); } catch (ObjectDisposedException) { }
		}

		private async Task Loop()
		{
			while (_running)
			{
				HttpListenerContext context;
				try { context = await _listener.GetContextAsync(); }
				catch (Exception) { if (_running) continue; return; }
				_ = Task.Run(() => Serve(context));
			}
		}

		/// <summary>Adds a route; the pattern names path segments in braces, e.g. "api/drafts/{draft_uuid}".</summary>
		private void Map(string method, string pattern, Func<Req, Resp> handler, bool open = false)
		{
			var regex = "^" + Regex.Replace(Regex.Escape(pattern).Replace(@"\{", "{"), @"\{(\w+)}", "(?<$1>[^/]+)") + "/?$";
			_routes.Add((method, new Regex(regex, RegexOptions.IgnoreCase), open, handler));
		}

		private void Serve(HttpListenerContext context)
		{
			var request = context.Request;
			Resp resp;
			try
			{
				if (request.IsWebSocketRequest)
				{
					ServeWebSocket(context);
					return;
				}
				var req = new Req
				{
					Method = request.HttpMethod.ToUpperInvariant(),
					Path = request.Url.AbsolutePath.TrimStart('/'),
					Query = request.QueryString,
					Headers = request.Headers,
					ContentType = request.ContentType,
					RemoteAddress = request.RemoteEndPoint?.Address.ToString(),
				};
				using (var ms = new MemoryStream())
				{
					request.InputStream.CopyTo(ms);
					req.Body = ms.ToArray();
				}
				resp = Route(req);
			}
			catch (Exception ex)
			{
				resp = Resp.Error(500, ex.Message);
			}
			try
			{
				var response = context.Response;
				response.StatusCode = resp.Status;
				foreach (var header in resp.Headers)
					response.Headers[header.Key] = header.Value;
				if (resp.Body != null)
				{
					response.ContentType = resp.ContentType;
					response.ContentLength64 = resp.Body.Length;
					response.OutputStream.Write(resp.Body, 0, resp.Body.Length);
				}
				response.Close();
			}
			catch (Exception) { }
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
						}
						else
						{
							req.Session = Sessions.FirstOrDefault(s => s.AccessToken == token && s.AccessExpiry > DateTime.UtcNow);
							if (req.Session == null)
								return Resp.Error(401, "invalid_token");
							req.User = req.Session.Account;
						}
					}
					return route.Handler(req);
				}
			}
			return pathMatched ? Resp.Error(405, "method not allowed") : Resp.Error(404, "not found: " + req.Path);
		}

		private Account NewAccount(string email, string password)
		{
			var account = new Account { Email = email.Trim().ToLowerInvariant(), Password = password };
			var name = account.Email.Split('@')[0];
			account.Profile = new JObject
			{
				["uuid"] = account.Uuid,
				["email"] = account.Email,
				["fullName"] = name,
				["nickName"] = name,
				["language"] = "en",
				["timezone"] = "Europe/Amsterdam",
				["accountType"] = password != null ? "business" : "guest",
				["registered"] = password != null,
				["organizationName"] = password != null ? account.Email.Split('@').Last() : null,
				["organizationId"] = password != null ? OrgId(account.Email) : null,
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
