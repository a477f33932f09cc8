// Stand-in for Redemption (Interop.Redemption): messages with their recipients, attachments, user
// properties and MAPI properties by tag, written from the callers and kept in memory; a message in a
// folder of Outlook's session is written into that folder as an Outlook item when saved.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace Redemption
{
	public class RDOMail : IRDOMail
	{
		internal RDOMail(RDOFolder parent, string messageClass)
		{
			Parent = parent;
			MessageClass = messageClass;
			Recipients = new RDORecipients(parent.Store);
		}

		public string EntryID { get; private set; } = string.Empty;
		public string MessageClass { get; set; }
		public string Subject { get; set; }
		public string HTMLBody { get; set; }
		public string SenderEmailAddress { get; set; }
		public RDOAddressEntry Sender { get; set; }
		public RDOAddressEntry SentOnBehalfOf { get; set; }
		public bool Sent { get; set; }
		public DateTime SentOn { get; set; }
		public DateTime ReceivedTime { get; set; }
		public RDOFolder Parent { get; }
		public RDOStore Store => Parent.Store;
		public RDORecipients Recipients { get; }
		public RDOAttachments Attachments { get; } = new RDOAttachments();
		public RDOUserProperties UserProperties { get; } = new RDOUserProperties();
		public RDOFields Fields { get; } = new RDOFields();

		/// <summary>The Outlook item this message is, once saved in a folder of Outlook's session.</summary>
		internal Outlook.InMemory.Mail OutlookItem { get; private set; }

		/// <summary>Gives the message an EntryID on its first save and files it in its folder; in a folder of
		/// Outlook's session it is written there as an Outlook item, whose EntryID it takes.</summary>
		public void Save()
		{
			if (Parent.OutlookFolder != null)
			{
				WriteToOutlook(Parent.OutlookFolder);
				EntryID = OutlookItem.EntryID;
			}
			else if (string.IsNullOrEmpty(EntryID))
			{
				EntryID = RDOIds.New();
			}

			Parent.Items.Saved(this);
		}

		/// <summary>Writes the message's properties on its Outlook item (made on the first save), as MAPI
		/// writes them: no item events are raised.</summary>
		private void WriteToOutlook(Outlook.InMemory.MailFolder folder)
		{
			var session = Parent.Store.OutlookNamespace;
			OutlookItem ??= new Outlook.InMemory.Mail((Outlook.InMemory.OutlookApp)session.Application);
			var item = OutlookItem;
			item.Subject = Subject;
			item.HTMLBody = HTMLBody;
			item.Sender = Sender?.OutlookEntry
				?? (string.IsNullOrEmpty(SenderEmailAddress) ? null : new Outlook.InMemory.AddressBookEntry(Sender?.Name ?? SenderEmailAddress, SenderEmailAddress, Outlook.OlAddressEntryUserType.olSmtpAddressEntry));
			item.SentOnBehalfOfName = SentOnBehalfOf?.Name ?? string.Empty;

			// Outlook's object model only reads these; MAPI writes them.
			SetReadOnly(item, nameof(Sent), Sent);
			SetReadOnly(item, nameof(SentOn), Sent ? SentOn : Outlook.InMemory.Mail.NoDate);
			SetReadOnly(item, nameof(ReceivedTime), Sent ? ReceivedTime : Outlook.InMemory.Mail.NoDate);

			item.RecipientList.List.Clear();
			foreach (RDORecipient recipient in Recipients)
			{
				var copy = new Outlook.InMemory.MailRecipient(session, recipient.Address ?? recipient.Name, recipient.Type);
				copy.Resolve();
				item.RecipientList.List.Add(copy);
			}

			item.AttachmentList.List.Clear();
			foreach (RDOAttachment attachment in Attachments)
			{
				item.AttachmentList.List.Add(new Outlook.InMemory.MailAttachment(item.AttachmentList, attachment.FileName, attachment.Data, Outlook.OlAttachmentType.olByValue) { DisplayName = attachment.DisplayName });
			}

			item.UserPropertyList.List.Clear();
			foreach (RDOUserProperty property in UserProperties)
			{
				item.UserPropertyList.Add(property.Name, Outlook.OlUserPropertyType.olText).Value = property.Value;
			}

			foreach (var field in Fields.All())
			{
				item.Properties.Values[field.Key is int tag ? RDOFields.ProptagPrefix + unchecked((uint)tag).ToString("X8", CultureInfo.InvariantCulture) : (string)field.Key] = field.Value;
			}

			if (!ReferenceEquals(item.Folder, folder))
			{
				folder.AddItem(item);
			}
		}

		private static void SetReadOnly(Outlook.InMemory.Mail item, string property, object value) =>
			typeof(Outlook.InMemory.Mail).GetProperty(property).SetValue(item, value);
	}

	/// <summary>MAPI properties by tag: an int tag, a "http://schemas.microsoft.com/mapi/proptag/0x..." name
	/// (the same property), or any other named-property name.</summary>
	public class RDOFields
	{
		internal const string ProptagPrefix = "http://schemas.microsoft.com/mapi/proptag/0x";
		private readonly Dictionary<object, object> _values = new Dictionary<object, object>();

		public object this[object propTag]
		{
			get { lock (_values) return _values.TryGetValue(Key(propTag), out var value) ? value : null; }
			set { lock (_values) _values[Key(propTag)] = value; }
		}

		internal List<KeyValuePair<object, object>> All()
		{
			lock (_values) return _values.ToList();
		}

		private static object Key(object propTag)
		{
			if (propTag is string name)
			{
				if (name.StartsWith(ProptagPrefix, StringComparison.OrdinalIgnoreCase)
					&& uint.TryParse(name.Substring(ProptagPrefix.Length), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var tag))
				{
					return unchecked((int)tag);
				}

				return name;
			}

			return Convert.ToInt32(propTag, CultureInfo.InvariantCulture);
		}
	}

	public class RDORecipients : IRDORecipients
	{
		private readonly RDOStore _store;
		private readonly List<RDORecipient> _items = new List<RDORecipient>();

		internal RDORecipients(RDOStore store)
		{
			_store = store;
		}

		public int Count => _items.Count;

		public RDORecipient this[object index] => RDOIds.At(_items, index, r => r.Name);

		/// <summary>Adds a recipient by name or address (or an address entry); it is resolved later.</summary>
		public RDORecipient Add(object name)
		{
			var recipient = name is RDOAddressEntry entry
				? new RDORecipient(_store, entry.Name) { Entry = entry }
				: new RDORecipient(_store, Convert.ToString(name, CultureInfo.InvariantCulture));
			_items.Add(recipient);
			return recipient;
		}

		public IEnumerator GetEnumerator() => _items.ToList().GetEnumerator();
	}

	public class RDORecipient : IRDORecipient
	{
		private readonly RDOStore _store;

		internal RDORecipient(RDOStore store, string name)
		{
			_store = store;
			Name = name;
			Type = 1;
		}

		public string Name { get; set; }
		/// <summary>1 To, 2 Cc, 3 Bcc.</summary>
		public int Type { get; set; }
		internal RDOAddressEntry Entry { get; set; }
		public RDOAddressEntry AddressEntry => Entry;
		public string Address => Entry?.Address;

		/// <summary>Finds the name in the address book, by display name or address; an SMTP address that
		/// is not there becomes a one-off entry. False when nothing matches.</summary>
		public bool Resolve(object showDialog = null, object parentWndHandle = null)
		{
			if (Entry != null)
			{
				return true;
			}

			var outlook = _store.OutlookNamespace;
			if (outlook != null)
			{
				// A store of Outlook's session: Outlook's address book.
				var recipient = outlook.CreateRecipient(Name);
				Entry = recipient.Resolve() ? RDOAddressEntry.Of(recipient.AddressEntry) : null;
				return Entry != null;
			}

			lock (_store.AddressBook)
			{
				Entry = _store.AddressBook.FirstOrDefault(a =>
					string.Equals(a.Address, Name, StringComparison.OrdinalIgnoreCase) ||
					string.Equals(a.SMTPAddress, Name, StringComparison.OrdinalIgnoreCase) ||
					string.Equals(a.Name, Name, StringComparison.OrdinalIgnoreCase));
			}

			if (Entry == null && Name != null && Name.IndexOf('@') > 0)
			{
				Entry = new RDOAddressEntry(Name, Name);
			}

			return Entry != null;
		}
	}

	public class RDOUserProperties : IRDOUserProperties
	{
		private readonly List<RDOUserProperty> _items = new List<RDOUserProperty>();

		public int Count => _items.Count;

		/// <summary>Adds the property, or returns the one of that name already there.</summary>
		public RDOUserProperty Add(string name, rdoUserPropertyType type, object addToFolder = null, object displayFormat = null)
		{
			var property = Find(name);
			if (property == null)
			{
				property = new RDOUserProperty(this, name, type);
				_items.Add(property);
			}

			return property;
		}

		public RDOUserProperty Find(string name, object custom = null) =>
			_items.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));

		internal void Remove(RDOUserProperty property) => _items.Remove(property);

		public IEnumerator GetEnumerator() => _items.ToList().GetEnumerator();
	}

	public class RDOUserProperty : IRDOUserProperty
	{
		private readonly RDOUserProperties _owner;

		internal RDOUserProperty(RDOUserProperties owner, string name, rdoUserPropertyType type)
		{
			_owner = owner;
			Name = name;
			Type = type;
		}

		public string Name { get; }
		public rdoUserPropertyType Type { get; }
		public object Value { get; set; }
		public bool Printable { get; set; } = true;

		public void Delete() => _owner.Remove(this);
	}

	public class RDOAttachments : IRDOAttachments
	{
		private readonly List<RDOAttachment> _items = new List<RDOAttachment>();

		public int Count => _items.Count;

		public RDOAttachment this[object index] => RDOIds.At(_items, index, a => a.FileName);

		/// <summary>Attaches the file at the given path; its contents are read now.</summary>
		public RDOAttachment Add(object source, object type = null, object position = null, object displayName = null)
		{
			var path = Convert.ToString(source, CultureInfo.InvariantCulture);
			var attachment = new RDOAttachment(this, File.ReadAllBytes(path))
			{
				FileName = Path.GetFileName(path),
				DisplayName = displayName as string ?? Path.GetFileName(path),
			};
			_items.Add(attachment);
			return attachment;
		}

		internal void Remove(RDOAttachment attachment) => _items.Remove(attachment);

		public IEnumerator GetEnumerator() => _items.ToList().GetEnumerator();
	}

	public class RDOAttachment : IRDOAttachment
	{
		private readonly RDOAttachments _owner;

		internal RDOAttachment(RDOAttachments owner, byte[] data)
		{
			_owner = owner;
			Data = data;
		}

		public string FileName { get; set; }
		public string DisplayName { get; set; }
		public byte[] Data { get; }
		public int Size => Data.Length;

		public void Delete() => _owner.Remove(this);
	}
}
