// Stand-in for the product's backend: the REST API under /api/ that the add-in's API client (017) calls:
// sign-in, sessions, profile, settings, contacts, drafts, conversations, files, shares, geo, version, log,
// organization policy, connected services, search and the websocket ticket. All answers come from what
// earlier requests stored here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using Newtonsoft.Json.Linq;
using PhoneNumbers;

namespace BackendStandIn
{
	/// <summary>A conversation: its participants, messages, and the share each participant reads it through.</summary>
	public class Conversation
	{
		public string Id = Guid.NewGuid().ToString();
		public string Subject;
		public DateTime Created = DateTime.UtcNow;
		public List<Account> Participants = new List<Account>();
		public List<JObject> Messages = new List<JObject>();
		public Dictionary<string, string> Shares = new Dictionary<string, string>();
		public Dictionary<string, DateTime> ReadMarkers = new Dictionary<string, DateTime>();
		/// <summary>When each account first opened the conversation, by account uuid.</summary>
		public Dictionary<string, DateTime> FirstOpened = new Dictionary<string, DateTime>();
		public HashSet<string> Labels = new HashSet<string>();
		public Dictionary<long, HashSet<string>> OpenedBy = new Dictionary<long, HashSet<string>>();
		/// <summary>Access rights set up for participants (PATCH participants/{id}/verification), by account uuid.</summary>
		public Dictionary<string, JObject> AccessRights = new Dictionary<string, JObject>();
	}

	/// <summary>An uploaded file: what POST files_out announced and the bytes sent since.</summary>
	public class StoredFile
	{
		public string Id = Guid.NewGuid().ToString();
		public string Owner;
		public string Name;
		public long Size;
		public string FileType;
		public bool Inline;
		public byte[] Content;
		public SortedDictionary<int, byte[]> Parts = new SortedDictionary<int, byte[]>();
	}

	public partial class StandInServer
	{
		public const int PartSize = 5 * 1024 * 1024;
		public readonly Dictionary<string, JObject> Drafts = new Dictionary<string, JObject>();
		public readonly List<Conversation> Conversations = new List<Conversation>();
		public readonly Dictionary<string, StoredFile> Files = new Dictionary<string, StoredFile>();
		public readonly List<JObject> LogEntries = new List<JObject>();
		public readonly List<JObject> SentWithoutBackend = new List<JObject>();
		private readonly Dictionary<string, (Account Account, DateTime Expiry)> _tickets = new Dictionary<string, (Account, DateTime)>();
		private readonly List<(HashSet<Account> Accounts, Stream Stream)> _sockets = new List<(HashSet<Account>, Stream)>();
		private JObject _expirationPolicy = new JObject { ["automaticScheduledExpiration"] = false, ["defaults"] = new JObject() };
		private long _nextMessageId = 1;

		private void MapApi()
		{
			// Sign-in
			Map("POST", "api/authentication/login", Login, open: true);
			Map("DELETE", "api/authentication/login", r => { Sessions.Remove(r.Session); return Resp.Empty(); });
			Map("POST", "api/authentication/revoke", r =>
			{
				var token = r.Form["token"] ?? r.Json.Value<string>("token");
				Sessions.RemoveAll(s => s.RefreshToken == token || s.AccessToken == token);
				return Resp.Empty(200);
			}, open: true);
			Map("GET", "api/authentication/authorize", r => Resp.Json(new JObject { ["code"] = NewCode(r), ["state"] = r.Query["state"] }));
			Map("POST", "api/authentication/authorize", r => Resp.Json(new JObject { ["code"] = NewCode(r), ["state"] = r.Json.Value<string>("state") }));
			Map("POST", "api/authentication/password/change", ChangePassword);
			Map("POST", "api/authentication/password/test", r =>
			{
				var password = r.Json.Value<string>("password") ?? "";
				var score = Math.Min(4, password.Length / 4 + (password.Any(char.IsDigit) ? 1 : 0) - (password.All(char.IsLetter) ? 1 : 0));
				return Resp.Json(new JObject { ["score"] = Math.Max(0, score), ["acceptable"] = score >= 2 });
			}, open: true);
			Map("GET", "api/authentication/trusted-clients", r => Resp.Json(new JObject { ["items"] = new JArray(_trustedClients.Where(t => t.Value == r.User).Select(t => new JObject { ["token"] = t.Key })) }));
			Map("POST", "api/authentication/trusted-clients", r =>
			{
				var token = Tokens.New();
				_trustedClients[token] = r.User;
				return Resp.Json(new JObject { ["token"] = token });
			});
			// A trusted client's token stands for the second factor of the sign-in that shows it.
			Map("PUT", "api/authentication/trusted-clients", r =>
			{
				if (!_trustedClients.TryGetValue(r.Json.Value<string>("token") ?? "", out var owner) || owner != r.User) return Resp.Error(404, "unknown trusted client");
				r.Session.MfaPending = false;
				return Resp.Json(new JObject { ["token"] = r.Json.Value<string>("token"), ["scope"] = "trusted_client" });
			});
			MapSignIn();

			// Sessions
			Map("GET", "api/sessions/current", r => Resp.Json(SessionJson(r.Session, r.Session)));
			Map("GET", "api/sessions", r => Resp.Json(new JObject { ["items"] = new JArray(Sessions.Where(s => s.Account == r.User).Select(s => SessionJson(s, r.Session))) }));
			Map("DELETE", "api/sessions/{session_uuid}", r =>
				Sessions.RemoveAll(s => s.Account == r.User && s.Id == r.Arg("session_uuid")) > 0 ? Resp.Empty() : Resp.Error(404, "no such session"));

			// Profile and settings
			Map("GET", "api/profile", r => Resp.Json(r.User.Profile));
			Map("POST", "api/profile", r => { Merge(r.User.Profile, r.Json, "fullName", "language", "nickName", "timezone", "absenceMessage", "holidayMessage", "phoneNumber"); return Resp.Json(r.User.Profile); });
			Map("GET", "api/profile/progress", r => Resp.Json(new JObject
			{
				["canChangePassword"] = r.User.Password != null,
				["canSendFromWebapp"] = r.User.Password != null,
				["hasPhoneNumber"] = !string.IsNullOrEmpty(r.User.Profile.Value<string>("phoneNumber")),
				["hasConnectedServices"] = ConnectedServices(r.User).Any(),
				// The add-in asks for a second factor to be set up when this is false.
				["hasSecondAuthenticationFactor"] = r.User.Factors.Any() || !r.User.MfaSetupMissing,
				["hasJitp"] = false,
				["hasProofOfDelivery"] = true,
				["hasRechtspraakbarCheck"] = false,
				["isSignEnabled"] = r.User.Registered,
				["mustVerifyPassword"] = false,
			}));
			Map("GET", "api/profile/{account_uuid}/aliases", r => Resp.Json(new JObject { ["items"] = new JArray(Accounts.FirstOrDefault(a => a.Uuid == r.Arg("account_uuid"))?.Aliases.Select(a => new JObject { ["emailAddress"] = a }) ?? Enumerable.Empty<JObject>()) }));
			// User settings travel as {"settings":[{"keyName":...,"valueData":...}]}; stored here as keyName -> valueData.
			Map("GET", "api/settings/user", r => Resp.Json(SettingsJson(r.User)));
			Map("PUT", "api/settings/user", r =>
			{
				foreach (var setting in (r.Json["settings"] as JArray ?? new JArray()).OfType<JObject>())
					if (setting.Value<string>("keyName") is string key) r.User.Settings[key] = setting["valueData"] ?? JValue.CreateNull();
				return Resp.Json(SettingsJson(r.User));
			});
			// ?setting=KEY deletes that key, no query deletes them all; the client takes only 200 as done.
			Map("DELETE", "api/settings/user", r =>
			{
				if (string.IsNullOrWhiteSpace(r.Query["setting"])) r.User.Settings = new JObject();
				else r.User.Settings.Remove(r.Query["setting"]);
				return Resp.Json(SettingsJson(r.User));
			});

			// Contacts
			Map("GET", "api/contacts/personal", r => Resp.Json(Page(r.User.Contacts, r)));
			Map("POST", "api/contacts/personal", r =>
			{
				var contact = r.Json;
				contact["uuid"] = Guid.NewGuid().ToString();
				r.User.Contacts.Add(contact);
				return Resp.Json(contact, 201);
			});
			Map("GET", "api/contacts/personal/{contact_uuid}", r => PersonalContact(r, c => Resp.Json(c)));
			Map("PUT", "api/contacts/personal/{contact_uuid}", r => PersonalContact(r, c => { c.Merge(r.Json); c["uuid"] = r.Arg("contact_uuid"); return Resp.Json(c); }));
			Map("DELETE", "api/contacts/personal/{contact_uuid}", r => PersonalContact(r, c => { r.User.Contacts.Remove(c); return Resp.Empty(); }));
			Map("GET", "api/contacts/organization", r => Resp.Json(Page(Accounts.Where(a => a.Registered && OrgId(a.Email) == OrgId(r.User.Email)).Select(ContactJson).ToList(), r)));
			Map("GET", "api/contacts/search", r => Resp.Json(Page(SearchContacts(r), r)));
			Map("GET", "api/contacts/autocomplete", r => Resp.Json(new JObject { ["items"] = new JArray(SearchContacts(r)) }));
			Map("GET", "api/contacts", r => Resp.Json(Page(SearchContacts(r), r)));
			Map("GET", "api/contacts/{email_address}", r =>
			{
				var email = r.Arg("email_address").ToLowerInvariant();
				var personal = r.User.Contacts.FirstOrDefault(c => string.Equals(c.Value<string>("email"), email, StringComparison.OrdinalIgnoreCase));
				var account = Accounts.FirstOrDefault(a => a.Email == email);
				if (personal == null && account == null) return Resp.Error(404, "unknown contact");
				var json = account != null ? ContactJson(account) : new JObject { ["email"] = email, ["verifications"] = Verifications(null, personal?.Value<string>("phoneNumber")) };
				if (personal != null) json["personal"] = personal;
				if (account?.Registered == true && OrgId(account.Email) == OrgId(r.User.Email))
					json["organization"] = new JObject { ["id"] = OrgId(account.Email), ["name"] = account.Profile["organizationName"] };
				return Resp.Json(json);
			});

			// Drafts and sending
			// Before api/drafts/{draft_uuid}, which would take "validation" for a draft's id.
			Map("PUT", "api/drafts/validation", r => Resp.Json(Validation(r.Json["draft"] as JObject ?? r.Json, r.User)));
			Map("GET", "api/drafts/{draft_uuid}", r => Drafts.TryGetValue(r.Arg("draft_uuid"), out var d) && d.Value<string>("owner") == r.User.Uuid ? Resp.Json(DraftJson(d)) : Resp.Error(404, "no such draft"));
			Map("PUT", "api/drafts/{draft_uuid}", r =>
			{
				var draft = r.Json;
				draft["id"] = r.Arg("draft_uuid");
				draft["owner"] = r.User.Uuid;
				draft["created"] = Drafts.TryGetValue(r.Arg("draft_uuid"), out var old) ? old["created"] : Iso(DateTime.UtcNow);
				draft["modified"] = Iso(DateTime.UtcNow);
				Drafts[r.Arg("draft_uuid")] = draft;
				return Resp.Json(DraftJson(draft));
			});
			Map("DELETE", "api/drafts/{draft_uuid}", r => Drafts.Remove(r.Arg("draft_uuid")) ? Resp.Empty() : Resp.Error(404, "no such draft"));
			Map("POST", "api/drafts/metadata", r => DraftMetadata(r, null));
			Map("POST", "api/drafts/finalize", r => SendNew(r));
			// A report that a draft went out as plain e-mail, without this backend: recorded, no conversation made.
			Map("POST", "api/drafts/sent", r =>
			{
				var draft = r.Json["draft"] as JObject ?? new JObject();
				draft["owner"] = r.User.Uuid;
				draft["sent"] = Iso(DateTime.UtcNow);
				SentWithoutBackend.Add(draft);
				return Resp.Empty();
			});
			Map("PUT", "api/conversations/{conversation_uuid}/draft/validation", r => InConversation(r, c => Resp.Json(Validation(r.Json["draft"] as JObject ?? r.Json, r.User))));
			Map("POST", "api/conversations/{conversation_uuid}/draft/metadata", r => InConversation(r, c => DraftMetadata(r, c)));
			Map("POST", "api/conversations/{conversation_uuid}/draft/finalize", r => InConversation(r, c =>
			{
				var check = Validation(r.Json["draft"] as JObject, r.User);
				if (!check.Value<bool>("validDraft")) return Resp.Json(check, 409);
				var message = AddMessage(c, r.User, (JObject)r.Json["draft"]);
				return Resp.Json(new JObject { ["messageId"] = message["id"], ["message"] = MessageJson(c, message) });
			}));

			// Conversations
			Map("GET", "api/conversations", r =>
			{
				var mine = Conversations.Where(c => c.Participants.Contains(r.User)).OrderByDescending(c => c.Messages.Last().Value<DateTime>("created")).ToList();
				if (string.Equals(r.Query["order"], "asc", StringComparison.OrdinalIgnoreCase)) mine.Reverse();
				return Resp.Json(Page(mine.Select(c => ConversationJson(c, r.User)).ToList(), r));
			});
			Map("GET", "api/conversations/search", r => Resp.Json(Page(SearchConversations(r).Select(c => ConversationJson(c, r.User)).ToList(), r)));
			Map("GET", "api/conversations/{conversation_uuid}", r => InConversation(r, c => Resp.Json(ConversationJson(c, r.User))));
			Map("PATCH", "api/conversations/{conversation_uuid}", r => InConversation(r, c =>
			{
				var body = r.Json;
				if (body["readMarker"] != null) c.ReadMarkers[r.User.Uuid] = body.Value<DateTime>("readMarker").ToUniversalTime();
				if (body["labels"] is JArray labels) c.Labels = new HashSet<string>(labels.Values<string>());
				foreach (var flag in new[] { "archive", "trash" })
					if (body[flag] != null)
					{
						if (body.Value<bool>(flag)) c.Labels.Add(flag);
						else c.Labels.Remove(flag);
					}
				return Resp.Json(ConversationJson(c, r.User));
			}));
			Map("DELETE", "api/conversations/{conversation_uuid}", r => InConversation(r, c => { c.Participants.Remove(r.User); return Resp.Empty(); }));
			Map("PATCH", "api/conversations/{conversation_uuid}/participants/{participant_uuid}/verification", r => InConversation(r, c => SetUpAccessRight(r, c)));
			Map("GET", "api/conversations/{conversation_uuid}/messages", r => InConversation(r, c =>
			{
				foreach (var m in c.Messages) OpenedSet(c, m).Add(r.User.Uuid);
				c.ReadMarkers[r.User.Uuid] = DateTime.UtcNow;
				if (!c.FirstOpened.ContainsKey(r.User.Uuid)) c.FirstOpened[r.User.Uuid] = DateTime.UtcNow;
				return Resp.Json(new JObject
				{
					["items"] = new JArray(c.Messages.Where(m => !m.Value<bool>("deleted")).Select(m => MessageJson(c, m))),
					["events"] = new JArray(),
					["pagination"] = new JObject { ["total"] = c.Messages.Count, ["page"] = 1, ["pages"] = 1 },
				});
			}));
			Map("DELETE", "api/conversations/{conversation_uuid}/messages/{message_id}", r => InMessage(r, (c, m) =>
			{
				if (m.Value<string>("sender") != r.User.Uuid) return Resp.Error(403, "only the sender can revoke a message");
				m["revoked"] = true;
				return Resp.Empty();
			}));
			Map("GET", "api/conversations/{conversation_uuid}/messages/{message_id}", r => InMessage(r, (c, m) => Resp.Json(MessageJson(c, m))));
			Map("POST", "api/conversations/{conversation_uuid}/messages/{message_id}/un_revoke", r => InMessage(r, (c, m) => { m["revoked"] = false; return Resp.Json(MessageJson(c, m)); }));
			Map("POST", "api/conversations/{conversation_uuid}/messages/{message_id}/deliver/service", r => InMessage(r, (c, m) => Resp.Empty()));
			Map("POST", "api/conversations/{conversation_uuid}/messages/{message_id}/deliver/self", r => InMessage(r, (c, m) => Resp.Empty()));
			Map("GET", "api/conversations/{conversation_uuid}/messages/{message_id}/opened_by", r => InMessage(r, (c, m) =>
			{
				var recipients = ((JArray)m["recipientUuids"]).Values<string>().Select(u => Accounts.First(a => a.Uuid == u)).ToList();
				var opened = OpenedSet(c, m);
				return Resp.Json(new JObject
				{
					["openedBy"] = new JArray(recipients.Where(a => opened.Contains(a.Uuid)).Select(a => a.Email)),
					["notYetOpenedBy"] = new JArray(recipients.Where(a => !opened.Contains(a.Uuid)).Select(a => a.Email)),
					["quotedBy"] = new JArray(),
					["bccRecipients"] = new JArray(),
					["hardBouncedBy"] = new JArray(),
					["softBouncedBy"] = new JArray(),
				});
			}));
			Map("PUT", "api/conversations/{conversation_uuid}/messages/{message_id}/scheduled_expiration", r => InMessage(r, (c, m) => { m["scheduledExpiration"] = r.Json; return Resp.Json(r.Json); }));
			Map("DELETE", "api/conversations/{conversation_uuid}/messages/{message_id}/scheduled_expiration", r => InMessage(r, (c, m) => { m["scheduledExpiration"] = null; return Resp.Empty(); }));
			Map("GET", "api/conversations/{conversation_uuid}/messages/{message_id}/logs/download", r => InMessage(r, (c, m) => Resp.Json(new JObject { ["token"] = NewDownloadToken(r.User), ["tokenExpirySeconds"] = 300 })));
			Map("GET", "api/conversations/{conversation_uuid}/messages/{message_id}/logs/download/content", r => InMessage(r, (c, m) =>
			{
				var opened = OpenedSet(c, m);
				var log = new StringBuilder($"Message {m["id"]} in \"{c.Subject}\", sent {m["created"]}\n");
				foreach (var uuid in ((JArray)m["recipientUuids"]).Values<string>())
					log.AppendLine($"{Accounts.First(a => a.Uuid == uuid).Email}: {(opened.Contains(uuid) ? "opened" : "not yet opened")}");
				return Resp.Bytes(Encoding.UTF8.GetBytes(log.ToString()), "text/plain");
			}));

			// Files out (uploads)
			Map("POST", "api/files_out", r =>
			{
				var body = r.Json;
				var file = new StoredFile { Owner = r.User.Uuid, Name = body.Value<string>("name"), Size = body.Value<long?>("size") ?? 0, FileType = body.Value<string>("fileType"), Inline = body.Value<bool?>("inline") ?? false };
				Files[file.Id] = file;
				return Resp.Json(FileJson(file));
			});
			Map("GET", "api/files_out/{file_uuid}", r => OwnFile(r, f => Resp.Json(FileJson(f))));
			Map("DELETE", "api/files_out/{file_uuid}", r => OwnFile(r, f => { Files.Remove(f.Id); return Resp.Empty(); }));
			Map("POST", "api/files_out/{file_uuid}/content", r => OwnFile(r, f => { f.Content = r.Body; f.Size = r.Body.Length; return Resp.Json(FileJson(f)); }));
			Map("PUT", "api/files_out/{file_uuid}/multipart", r => OwnFile(r, f =>
			{
				f.Parts.Clear();
				return Resp.Json(new JObject { ["parts"] = Math.Max(1, (int)((f.Size + PartSize - 1) / PartSize)), ["partSize"] = PartSize });
			}));
			Map("PUT", "api/files_out/{file_uuid}/multipart/{part_id}", r => OwnFile(r, f => { f.Parts[int.Parse(r.Arg("part_id"))] = r.Body; return Resp.Empty(); }));
			Map("POST", "api/files_out/{file_uuid}/multipart", r => OwnFile(r, f =>
			{
				var content = f.Parts.Values.SelectMany(p => p).ToArray();
				if (content.Length != f.Size) return Resp.Error(400, $"parts hold {content.Length} bytes, file announced {f.Size}");
				f.Content = content;
				f.Parts.Clear();
				return Resp.Json(FileJson(f));
			}));

			// Shares in (reading and downloading what was sent)
			Map("GET", "api/shares_in/{in_share_uuid}", r => InShare(r, (c, a) => Resp.Json(ShareJson(c, a))));
			Map("DELETE", "api/shares_in/{in_share_uuid}", r => InShare(r, (c, a) => { c.Participants.Remove(a); return Resp.Empty(); }));
			// The access grant lists the share's met access rights; the download call trades it for a download token.
			Map("GET", "api/shares_in/{in_share_uuid}/grant", r => InShare(r, (c, a) =>
			{
				var grant = Tokens.New();
				_grants[grant] = (a, c.Shares[a.Uuid]);
				return Resp.Json(new JObject { ["accessRights"] = new JArray(c.Shares[a.Uuid]), ["token"] = grant });
			}));
			Map("POST", "api/shares_in/{in_share_uuid}/download", r => InShare(r, (c, a) =>
				_grants.TryGetValue(r.Json.Value<string>("token") ?? "", out var grant) && grant.Account == a && grant.Share == c.Shares[a.Uuid]
					? Resp.Json(new JObject { ["token"] = NewDownloadToken(a), ["tokenExpirySeconds"] = 300 })
					: Resp.Error(401, "invalid access grant")));
			Map("GET", "api/shares_in/{in_share_uuid}/access_rights/{access_right_uuid}", r => InShare(r, (c, a) => Resp.Json(AccessRightJson(c, a))));
			Map("POST", "api/shares_in/{in_share_uuid}/access_rights/{access_right_uuid}", r => InShare(r, (c, a) => AccessGranted(c, a, r)));
			Map("PUT", "api/shares_in/{in_share_uuid}/access_rights/{access_right_uuid}", r => InShare(r, (c, a) => AccessGranted(c, a, r)));
			// The client sends no bearer token here: the download token from POST download comes in the query.
			Map("GET", "api/shares_in/{in_share_uuid}/files/{file_uuid}/download/content", r =>
			{
				if (!_downloadTokens.TryGetValue(r.Query["download_token"] ?? "", out var holder)) return Resp.Error(401, "invalid download token");
				r.User = holder;
				return InShare(r, (c, a) => SharedFile(c, r.Arg("file_uuid"), f => Resp.Bytes(f.Content ?? new byte[0], f.FileType ?? "application/octet-stream")));
			}, open: true);
			Map("GET", "api/shares_in/{in_share_uuid}/files/{file_uuid}/opened_by", r => InShare(r, (c, a) => SharedFile(c, r.Arg("file_uuid"), f => Resp.Json(new JObject
			{
				["openedBy"] = new JArray(c.Participants.Where(p => c.Messages.Any(m => OpenedSet(c, m).Contains(p.Uuid))).Select(p => p.Email)),
			}))));

			// A guest's share key, from the notification mail (X-Melvimex-GuestMessageShareToken): who may adopt it, and adopting it.
			Map("PUT", "api/keys/adopt_share_key", r => _shareTokens.TryGetValue(r.Json.Value<string>("shareToken") ?? "", out var key)
				? Resp.Json(new JObject { ["isAdoptable"] = !_adoptedShareTokens.Contains(r.Json.Value<string>("shareToken")), ["canBeAdoptedBy"] = key.Account.Email })
				: Resp.Error(404, "unknown share token"));
			Map("POST", "api/keys/adopt_share_key", r =>
			{
				var token = r.Json.Value<string>("shareToken") ?? "";
				if (!_shareTokens.TryGetValue(token, out var key)) return Resp.Error(404, "unknown share token");
				if (key.Account != r.User) return Resp.Error(403, "this share key is for " + key.Account.Email);
				_adoptedShareTokens.Add(token);
				return Resp.Empty();
			});
			// External images in a message go through the backend: the answer names a URL here that leads to the image.
			Map("POST", "api/media/image_resize", r => Uri.TryCreate(r.Json.Value<string>("source"), UriKind.Absolute, out var source) && source.Scheme.StartsWith("http")
				? Resp.Json(new JObject { ["url"] = BaseUrl + "api/media/image?source=" + Uri.EscapeDataString(source.AbsoluteUri) })
				: Resp.Error(400, "source must be an http(s) URL"));
			Map("GET", "api/media/image", r =>
			{
				var moved = Resp.Empty(302);
				moved.Headers["Location"] = r.Query["source"];
				return moved;
			}, open: true);

			// Geo
			Map("PUT", "api/geo/phonenumbers/validate", ValidatePhoneNumber, open: true);
			// Region -> calling code, and region -> country name, for the regions the phone number library knows.
			Map("GET", "api/geo/phonenumbers", r => Resp.Json(new JObject(PhoneNumberUtil.GetInstance().GetSupportedRegions().OrderBy(x => x)
				.Select(region => new JProperty(region, PhoneNumberUtil.GetInstance().GetCountryCodeForRegion(region))))), open: true);
			Map("GET", "api/geo/countries", r => Resp.Json(new JObject(PhoneNumberUtil.GetInstance().GetSupportedRegions().OrderBy(x => x)
				.Select(region => new JProperty(region, CountryName(region))))), open: true);
			Map("GET", "api/geo/countries/current_by_ip", r => Resp.Json(new JObject { ["region"] = CountryOf(r) }), open: true);

			// Version, log, organization, connected services, websocket ticket
			Map("GET", "api/version", r => Resp.Json(new JObject
			{
				["backendVersion"] = typeof(StandInServer).Assembly.GetName().Version.ToString(3),
				["backendSha"] = "stand-in",
				["apiVersion"] = "1",
			}), open: true);
			Map("POST", "api/log", r => { var entry = r.Json; entry["received"] = Iso(DateTime.UtcNow); LogEntries.Add(entry); return Resp.Empty(); }, open: true);
			Map("GET", "api/organization/message_expiration_policy", r => Resp.Json(_expirationPolicy));
			Map("PUT", "api/organization/message_expiration_policy", r => { _expirationPolicy = r.Json; return Resp.Json(_expirationPolicy); });
			Map("GET", "api/connected_services/organization", r => Resp.Json(new JObject { ["items"] = new JArray(ConnectedServices(r.User)) }));
			Map("GET", "api/connected_services/user", r => Resp.Json(new JArray(ConnectedServices(r.User))));
			Map("POST", "api/ws", r =>
			{
				var ticket = Guid.NewGuid().ToString("N");
				_tickets[ticket] = (r.User, DateTime.UtcNow.AddSeconds(60));
				return Resp.Json(new JObject { ["token"] = ticket, ["tokenExpirySeconds"] = 60 });
			});
		}

		private Resp Login(Req r)
		{
			var form = r.Form;
			Session session;
			switch (form["grant_type"])
			{
				case "password":
					var account = Accounts.FirstOrDefault(a => a.Password != null && a.Email == (form["username"] ?? "").Trim().ToLowerInvariant());
					if (account == null || account.Password != form["password"])
						return Refused("wrong username or password");
					session = new Session { Account = account, UserAgent = r.Headers?["User-Agent"], RemoteAddress = r.RemoteAddress, MfaPending = account.Factors.Any() };
					Sessions.Add(session);
					break;
				case "refresh_token":
					session = Sessions.FirstOrDefault(s => s.RefreshToken == form["refresh_token"]);
					if (session == null)
						return Refused("unknown refresh token");
					session.AccessToken = Tokens.New();
					break;
				case "authorization_code":
					var code = _codes.FirstOrDefault(c => c.Key == form["code"]);
					if (code.Value == null)
						return Refused("unknown code");
					_codes.Remove(code.Key);
					session = new Session { Account = code.Value, UserAgent = r.Headers?["User-Agent"], RemoteAddress = r.RemoteAddress };
					Sessions.Add(session);
					break;
				// A delegated account signs in with the refresh token of the account that acts for it.
				case "delegate":
					var holder = Sessions.FirstOrDefault(s => s.RefreshToken == form["refresh_token"] && !s.MfaPending);
					var acting = holder?.Owner ?? holder?.Account;
					var target = Accounts.FirstOrDefault(a => a.Email == (form["username"] ?? "").Trim().ToLowerInvariant());
					if (acting == null || target == null || !target.Delegates.Contains(acting.Email))
						return Refused("not a delegate of " + form["username"]);
					session = holder.Account == target ? holder : new Session { Account = target, Owner = acting, UserAgent = r.Headers?["User-Agent"], RemoteAddress = r.RemoteAddress };
					session.AccessToken = Tokens.New();
					if (!Sessions.Contains(session)) Sessions.Add(session);
					break;
				default:
					return Resp.Json(new JObject { ["error"] = "unsupported_grant_type" }, 400);
			}
			session.AccessExpiry = DateTime.UtcNow.AddSeconds(AccessSeconds);
			return Resp.Json(new JObject
			{
				["access_token"] = session.AccessToken,
				["refresh_token"] = session.RefreshToken,
				["token_type"] = "bearer",
				["expires_in"] = AccessSeconds,
				["accountId"] = session.Account.Uuid,
				["sessionId"] = session.Id,
				["username"] = session.Account.Email,
				["scope"] = string.IsNullOrEmpty(form["scope"]) ? "user" : form["scope"],
				["mfa_required"] = session.MfaPending,
			});
		}

		/// <summary>Credentials refused: 401 with INVALID_CREDENTIALS, as the add-in tells a wrong password, code or expired sign-in.</summary>
		private static Resp Refused(string description) => Resp.Json(new JObject { ["error"] = "INVALID_CREDENTIALS", ["error_description"] = description }, 401);

		private readonly Dictionary<string, Account> _codes = new Dictionary<string, Account>();
		private readonly Dictionary<string, Account> _trustedClients = new Dictionary<string, Account>();
		private readonly Dictionary<string, Account> _downloadTokens = new Dictionary<string, Account>();
		private readonly Dictionary<string, (Account Account, string Share)> _grants = new Dictionary<string, (Account, string)>();
		private readonly Dictionary<string, (Conversation Conversation, Account Account)> _shareTokens = new Dictionary<string, (Conversation, Account)>();
		private readonly HashSet<string> _adoptedShareTokens = new HashSet<string>();

		private string NewCode(Req r)
		{
			var code = Guid.NewGuid().ToString("N");
			_codes[code] = r.User;
			return code;
		}

		private string NewDownloadToken(Account account)
		{
			var token = Tokens.New();
			_downloadTokens[token] = account;
			return token;
		}

		private Resp ChangePassword(Req r)
		{
			var body = r.Json;
			if (body.Value<string>("oldPassword") != r.User.Password)
				return Resp.Error(400, "old password is wrong");
			var next = body.Value<string>("newPassword");
			if (string.IsNullOrEmpty(next) || next.Length < 8)
				return Resp.Error(400, "new password must have at least 8 characters");
			r.User.Password = next;
			// Other sign-ins of this account end; the one that changed the password stays.
			Sessions.RemoveAll(s => s.Account == r.User && s != r.Session);
			return Resp.Empty();
		}

		private static JObject SessionJson(Session s, Session current) => new JObject
		{
			["id"] = s.Id,
			["created"] = Iso(s.Created),
			["accessExpiry"] = Iso(s.AccessExpiry),
			["refreshExpiry"] = Iso(s.Created.AddDays(30)),
			["isCurrent"] = s == current,
			["mfaRequired"] = s.MfaPending,
			["remoteAddress"] = s.RemoteAddress,
			["userAgent"] = s.UserAgent,
		};

		private static void Merge(JObject target, JObject source, params string[] fields)
		{
			foreach (var field in fields)
				if (source.TryGetValue(field, out var value))
					target[field] = value;
		}

		private static JObject Page(IList<JObject> items, Req r)
		{
			var perPage = int.TryParse(r.Query["limit"] ?? r.Query["per_page"], out var pp) && pp > 0 ? pp : 50;
			var page = int.TryParse(r.Query["page"], out var p) && p > 0 ? p : 1;
			var offset = int.TryParse(r.Query["offset"], out var o) && o >= 0 ? o : (page - 1) * perPage;
			return new JObject
			{
				["items"] = new JArray(items.Skip(offset).Take(perPage)),
				["pagination"] = new JObject { ["offset"] = offset, ["limit"] = perPage, ["page"] = offset / perPage + 1, ["total"] = items.Count, ["pages"] = Math.Max(1, (items.Count + perPage - 1) / perPage) },
			};
		}

		private JObject ContactJson(Account a)
		{
			var phone = a.Profile.Value<string>("phoneNumber");
			return new JObject
			{
				["uuid"] = a.Uuid,
				["email"] = a.Email,
				["fullName"] = a.Profile["fullName"],
				["profile"] = new JObject
				{
					["fullName"] = a.Profile["fullName"],
					["picture"] = a.Profile["picture"],
					["maskedPhonenumber"] = Masked(phone),
					["organizationName"] = a.Profile["organizationName"],
					["organizationLogo"] = null,
				},
				["verifications"] = Verifications(a, phone),
			};
		}

		private static string Masked(string phone) => string.IsNullOrEmpty(phone) || phone.Length < 4 ? null : new string('*', phone.Length - 3) + phone.Substring(phone.Length - 3);

		/// <summary>
		/// The ways a recipient can be verified (EntityVerification): the account, if registered, then e-mail, SMS (the number
		/// to be entered unless known) and an access code. The ids are what a participant's access right is set up with.
		/// </summary>
		private static JArray Verifications(Account a, string phone)
		{
			JObject Way(string id, string name, string type, bool input) => new JObject { ["id"] = id, ["name"] = name, ["verificationType"] = type, ["requiresUserInput"] = input };
			var ways = new JArray();
			if (a?.Registered == true) ways.Add(Way("melvimex", "Melvimex account", "melvimex", false));
			ways.Add(Way("email", "E-mail", "email", false));
			ways.Add(Way("defaultsms", "SMS", "sms", string.IsNullOrEmpty(phone)));
			ways.Add(Way("password", "Access code", "password", true));
			return ways;
		}

		private Resp PersonalContact(Req r, Func<JObject, Resp> action)
		{
			var contact = r.User.Contacts.FirstOrDefault(c => c.Value<string>("uuid") == r.Arg("contact_uuid"));
			return contact == null ? Resp.Error(404, "no such contact") : action(contact);
		}

		private List<JObject> SearchContacts(Req r)
		{
			var term = (r.Query["query"] ?? r.Query["q"] ?? r.Query["search"] ?? "").Trim().ToLowerInvariant();
			bool Hit(JToken c) => c.Value<string>("email")?.ToLowerInvariant().Contains(term) == true || c.Value<string>("fullName")?.ToLowerInvariant().Contains(term) == true;
			var known = Conversations.Where(c => c.Participants.Contains(r.User)).SelectMany(c => c.Participants).Where(a => a != r.User).Distinct().Select(ContactJson);
			return r.User.Contacts.Concat(known).Where(Hit).GroupBy(c => c.Value<string>("email")).Select(g => g.First()).ToList();
		}

		private IEnumerable<Conversation> SearchConversations(Req r)
		{
			var term = (r.Query["query"] ?? r.Query["q"] ?? r.Query["search"] ?? "").Trim();
			return Conversations.Where(c => c.Participants.Contains(r.User) &&
				(c.Subject?.IndexOf(term, StringComparison.OrdinalIgnoreCase) >= 0 || c.Messages.Any(m => m.Value<string>("body")?.IndexOf(term, StringComparison.OrdinalIgnoreCase) >= 0)));
		}

		private static JObject DraftJson(JObject draft)
		{
			var json = (JObject)draft.DeepClone();
			json.Remove("owner");
			return json;
		}

		private static readonly string[] Rules = { "recipients:none", "recipients:invalid", "notready", "recipients:external", "attachments:forgotten" };

		/// <summary>
		/// The business rules a draft is checked against, each violation in the add-in's Violation shape. Blocking (a draft
		/// with any is not valid): no recipients, an address that isn't one, files not (fully) uploaded. Warnings (the add-in
		/// shows them as information): recipients outside the sender's domain, a body that speaks of an attachment when no
		/// file is attached.
		/// </summary>
		private JObject Validation(JObject draft, Account sender)
		{
			var violations = new JArray();
			void Violate(string rule, string type, string level, string description, IEnumerable<string> recipients = null, IEnumerable<string> files = null) => violations.Add(new JObject
			{
				["id"] = Array.IndexOf(Rules, rule) + 1,
				["businessRuleId"] = rule,
				["violationType"] = type,
				["violationLevel"] = level,
				["violationCategory"] = "securitycompliance",
				["showStopper"] = level == "error",
				["description"] = description,
				["recipients"] = new JArray(recipients ?? Enumerable.Empty<string>()),
				["files"] = new JArray(files ?? Enumerable.Empty<string>()),
			});
			var emails = (draft?["recipients"] as JArray ?? new JArray()).Select(x => x.Value<string>("email")?.Trim() ?? "").ToList();
			var invalid = emails.Where(e => !System.Text.RegularExpressions.Regex.IsMatch(e, @"^[^@\s]+@[^@\s]+\.[^@\s]+$")).ToList();
			var external = emails.Except(invalid).Where(e => OrgId(e) != OrgId(sender.Email) && !sender.Aliases.Any(a => OrgId(a) == OrgId(e))).ToList();
			var files = (draft?["files"] as JArray ?? new JArray()).Values<string>().ToList();
			var notReady = files.Where(id => !Files.TryGetValue(id, out var file) || file.Content == null).ToList();
			if (emails.Count == 0)
				Violate("recipients:none", "withTransport", "error", "The message has no recipients.");
			if (invalid.Any())
				Violate("recipients:invalid", "withTransport", "error", "Not an e-mail address: " + string.Join(", ", invalid), invalid);
			if (notReady.Any())
				Violate("notready", "files", "error", "Files not uploaded yet.", files: notReady);
			if (external.Any())
				Violate("recipients:external", "toRecipients", "warning", $"Recipients outside {sender.Email.Split('@').Last()}: {string.Join(", ", external)}", external);
			if (files.Count == 0 && System.Text.RegularExpressions.Regex.IsMatch(draft?.Value<string>("body") ?? "", @"\battach", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
				Violate("attachments:forgotten", "files", "warning", "The message speaks of an attachment, but has no file.");
			return new JObject { ["validDraft"] = !violations.Any(v => v.Value<bool>("showStopper")), ["violations"] = violations, ["classifications"] = new JArray() };
		}

		private Resp DraftMetadata(Req r, Conversation conversation)
		{
			var draft = r.Json["draft"] as JObject ?? new JObject();
			var check = Validation(draft, r.User);
			if (!check.Value<bool>("validDraft")) return Resp.Json(check, 409);
			var recipients = (draft["recipients"] as JArray ?? new JArray()).Select(x => x.Value<string>("email").ToLowerInvariant()).ToList();
			var files = (draft["files"] as JArray ?? new JArray()).Values<string>().Select(id => Files[id]).ToList();
			return Resp.Json(new JObject
			{
				["conversationId"] = conversation?.Id,
				["metadata"] = new JObject
				{
					["recipientCount"] = recipients.Count,
					["newRecipients"] = new JArray(recipients.Where(e => conversation == null || conversation.Participants.All(p => p.Email != e))),
					["guestRecipients"] = new JArray(recipients.Where(e => Accounts.FirstOrDefault(a => a.Email == e)?.Registered != true)),
					["fileCount"] = files.Count,
					["totalFileSize"] = files.Sum(f => f.Size),
				},
			});
		}

		/// <summary>Sends a draft as the first message of a new conversation.</summary>
		private Resp SendNew(Req r)
		{
			var draft = r.Json["draft"] as JObject;
			var check = Validation(draft, r.User);
			if (!check.Value<bool>("validDraft")) return Resp.Json(check, 409);
			var conversation = new Conversation { Subject = draft.Value<string>("subject") };
			conversation.Participants.Add(r.User);
			Conversations.Add(conversation);
			AddMessage(conversation, r.User, draft);
			var draftId = draft.Value<string>("id");
			if (draftId != null) Drafts.Remove(draftId);
			return Resp.Json(new JObject { ["conversation"] = conversation.Id });
		}

		/// <summary>Adds a draft as a message: its recipients join the conversation, each gets a share, and open websockets hear of it.</summary>
		private JObject AddMessage(Conversation conversation, Account sender, JObject draft)
		{
			var recipients = new List<Account>();
			foreach (var recipient in draft["recipients"] as JArray ?? new JArray())
			{
				var account = AccountFor(recipient.Value<string>("email"));
				if (account.Profile.Value<string>("fullName") == account.Email.Split('@')[0] && !string.IsNullOrEmpty(recipient.Value<string>("fullName")))
					account.Profile["fullName"] = recipient.Value<string>("fullName");
				if (!recipients.Contains(account) && account != sender) recipients.Add(account);
				if (!conversation.Participants.Contains(account)) conversation.Participants.Add(account);
			}
			foreach (var participant in conversation.Participants)
				if (!conversation.Shares.ContainsKey(participant.Uuid))
					conversation.Shares[participant.Uuid] = Guid.NewGuid().ToString();
			var message = new JObject
			{
				["id"] = _nextMessageId++,
				["body"] = draft.Value<string>("body"),
				["contentType"] = draft.Value<string>("contentType") ?? "text/html",
				["created"] = Iso(DateTime.UtcNow),
				["sender"] = sender.Uuid,
				["recipientUuids"] = new JArray(recipients.Select(a => a.Uuid)),
				["bccUuids"] = new JArray((draft["recipients"] as JArray ?? new JArray()).Where(x => string.Equals(x.Value<string>("recipientType"), "bcc", StringComparison.OrdinalIgnoreCase)).Select(x => AccountFor(x.Value<string>("email")).Uuid)),
				["fileIds"] = new JArray((draft["files"] as JArray ?? new JArray()).Values<string>()),
				["revoked"] = false,
				["deleted"] = false,
				["scheduledExpiration"] = draft["scheduledExpiration"],
			};
			conversation.Messages.Add(message);
			OpenedSet(conversation, message).Add(sender.Uuid);
			Notify(conversation, message);
			// The notification mails, printed as the backend would send them; a guest's carries its share key.
			foreach (var recipient in recipients)
			{
				var token = recipient.Registered ? null : Tokens.New();
				if (token != null) _shareTokens[token] = (conversation, recipient);
				Console.WriteLine($"mail to {recipient.Email}: message {message["id"]} from {sender.Email} in conversation {conversation.Id} \"{conversation.Subject}\"" + (token == null ? "" : ", X-Melvimex-GuestMessageShareToken: " + token));
			}
			return message;
		}

		private HashSet<string> OpenedSet(Conversation c, JObject m)
		{
			var id = m.Value<long>("id");
			if (!c.OpenedBy.TryGetValue(id, out var set)) c.OpenedBy[id] = set = new HashSet<string>();
			return set;
		}

		private JObject ParticipantJson(Conversation c, Account a) => new JObject
		{
			["uuid"] = a.Uuid,
			["email"] = a.Email,
			["fullName"] = a.Profile["fullName"],
			["picture"] = a.Profile["picture"],
			["active"] = c.Participants.Contains(a),
			["removable"] = false,
			["accessRight"] = c.AccessRights.TryGetValue(a.Uuid, out var right) ? right : new JObject { ["accessRightType"] = a.Registered ? "melvimex" : "email", ["canChangeAccessRight"] = !a.Registered, ["verificationProblem"] = false },
		};

		/// <summary>
		/// A participant's access right set up again by another participant (Recipient2FADialog): the verification id as
		/// Verifications names it, with the phone number (SMS) or access code (password) it needs.
		/// </summary>
		private Resp SetUpAccessRight(Req r, Conversation c)
		{
			var participant = c.Participants.FirstOrDefault(p => p.Uuid == r.Arg("participant_uuid"));
			if (participant == null) return Resp.Error(404, "no such participant");
			if (participant == r.User) return Resp.Error(403, "participants don't set up their own access right");
			var setup = r.Json["accessRightSetup"] as JObject ?? new JObject();
			var phone = setup.Value<string>("phonenumber")?.Trim();
			var right = new JObject { ["canChangeAccessRight"] = !participant.Registered, ["verificationProblem"] = false };
			switch (setup.Value<string>("id"))
			{
				case "defaultsms" when !string.IsNullOrEmpty(phone):
					(right["accessRightType"], right["verificationMethod"], right["challengeInformation"]) = ("sms", "ContactSms", Masked(phone));
					break;
				case "password" when !string.IsNullOrEmpty(setup.Value<string>("password")):
					(right["accessRightType"], right["verificationMethod"]) = ("password", "ContactPassword");
					break;
				case "email":
					(right["accessRightType"], right["verificationMethod"]) = ("email", "Email");
					break;
				case "melvimex" when participant.Registered:
					(right["accessRightType"], right["verificationMethod"]) = ("melvimex", "DefaultMelvimex");
					break;
				default:
					return Resp.Error(400, "not a verification for this participant, or its phone number or access code is missing");
			}
			c.AccessRights[participant.Uuid] = right;
			return Resp.Json(right);
		}

		private JObject MessageJson(Conversation c, JObject m)
		{
			var sender = Accounts.First(a => a.Uuid == m.Value<string>("sender"));
			var recipients = ((JArray)m["recipientUuids"]).Values<string>().Select(u => Accounts.First(a => a.Uuid == u)).ToList();
			var revoked = m.Value<bool>("revoked");
			return new JObject
			{
				["id"] = m["id"],
				["body"] = revoked ? null : m["body"],
				["contentType"] = m["contentType"],
				["created"] = m["created"],
				["sender"] = sender.Email,
				["participant"] = ParticipantJson(c, sender),
				["recipients"] = new JArray(recipients.Select(a => ParticipantJson(c, a))),
				["bcc"] = ((JArray)m["bccUuids"]).Count > 0,
				["files"] = revoked ? new JArray() : new JArray(((JArray)m["fileIds"]).Values<string>().Where(Files.ContainsKey).Select(id => FileJson(Files[id]))),
				["opened_by"] = OpenedSet(c, m).Count(u => u != sender.Uuid),
				["softBouncedBy"] = 0,
				["hardBouncedBy"] = 0,
				["revoked"] = revoked,
				["deleted"] = m["deleted"],
				["scheduledExpiration"] = m["scheduledExpiration"],
			};
		}

		private JObject ConversationJson(Conversation c, Account viewer)
		{
			var read = c.ReadMarkers.TryGetValue(viewer.Uuid, out var marker) ? marker : DateTime.MinValue;
			var visible = c.Messages.Where(m => !m.Value<bool>("deleted")).ToList();
			return new JObject
			{
				["id"] = c.Id,
				["subject"] = c.Subject,
				["created"] = Iso(c.Created),
				["lastMessage"] = visible.LastOrDefault()?["created"] ?? Iso(c.Created),
				["readMarker"] = read == DateTime.MinValue ? Iso(c.Created) : Iso(read),
				["labels"] = new JArray(c.Labels),
				["share"] = c.Shares.TryGetValue(viewer.Uuid, out var share) ? share : null,
				["specialId"] = null,
				["participants"] = new JArray(c.Participants.Select(a => ParticipantJson(c, a))),
				["counters"] = new JObject
				{
					["messages"] = visible.Count,
					["files"] = visible.Sum(m => ((JArray)m["fileIds"]).Count),
					["unread"] = visible.Count(m => m.Value<DateTime>("created").ToUniversalTime() > read && m.Value<string>("sender") != viewer.Uuid),
				},
			};
		}

		private Resp InConversation(Req r, Func<Conversation, Resp> action)
		{
			var conversation = Conversations.FirstOrDefault(c => c.Id == r.Arg("conversation_uuid"));
			if (conversation == null) return Resp.Error(404, "no such conversation");
			if (!conversation.Participants.Contains(r.User)) return Resp.Error(403, "not a participant");
			return action(conversation);
		}

		private Resp InMessage(Req r, Func<Conversation, JObject, Resp> action) => InConversation(r, c =>
		{
			var message = c.Messages.FirstOrDefault(m => m.Value<string>("id") == r.Arg("message_id"));
			return message == null ? Resp.Error(404, "no such message") : action(c, message);
		});

		private JObject FileJson(StoredFile f) => new JObject
		{
			["id"] = f.Id,
			["name"] = f.Name,
			["size"] = f.Size,
			["fileType"] = f.FileType,
			["inline"] = f.Inline,
			["empty"] = f.Size == 0,
			["downloadable"] = f.Content != null,
			["transformed"] = false,
		};

		private Resp OwnFile(Req r, Func<StoredFile, Resp> action) =>
			Files.TryGetValue(r.Arg("file_uuid"), out var file) && file.Owner == r.User.Uuid ? action(file) : Resp.Error(404, "no such file");

		private Resp InShare(Req r, Func<Conversation, Account, Resp> action)
		{
			var id = r.Arg("in_share_uuid");
			var conversation = Conversations.FirstOrDefault(c => c.Shares.TryGetValue(r.User.Uuid, out var s) && s == id);
			if (conversation == null) return Resp.Error(404, "no such share");
			if (conversation.Messages.All(m => m.Value<bool>("revoked")))
				return Resp.Json(new JObject { ["reason"] = "REVOKED" }, 403);
			return action(conversation, r.User);
		}

		private JObject ShareJson(Conversation c, Account a) => new JObject
		{
			["id"] = c.Shares[a.Uuid],
			["conversationId"] = c.Id,
			["conversationCreatorAccountUuid"] = c.Messages.First().Value<string>("sender"),
			["opened"] = c.FirstOpened.TryGetValue(a.Uuid, out var opened) ? opened : (DateTime?)null,
			["revoked"] = c.Messages.All(m => m.Value<bool>("revoked")),
			["allowDevicesToRemember"] = false,
			["accessRights"] = new JArray(AccessRightJson(c, a)),
		};

		private JObject AccessRightJson(Conversation c, Account a) => new JObject
		{
			["id"] = c.Shares[a.Uuid],
			["accessType"] = c.AccessRights.TryGetValue(a.Uuid, out var right) ? right["accessRightType"] : a.Registered ? "melvimex" : "email",
			["challengeInformation"] = null,
		};

		/// <summary>The share's reader is signed in as its account, so the access right is met; the answer grants a download.</summary>
		private Resp AccessGranted(Conversation c, Account a, Req r)
		{
			if (r.Arg("access_right_uuid") != c.Shares[a.Uuid]) return Resp.Error(404, "no such access right");
			foreach (var m in c.Messages) OpenedSet(c, m).Add(a.Uuid);
			return Resp.Json(new JObject { ["accessRights"] = new JArray(c.Shares[a.Uuid]), ["token"] = NewDownloadToken(a) });
		}

		private Resp SharedFile(Conversation c, string fileId, Func<StoredFile, Resp> action)
		{
			var inConversation = c.Messages.Any(m => !m.Value<bool>("revoked") && ((JArray)m["fileIds"]).Values<string>().Contains(fileId));
			return inConversation && Files.TryGetValue(fileId, out var file) ? action(file) : Resp.Error(404, "no such file in this share");
		}

		private Resp ValidatePhoneNumber(Req r)
		{
			var body = r.Json;
			var util = PhoneNumberUtil.GetInstance();
			try
			{
				var number = util.Parse(body.Value<string>("phoneNumber") ?? "", body.Value<string>("defaultRegion") ?? CountryOf(r));
				if (!util.IsValidNumber(number)) return Resp.Error(400, "invalid phone number");
				var type = util.GetNumberType(number);
				return Resp.Json(new JObject
				{
					["countryCode"] = number.CountryCode,
					["nationalNumber"] = number.NationalNumber,
					["formattedNumber"] = util.Format(number, PhoneNumberFormat.E164),
					["region"] = util.GetRegionCodeForNumber(number),
					["numberType"] = type.ToString(),
					["canReceiveSms"] = type == PhoneNumberType.MOBILE || type == PhoneNumberType.FIXED_LINE_OR_MOBILE,
					["canReceiveVoice"] = type != PhoneNumberType.PAGER && type != PhoneNumberType.UNKNOWN,
				});
			}
			catch (NumberParseException ex)
			{
				return Resp.Error(400, ex.Message);
			}
		}

		private static string CountryName(string region)
		{
			try { return new System.Globalization.RegionInfo(region).EnglishName; }
			catch (ArgumentException) { return region; }
		}

		/// <summary>Loopback has no country: the stand-in answers with the one it was started with (--country), or the Accept-Language region.</summary>
		private string CountryOf(Req r)
		{
			var language = r.Headers?["Accept-Language"] ?? "";
			var dash = language.IndexOf('-');
			return dash > 0 && language.Length >= dash + 3 ? language.Substring(dash + 1, 2).ToUpperInvariant() : _options.Country;
		}

		private static JObject SettingsJson(Account account) => new JObject
		{
			["settings"] = new JArray(account.Settings.Properties().Select(p => new JObject { ["keyName"] = p.Name, ["valueData"] = p.Value })),
		};

		/// <summary>The user's connected services: the JSON array stored as the valueData of the "connectedServices" setting.</summary>
		private IEnumerable<JObject> ConnectedServices(Account account) =>
			((account.Settings["connectedServices"] as JValue)?.Value is string json && json.TrimStart().StartsWith("[") ? JArray.Parse(json) : new JArray()).OfType<JObject>();

		/// <summary>
		/// The websocket at ws://localhost:PORT/api/ws/TICKET (the ticket from POST ws). The client subscribes more
		/// accounts with {"type":"Subscribe","accountToken":ACCESS_TOKEN}, pings with {"type":"Ping"}, and is told
		/// {"type":"TriggerPoll","data":{"conversationUuid":...}} when a conversation of its accounts gets a message.
		/// </summary>
		private void ServeWebSocket(Stream stream, string path, System.Collections.Specialized.NameValueCollection headers)
		{
			var ticket = path.TrimEnd('/').Split('/').Last();
			var subscribed = new HashSet<Account>();
			lock (_lock)
			{
				// The handshake is answered without looking at the Upgrade, Connection or
				// Sec-WebSocket-Version headers. RFC 6455 has a server refuse a request that lacks
				// them or that asks for a version other than 13.
				if (!path.TrimStart('/').StartsWith("api/ws/") || !_tickets.TryGetValue(ticket, out var entry) || entry.Expiry < DateTime.UtcNow)
				{
					Write(stream, Encoding.ASCII.GetBytes("HTTP/1.1 401 Unauthorized\r\nContent-Length: 0\r\nConnection: close\r\n\r\n"));
					return;
				}
				_tickets.Remove(ticket);
				subscribed.Add(entry.Account);
			}
			string accept;
			using (var sha1 = System.Security.Cryptography.SHA1.Create())
				accept = Convert.ToBase64String(sha1.ComputeHash(Encoding.ASCII.GetBytes(headers["Sec-WebSocket-Key"] + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11")));
			Write(stream, Encoding.ASCII.GetBytes($"HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: {accept}\r\n\r\n"));
			lock (_lock) _sockets.Add((subscribed, stream));
			try
			{
				while (_running)
				{
					var (opcode, payload) = ReadFrame(stream);
					if (opcode == 8) { SendFrame(stream, 8, payload); break; }
					if (opcode == 9) { SendFrame(stream, 10, payload); continue; }
					// Binary frames (opcode 2) and continuation frames (opcode 0) are dropped
					// unread here. Under RFC 6455, binary frames carry messages too, and
					// continuation frames are joined onto the message they continue.
					if (opcode != 1) continue;
					JObject message;
					try { message = JObject.Parse(Encoding.UTF8.GetString(payload)); }
					catch (Newtonsoft.Json.JsonException) { continue; }
					lock (_lock)
					{
						switch (message.Value<string>("type"))
						{
							case "Subscribe":
								var session = Sessions.FirstOrDefault(s => s.AccessToken == message.Value<string>("accountToken") && s.AccessExpiry > DateTime.UtcNow);
								if (session != null) subscribed.Add(session.Account);
								Send(stream, new JObject { ["type"] = session != null ? "Subscribed" : "SubscribeFailed" });
								break;
							case "Ping":
								Send(stream, new JObject { ["type"] = "Pong" });
								break;
						}
					}
				}
			}
			catch (Exception) { }
			lock (_lock) _sockets.RemoveAll(s => s.Stream == stream);
		}

		/// <summary>One client frame (RFC 6455): client frames are masked; fragments are not used by the clients.</summary>
		private static (int Opcode, byte[] Payload) ReadFrame(Stream stream)
		{
			var head = ReadExactly(stream, 2);
			long length = head[1] & 0x7F;
			if (length == 126) { var l = ReadExactly(stream, 2); length = (l[0] << 8) | l[1]; }
			else if (length == 127) { var l = ReadExactly(stream, 8); length = 0; foreach (var x in l) length = (length << 8) | x; }
			// A frame without the mask bit is read as it stands. RFC 6455 has a server close the
			// connection when a client frame arrives unmasked.
			var mask = (head[1] & 0x80) != 0 ? ReadExactly(stream, 4) : null;
			var payload = ReadExactly(stream, length);
			if (mask != null)
				for (int i = 0; i < payload.Length; i++) payload[i] ^= mask[i % 4];
			// Only the low four bits of the first byte are kept, so the FIN and RSV bits are never
			// looked at. RFC 6455 has a set RSV bit with no negotiated extension fail the
			// connection.
			return (head[0] & 0x0F, payload);
		}

		private static void SendFrame(Stream stream, int opcode, byte[] payload)
		{
			var frame = new List<byte> { (byte)(0x80 | opcode) };
			if (payload.Length < 126) frame.Add((byte)payload.Length);
			else if (payload.Length <= ushort.MaxValue) frame.AddRange(new byte[] { 126, (byte)(payload.Length >> 8), (byte)payload.Length });
			else { frame.Add(127); for (int shift = 56; shift >= 0; shift -= 8) frame.Add((byte)((long)payload.Length >> shift)); }
			frame.AddRange(payload);
			Write(stream, frame.ToArray());
		}

		/// <summary>Tells each websocket subscribed to a participant that the conversation has a new message.</summary>
		private void Notify(Conversation conversation, JObject message)
		{
			foreach (var (accounts, stream) in _sockets.Where(s => s.Accounts.Overlaps(conversation.Participants)).ToList())
				Send(stream, new JObject { ["type"] = "TriggerPoll", ["data"] = new JObject { ["conversationUuid"] = conversation.Id, ["messageId"] = message["id"] } });
		}

		private static void Send(Stream stream, JObject message)
		{
			try { SendFrame(stream, 1, Encoding.UTF8.GetBytes(message.ToString(Newtonsoft.Json.Formatting.None))); }
			catch (Exception) { }
		}
	}
}
