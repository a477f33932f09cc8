using System;
using Melvimex.Accounts;
using System.Collections.Generic;
using System.Globalization;
using Melvimex.Mail;
using Melvimex.Messages;

namespace Melvimex
{
    /// <summary>
    /// Exposes all state through one Value object, which callers read and change.
    /// </summary>
    public interface IApplicationState
    {
        IApplicationStateValue Value { get; }
    }

    public interface IApplicationStateValue
    {
        CultureInfo Culture { get; set; }

        IMelvimexMessageBase CurrentMessage { get; set; }

        bool IsBusySending { get; set; }

        bool IsFirstMessageRenderingCompleted { get; set; }

        bool IsAccountsSetupComplete { get; set; }

        /// <summary>
        /// Stores the EntryIds of Outbox items and whether they were sent from the background send.
        /// </summary>
        ICollection<(string EntryId, bool IsSentFromBackgroundSend)> OutboxFolderEntryIds { get; }

        /// <summary>
        /// Get-only, so callers change the fragments in this collection but cannot replace the
        /// collection through this interface.
        /// </summary>
        ICollection<IAccountFragment> AccountFragments { get; }

        string LastEntryIdReportedAsInOutbox { get; set; }

        string EntryIdForSelectionWasCleared { get; set; }

        string LastSelectedFolderEntryId { get; set; }

        bool IsSelectedFolderChanged { get; set; }

        bool IsMailViewEnabled { get; set; }

        /// <summary>
        /// Stores the guid of the conversations that i being synced and checks them
        /// synchronously so that we don't create duplicated.
        /// </summary>
        HashSet<Guid> SyncingMessages { get; }

        /// <summary>
        /// Stores the window state of the last mail item window of the corresponding mail item unique id.
        /// This is used to restore the window state when the window is reloaded.
        /// </summary>
        Dictionary<int, ContextType> MailItemWindowState { get; set; }
    }
}
