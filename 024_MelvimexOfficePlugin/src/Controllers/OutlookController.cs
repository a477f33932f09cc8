/*
 * Connects Outlook add-in events to Melvimex message handling and passes each concern to a set of
 * operation objects. The constructor builds these objects in dependency order and registers the
 * first controller as the static Instance; Initialize must follow so the ribbon and command bar
 * are set up. Sending validates the draft through SendOps, can cancel Outlook's own send, and
 * defers deleting the sent draft. Incoming mail is checked against the queued subjects in
 * EmailSubjectsToDelete before Melvimex messages get a lock icon. QuitAsync closes every account
 * session, marks a proper shutdown in configuration and disposes the core instances last.
 */
using AddinExpress.MSO;
using Microsoft.Office.Interop.Outlook;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Melvimex.Accounts;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Types;
using Melvimex.Configuration;
using Melvimex.Configuration.UserConfiguration;
using Melvimex.Conversations;
using Melvimex.Extensions;
using Melvimex.Internal;
using Melvimex.Internal.Models;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Internal.Utils;
using Melvimex.Localization.Provider;
using Melvimex.Mail;
using Melvimex.Messages;
using Melvimex.OfficePlugin.Controllers.Interfaces;
using Melvimex.OfficePlugin.Controllers.OutlookControllerOperations;
using Melvimex.OfficePlugin.Controllers.OutlookControllerOperations.Interfaces;
using Melvimex.OfficePlugin.Controllers.OutlookUtils;
using Melvimex.OfficePlugin.Models;
using Melvimex.Office.Interop;
using Melvimex.Office.Interop.Mail;
using Melvimex.Office.Interop.Messages;
using Melvimex.OfficePlugin.Legacy;
using Melvimex.OfficePlugin.Mail;
using Melvimex.OfficePlugin.Utils;
using Melvimex.Preferences;
using MediatR;
using Melvimex.Common.Model;
using Melvimex.OfficePlugin.Addin;

namespace Melvimex.OfficePlugin.Controllers
{
    /// <summary>
    /// Several operation objects receive this controller in their constructors, so they can call
    /// back into it, for example through GetCurrentMailFromContext and the current draft.
    /// </summary>
    public class OutlookController : AddinControllerBase, IOutlookController
    {
        private readonly IAccountStore _accountStore;
        private readonly ISessionManager _sessionManager;
        private readonly IUserPropertyStore _userPropertyStore;
        private readonly IMailHeaderStore _mailHeaderStore;
        private readonly IAccountManager _accountManager;
        private readonly IMailStore _mailStore;
        private readonly IMailIconUtilities _mailIconUtilities;
        private readonly IApplicationState _applicationState;
        private readonly IMailBodyProvider _mailBodyProvider;
        private readonly IPathProvider _pathProvider;
        private readonly IUserConfigurationManager _userConfigurationManager;
        private readonly IRetryManager _retryManager;
        private readonly IGeneralUtilsFacade _generalUtilsFacade;
        private readonly IMelvimexDraftMessageEventPublisher _melvimexDraftMessageEventPublisher;
        private readonly IOutlookModeResolver _outlookModeResolver;
        /// <summary>
        /// Set only by the first constructed controller; later constructions log a message and
        /// leave it unchanged.
        /// </summary>
        internal static IOutlookController Instance { get; set; }
        public IOutlookRibbonController RibbonController { get; }
        public IOutlookCommandBarController CommandBarController { get; }
        public IAttachmentOperations AttachmentOps { get; }
        public IExplorerOperations ExplorerOps { get; }
        public IInspectorOperations InspectorOps { get; }
        public IMailItemOperations MailItemOps { get; }
        public IRecipientOperations RecipientOps { get; }
        public IReplyForwardOperations ReplyForwardOps { get; }
        public ISendOperations SendOps { get; }
        public ISentFolderOperations SentFoldersOps { get; }
        public ISyncSentItemsOperations SyncSentOps { get; }
        public ICurrentMessageOperations CurrentMessageOps { get; }
        public IMailDecryptionOperations MailDecryptionOps { get; }
        public IMailDeleteOperations MailDeleteOperations { get; }

        /// <summary>
        /// Last foreground state seen by IsOutlookInForeFront, kept so that only changes are
        /// logged.
        /// </summary>
        private bool _isOutlookInForeFront;
        [Obsolete("Use IApplicationState instead.")]
        public static bool IsBusySending
        {
            // Each get and set resolves IApplicationState from MelvimexCore again, so this static
            // shares its value with every holder of that state.
            get => MelvimexCore.Get<IApplicationState>().Value.IsBusySending;
            internal set => MelvimexCore.Get<IApplicationState>().Value.IsBusySending = value;
        }

        
        public bool IsSentMsgFile { get; private set; }

        /// <summary>
        /// Delegates to CurrentMessageOps. When expectedMelvimexId is given, it is passed on so the
        /// lookup can match against that message.
        /// </summary>
        public MailItem GetCurrentMailFromContext(MelvimexMessageId expectedMelvimexId = null, bool logWhenCalled = true)
        {
            return CurrentMessageOps.GetCurrentMailFromContext(expectedMelvimexId, logWhenCalled);
        }
        
        public ILegacyMelvimexMessageBase CurrentMessage => CurrentMessageOps.CurrentMessage;
        public IMelvimexMessageOutlookEmail CurrentDraftMessage => CurrentMessageOps.CurrentDraftMessage;
        /// <summary>
        /// Subjects queued for deletion when matching mail arrives; as a HashSet, a subject queued
        /// twice is stored once.
        /// </summary>
        public HashSet<string> EmailSubjectsToDelete { get; set; }
    
        public OutlookController(
            IAddinModule addin, 
            IAccountStore accountStore,
            ISessionManager sessionManager,
            ICurrentMessageManager currentMessageManager,
            IMailItemResolver mailItemResolver,
            IComObjectManager comObjectManager,
            IUserPropertyStore userPropertyStore,
            IMailHeaderStore mailHeaderStore,
            IAccountManager accountManager,
            IMailStore mailStore,
            IMailIconUtilities mailIconUtilities,
            IOutlookModeResolver outlookModeResolver,
            IApplicationState applicationState,
            IMailBodyProvider mailBodyProvider,
            IPathProvider pathProvider,
            IUserConfigurationManager userConfigurationManager,
            IRetryManager retryManager,
            IGeneralUtilsFacade generalUtilsFacade,
            IMelvimexDraftMessageEventPublisher melvimexDraftMessageEventPublisher) : base(addin)
        {
            _accountStore = accountStore;
            _sessionManager = sessionManager;
            _userPropertyStore = userPropertyStore;
            _mailHeaderStore = mailHeaderStore;
            _accountManager = accountManager;
            _mailStore = mailStore;
            _mailIconUtilities = mailIconUtilities;
            _outlookModeResolver = outlookModeResolver;
            _applicationState = applicationState;
            _mailBodyProvider = mailBodyProvider;
            _pathProvider = pathProvider;
            _userConfigurationManager = userConfigurationManager;
            _retryManager = retryManager;
            _generalUtilsFacade = generalUtilsFacade;
            _melvimexDraftMessageEventPublisher = melvimexDraftMessageEventPublisher;
            IsSentMsgFile = false;
            EmailSubjectsToDelete = new HashSet<string>();
            // A second controller only logs here and does not replace the registered Instance.
            if (Instance != null)
            {
                _melvimexLogReporter.LogMessage("There should be only one instance of OutlookController", ELogLevel.Info);
            }
            if (Instance == null)
            {
                Instance = this;
            }



            // The order of these assignments matters: each operation object receives properties
            // assigned on earlier lines, so moving one above its dependencies would pass null. For
            // example, SyncSentOps needs SentFoldersOps, and SendOps needs RecipientOps,
            // SentFoldersOps, MailItemOps and AttachmentOps.
            RibbonController = new OutlookRibbonController(addin, this);
            ExplorerOps = new ExplorerOperations(comObjectManager, _mailStore, applicationState);
            MailDeleteOperations = new MailDeleteOperations(comObjectManager.Releaser, ExplorerOps, mailItemResolver, _mailStore);
            CurrentMessageOps = new CurrentMessageOperations(this, mailItemResolver, currentMessageManager, MailDeleteOperations);
            InspectorOps = new InspectorOperations(addin, this, CurrentMessageOps, comObjectManager, applicationState);
            SentFoldersOps = new SentFoldersOperations(this, _mailHeaderStore, _userPropertyStore, _accountManager, MailDeleteOperations, _userConfigurationManager);
            CommandBarController = new OutlookCommandBarController(addin, this);
            RecipientOps = new RecipientOperations(CurrentMessageOps, comObjectManager.Releaser);
            AttachmentOps = new AttachmentOperations(this, CurrentMessageOps, userPropertyStore, mailStore, retryManager, generalUtilsFacade);
            SyncSentOps = new SyncSentItemsOperations(SentFoldersOps);
            MailDecryptionOps = new MailDecryptionOperations(this, userPropertyStore, mailStore);
            MailItemOps = new MailItemOperations(AttachmentOps, MailDecryptionOps, _mailHeaderStore, InspectorOps);

            ReplyForwardOps = new ReplyForwardOperations(CurrentMessageOps, InspectorOps, melvimexDraftMessageEventPublisher, MailItemOps);
            SendOps = new SendOperations(RecipientOps, SentFoldersOps, MailItemOps, _userPropertyStore, _mailIconUtilities, AttachmentOps,_outlookModeResolver,_mailBodyProvider,_retryManager,applicationState,mailHeaderStore, _melvimexLogReporter);
            
            // The UI controller's reading pane and sign pane events are routed to the add-in
            // through the handlers below.
            _melvimexUIController.ShowReadingPaneButtonClicked += OnShowReadingPane;
            _melvimexUIController.MelvimexSignPaneToggle += OnMelvimexSignPaneToggle;
            _applicationState = applicationState;
        }

        /// <summary>
        /// Must run after construction, because both controllers are created in the constructor.
        /// </summary>
        public void Initialize()
        {
            RibbonController.Initialize();
            CommandBarController.Initialize();
        }
        
      
        public void ShowMessageBoxWhenChangingAccount()
        {
            // The warning appears only for replies and forwards, whose Melvimex content is removed
            // when the sending account changes. New drafts switch accounts silently.
            if (this.CurrentDraftMessage != null)
            {
                if (this.CurrentDraftMessage.Conversation.IsReply || this.CurrentDraftMessage.Conversation.IsForwardAll || this.CurrentDraftMessage.Conversation.IsForwardSingle)
                {
                    MessageBox.Show(
                        ResourceProvider.GetString("melvimexMessagesRemovedWhenChangingAccounts_Text"),
                        ResourceProvider.GetString("melvimexMessagesRemovedWhenChangingAccounts_Title"),
                        MessageBoxButtons.OK
                        );
                }
            }
            else
            {
                // When there is no current draft, nothing is shown and only a warning is logged.
                _melvimexLogReporter.LogMessage("message null in OnSendUsingAccountChanged", ELogLevel.Warning);
            }
        }

        private void OnMelvimexSignPaneToggle(object sender, Common.Model.ToggleEventArgs e)
        {
            Addin.ToggleMelvimexSignPane(e.Enable);
        }


        public void OnProcessWrite()
        {
            // The null-conditional makes the comparison false when there is no draft, so saving is
            // skipped. The flag takes the save's result, so a write whose save returns false tries
            // again on the next write.
            if (this.CurrentDraftMessage?.IsPreferencesSaved == false)
            {
                this.CurrentDraftMessage.IsPreferencesSaved = MelvimexCore.Get<IPreferencesManager>().SavePreferencesAsUserPropertyOnPersistenData(this.CurrentDraftMessage);
                MelvimexCore.Get<ILogger>().LogMessage("MelvimexPreferences saved in persistent data", ELogLevel.Info);
            }
            // Any draft present at write time is marked saved, whether or not its preferences were
            // just stored.
            if(this.CurrentDraftMessage != null)
            {
                CurrentDraftMessage.IsSaved = true;
                MelvimexCore.Get<ILogger>().LogMessage("Draft message marked as saved, all files now have IsSaved = true", ELogLevel.Info);
            }
        }

        public void OnSend(ADXCancelEventArgs e)
        {
            
        }

        public void OnSend(object sender, ADXOlItemSendEventArgs e)
        {

            // Items that are not MailItem instances, such as meeting requests, return without
            // touching e, so Outlook sends them normally.
            if (!(e.Item is MailItem mailItem))
            {
                return;
            }

            // The draft model is resolved from the mail being sent, not from the active inspector,
            // and then goes through ValidateAndSend.
            var message = CurrentMessageOps.GetDraftMessageFromMail(mailItem);
            var result = SendOps.ValidateAndSend(mailItem, message);

            // An unknown error only shows the error dialog and cancels the flow when the message
            // was meant to go out through Melvimex. Otherwise the result from ValidateAndSend is
            // left as it is.
            if(result.UnknownSendErrorOccurred && message.SendWithMelvimex)
            {
                _melvimexUIController.ShowUnknownSendingError();
                result.SendFlowCancelled = true;
            }

            // Cancelling stops Outlook's own send. The Melvimex path may already have delivered
            // the message, in which case the leftover draft is removed below.
            if (result.ShouldStopOriginalSendEvent)
            {
                //Subject should be extracted before Cancel=true below
                //Addin makes mail empty in Cancel=true so extracting later results in empty string
                var mailSubject = mailItem.Subject;
                var mailEntryID = mailItem.EntryID;
                
                e.Cancel = true;
                if (result.SentViaApi)
                {
                    // Deletion is deferred through DelayedStart rather than run inside the send
                    // handler, and it uses the subject and EntryID captured before Cancel cleared
                    // the mail.
                    GeneralAddinUtils.DelayedStart(() =>
                    {
                        MailDeleteOperations.DeleteEmailInActiveInspector(message.MelvimexMessageId, mailEntryID, mailSubject);
                    }, 1);
                }
            }
        }

        /// <summary>
        /// Runs deferred and inside a bool retry policy from _retryManager. Each attempt reads the
        /// current mail and the SMTP address of its sending account, then passes that address to
        /// the draft model.
        /// </summary>
        public void OnSendUsingAccountChanged()
        {
            // Declared outside the lambda so the finally block can release whatever the current
            // attempt obtained; each attempt overwrites both values.
            MailItem mailItem = null;
            EmailAddress emailAddress = null;
            GeneralAddinUtils.DelayedStart(() =>
           {
               _retryManager.GetPolicyForResultHandling<bool>(5, true).Execute(() =>
               {
                   try
                   {
                       mailItem = GetCurrentMailFromContext(logWhenCalled: false);
                       if (mailItem == null)
                       {
                           _melvimexLogReporter.LogMessage("mailitem is null in OnSendUsingAccountChanged. This should not happen!", ELogLevel.Error);
                           // Returning false here, from the catch block, or from SetEmailAddress
                           // gives the retry policy a false result to act on.
                           return false;
                       }
                       emailAddress = new EmailAddress(OutlookEmailAddressUtils.GetSMTPAddressOfDraft(mailItem));
                   }
                   catch
                   {
                       return false;
                   }
                   finally
                   {
                       // Runs on every path, including the early returns, so the COM mail item is
                       // released before the draft model is updated. The address was already
                       // copied into emailAddress.
                       ReleaserUtils.TryRelease(mailItem);
                   }

                   return CurrentDraftMessage.SetEmailAddress(emailAddress);
               });
           }, 1);
        }

  

        /// <summary>
        /// Outlook passes the new items' EntryIDs as one comma-separated string. Each item is
        /// handled in its own try block, so one failing item does not stop the rest.
        /// </summary>
        public void OnNewEmail(object sender, string entryIDCollection)
        {
            // Declared outside the loop, so the account passed to the logger is that of the last
            // message resolved, or null if none was.
            IMelvimexIncomingMessage message = null;
            var subjects = new HashSet<string>();
            try
            {
                var entryIDs = entryIDCollection.Split(',');

                foreach (var entryID in entryIDs)
                {
                    MailItem mailItem = null;
                    try
                    {
                        mailItem = _mailStore.Get(entryID);
                        if (mailItem != null)
                        {
                            // Messages whose subject is queued in EmailSubjectsToDelete are
                            // deleted here before any Melvimex processing of the item.
                            DeleteEmailWhenNeeded(mailItem);
                            message = CurrentMessageOps.GetIncomingMessageFromMail(mailItem);
                            
                            if (message.IsMelvimexMessage)
                            {
                                // The icon change is sent as a MediatR command through the shared
                                // mediator facade, not applied here directly.
                                MediaterFacade.Instance.Send(new SetMailIconCommand(mailItem, message.MelvimexMessageId, MailIcon.Lock));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        _melvimexLogReporter.LogException(ex, ELogLevel.Error, message?.Account);
                    }
                }
            }
            catch (Exception ex)
            {
                _melvimexLogReporter.LogException(ex, ELogLevel.Error, message?.Account);
            }

            // Runs one minute later and takes a lock on EmailSubjectsToDelete while removing
            // subjects from it.
            GeneralAddinUtils.DelayedStart(() =>
            {
                lock (EmailSubjectsToDelete)
                {
                    subjects.Map(s => EmailSubjectsToDelete.Remove(s));
                }
            }, TimeSpan.FromMinutes(1));
        }

        /// <summary>
        /// A null item does nothing. Otherwise MailDeleteOperations decides on the subject match,
        /// and the subject is removed only after a deletion. For example, with {"Invoice"} queued,
        /// the first mail titled "Invoice" is deleted and the set becomes empty, so a later mail
        /// with that subject is kept.
        /// </summary>
        public void DeleteEmailWhenNeeded(MailItem mailItem)
        {
            if (mailItem == null)
            {
                return;
            }

            var deleted = MailDeleteOperations.DeleteEmailWhenSubjectMatches(mailItem, EmailSubjectsToDelete);
            if (deleted)
            {
                EmailSubjectsToDelete.Remove(mailItem.Subject);
            }
        }

        


        private void OnShowReadingPane(object sender, EventArgs e)
        {
            Addin.ShowReadingPane();
        }
        

        /// <summary>
        /// The shutdown order matters. The add-in is flagged as closed first, every account's
        /// session is awaited closed before the store is cleared, the clean shutdown is recorded,
        /// and the main component is closed before the core instances it may use are disposed.
        /// </summary>
        public async Task QuitAsync()
        {
            AddinClosed = true;
            await _accountStore.Accounts.MapAsync(async a =>
                await _sessionManager.Close(a));
            _accountStore.Clear();
            SetProperShutdownInConfig();

            // Melvimex main is closed before the core instances are disposed, because Close may
            // still need them.
            Wait(_melvimexMain.Close);
            MelvimexCore.DisposeInstances();
        }

        private void SetProperShutdownInConfig()
        {
            // Persists ProperShutdown = true through the system configuration manager's change
            // callback.
            SystemConfigurationManager.Instance.Change(config => config.ProperShutdown = true);
        }

        /// <summary>
        /// Writes the incoming message's content into the mail item currently in context. The item
        /// is released in finally, even when synchronising throws.
        /// </summary>
        public void DownloadMessageToMail(IMelvimexIncomingMessage message)
        {
            MailItem mailItem = null;

            try
            {
                mailItem = GetCurrentMailFromContext();
                MailDecryptionOps.SyncMailItemWithIncomingMessage(mailItem, message, true);
            }
            finally
            {
                mailItem.TryRelease();
            }

        }

        public void OnInspectorClosed()
        {
            // Closing an inspector sets a non-Melvimex conversation as active.
            MelvimexIncomingConversation.SetNonMelvimexAsActive();
        }
        protected override void OnMelvimexModelChanged(
            IMelvimexMessageOutlookEmail message,
            global::Melvimex.Common.Model.PropertyChangedEventArgs eventArgs)
        {
            // While a send is in progress, model changes are ignored unless their property is
            // whitelisted, so edits made during sending do not reach Outlook.
            if (IsBusySending && !IsWhiteListed(eventArgs.ChangedProperty))
            {
                return;
            }

            MelvimexCore.Get<ILogger>().LogMessage($"OnMelvimexModelChanged with event {eventArgs.ChangedProperty}", ELogLevel.Info);
            // The base handler sees every change that passes the busy check, including changes to
            // inactive messages. The Outlook-side updates below apply only to the active message.
            base.OnMelvimexModelChanged(message, eventArgs);
            if (!message.IsActive)
            {
                return;
            }

            // Only these four properties are mirrored into Outlook; all other changes stop after
            // the base handler. ChangedData is cast with as, so data of an unexpected type reaches
            // the operation as null.
            switch (eventArgs.ChangedProperty)
            {
                case EPropertyChanged.FilesRemoved:
                    AttachmentOps.RemoveAttachmentFromModel(message, eventArgs.ChangedData as IMelvimexFile);
                    break;
                case EPropertyChanged.RecipientRemoved:
                    RecipientOps.RemoveRecipientFromModel(message, eventArgs.ChangedData as IMelvimexRecipient);
                    break;
                case EPropertyChanged.RecipientAdded:
                    RecipientOps.AddRecipientFromModel(message, eventArgs.ChangedData as IMelvimexRecipient);
                    break;
               
                case EPropertyChanged.MelvimexMessageRecipients_RecipientsMovedToBCC:
                    RecipientOps.MoveRecipientsToBcc(message);
                    break;
            }
        }
        
        /// <summary>
        /// Queries the foreground state on each call, but logs only when it differs from the cached
        /// value. For example, false then true then true logs "IS in front" once.
        /// </summary>
        public bool IsOutlookInForeFront()
        {
            bool isOutlookInForefront = GeneralUtils.ApplicationIsActivated();

            if (isOutlookInForefront != _isOutlookInForeFront)
            {
                _isOutlookInForeFront = isOutlookInForefront;
                MelvimexCore.Get<ILogger>().LogMessage("Outlook " + (isOutlookInForefront ? "IS in front" : "is NOT in front"), ELogLevel.Info);
            }

            return isOutlookInForefront;
        }
    }
}
