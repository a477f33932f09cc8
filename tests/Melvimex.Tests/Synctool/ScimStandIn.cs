using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Melvimex.Tests.Synctool
{
	/// <summary>
	/// The backend's SCIM endpoints for the tests, on localhost: users and groups kept in memory,
	/// every request recorded. PUT and PATCH change the attributes they carry.
	/// </summary>
	internal sealed class ScimStandIn : IDisposable
	{
		public const string ApiKey = "test-api-key";

		private readonly HttpListener _listener = new HttpListener();
		private int _nextId;

		public ScimStandIn()
		{
			var port = Melvimex.Tests.Api.LocalBackend.FreePort();
			ApiUri = $"http://localhost:{port}/api/";
			_listener.Prefixes.Add(ApiUri);
			_listener.Start();
			Task.Run(Serve);
		}

		public string ApiUri { get; }
		public Dictionary<string, JObject> Users { get; } = new Dictionary<string, JObject>();
		public Dictionary<string, JObject> Groups { get; } = new Dictionary<string, JObject>();
		public List<string> Requests { get; } = new List<string>();

		/// <summary>This many writes are answered 429 (Retry-After: 1) before any is done.</summary>
		public int RateLimitedWrites { get; set; }

		public IEnumerable<string> Writes => Requests.Where(r => !r.StartsWith("GET"));

		public JObject User(string userName) => Users.Values.SingleOrDefault(u => (string)u["userName"] == userName);

		public JObject Group(string externalId) => Groups.Values.SingleOrDefault(g => (string)g["externalId"] == externalId);

		public string AddUser(string userName, string name, bool active = true)
		{
			var id = "u" + ++_nextId;
			Users[id] = new JObject { ["id"] = id, ["userName"] = userName, ["name"] = new JObject { ["formatted"] = name }, ["active"] = active };
			return id;
		}

		public string AddGroup(string externalId, string name, params string[] memberIds)
		{
			var id = "g" + ++_nextId;
			Groups[id] = new JObject { ["id"] = id, ["externalId"] = externalId, ["displayName"] = name, ["members"] = new JArray(memberIds.Select(m => new JObject { ["value"] = m })) };
			return id;
		}

		private async Task Serve()
		{
			while (_listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = await _listener.GetContextAsync();
				}
				catch (Exception)
				{
					return;
				}
				try
				{
					Handle(context);
				}
				catch (Exception ex)
				{
					Respond(context, 500, new JObject { ["detail"] = ex.Message });
				}
			}
		}

		private void Handle(HttpListenerContext context)
		{
			var request = context.Request;
			var path = request.Url.AbsolutePath.Substring("/api/scim/v2/".Length).Split('/');
			var store = path[0] == "Users" ? Users : Groups;
			var id = path.Length > 1 ? path[1] : null;
			string body;
			using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
			{
				body = reader.ReadToEnd();
			}
			lock (Requests)
			{
				Requests.Add($"{request.HttpMethod} {path[0]}{(id == null ? "" : "/" + id)}");
			}
			if (request.Headers["Authorization"] != "Bearer " + ApiKey)
			{
				Respond(context, 401, new JObject());
				return;
			}
			if (request.HttpMethod != "GET" && RateLimitedWrites > 0)
			{
				RateLimitedWrites--;
				context.Response.AddHeader("Retry-After", "1");
				Respond(context, 429, new JObject());
				return;
			}
			switch (request.HttpMethod)
			{
				case "GET":
					Respond(context, 200, new JObject { ["totalResults"] = store.Count, ["Resources"] = new JArray(store.Values) });
					break;
				case "POST":
					{
						var resource = JObject.Parse(body);
						resource["id"] = (path[0] == "Users" ? "u" : "g") + ++_nextId;
						store[(string)resource["id"]] = resource;
						Respond(context, 201, resource);
						break;
					}
				case "PUT":
					{
						var resource = store[id];
						foreach (var property in JObject.Parse(body).Properties().Where(p => p.Name != "id"))
						{
							resource[property.Name] = property.Value;
						}
						Respond(context, 200, resource);
						break;
					}
				case "PATCH":
					{
						var resource = store[id];
						foreach (JObject operation in JObject.Parse(body)["Operations"])
						{
							var attribute = (string)operation["path"];
							if ((string)operation["op"] == "remove")
							{
								resource[attribute] = new JArray();
							}
							else
							{
								resource[attribute] = operation["value"];
							}
						}
						Respond(context, 200, resource);
						break;
					}
				case "DELETE":
					store.Remove(id);
					Respond(context, 204, null);
					break;
			}
		}

		private static void Respond(HttpListenerContext context, int status, JObject body)
		{
			context.Response.StatusCode = status;
			if (body != null)
			{
				var bytes = Encoding.UTF8.GetBytes(body.ToString());
				context.Response.ContentType = "application/scim+json";
				context.Response.ContentLength64 = bytes.Length;
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			}
			context.Response.Close();
		}

		public void Dispose()
		{
			_listener.Close();
		}
	}
}
