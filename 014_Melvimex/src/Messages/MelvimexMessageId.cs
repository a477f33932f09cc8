/*
 * Identifies a message by a Guid, an optional mail entry id and a draft marker. When an entry id
 * is given, the Guid is derived from its SHA-256 hash, so the same entry id always maps to the
 * same Guid. A static dictionary caches these results for the process. ToString and FromGuidString
 * convert to and from text, and equality compares only Guids.
 */
namespace Melvimex.Messages
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;
	using System.Linq;
	using System.Security.Cryptography;
	using System.Text;

	public class MelvimexMessageId : IEquatable<MelvimexMessageId>
	{
		public MelvimexMessageId()
			: this(Guid.NewGuid(), null, true) { }

		public MelvimexMessageId(Guid guid)
			: this(guid, null, false) { }

		public MelvimexMessageId(string mailEntryId)
			: this(Guid.NewGuid(), mailEntryId, true) { }

		/// <summary>
		/// Outcome by constructor: no arguments gives a random Guid and IsNew true; a Guid gives
		/// that Guid and IsNew false. A non-blank entry id gives the hashed Guid and IsNew false,
		/// while a blank or null one keeps a random Guid and IsNew true.
		/// </summary>
		private MelvimexMessageId(Guid messageId, string mailEntryId, bool isNew)
		{
			if (false == string.IsNullOrWhiteSpace(mailEntryId))
			{
				var id = GenerateCorrelatedGuid(mailEntryId);
				if (id != Guid.Empty)
				{
					messageId = id;
					isNew = false;
				}
			}

			MessageId = messageId;
			MailEntryId = mailEntryId;
			IsNew = isNew;
		}

		public bool IsNew { get; private set; }

		public bool InheritedPropertiesFromParent { get; set; }

		private static readonly Dictionary<string, Guid> _melvimexMessageIds = new Dictionary<string, Guid>();

		public Guid MessageId { get; protected set; }

		public string MailEntryId { get; }

		private const string _draftMelvimexMessageIdPostFix = "_draft";

		public bool BelongsToDraft { get; set; } = false;

		public string DebugInfo { get; set; } = null;

		/// <summary>
		/// Reference-equal ids match; otherwise both Guids must be non-empty and equal.
		/// BelongsToDraft is ignored here, whereas MelvimexMessageBase.Equals compares ToString, so
		/// there a draft id and a non-draft id with the same Guid differ.
		/// </summary>
		public bool Equals(MelvimexMessageId other)
		{
			if (false == Equals(this, other))
			{
				if (null != other && MessageId != Guid.Empty && other.MessageId != Guid.Empty)
				{
					return MessageId.Equals(other.MessageId);
				}
				else
				{
					return false;
				}
			}
			return true;
		}

		public void SetPersisted() => IsNew = false;

		public override string ToString()
		{
			return MessageId.ToString() + (BelongsToDraft ? _draftMelvimexMessageIdPostFix : "");
		}

		public static MelvimexMessageId FromGuidString(string guidStringToParse)
		{
			if (string.IsNullOrWhiteSpace(guidStringToParse))
			{
				return null;
			}

			// The suffix is removed before parsing, and a failed parse leaves Guid.Empty, so null
			// is returned. Example: a Guid string ending in "_draft" yields that Guid with
			// BelongsToDraft true, IsNew false and no MailEntryId.
			Guid.TryParse(guidStringToParse.Replace(_draftMelvimexMessageIdPostFix, ""), out Guid correlatedGuid);
			return correlatedGuid != Guid.Empty ? new MelvimexMessageId(correlatedGuid) { BelongsToDraft = guidStringToParse.EndsWith(_draftMelvimexMessageIdPostFix) } : null;
		}

		private static Guid GenerateCorrelatedGuid(string mailItemEntryId)
		{
			_melvimexMessageIds.TryGetValue(mailItemEntryId, out var correlatedGuid);
			if (correlatedGuid != Guid.Empty)
			{
				return correlatedGuid;
			}

			if (string.IsNullOrWhiteSpace(mailItemEntryId))
			{
				return Guid.Empty;
			}
			using (var sha256 = SHA256.Create())
			{
				var hash = sha256.ComputeHash(Encoding.UTF8.GetBytes(mailItemEntryId));
				// The first 16 of the 32 hash bytes become the Guid, so the result depends only on
				// the UTF-8 text of the entry id.
				correlatedGuid = new Guid(hash.Take(16).ToArray());
			}
			if (_melvimexMessageIds.Keys.Contains(mailItemEntryId))
			{
				_melvimexMessageIds[mailItemEntryId] = correlatedGuid;
			}
			else
			{
				_melvimexMessageIds.Add(mailItemEntryId, correlatedGuid);
			}
			return correlatedGuid;
		}
	}

	public static class MelvimexMessageIdExtensions
	{
		/// <summary>
		/// NotNullWhen tells the compiler the id is non-null whenever IsEmpty returns false.
		/// </summary>
		public static bool IsEmpty([NotNullWhen(false)] this MelvimexMessageId melvimexMessageId) => melvimexMessageId == null || melvimexMessageId.MessageId == Guid.Empty;

		public static bool HasMailEntryId([NotNullWhen(true)] this MelvimexMessageId melvimexMessageId) => melvimexMessageId != null && !string.IsNullOrWhiteSpace(melvimexMessageId.MailEntryId);
	}
}
