/*
 * Removes the bookmarked regions that Outlook keeps in a mail's Word editor document: the original
 * quoted message and, unless asked to keep it, the automatic signature. RemoveMailBookmarks
 * reaches the document and its Bookmarks collection through chained _com.Managed steps, then
 * TryRemoveBookmark deletes each region. When the original region cannot be removed, or any step
 * throws, both the HTML and plain text bodies are emptied instead.
 */
using System;
using Microsoft.Extensions.Logging;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Interop.Word;
using Melvimex.Office.Interop;

using Exception = System.Exception;

namespace Melvimex.Office.Interop.Mail
{
	internal class BookmarksStore : IBookmarksStore
	{
		private const string OriginalBookmark = "_MailOriginal";
		private const string SignatureBookmark = "_MailAutoSig";

		private readonly IComObjectManager _com;
		private readonly ILogger<BookmarksStore> _logger;
		private readonly IMailUtilities _mailUtilities;

		public BookmarksStore(IComObjectManager comObjectManager, ILogger<BookmarksStore> logger, IMailUtilities mailUtilities)
		{
			_com = comObjectManager;
			_logger = logger;
			_mailUtilities = mailUtilities;
		}

		public void RemoveMailBookmarks(MailItem mailItem, bool keepSignature)
		{
			try
			{
				_com.Managed(
					() => GetDocument(mailItem),
					doc => doc.Bookmarks,
					(bookmarks) =>
					{
						// With keepSignature true the signature is never touched; a failed removal
						// here is only logged and the body stays as it is.
						if (!keepSignature && !TryRemoveBookmark(bookmarks, SignatureBookmark, mailItem))
						{
							_logger.LogWarning("Signature bookmark missing for MailItem: {EntryID}", mailItem.EntryID);
						}

						// This runs whatever keepSignature is, so if the original bookmark fails,
						// the whole body is cleared, including a signature that was meant to be
						// kept.
						if (!TryRemoveBookmark(bookmarks, OriginalBookmark, mailItem))
						{
							ClearMessageBody(mailItem);
							_logger.LogWarning("Original bookmark missing. Cleared message body for MailItem: {EntryID}", mailItem.EntryID);
						}

						return;
					}
				);
			}
			catch (Exception ex)
			{
				// Any exception ends here, including the one GetDocument rethrows, so a mail
				// without a Word editor also ends up with an empty body.
				_logger.LogError(ex, "Unexpected error in RemoveMailBookmarks for MailItem: {EntryID}", mailItem.EntryID);
				ClearMessageBody(mailItem);
				_logger.LogWarning("Clearing HTML and plain text body due to errors for MailItem: {EntryID}", mailItem.EntryID);
			}
		}

		private Document GetDocument(MailItem mailItem)
		{
			try
			{
				var doc = _mailUtilities.GetWordEditorFromMail(mailItem);
				// A null editor is turned into an exception so that it reaches the caller's
				// clear-body fallback.
				return doc ?? throw new Exception("Word document retrieval failed for MailItem: " + mailItem.EntryID);
			}
			catch (Exception ex)
			{
				_logger.LogError(ex, "Error retrieving Word document for MailItem: {EntryID}", mailItem.EntryID);
				throw;
			}
		}

		/// <summary>
		/// Returns false both when the bookmark is absent and when deleting it fails, so callers
		/// treat the two cases the same.
		/// </summary>
		private bool TryRemoveBookmark(Bookmarks bookmarks, string bookmarkName, MailItem mailItem)
		{
			if (!BookmarkExists(bookmarks, bookmarkName))
			{
				_logger.LogWarning("Bookmark '{BookmarkName}' not found for MailItem: {EntryID}", bookmarkName, mailItem.EntryID);
				return false;
			}

			try
			{
				// Deletes the text covered by the bookmark's range, not just the bookmark marker.
				_com.Managed(
					() => bookmarks.Item(bookmarkName),
					bookmark => bookmark.Range,
					range => range.Delete()
				);

				return true;
			}
			catch (Exception ex)
			{
				_logger.LogError(ex, "Failed to remove bookmark '{BookmarkName}' for MailItem: {EntryID}", bookmarkName, mailItem.EntryID);
				return false;
			}
		}

		private bool BookmarkExists(Bookmarks bookmarks, string bookmarkName)
		{
			// A null collection counts as "bookmark absent".
			if (bookmarks == null)
			{
				return false;
			}

			return bookmarks.Exists(bookmarkName);
		}

		/// <summary>
		/// Both HTMLBody and Body are set through the _MailItem interface.
		/// </summary>
		private static void ClearMessageBody(MailItem mailItem)
		{
			((_MailItem)mailItem).HTMLBody = string.Empty;
			((_MailItem)mailItem).Body = string.Empty;
		}
	}
}
