// Stand-in for the product's backend: the Sign API (documents, preparing, signing orders, signing, the
// signed copy, the signature image, the signing card) under /sign/, so the add-in's SignApi setting points at http://localhost:PORT/sign/.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace BackendStandIn
{
	/// <summary>A document to sign: the uploaded bytes, its fields, and its signers and reviewers.</summary>
	public class SignDocument
	{
		public string Uuid = Guid.NewGuid().ToString();
		public string Owner;
		public string Name;
		public byte[] Original;
		public string Status = "draft";
		public DateTime Created = DateTime.UtcNow;
		public JArray Fields = new JArray();
		public List<JObject> Recipients = new List<JObject>();
		public List<string> SignedBy = new List<string>();
	}

	public partial class StandInServer
	{
		public readonly Dictionary<string, SignDocument> Documents = new Dictionary<string, SignDocument>();
		private readonly Dictionary<string, byte[]> _cards = new Dictionary<string, byte[]>();

		private void MapSign()
		{
			Map("POST", "sign/api/v1/document", r =>
			{
				var (name, bytes) = FormFile(r, "file");
				if (bytes == null || bytes.Length == 0) return Resp.Error(400, "no file");
				if (!Encoding.ASCII.GetString(bytes, 0, Math.Min(5, bytes.Length)).StartsWith("%PDF"))
					return Resp.Json(new JObject { ["error"] = "NOT_A_PDF", ["message"] = "only PDF documents can be signed" }, 400);
				var doc = new SignDocument { Owner = r.User.Uuid, Name = name, Original = bytes };
				Documents[doc.Uuid] = doc;
				return Resp.Json(DocumentJson(doc));
			});
			Map("GET", "sign/api/v1/document/{uuid}", r => InDocument(r, d => Resp.Json(DocumentJson(d))));
			Map("DELETE", "sign/api/v1/document/{uuid}", r => OwnDocument(r, d => { Documents.Remove(d.Uuid); return Resp.Empty(); }));
			Map("GET", "sign/api/v1/document/{uuid}/original", r => InDocument(r, d => Resp.Bytes(d.Original, "application/pdf")));
			Map("POST", "sign/api/v1/document/{uuid}/prepare", r => OwnDocument(r, d =>
			{
				if (d.Status != "draft" && d.Status != "prepared_participants") return Resp.Error(409, "document is " + d.Status);
				var body = r.Json;
				d.Fields = body["fields"] as JArray ?? d.Fields;
				if (body["signers"] is JArray signers) SetRecipients(d, signers, "SIGNER", body["reviewers"] as JArray);
				d.Status = "prepared";
				return Resp.Json(DocumentJson(d));
			}));
			Map("POST", "sign/api/v1/signing-order/orders", r =>
			{
				var results = new JArray();
				foreach (var order in r.Json["signingOrders"] as JArray ?? new JArray())
				{
					var uuid = order.Value<string>("uuid");
					if (uuid == null || !Documents.TryGetValue(uuid, out var d) || d.Owner != r.User.Uuid) return Resp.Error(404, "no such document: " + uuid);
					// The client sends each document's signing order as items {signingOrder, emailAddress, role}.
					var items = (order["signingOrderItems"] as JArray ?? new JArray()).OrderBy(x => x.Value<int?>("signingOrder") ?? 0).ToList();
					JArray Emails(string role) => new JArray(items.Where(x => string.Equals(x.Value<string>("role"), role, StringComparison.OrdinalIgnoreCase)).Select(x => x.Value<string>("emailAddress")));
					SetRecipients(d, Emails("SIGNER"), "SIGNER", Emails("REVIEWER"));
					d.Status = "signing";
					results.Add(DocumentJson(d));
				}
				return Resp.Json(new JObject { ["documents"] = results });
			});
			Map("POST", "sign/api/v1/document/{uuid}/sign", r => InDocument(r, d =>
			{
				var me = d.Recipients.FirstOrDefault(x => x.Value<string>("email") == r.User.Email && x.Value<string>("role") == "SIGNER");
				if (me == null) return Resp.Error(403, "not a signer of this document");
				if (d.Status != "signing") return Resp.Error(409, "document is " + d.Status);
				var next = d.Recipients.Where(x => x.Value<string>("role") == "SIGNER").FirstOrDefault(x => x.Value<string>("signingStatus") != "SIGNED");
				if (next != me) return Resp.Error(409, "it is not this signer's turn");
				me["signingStatus"] = "SIGNED";
				me["signedAt"] = Iso(DateTime.UtcNow);
				d.SignedBy.Add(r.User.Email);
				var field = r.Json["DocumentField"] ?? r.Json["documentField"];
				if (field != null) d.Fields.Add(field);
				var following = d.Recipients.Where(x => x.Value<string>("role") == "SIGNER").FirstOrDefault(x => x.Value<string>("signingStatus") != "SIGNED");
				if (following != null) following["signingStatus"] = "SIGNING_NEXT";
				else d.Status = "sealed";
				return Resp.Json(new JObject { ["document"] = DocumentJson(d)["documentDto"] });
			}));
			Map("POST", "sign/api/v1/document/{uuid}/decline", r => InDocument(r, d =>
			{
				var me = d.Recipients.FirstOrDefault(x => x.Value<string>("email") == r.User.Email);
				if (me == null) return Resp.Error(403, "not a recipient of this document");
				me["signingStatus"] = "DECLINED";
				d.Status = "failed";
				foreach (var other in d.Recipients.Where(x => x.Value<string>("signingStatus") != "SIGNED" && x != me))
					other["signingStatus"] = "CAN_NO_LONGER_SIGN";
				return Resp.Json(DocumentJson(d));
			}));
			Map("GET", "sign/api/v1/document/{uuid}/signed", r => InDocument(r, d =>
				d.Status != "sealed" ? Resp.Error(409, "document is " + d.Status) : Resp.Bytes(SignedCopy(d), "application/pdf")));
			Map("GET", "sign/api/v1/document/{uuid}/validate", r => InDocument(r, d => Resp.Json(new JObject
			{
				["valid"] = d.Status == "sealed",
				["signedBy"] = new JArray(d.SignedBy),
			})));
			Map("POST", "sign/api/v1/card", Card);
			Map("GET", "sign/api/v1/user-signature", r => _cards.TryGetValue(r.User.Uuid, out var card) ? Resp.Bytes(card, "image/png") : Resp.Error(404, "no signature"));
			Map("POST", "sign/api/v1/user-signature", r => { _cards[r.User.Uuid] = r.Body; return Resp.Empty(201); });
		}

		/// <summary>
		/// The signing card that 005 appends to a message body: for each document the body names
		/// ({"cardDocumentInfos":[{"uuid","filename"}]}), its file name, status and recipients as stored here.
		/// </summary>
		private Resp Card(Req r)
		{
			var infos = (r.Json["cardDocumentInfos"] as JArray ?? new JArray()).OfType<JObject>().ToList();
			if (infos.Count == 0) return Resp.Error(400, "no documents");
			string H(string text) => System.Net.WebUtility.HtmlEncode(text ?? "");
			var html = new StringBuilder("<div class=\"sign-card\">");
			foreach (var info in infos)
			{
				var uuid = info.Value<string>("uuid");
				if (uuid == null || !Documents.TryGetValue(uuid, out var d)) return Resp.Error(404, "no such document: " + uuid);
				if (d.Owner != r.User.Uuid && d.Recipients.All(x => x.Value<string>("email") != r.User.Email)) return Resp.Error(403, "not your document");
				html.Append($"<div class=\"sign-card-document\" data-uuid=\"{H(d.Uuid)}\"><p><b>{H(info.Value<string>("filename") ?? d.Name)}</b> ({H(d.Status)})</p><ul>");
				foreach (var x in d.Recipients)
				{
					var email = x.Value<string>("email");
					var who = string.IsNullOrEmpty(x.Value<string>("name")) ? H(email) : $"{H(x.Value<string>("name"))} &lt;{H(email)}&gt;";
					html.Append($"<li>{who}: {H(x.Value<string>("role"))} {H(x.Value<string>("signingStatus"))}</li>");
				}
				html.Append("</ul></div>");
			}
			html.Append("</div>");
			return Resp.Bytes(Encoding.UTF8.GetBytes(html.ToString()), "text/html; charset=utf-8");
		}

		private void SetRecipients(SignDocument d, JArray signers, string role, JArray reviewers)
		{
			d.Recipients.Clear();
			foreach (var (list, kind) in new[] { (reviewers ?? new JArray(), "REVIEWER"), (signers, role) })
				foreach (var s in list)
				{
					var email = (s.Type == JTokenType.String ? (string)s : s.Value<string>("email")).ToLowerInvariant();
					d.Recipients.Add(new JObject { ["email"] = email, ["name"] = s.Type == JTokenType.Object ? s.Value<string>("name") : null, ["role"] = kind, ["signingStatus"] = kind == "SIGNER" ? "WAITING" : "RECEIVES_COPY" });
				}
			var first = d.Recipients.FirstOrDefault(x => x.Value<string>("role") == "SIGNER");
			if (first != null) first["signingStatus"] = "TO_SIGN";
		}

		/// <summary>The original PDF with an appended incremental-update comment naming each signer and time.</summary>
		private static byte[] SignedCopy(SignDocument d)
		{
			var trailer = new StringBuilder("\n");
			foreach (var signer in d.Recipients.Where(x => x.Value<string>("role") == "SIGNER"))
				trailer.Append($"% signed by {signer.Value<string>("email")} at {signer.Value<string>("signedAt")}\n");
			return d.Original.Concat(Encoding.ASCII.GetBytes(trailer.ToString())).ToArray();
		}

		private JObject DocumentJson(SignDocument d)
		{
			JObject Recipient(JObject x) => (JObject)x.DeepClone();
			return new JObject
			{
				["documentDto"] = new JObject
				{
					["uuid"] = d.Uuid,
					["id"] = d.Uuid,
					["name"] = d.Name,
					["status"] = d.Status,
					["created"] = Iso(d.Created),
					["size"] = d.Original.Length,
					["owner"] = Accounts.First(a => a.Uuid == d.Owner).Email,
					["fields"] = d.Fields,
				},
				["signers"] = new JArray(d.Recipients.Where(x => x.Value<string>("role") == "SIGNER").Select(Recipient)),
				["reviewers"] = new JArray(d.Recipients.Where(x => x.Value<string>("role") == "REVIEWER").Select(Recipient)),
			};
		}

		private Resp InDocument(Req r, Func<SignDocument, Resp> action)
		{
			if (!Documents.TryGetValue(r.Arg("uuid"), out var d)) return Resp.Error(404, "no such document");
			return d.Owner == r.User.Uuid || d.Recipients.Any(x => x.Value<string>("email") == r.User.Email) ? action(d) : Resp.Error(403, "not your document");
		}

		private Resp OwnDocument(Req r, Func<SignDocument, Resp> action) =>
			Documents.TryGetValue(r.Arg("uuid"), out var d) && d.Owner == r.User.Uuid ? action(d) : Resp.Error(404, "no such document");

		/// <summary>Reads one part of a multipart/form-data body: its file name and bytes.</summary>
		private static (string Name, byte[] Bytes) FormFile(Req r, string field)
		{
			var type = r.ContentType ?? "";
			var at = type.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
			if (at < 0) return (null, r.Body);
			var boundary = Encoding.ASCII.GetBytes("--" + type.Substring(at + 9).Trim('"'));
			var body = r.Body;
			var starts = new List<int>();
			for (int i = IndexOf(body, boundary, 0); i >= 0; i = IndexOf(body, boundary, i + boundary.Length))
				starts.Add(i);
			for (int p = 0; p + 1 < starts.Count; p++)
			{
				var begin = starts[p] + boundary.Length + 2;
				var headerEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), begin);
				if (headerEnd < 0) continue;
				var headers = Encoding.UTF8.GetString(body, begin, headerEnd - begin);
				if (headers.IndexOf($"name={field}", StringComparison.OrdinalIgnoreCase) < 0 && headers.IndexOf($"name=\"{field}\"", StringComparison.OrdinalIgnoreCase) < 0) continue;
				var fileName = System.Text.RegularExpressions.Regex.Match(headers, "filename=\"?([^\";\r\n]+)\"?").Groups[1].Value;
				var dataStart = headerEnd + 4;
				var dataEnd = starts[p + 1] - 2;
				var data = new byte[dataEnd - dataStart];
				Array.Copy(body, dataStart, data, 0, data.Length);
				return (fileName, data);
			}
			return (null, null);
		}

		private static int IndexOf(byte[] haystack, byte[] needle, int from)
		{
			for (int i = from; i + needle.Length <= haystack.Length; i++)
			{
				int j = 0;
				while (j < needle.Length && haystack[i + j] == needle[j]) j++;
				if (j == needle.Length) return i;
			}
			return -1;
		}
	}
}
