// Stand-in for Redemption (Interop.Redemption): the interfaces callers program against, written from the
// callers. The RDO* classes in this assembly implement them over in-memory state.
using System;
using System.Collections;

namespace Redemption
{
	/// <summary>
	/// Declares the folder and user-property kinds and the Redemption interfaces that the in-memory
	/// RDO classes implement: a session opens folders and address entries, a folder's items hold
	/// messages, and each message carries recipients, attachments and user properties, indexed by
	/// 1-based position or by name.
	/// </summary>
	public enum rdoDefaultFolders
	{
		olFolderDeletedItems = 3,
		olFolderOutbox = 4,
		olFolderSentMail = 5,
		olFolderInbox = 6,
		olFolderContacts = 10,
		olFolderDrafts = 16,
	}

	public enum rdoUserPropertyType
	{
		olText = 1,
		olNumber = 3,
		olDateTime = 5,
		olYesNo = 6,
		olKeywords = 11,
		olInteger = 20,
	}

	public interface IRDOSession
	{
		object MAPIOBJECT { get; set; }
		RDOFolder GetDefaultFolder(rdoDefaultFolders folderType);
		RDOFolder GetFolderFromID(string entryIDFolder, object entryIDStore = null, object flags = null);
		RDOAddressEntry GetAddressEntryFromID(string entryID, object flags = null);
		RDOSelectNamesDialog GetSelectNamesDialog();
	}

	public interface IRDOFolder
	{
		string EntryID { get; }
		RDOItems Items { get; }
	}

	public interface IRDOItems : IEnumerable
	{
		int Count { get; }
		RDOMail this[object index] { get; }
		RDOMail Add(object type = null);
	}

	public interface IRDOMail
	{
		string EntryID { get; }
		string Subject { get; set; }
		string HTMLBody { get; set; }
		string SenderEmailAddress { get; set; }
		RDOAddressEntry Sender { get; set; }
		RDOAddressEntry SentOnBehalfOf { get; set; }
		bool Sent { get; set; }
		DateTime SentOn { get; set; }
		DateTime ReceivedTime { get; set; }
		RDOStore Store { get; }
		RDORecipients Recipients { get; }
		RDOAttachments Attachments { get; }
		RDOUserProperties UserProperties { get; }
		RDOFields Fields { get; }
		void Save();
	}

	public interface IRDORecipients : IEnumerable
	{
		int Count { get; }
		RDORecipient this[object index] { get; }
		RDORecipient Add(object name);
	}

	public interface IRDORecipient
	{
		string Name { get; set; }
		string Address { get; }
		int Type { get; set; }
		RDOAddressEntry AddressEntry { get; }
		bool Resolve(object showDialog = null, object parentWndHandle = null);
	}

	public interface IRDOUserProperties : IEnumerable
	{
		int Count { get; }
		RDOUserProperty Add(string name, rdoUserPropertyType type, object addToFolder = null, object displayFormat = null);
		RDOUserProperty Find(string name, object custom = null);
	}

	public interface IRDOUserProperty
	{
		string Name { get; }
		rdoUserPropertyType Type { get; }
		object Value { get; set; }
		bool Printable { get; set; }
	}

	public interface IRDOAttachments : IEnumerable
	{
		int Count { get; }
		RDOAttachment this[object index] { get; }
		RDOAttachment Add(object source, object type = null, object position = null, object displayName = null);
	}

	public interface IRDOAttachment
	{
		string FileName { get; set; }
		string DisplayName { get; set; }
		int Size { get; }
	}
}
