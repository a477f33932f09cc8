// Stand-in for Outlook's object model (Microsoft.Office.Interop.Outlook): an in-memory mail item with its subject,
// bodies, recipients, attachments, user and MAPI properties, and the item events (open, close, send, write, reply...).
using System;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Microsoft.Office.Interop.Word;

namespace Microsoft.Office.Interop.Outlook.InMemory
{
    public class Mail : MailItem
    {
        private string _body = string.Empty;
        private string _htmlBody = string.Empty;
        private string _subject = string.Empty;

        public Mail(OutlookApp app)
        {
            Owner = app;
            RecipientList = new RecipientList(this);
            AttachmentList = new AttachmentList(this);
            ConversationIndex = Ids.New().Substring(0, 22) + DateTime.UtcNow.Ticks.ToString("X").PadLeft(22, '0').Substring(0, 22);
            LastModificationTime = DateTime.Now;
        }

        public OutlookApp Owner { get; }
        public MailFolder Folder { get; internal set; }
        public RecipientList RecipientList { get; }
        public AttachmentList AttachmentList { get; }
        public UserPropertyList UserPropertyList { get; } = new UserPropertyList();
        public PropertyBag Properties { get; } = new PropertyBag();

        /// <summary>The open inspector of this item, if any.</summary>
        public InspectorWindow Inspector { get; private set; }

        public event CancelEventHandler ItemOpen;
        public event CancelEventHandler ItemClose;
        public event CancelEventHandler ItemSend;
        public event CancelEventHandler ItemWrite;
        public event ResponseEventHandler ItemReply;
        public event ResponseEventHandler ItemReplyAll;
        public event ResponseEventHandler ItemForward;
        public event ItemSendEventHandler ItemBeforeDelete;
        public event Action<string> ItemPropertyChange;

        public Application Application => Owner;
        public NameSpace Session => Owner?.Namespace;
        public object Parent => Folder;
        public string EntryID { get; private set; }

        public string Subject
        {
            get => _subject;
            set { _subject = value ?? string.Empty; Changed("Subject"); }
        }

        public string Body
        {
            get => _body;
            set
            {
                _body = value ?? string.Empty;
                if (BodyFormat == OlBodyFormat.olFormatHTML)
                {
                    _htmlBody = "<html><body>" + WebUtility.HtmlEncode(_body).Replace("\r\n", "<br>").Replace("\n", "<br>") + "</body></html>";
                }

                Changed("Body");
            }
        }

        public string HTMLBody
        {
            get => _htmlBody;
            set
            {
                _htmlBody = value ?? string.Empty;
                BodyFormat = OlBodyFormat.olFormatHTML;
                _body = HtmlToText(_htmlBody);
                Changed("HTMLBody");
            }
        }

        public OlBodyFormat BodyFormat { get; set; } = OlBodyFormat.olFormatHTML;
        public OlImportance Importance { get; set; } = OlImportance.olImportanceNormal;
        public string ConversationIndex { get; internal set; }
        /// <summary>
        /// An estimate from text length at two bytes per character plus attachment bytes, not the
        /// stored size Outlook reports.
        /// </summary>
        public int Size => (_subject.Length + _body.Length + _htmlBody.Length) * 2 + AttachmentList.List.Sum(a => a.Size);
        public bool Sent { get; private set; }
        public DateTime SentOn { get; private set; } = NoDate;
        public DateTime ReceivedTime { get; private set; } = NoDate;
        public DateTime LastModificationTime { get; private set; }
        public DateTime DeferredDeliveryTime { get; set; } = NoDate;
        public AddressEntry Sender { get; set; }
        public string SenderEmailAddress => Sender?.Address ?? string.Empty;
        public string SenderEmailType => Sender == null ? string.Empty : Sender.AddressEntryUserType == OlAddressEntryUserType.olSmtpAddressEntry ? "SMTP" : "EX";
        public string SentOnBehalfOfName { get; set; } = string.Empty;
        public string ReceivedByEntryID { get; set; } = string.Empty;
        public string ReceivedByName { get; set; } = string.Empty;
        public string ReceivedOnBehalfOfName { get; set; } = string.Empty;
        public Account SendUsingAccount { get; set; }
        public MAPIFolder SaveSentMessageFolder { get; set; }
        public Recipients Recipients => RecipientList;
        public Attachments Attachments => AttachmentList;
        public UserProperties UserProperties => UserPropertyList;
        public PropertyAccessor PropertyAccessor => Properties;

        /// <summary>The "no date" value Outlook shows for dates not set (1 January 4501).</summary>
        public static DateTime NoDate { get; } = new DateTime(4501, 1, 1);

        public void Save()
        {
            bool cancel = false;
            ItemWrite?.Invoke(ref cancel);
            if (cancel)
            {
                return;
            }

            LastModificationTime = DateTime.Now;
            if (Folder == null)
            {
                var drafts = Owner?.Namespace.GetDefaultFolder(OlDefaultFolders.olFolderDrafts) as MailFolder;
                drafts?.AddItem(this);
            }

            EnsureEntryId();
        }

        /// <summary>
        /// The item stays usable after sending here, whereas in Outlook a sent item object can no
        /// longer be accessed.
        /// </summary>
        public void Send()
        {
            bool cancel = false;
            ItemSend?.Invoke(ref cancel);
            if (cancel || (Owner != null && Owner.RaiseItemSend(this)))
            {
                return;
            }

            Sender ??= ((SendUsingAccount as MailAccount) ?? Owner?.Namespace.DefaultAccount)?.AsSender();
            Inspector?.Closed();
            Inspector = null;
            var outbox = Store?.GetDefaultFolder(OlDefaultFolders.olFolderOutbox) as MailFolder;
            outbox?.AddItem(this);
            if (Owner == null || Owner.DeliverImmediately)
            {
                CompleteSend();
            }
        }

        public void Delete()
        {
            bool cancel = false;
            ItemBeforeDelete?.Invoke(this, ref cancel);
            if (cancel)
            {
                return;
            }

            Inspector?.Closed();
            Inspector = null;
            var deleted = Store?.GetDefaultFolder(OlDefaultFolders.olFolderDeletedItems) as MailFolder;
            if (deleted == null || Folder == deleted)
            {
                Folder?.ItemList.List.Remove(this);
                Folder = null;
            }
            else
            {
                deleted.AddItem(this);
            }
        }

        public void Close(OlInspectorClose SaveMode)
        {
            bool cancel = false;
            ItemClose?.Invoke(ref cancel);
            if (cancel)
            {
                return;
            }

            // Only olSave saves; olPromptForSave is handled like olDiscard, with none of the
            // prompt Outlook would show.
            if (SaveMode == OlInspectorClose.olSave)
            {
                Save();
            }

            Inspector?.Closed();
            Inspector = null;
        }

        public object Copy()
        {
            var copy = Clone();
            Folder?.AddItem(copy);
            return copy;
        }

        public object Move(MAPIFolder DestFldr)
        {
            ((MailFolder)DestFldr).AddItem(this);
            return this;
        }

        public MailItem Reply() => Respond(ItemReply, "RE: ", all: false, forward: false);

        public MailItem ReplyAll() => Respond(ItemReplyAll, "RE: ", all: true, forward: false);

        public MailItem Forward() => Respond(ItemForward, "FW: ", all: false, forward: true);

        /// <summary>
        /// Modal is ignored, so the window is never modal, unlike Outlook's Display(true).
        /// </summary>
        void MailItem.Display(object Modal) => Display();

        /// <summary>Opens the item in an inspector (raising the item's Open event and NewInspector).</summary>
        public InspectorWindow Display()
        {
            if (Inspector != null)
            {
                Inspector.Activate();
                return Inspector;
            }

            bool cancel = false;
            ItemOpen?.Invoke(ref cancel);
            if (cancel)
            {
                return null;
            }

            Inspector = new InspectorWindow(Owner, this);
            Inspector.Open();
            return Inspector;
        }

        /// <summary>A copy of the item (no entry id, in no folder).</summary>
        public Mail Clone()
        {
            var copy = new Mail(Owner)
            {
                _subject = _subject, _body = _body, _htmlBody = _htmlBody, BodyFormat = BodyFormat, Importance = Importance,
                ConversationIndex = ConversationIndex, Sender = Sender, SendUsingAccount = SendUsingAccount,
                Sent = Sent, SentOn = SentOn, ReceivedTime = ReceivedTime, DeferredDeliveryTime = DeferredDeliveryTime,
                SentOnBehalfOfName = SentOnBehalfOfName, ReceivedByEntryID = ReceivedByEntryID, ReceivedByName = ReceivedByName,
                ReceivedOnBehalfOfName = ReceivedOnBehalfOfName,
            };
            foreach (MailRecipient r in RecipientList.List)
            {
                copy.RecipientList.List.Add(r.CopyTo(Owner?.Namespace, r.Type));
            }

            copy.AttachmentList.CopyFrom(AttachmentList);
            foreach (MailUserProperty p in UserPropertyList.List)
            {
                copy.UserPropertyList.Add(p.Name, p.Type).Value = p.Value;
            }

            foreach (var pair in Properties.Values)
            {
                copy.Properties.Values[pair.Key] = pair.Value;
            }

            return copy;
        }

        internal Store Store => Folder?.OwnerStore ?? (Store)((SendUsingAccount as MailAccount)?.DeliveryStore) ?? Owner?.Namespace.DefaultStore;

        internal void EnsureEntryId() => EntryID ??= Ids.New();

        internal void Changed(string propertyName)
        {
            LastModificationTime = DateTime.Now;
            ItemPropertyChange?.Invoke(propertyName);
        }

        internal void MarkReceived()
        {
            Sent = true;
            ReceivedTime = DateTime.Now;
            if (SentOn == NoDate)
            {
                SentOn = ReceivedTime;
            }

            var user = Owner?.Namespace.DefaultAccount;
            if (user != null && string.IsNullOrEmpty(ReceivedByName))
            {
                ReceivedByName = user.DisplayName;
                // PR_RECEIVED_BY_EMAIL_ADDRESS, which a received mail carries.
                Properties.Values["http://schemas.microsoft.com/mapi/proptag/0x0076001E"] = user.SmtpAddress;
                Properties.Values["http://schemas.microsoft.com/mapi/proptag/0x0076001F"] = user.SmtpAddress;
            }
        }

        /// <summary>Finishes sending: the item is marked sent and goes to its sent folder.</summary>
        internal void CompleteSend()
        {
            Sent = true;
            SentOn = DateTime.Now;
            var sentFolder = SaveSentMessageFolder as MailFolder ?? Store?.GetDefaultFolder(OlDefaultFolders.olFolderSentMail) as MailFolder;
            if (sentFolder != null)
            {
                sentFolder.AddItem(this);
            }
            else
            {
                Folder?.ItemList.List.Remove(this);
                Folder = null;
            }
        }

        internal WordDocument CreateWordEditor()
        {
            var document = new WordDocument(Body);
            document.TextChanged += text => Body = text;
            return document;
        }

        private MailItem Respond(ResponseEventHandler handler, string prefix, bool all, bool forward)
        {
            var response = new Mail(Owner)
            {
                _subject = prefix + _subject,
                BodyFormat = BodyFormat,
                ConversationIndex = ConversationIndex + DateTime.UtcNow.Ticks.ToString("X").PadLeft(10, '0').Substring(0, 10),
                SendUsingAccount = SendUsingAccount,
            };
            // The quoted original follows a rule with no header of sender, date and subject, which
            // Outlook's responses include.
            response.HTMLBody = "<html><body><br><hr>" + _htmlBody + "</body></html>";
            if (forward)
            {
                response.AttachmentList.CopyFrom(AttachmentList);
            }
            else
            {
                var session = Owner?.Namespace;
                if (Sender != null)
                {
                    response.RecipientList.List.Add(new MailRecipient(session, Sender.Address) { DisplayName = Sender.Name });
                }

                if (all)
                {
                    string self = session?.DefaultAccount?.SmtpAddress;
                    foreach (MailRecipient r in RecipientList.List.Where(r => r.Type != (int)OlMailRecipientType.olBCC))
                    {
                        if (!string.Equals(r.Address ?? r.Text, self, StringComparison.OrdinalIgnoreCase))
                        {
                            response.RecipientList.List.Add(r.CopyTo(session, r.Type));
                        }
                    }
                }

                response.RecipientList.ResolveAll();
            }

            bool cancel = false;
            handler?.Invoke(response, ref cancel);
            return cancel ? null : response;
        }

        private static string HtmlToText(string html)
        {
            var text = Regex.Replace(html, "<(script|style)[^>]*>.*?</\\1>", string.Empty, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            text = Regex.Replace(text, "<br\\s*/?>|</p>|</div>", "\r\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<[^>]+>", string.Empty);
            return WebUtility.HtmlDecode(text).Trim();
        }
    }
}
