// Stand-in for Redemption (Interop.Redemption): session, store, folders, address book and the select-names
// dialog, written from the callers. A session handed Outlook's namespace (MAPIOBJECT, the in-memory Outlook
// stand-in) works on Outlook's stores: folders, messages and address entries are Outlook's, and messages
// saved here land in Outlook's folders. A session without one uses the in-memory store (RDOStore.Default)
// that a host can fill: folders hold the messages saved into them, the address book holds the entries
// recipients resolve against.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Outlook = Microsoft.Office.Interop.Outlook;
using OutlookSession = Microsoft.Office.Interop.Outlook.InMemory.Session;

namespace Redemption
{
	/// <summary>Creates Redemption objects.</summary>
	public static class RedemptionLoader
	{
		public static RDOSession new_RDOSession() => new RDOSession(RDOStore.Default);
	}

	internal static class RDOIds
	{
		public static string New() => Guid.NewGuid().ToString("N").ToUpperInvariant();

		/// <summary>Collections are indexed from 1, or by name.</summary>
		public static T At<T>(IList<T> items, object index, Func<T, string> name)
		{
			if (index is string key)
			{
				return items.FirstOrDefault(i => string.Equals(name(i), key, StringComparison.OrdinalIgnoreCase));
			}

			var position = Convert.ToInt32(index);
			if (position < 1 || position > items.Count)
			{
				throw new COMException("Array index out of bounds.");
			}

			return items[position - 1];
		}
	}

	/// <summary>A message store in memory.</summary>
	public class RDOStore
	{
		public static RDOStore Default { get; } = new RDOStore();

		private readonly Dictionary<rdoDefaultFolders, RDOFolder> _defaultFolders = new Dictionary<rdoDefaultFolders, RDOFolder>();

		public RDOStore()
		{
			EntryID = RDOIds.New();
		}

		/// <summary>A store of Outlook's session.</summary>
		internal RDOStore(Outlook.InMemory.MessageStore outlookStore)
		{
			OutlookStore = outlookStore;
			EntryID = outlookStore.StoreID;
		}

		public string EntryID { get; }

		internal Outlook.InMemory.MessageStore OutlookStore { get; }

		internal OutlookSession OutlookNamespace => (OutlookSession)OutlookStore?.Session;

		/// <summary>Entries that recipients resolve against and GetAddressEntryFromID finds.</summary>
		public List<RDOAddressEntry> AddressBook { get; } = new List<RDOAddressEntry>();

		public RDOFolder GetDefaultFolder(rdoDefaultFolders folderType)
		{
			if (OutlookStore != null)
			{
				var type = (Outlook.OlDefaultFolders)Enum.Parse(typeof(Outlook.OlDefaultFolders), folderType.ToString());
				return new RDOFolder(this, (Outlook.InMemory.MailFolder)OutlookStore.GetDefaultFolder(type));
			}

			lock (_defaultFolders)
			{
				if (!_defaultFolders.TryGetValue(folderType, out var folder))
				{
					folder = new RDOFolder(this, folderType.ToString().Substring(8));
					_defaultFolders[folderType] = folder;
				}

				return folder;
			}
		}

		public IEnumerable<RDOFolder> Folders
		{
			get
			{
				lock (_defaultFolders)
				{
					return _defaultFolders.Values.ToList();
				}
			}
		}
	}

	public class RDOSession : IRDOSession
	{
		private RDOStore _store;
		private readonly RDOStore _ownStore;
		private object _mapiObject;

		internal RDOSession(RDOStore store)
		{
			_store = store;
			_ownStore = store;
		}

		/// <summary>The MAPI session this session shares (Outlook's namespace MAPIOBJECT): given Outlook's, the
		/// session works on Outlook's stores, its default store being Outlook's.</summary>
		public object MAPIOBJECT
		{
			get => _mapiObject;
			set
			{
				_mapiObject = value;
				OutlookNamespace = value as OutlookSession;
				_store = OutlookNamespace != null ? new RDOStore(OutlookNamespace.DefaultStore) : _ownStore;
			}
		}

		internal OutlookSession OutlookNamespace { get; private set; }

		public RDOFolder GetDefaultFolder(rdoDefaultFolders folderType) => _store.GetDefaultFolder(folderType);

		public RDOFolder GetFolderFromID(string entryIDFolder, object entryIDStore = null, object flags = null)
		{
			if (OutlookNamespace != null)
			{
				// Outlook's look-up throws a COMException when no folder has the id.
				var folder = (Outlook.InMemory.MailFolder)OutlookNamespace.GetFolderFromID(entryIDFolder, entryIDStore as string);
				return new RDOFolder(new RDOStore(folder.OwnerStore), folder);
			}

			return _store.Folders.FirstOrDefault(f => f.EntryID == entryIDFolder)
				?? throw new COMException("The folder was not found: " + entryIDFolder);
		}

		public RDOAddressEntry GetAddressEntryFromID(string entryID, object flags = null)
		{
			if (OutlookNamespace != null)
			{
				Outlook.InMemory.AddressBookEntry entry;
				lock (OutlookNamespace.AddressBook)
				{
					entry = OutlookNamespace.AddressBook.FirstOrDefault(a => a.ID == entryID);
				}

				return entry != null ? RDOAddressEntry.Of(entry) : throw new COMException("The address entry was not found: " + entryID);
			}

			lock (_store.AddressBook)
			{
				return _store.AddressBook.FirstOrDefault(a => a.ID == entryID)
					?? throw new COMException("The address entry was not found: " + entryID);
			}
		}

		public RDOSelectNamesDialog GetSelectNamesDialog() => new RDOSelectNamesDialog(_store);

		internal RDOStore Store => _store;
	}

	public class RDOFolder : IRDOFolder
	{
		internal RDOFolder(RDOStore store, string name)
		{
			Store = store;
			Name = name;
			EntryID = RDOIds.New();
			Items = new RDOItems(this);
		}

		/// <summary>A folder of Outlook's session.</summary>
		internal RDOFolder(RDOStore store, Outlook.InMemory.MailFolder outlookFolder)
		{
			Store = store;
			OutlookFolder = outlookFolder;
			Name = outlookFolder.Name;
			EntryID = outlookFolder.EntryID;
			Items = new RDOItems(this);
		}

		public string EntryID { get; }
		public string Name { get; }
		public RDOStore Store { get; }
		public RDOItems Items { get; }

		internal Outlook.InMemory.MailFolder OutlookFolder { get; }
	}

	/// <summary>The saved messages of a folder.</summary>
	public class RDOItems : IRDOItems
	{
		private readonly RDOFolder _folder;
		private readonly List<RDOMail> _saved = new List<RDOMail>();

		internal RDOItems(RDOFolder folder)
		{
			_folder = folder;
		}

		public int Count
		{
			get { lock (_saved) return _saved.Count; }
		}

		public RDOMail this[object index]
		{
			get { lock (_saved) return RDOIds.At(_saved, index, m => m.Subject); }
		}

		/// <summary>A new message in this folder; it joins the folder's items when saved.</summary>
		public RDOMail Add(object type = null) => new RDOMail(_folder, type as string ?? "IPM.Note");

		internal void Saved(RDOMail mail)
		{
			lock (_saved)
			{
				if (!_saved.Contains(mail))
				{
					_saved.Add(mail);
				}
			}
		}

		public IEnumerator GetEnumerator()
		{
			lock (_saved) return _saved.ToList().GetEnumerator();
		}
	}

	public class RDOAddressEntry
	{
		public RDOAddressEntry(string name, string address, string type = "SMTP")
		{
			Name = name;
			Address = address;
			Type = type;
		}

		public string ID { get; private set; } = RDOIds.New();
		public string Name { get; set; }
		public string Address { get; set; }
		/// <summary>"SMTP", or "EX" for a directory entry.</summary>
		public string Type { get; set; }
		public string SMTPAddress => Type == "SMTP" ? Address : SmtpAddressOfDirectoryEntry;
		public string SmtpAddressOfDirectoryEntry { get; set; }
		public string MobileTelephoneNumber { get; set; }
		public string BusinessTelephoneNumber { get; set; }

		/// <summary>The contact card behind this entry, if any.</summary>
		public RDOContactItem Contact { get; set; }

		public RDOContactItem GetContact() => Contact;

		/// <summary>The Outlook address entry this entry stands for, if it is one of Outlook's.</summary>
		internal Outlook.AddressEntry OutlookEntry { get; private set; }

		/// <summary>An Outlook address entry as seen through Redemption: same id, name and addresses.</summary>
		internal static RDOAddressEntry Of(Outlook.AddressEntry entry)
		{
			bool smtp = entry.AddressEntryUserType == Outlook.OlAddressEntryUserType.olSmtpAddressEntry;
			return new RDOAddressEntry(entry.Name, entry.Address, smtp ? "SMTP" : "EX")
			{
				ID = entry.ID,
				OutlookEntry = entry,
				SmtpAddressOfDirectoryEntry = (entry as Outlook.InMemory.AddressBookEntry)?.PrimarySmtpAddress,
			};
		}
	}

	public class RDOContactItem
	{
		public string PrimaryTelephoneNumber { get; set; }
		public string MobileTelephoneNumber { get; set; }
		public string BusinessTelephoneNumber { get; set; }
		public string Business2TelephoneNumber { get; set; }
	}

	/// <summary>The address-book picker. No window is shown: Display asks Picker (set by the host) which
	/// entries the user chose; with no picker the user is taken to have cancelled.</summary>
	public class RDOSelectNamesDialog
	{
		private readonly RDOStore _store;

		internal RDOSelectNamesDialog(RDOStore store)
		{
			_store = store;
			Recipients = new RDORecipients(store);
		}

		public static Func<RDOSelectNamesDialog, IEnumerable<RDOAddressEntry>> Picker { get; set; }

		public int NumberOfRecipientSelectors { get; set; } = 3;
		public bool AllowMultipleSelection { get; set; } = true;
		public RDORecipients Recipients { get; }

		/// <summary>The address book shown in the dialog.</summary>
		public IReadOnlyList<RDOAddressEntry> Entries
		{
			get { lock (_store.AddressBook) return _store.AddressBook.ToList(); }
		}

		/// <summary>True when the user confirmed a selection.</summary>
		public bool Display(object modal = null)
		{
			var chosen = Picker?.Invoke(this)?.ToList();
			if (chosen == null || chosen.Count == 0)
			{
				return false;
			}

			foreach (var entry in AllowMultipleSelection ? chosen : chosen.Take(1))
			{
				Recipients.Add(entry);
			}

			return true;
		}
	}
}
