// Stand-in for Outlook's object model (Microsoft.Office.Interop.Outlook): an in-memory Outlook application with one
// session, a default store (Inbox, Drafts, Outbox, Sent Items, Deleted Items), an explorer and an account.
using System;
using System.Linq;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Outlook.InMemory
{
    public class OutlookApp : Application
    {
        public OutlookApp(string userName = "User", string smtpAddress = "user@localhost")
        {
            Namespace = new Session(this);
            var store = Namespace.AddStore(smtpAddress);
            Namespace.AddAccount(userName, smtpAddress, store);
            ExplorerList.List.Add(new ExplorerWindow(this, store.GetDefaultFolder(OlDefaultFolders.olFolderInbox)));
        }

        public Session Namespace { get; }
        public ExplorerList ExplorerList { get; } = new ExplorerList();
        public InspectorList InspectorList { get; } = new InspectorList();
        public ComAddInList AddIns { get; } = new ComAddInList();
        public LanguageSettingsData Languages { get; } = new LanguageSettingsData(1033);

        /// <summary>When false, sent items wait in the Outbox until <see cref="FlushOutbox"/>.</summary>
        public bool DeliverImmediately { get; set; } = true;

        /// <summary>The inspector last activated that is still open.</summary>
        public InspectorWindow CurrentInspector { get; internal set; }

        /// <summary>The window that has the focus: an inspector or an explorer.</summary>
        public object FocusedWindow { get; internal set; }

        public event ItemSendEventHandler ItemSend;
        public event NewMailExEventHandler NewMailEx;
        public event Action Quit;

        public NameSpace Session => Namespace;
        public Explorers Explorers => ExplorerList;
        public Inspectors Inspectors => InspectorList;
        public COMAddIns COMAddIns => AddIns;
        public LanguageSettings LanguageSettings => Languages;

        public NameSpace GetNamespace(string Type) => Namespace;

        public Explorer ActiveExplorer() => ExplorerList.List.LastOrDefault();

        public Inspector ActiveInspector() => CurrentInspector;

        public object ActiveWindow() => FocusedWindow ?? (object)CurrentInspector ?? ActiveExplorer();

        public object CreateItem(OlItemType ItemType) => new Mail(this);

        /// <summary>Puts a received mail into the default store's Inbox and raises NewMailEx.</summary>
        public Mail Deliver(Mail mail)
        {
            mail.MarkReceived();
            ((MailFolder)Namespace.GetDefaultFolder(OlDefaultFolders.olFolderInbox)).AddItem(mail);
            NewMailEx?.Invoke(mail.EntryID);
            return mail;
        }

        /// <summary>Moves every item waiting in the Outbox of each store to its sent folder.</summary>
        public void FlushOutbox()
        {
            foreach (MessageStore store in Namespace.StoreList.List)
            {
                var outbox = (MailFolder)store.GetDefaultFolder(OlDefaultFolders.olFolderOutbox);
                foreach (Mail mail in outbox.ItemList.List.OfType<Mail>().ToList())
                {
                    mail.CompleteSend();
                }
            }
        }

        /// <summary>Closes all windows and raises Quit.</summary>
        public void Shutdown()
        {
            foreach (InspectorWindow inspector in InspectorList.List.ToList())
            {
                inspector.Close(OlInspectorClose.olDiscard);
            }

            foreach (ExplorerWindow explorer in ExplorerList.List.ToList())
            {
                explorer.Close();
            }

            Quit?.Invoke();
        }

        internal bool RaiseItemSend(object item)
        {
            bool cancel = false;
            ItemSend?.Invoke(item, ref cancel);
            return cancel;
        }
    }
}
