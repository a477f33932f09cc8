// Stand-in for the product's backend: the SCIM 2.0 API the Synctool syncs to (/api/scim/v2/Users and /Groups:
// create, get, filter, put, patch, delete), and the analytics collector both programs post their events to.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace BackendStandIn
{
	public partial class StandInServer
	{
		public const string ScimMediaType = "application/scim+json";
		private const string UserExtension = "urn:ietf:params:scim:schemas:melvimex:0.1:User";
		private const string GroupExtension = "urn:ietf:params:scim:schemas:melvimex:0.1:Group";
		private static readonly string[] UserExtensionAttributes = { "delegates", "aliases", "password", "SsoAccountKey" };
		public readonly Dictionary<string, List<JObject>> Scim = new Dictionary<string, List<JObject>> { ["Users"] = new List<JObject>(), ["Groups"] = new List<JObject>() };
		public readonly List<JObject> CollectedEvents = new List<JObject>();
		/// <summary>At most this many resources in one SCIM list answer, whatever count the client asks for, as a server's page limit.</summary>
		public int ScimPageSize = int.MaxValue;

		private void MapScim()
		{
			foreach (var kind in new[] { "Users", "Groups" })
			{
				var store = Scim[kind];
				Map("GET", $"api/scim/v2/{kind}", r => ScimList(store, r));
				Map("POST", $"api/scim/v2/{kind}", r =>
				{
					var resource = r.Json;
					var error = CheckScim(kind, resource, null);
					if (error != null) return error;
					resource["id"] = Guid.NewGuid().ToString();
					Stamp(kind, resource, null);
					store.Add(resource);
					Secret(kind, resource);
					return ScimJson(Visible(resource), 201);
				});
				Map("GET", $"api/scim/v2/{kind}/{{id}}", r => ScimOne(store, r, res => ScimJson(Visible(res))));
				Map("PUT", $"api/scim/v2/{kind}/{{id}}", r => ScimOne(store, r, res =>
				{
					var body = r.Json;
					body.Remove("id");
					body.Remove("meta");
					var next = (JObject)res.DeepClone();
					// Attributes the body leaves null keep their value: the Synctool disables a user with a PUT of {"active": false}.
					foreach (var property in body.Properties().Where(x => x.Value.Type != JTokenType.Null))
						next[property.Name] = property.Value;
					var error = CheckScim(kind, next, res.Value<string>("id"));
					if (error != null) return error;
					Stamp(kind, next, res);
					store[store.IndexOf(res)] = next;
					Secret(kind, next);
					return ScimJson(Visible(next));
				}));
				Map("PATCH", $"api/scim/v2/{kind}/{{id}}", r => ScimOne(store, r, res =>
				{
					var next = (JObject)res.DeepClone();
					foreach (var operation in r.Json["Operations"] as JArray ?? new JArray())
					{
						var error = ApplyPatch(kind, next, (JObject)operation);
						if (error != null) return error;
					}
					var check = CheckScim(kind, next, res.Value<string>("id"));
					if (check != null) return check;
					Stamp(kind, next, res);
					store[store.IndexOf(res)] = next;
					Secret(kind, next);
					return ScimJson(Visible(next));
				}));
				Map("DELETE", $"api/scim/v2/{kind}/{{id}}", r => ScimOne(store, r, res =>
				{
					store.Remove(res);
					if (kind == "Users")
						foreach (var group in Scim["Groups"])
							(group["members"] as JArray)?.Where(m => m.Value<string>("value") == res.Value<string>("id")).ToList().ForEach(m => m.Remove());
					return Resp.Empty();
				}));
			}
		}

		private void MapCollector()
		{
			// The Snowplow tracker posts batches of events here; GET /i is its single-event form.
			Map("POST", "com.snowplowanalytics.snowplow/tp2", r =>
			{
				foreach (var ev in r.Json["data"] as JArray ?? new JArray())
					CollectedEvents.Add((JObject)ev);
				return Resp.Empty(200);
			}, open: true);
			Map("GET", "i", r =>
			{
				var ev = new JObject();
				foreach (string key in r.Query) ev[key] = r.Query[key];
				CollectedEvents.Add(ev);
				return Resp.Bytes(new byte[0], "image/gif");
			}, open: true);
		}

		private static Resp ScimJson(JToken json, int status = 200) => Resp.Json(json, status, ScimMediaType);

		private static JObject ScimError(int status, string detail, string scimType = null) => new JObject
		{
			["schemas"] = new JArray("urn:ietf:params:scim:api:messages:2.0:Error"),
			["status"] = status.ToString(),
			["scimType"] = scimType,
			["detail"] = detail,
		};

		private Resp ScimOne(List<JObject> store, Req r, Func<JObject, Resp> action)
		{
			var resource = store.FirstOrDefault(x => x.Value<string>("id") == r.Arg("id"));
			return resource == null ? ScimJson(ScimError(404, "resource not found"), 404) : action(resource);
		}

		/// <summary>userName (users) and displayName (groups) are required, userName unique; group members must be existing users.</summary>
		private Resp CheckScim(string kind, JObject resource, string ownId)
		{
			var key = kind == "Users" ? "userName" : "displayName";
			var value = resource.Value<string>(key);
			if (string.IsNullOrWhiteSpace(value))
				return ScimJson(ScimError(400, key + " is required", "invalidValue"), 400);
			if (kind == "Users" && Scim[kind].Any(x => x.Value<string>("id") != ownId && string.Equals(x.Value<string>(key), value, StringComparison.OrdinalIgnoreCase)))
				return ScimJson(ScimError(409, $"{key} {value} already exists", "uniqueness"), 409);
			if (kind == "Groups")
				foreach (var member in resource["members"] as JArray ?? new JArray())
					if (Scim["Users"].All(u => u.Value<string>("id") != member.Value<string>("value")))
						return ScimJson(ScimError(400, "unknown member " + member.Value<string>("value"), "invalidValue"), 400);
			return null;
		}

		private void Stamp(string kind, JObject resource, JObject previous)
		{
			var now = Iso(DateTime.UtcNow);
			resource["meta"] = new JObject
			{
				["resourceType"] = kind == "Users" ? "User" : "Group",
				["created"] = previous?["meta"]?["created"] ?? now,
				["lastModified"] = now,
				["location"] = $"{BaseUrl}api/scim/v2/{kind}/{resource.Value<string>("id")}",
			};
			if (resource["schemas"] == null)
				resource["schemas"] = new JArray(kind == "Users" ? "urn:ietf:params:scim:schemas:core:2.0:User" : "urn:ietf:params:scim:schemas:core:2.0:Group");
		}

		/// <summary>
		/// A synced user has the aliases and delegates it was given; with a password it can sign in to the API like the
		/// users the server was started with, with an SSO account key through SSO.
		/// </summary>
		private void Secret(string kind, JObject resource)
		{
			if (kind != "Users") return;
			var extension = resource[UserExtension] as JObject;
			var password = extension?.Value<string>("password");
			var account = AccountFor(resource.Value<string>("userName"));
			account.Aliases = Strings(extension?["aliases"]);
			account.Delegates = Strings(extension?["delegates"]);
			account.Sso |= !string.IsNullOrEmpty(extension?.Value<string>("SsoAccountKey"));
			if (string.IsNullOrEmpty(password)) return;
			account.Password = password;
			account.Profile["registered"] = true;
			account.Profile["fullName"] = resource["name"]?.Value<string>("formatted") ?? account.Profile["fullName"];
		}

		private static List<string> Strings(JToken list) => (list as JArray)?.Values<string>().Where(x => !string.IsNullOrWhiteSpace(x)).Select(x => x.Trim().ToLowerInvariant()).ToList() ?? new List<string>();

		/// <summary>
		/// Passwords and SSO keys are write-only: they never come back. The multi-valued attributes the Synctool reads
		/// (phoneNumbers, members, the extensions' aliases and delegates) are always there, empty when empty.
		/// </summary>
		private static JObject Visible(JObject resource)
		{
			var copy = (JObject)resource.DeepClone();
			var user = copy["meta"]?.Value<string>("resourceType") == "User";
			var extensionName = user ? UserExtension : GroupExtension;
			var extension = copy[extensionName] as JObject ?? (JObject)(copy[extensionName] = new JObject());
			extension.Remove("password");
			extension.Remove("SsoAccountKey");
			foreach (var (owner, name) in user ? new[] { (copy, "phoneNumbers"), (extension, "aliases"), (extension, "delegates") } : new[] { (copy, "members"), (extension, "aliases") })
				if (!(owner[name] is JArray)) owner[name] = new JArray();
			return copy;
		}

		private Resp ApplyPatch(string kind, JObject resource, JObject operation)
		{
			var op = operation.Value<string>("op")?.ToLowerInvariant();
			var path = operation.Value<string>("path");
			var value = operation["value"];
			if (string.IsNullOrEmpty(path))
			{
				if (op == "remove" || !(value is JObject values)) return ScimJson(ScimError(400, "remove needs a path", "noTarget"), 400);
				foreach (var property in values.Properties()) resource[property.Name] = property.Value;
				return null;
			}
			JObject target = resource;
			var attribute = path;
			var colon = path.LastIndexOf(':');
			if (colon > 0)
			{
				target = resource[path.Substring(0, colon)] as JObject ?? (JObject)(resource[path.Substring(0, colon)] = new JObject());
				attribute = path.Substring(colon + 1);
			}
			else if (kind == "Users" && UserExtensionAttributes.Contains(path))
				target = resource[UserExtension] as JObject ?? (JObject)(resource[UserExtension] = new JObject());
			switch (op)
			{
				case "remove":
					target.Remove(attribute);
					if (attribute == "members") target["members"] = new JArray();
					return null;
				case "add" when target[attribute] is JArray list && value is JArray more:
					foreach (var item in more) list.Add(item);
					return null;
				case "add":
				case "replace":
					target[attribute] = value;
					return null;
				default:
					return ScimJson(ScimError(400, "unknown op " + op, "invalidSyntax"), 400);
			}
		}

		private Resp ScimList(List<JObject> store, Req r)
		{
			IEnumerable<JObject> found = store;
			var filter = r.Query["filter"];
			if (!string.IsNullOrWhiteSpace(filter))
			{
				Func<JObject, bool> predicate;
				try { predicate = ParseFilter(filter); }
				catch (FormatException ex) { return ScimJson(ScimError(400, ex.Message, "invalidFilter"), 400); }
				found = found.Where(predicate);
			}
			var all = found.ToList();
			var start = int.TryParse(r.Query["startIndex"], out var s) && s > 0 ? s : 1;
			var count = int.TryParse(r.Query["count"], out var c) && c >= 0 ? c : all.Count;
			var page = all.Skip(start - 1).Take(Math.Min(count, ScimPageSize)).Select(Visible).ToList();
			return ScimJson(new JObject
			{
				["schemas"] = new JArray("urn:ietf:params:scim:api:messages:2.0:ListResponse"),
				["totalResults"] = all.Count,
				["startIndex"] = start,
				["itemsPerPage"] = page.Count,
				["Resources"] = new JArray(page),
			});
		}

		/// <summary>SCIM filters: ATTR eq|ne|co|sw|ew "VALUE", ATTR pr, joined left to right with and / or.</summary>
		private static Func<JObject, bool> ParseFilter(string filter)
		{
			// Only eq, ne, co, sw, ew and pr are read here. gt, ge, lt, le, not, parentheses and
			// bracketed value filters such as emails[type eq "work"] all give a 400 invalidFilter
			// in this stub, while SCIM 2.0 defines all of them.
			var clause = new Regex(@"^\s*([\w.:$-]+)\s+(eq|ne|co|sw|ew|pr)(?:\s+(""(?:[^""\\]|\\.)*""|true|false|null|[\d.]+))?\s*", RegexOptions.IgnoreCase);
			Func<JObject, bool> result = null;
			string join = null;
			var rest = filter;
			while (rest.Length > 0)
			{
				var m = clause.Match(rest);
				if (!m.Success) throw new FormatException("cannot read filter at: " + rest);
				var attribute = m.Groups[1].Value;
				var op = m.Groups[2].Value.ToLowerInvariant();
				var raw = m.Groups[3].Value;
				if (op != "pr" && raw.Length == 0) throw new FormatException($"{op} needs a value: {rest}");
				var wanted = raw.StartsWith("\"") ? Regex.Unescape(raw.Substring(1, raw.Length - 2)) : raw;
				Func<JObject, bool> test = x =>
				{
					var values = Values(x, attribute).ToList();
					switch (op)
					{
						case "pr": return values.Any(v => !string.IsNullOrEmpty(v));
						// Every attribute is compared ignoring case here, id included. SCIM 2.0
						// compares attributes marked caseExact exactly.
						case "eq": return values.Any(v => string.Equals(v, wanted, StringComparison.OrdinalIgnoreCase));
						case "ne": return values.All(v => !string.Equals(v, wanted, StringComparison.OrdinalIgnoreCase));
						case "co": return values.Any(v => v?.IndexOf(wanted, StringComparison.OrdinalIgnoreCase) >= 0);
						case "sw": return values.Any(v => v?.StartsWith(wanted, StringComparison.OrdinalIgnoreCase) == true);
						default: return values.Any(v => v?.EndsWith(wanted, StringComparison.OrdinalIgnoreCase) == true);
					}
				};
				var previous = result;
				// Clauses combine strictly in reading order, so a eq "1" or b eq "2" and c eq "3"
				// is read as (a or b) and c. SCIM 2.0 gives and a higher precedence than or and
				// would read it as a or (b and c).
				result = previous == null ? test : join == "and" ? (x => previous(x) && test(x)) : (Func<JObject, bool>)(x => previous(x) || test(x));
				rest = rest.Substring(m.Length);
				var next = Regex.Match(rest, @"^(and|or)\s+", RegexOptions.IgnoreCase);
				if (rest.Length > 0 && !next.Success) throw new FormatException("expected and/or at: " + rest);
				if (next.Success) { join = next.Groups[1].Value.ToLowerInvariant(); rest = rest.Substring(next.Length); }
			}
			return result ?? (x => true);
		}

		/// <summary>The values an attribute path names: "userName", "name.formatted", "emails.value", "urn:...:User:division".</summary>
		private static IEnumerable<string> Values(JObject resource, string path)
		{
			IEnumerable<JToken> current = new[] { resource };
			var colon = path.LastIndexOf(':');
			if (colon > 0)
			{
				current = current.Select(t => GetCaseless(t, path.Substring(0, colon)));
				path = path.Substring(colon + 1);
			}
			foreach (var part in path.Split('.'))
				current = current.Select(t => GetCaseless(t, part)).SelectMany(t => t is JArray a ? a.Children() : (IEnumerable<JToken>)new[] { t });
			return current.Where(t => t != null && t.Type != JTokenType.Null && !(t is JContainer)).Select(t => t.ToString());
		}

		private static JToken GetCaseless(JToken token, string name) =>
			token is JObject o ? o.Properties().FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase))?.Value : null;
	}
}
