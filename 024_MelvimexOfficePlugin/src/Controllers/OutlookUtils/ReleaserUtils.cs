/*
 * Releases COM runtime-callable wrappers for Outlook, Word and Redemption objects without letting
 * failures reach the caller. The typed overloads let call sites pass their own variable types,
 * including null ones declared with that type. Most of them forward to TryReleaseObject, which
 * ignores null and logs any exception from Marshal.ReleaseComObject. Each call drops one reference
 * from the wrapper, so every object a caller obtains must be released exactly once. Single-object
 * releases are serialised by one shared lock, and MailItem releases take a second lock first.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Interop.Word;
using Redemption;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Exception = System.Exception;

namespace Melvimex.OfficePlugin.Controllers.OutlookUtils
{
	public static class ReleaserUtils
	{
		/// <summary>
		/// Held by every single-object release, so only one such release runs at a time across
		/// threads.
		/// </summary>
		private static readonly object tryReleaseObjectlock = new object();

		/// <summary>
		/// Taken before tryReleaseObjectlock and never the other way round, which keeps the two
		/// nested locks in a consistent order.
		/// </summary>
		private static readonly object tryReleaserMailItemlock = new object();

		/// <summary>
		/// Null input is a no-op; any other object gets one Marshal.ReleaseComObject call, and an
		/// exception, such as the ArgumentException for a non-COM object, is logged rather than
		/// rethrown.
		/// </summary>
		private static void TryReleaseObject(object objectToRelease)
		{
			lock (tryReleaseObjectlock)
			{
				if (objectToRelease == null)
				{
					return;
				}
				try
				{
					Marshal.ReleaseComObject(objectToRelease);
				}
				catch (Exception exception)
				{
					MelvimexCore.Get<ILogger>().LogException(exception);
				}
			}
		}

		/// <summary>
		/// Declared as an extension method, so it can also be called as mailItem.TryRelease().
		/// </summary>
		public static void TryRelease(this MailItem objectToRelease)
		{
			lock (tryReleaserMailItemlock)
			{
				TryReleaseObject(objectToRelease);
			}
		}

		public static void TryRelease(Microsoft.Office.Interop.Outlook.Attachments objectToRelease)
		{
			TryReleaseObject(objectToRelease);
		}

		public static void TryRelease(Attachment objectToRelease)
		{
			TryReleaseObject(objectToRelease);
		}

		public static void TryRelease(AddressEntry objectToRelease)
		{
			TryReleaseObject(objectToRelease);
		}

		public static void TryRelease(AddressEntries objectToRelease)
		{
			TryReleaseObject(objectToRelease);
		}

		public static void TryRelease(Stores objectToRelease)
		{
		}

		public static void TryRelease(Store objectToRelease)
		{
			TryReleaseObject(objectToRelease);
		}

		public static void TryRelease(Microsoft.Office.Interop.Outlook.Folders objectToRelease)
		{
			TryReleaseObject(objectToRelease);
		}

		public static void TryRelease(Microsoft.Office.Interop.Outlook.Folder objectToRelease)
		{
			TryReleaseObject(objectToRelease);
		}

		public static void TryRelease(Microsoft.Office.Interop.Outlook.Recipients objectToRelease)
		{
			TryReleaseObject(objectToRelease);
		}

		public static void TryRelease(Microsoft.Office.Interop.Outlook.Recipient objectToRelease)
		{
			TryReleaseObject(objectToRelease);
		}

		public static void TryRelease(NameSpace objectToRelease)
		{
		}

		public static void TryRelease(Microsoft.Office.Interop.Outlook.UserProperties objectToRelease)
		{
			TryReleaseObject(objectToRelease);
		}

		public static void TryRelease(Microsoft.Office.Interop.Outlook.UserProperty objectToRelease)
		{
			TryReleaseObject(objectToRelease);
		}

		public static void TryRelease(Explorer objectToRelease)
		{
		}

		public static void TryRelease(Inspector objectToRelease)
		{
			TryReleaseObject(objectToRelease);
		}

		public static void TryRelease(Inspectors objectToRelease)
		{
			TryReleaseObject(objectToRelease);
		}

		public static void TryRelease(ContactItem objectToRelease)
		{
			TryReleaseObject(objectToRelease);
		}

		public static void TryRelease(ExchangeUser objectToRelease)
		{
			TryReleaseObject(objectToRelease);
		}

		public static void TryRelease(ExchangeDistributionList objectToRelease)
		{
			TryReleaseObject(objectToRelease);
		}

		public static void TryRelease(MAPIFolder objectToRelease)
		{
			TryReleaseObject(objectToRelease);
		}

		public static void TryRelease(Microsoft.Office.Interop.Outlook.Account objectToRelease)
		{
			TryReleaseObject(objectToRelease);
		}

		public static void TryRelease(Microsoft.Office.Interop.Outlook.Accounts objectToRelease)
		{
			TryReleaseObject(objectToRelease);
		}

		public static void TryRelease(PropertyAccessor objectToRelease)
		{
			TryReleaseObject(objectToRelease);
		}

		public static void TryRelease(Microsoft.Office.Interop.Outlook.Selection objectToRelease)
		{
			TryReleaseObject(objectToRelease);
		}

		public static void TryRelease(Microsoft.Office.Interop.Outlook.Items objectToRelease)
		{
			TryReleaseObject(objectToRelease);
		}

		public static void TryRelease(UserDefinedProperties objectToRelease)
		{
			TryReleaseObject(objectToRelease);
		}

		public static void TryRelease(UserDefinedProperty objectToRelease)
		{
			TryReleaseObject(objectToRelease);
		}

		public static void TryRelease(Microsoft.Office.Interop.Word.Document objectToRelease)
		{
			TryReleaseObject(objectToRelease);
		}

		public static void TryRelease(Bookmark objectToRelease)
		{
			TryReleaseObject(objectToRelease);
		}

		public static void TryRelease(Bookmarks objectToRelease)
		{
			TryReleaseObject(objectToRelease);
		}

		public static void TryReleaseWindow(object window)
		{
			if (window == null)
			{
				return;
			}
			TryReleaseObject(window);
		}

		/// <summary>
		/// Accepts any object, for MAPI references held without a specific interop type.
		/// </summary>
		public static void TryReleaseMapiObject(object mapiObject)
		{
			TryReleaseObject(mapiObject);
		}

		public static void TryRelease(IRDOItems objectToRelease)
		{
			TryReleaseObject(objectToRelease);
		}

		public static void TryRelease(IRDOMail objectToRelease)
		{
			TryReleaseObject(objectToRelease);
		}

		public static void TryRelease(IRDORecipients objectToRelease)
		{
			TryReleaseObject(objectToRelease);
		}

		public static void TryRelease(IRDORecipient objectToRelease)
		{
			TryReleaseObject(objectToRelease);
		}

		public static void TryRelease(IRDOUserProperties objectToRelease)
		{
			TryReleaseObject(objectToRelease);
		}

		public static void TryRelease(IRDOUserProperty objectToRelease)
		{
			TryReleaseObject(objectToRelease);
		}

		public static void TryRelease(IRDOAttachment objectToRelease)
		{
			TryReleaseObject(objectToRelease);
		}

		public static void TryRelease(IRDOAttachments objectToRelease)
		{
			TryReleaseObject(objectToRelease);
		}

		public static void TryRelease(IRDOSession objectToRelease)
		{
			TryReleaseObject(objectToRelease);
		}

		public static void TryRelease(IRDOFolder objectToRelease)
		{
			TryReleaseObject(objectToRelease);
		}

		public static void TryRelease(Microsoft.Office.Interop.Word.Window objectToRelease)
		{
			TryReleaseObject(objectToRelease);
		}

		public static void TryRelease(Microsoft.Office.Interop.Word.Selection objectToRelease)
		{
			TryReleaseObject(objectToRelease);
		}

		/// <summary>
		/// Releases each element once, from the last index to the first; the list keeps its items,
		/// and the call does not take either lock.
		/// </summary>
		public static void TryRelease<T>(List<T> objectsToRelease)
		{
			if (objectsToRelease == null)
			{
				return;
			}
			for (int num = objectsToRelease.Count - 1; num >= 0; num--)
			{
				try
				{
					// A null element makes ReleaseComObject throw ArgumentNullException; it is
					// logged and the loop continues with the remaining items.
					Marshal.ReleaseComObject(objectsToRelease[num]);
				}
				catch (Exception exception)
				{
					MelvimexCore.Get<ILogger>().LogException(exception);
				}
			}
		}
	}
}
