/*
 * Builds a WPF dialog that lets the user choose which attachments of a conversation go with a
 * forwarded message or a draft. The constructor collects every conversation file into Files and
 * every message that has files into Messages, newest first, and each file's IsSelected change
 * feeds File_PropertyChanged, which keeps the count, total size, size warning and per-message
 * select-all state current. The radio buttons and buttons rewrite IsSelected across Files, and a
 * default selection is applied both in the constructor and again on first render. On confirm,
 * Enter_Button_Click writes the forward flags to the message and syncs its file list with the
 * selection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Types;
using Melvimex.Communication.Api.Models;
using Melvimex.Core.Message.Model.Contracts;
using Melvimex.Internal.Models;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Internal.WPF.Custom;
using Melvimex.Internal.WPF.Wrappers;
using Melvimex.Localization.Provider;
using Melvimex.Messages;
using ELogLevel = Melvimex.Common.Types.ELogLevel;

namespace Melvimex.Internal.WPF.Dialogs;

public partial class ForwardDialog : MelvimexDialogBase
{
    // ZX2-29674 //Selectie van bijlagen die overeenkomen met huidig bericht/draft//
    private readonly bool _calledfromforward;

    /// <summary>
    /// Flat list of all conversation files; every entry has File_PropertyChanged attached, so any
    /// selection change here updates the summary values.
    /// </summary>
    private readonly ObservableCollection<MelvimexIncomingFileWrapper> _files = new ObservableCollection<MelvimexIncomingFileWrapper>();
    private readonly IMelvimexMessageOutlookEmail _message;
    private readonly ObservableCollection<MessageWrapper> _messages = new ObservableCollection<MessageWrapper>();
    /// <summary>
    /// These wrappers are built with the dialog's Dispatcher, so bound values can be updated
    /// through it.
    /// </summary>
    private readonly NotifyWrapper<int> _selectedCount;

    // Bestandsgrootte warning
    private readonly NotifyWrapper<bool> _showFileSizeWarning;
    /// <summary>
    /// Sum in bytes of the sizes of the selected files, recomputed on every selection change.
    /// </summary>
    private readonly NotifyWrapper<long> _totalFileSize;
    /// <summary>
    /// Set only by GetAllFiles; stays false when the conversation has no files.
    /// </summary>
    private bool _hasAttachments;

    /// <summary>
    /// Files and Messages are filled before InitializeComponent so bindings see populated
    /// collections, and the named radio buttons exist only after it. Any exception is logged
    /// against the message's account and the dialog is still created.
    /// </summary>
    public ForwardDialog(IMelvimexMessageOutlookEmail message, bool calledfromforward)
    {
        try
        {
            _message = message;

            _selectedCount = new NotifyWrapper<int>(Dispatcher);
            _totalFileSize = new NotifyWrapper<long>(Dispatcher);
            _showFileSizeWarning = new NotifyWrapper<bool>(Dispatcher);

            // ZX2-29674 //Selectie van bijlagen die overeenkomen met huidig bericht/draft//
            _calledfromforward = calledfromforward;
            GetAllFiles(message);
            LoadTheFiles(message);
            InitializeComponent();
            CheckForAttachments();

            CheckForSingleMessage(message);

            // ZX2-29674 //Selectie van bijlagen die overeenkomen met huidig bericht/draft//
            PreSelectAttachments();

            if (calledfromforward)
            {
                HeadingText = ResourceProvider.GetString("melvimexForwardDialogHeading_Text");
            }
            else
            {
                HeadingText = ResourceProvider.GetString("melvimexForwardDialogAttachmentHeading_Text");
            }

            // Containers for the message list may not exist before rendering, so FocusMessage can
            // do nothing here; the handler repeats the default selection once the content has
            // rendered.
            ContentRendered += ForwardDialog_ContentRendered;
        }
        catch (Exception e)
        {
            MelvimexCore.Get<ILogger>().LogException(e, ELogLevel.Error, _message.Account, false);
        }
    }

    // ZX2-29674 //Selectie van bijlagen die overeenkomen met huidig bericht/draft//
    public bool CalledFromForward => _calledfromforward;

    public ObservableCollection<MelvimexIncomingFileWrapper> Files => _files;
    public bool HasAttachments => _hasAttachments;
    public ObservableCollection<MessageWrapper> Messages => _messages;
    public NotifyWrapper<int> SelectedCount => _selectedCount;
    public NotifyWrapper<bool> ShowFileSizeWarning => _showFileSizeWarning;
    public NotifyWrapper<long> TotalFileSize => _totalFileSize;

    /// <summary>
    /// Choosing the whole conversation selects every file of every message.
    /// </summary>
    public void EntireConversationRadio_Click(object sender, RoutedEventArgs e) => Files.Map(f => f.IsSelected = true);

    private void Cancel_Button_Click(object sender, EventArgs e) => Close();

    private void CheckBoxSelectAll_Click(object sender, RoutedEventArgs e)
    {
        // The checkbox's Tag carries the MessageWrapper whose files it toggles; other senders or
        // tags are ignored.
        if (!(sender is CheckBox button))
        {
            return;
        }

        if (!(button.Tag is MessageWrapper message))
        {
            return;
        }

        // An indeterminate (null) check state counts as unchecked and clears that message's files.
        var select = button.IsChecked.GetValueOrDefault();
        message.Attachments.Files.Map(f => f.IsSelected = select);
    }

    private void CheckForAttachments()
    {
        if (!HasAttachments)
        {
            // Without attachments the window shrinks to its content height and cannot be resized.
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
        }
    }

    private void CheckForSingleMessage(IMelvimexMessageOutlookEmail message)
    {
        // With one message, "latest" and "entire conversation" mean the same as this message, so
        // both options are hidden.
        if (message.Conversation.IncomingMessage.Conversation.Messages.Count() == 1)
        {
            LatestMessageRadio.Visibility = Visibility.Collapsed;
            EntireConversationRadio.Visibility = Visibility.Collapsed;
        }
        else //Meerdere berichten in het gesprek, latest message
        {
            var latest = message.Conversation.IncomingMessage.Conversation.Messages.LastOrDefault();
            var current = message.Conversation.IncomingMessage.MessageIndex;

            // When the opened message is itself the latest, the latest-message option would repeat
            // the current-message option.
            if (latest.Id == current)
            {
                LatestMessageRadio.Visibility = Visibility.Collapsed;
            }
        }
    }

    private void Enter_Button_Click(object sender, EventArgs e)
    {
        DialogResult = true;

        // Both flags come from the radios; if neither is checked, both are false.
        _message.Bodies.ForwardCurrentOnly = ThisMessageRadio.IsChecked.GetValueOrDefault();
        _message.Bodies.ForwardLatestOnly = LatestMessageRadio.IsChecked.GetValueOrDefault();

        // Deselected files are removed first, identified by name, size and server id, then each
        // selected file is added from the incoming copy.
        Files.Where(f => f.IsSelected == false).Select(f => f.Item).Map(file =>
        {
            var idOnServer = file.IdOnServer;

            _message.MessageFiles.RemoveFiles(new MelvimexFileIdentifier(file.Name, file.Size, idOnServer));
        });


        Files.Where(f => f.IsSelected).Select(f => f.Item).Map(file =>
        {
            _message.MessageFiles.AddFileFromIncoming(file);
        });

        Close();
    }

    private void File_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(MelvimexIncomingFileWrapper.IsSelected))
        {
            // Example: selecting files of 12582912 and 10485760 bytes gives 23068672, above the
            // 20971520-byte (20 MiB) limit, so the warning shows.
            TotalFileSize.Value = Files.Where(f => f.IsSelected).Sum(x => x.Item.Size);
            SelectedCount.Value = Files.Count(f => f.IsSelected);

            ShowFileSizeWarning.Value = TotalFileSize.Value > 20971520;

            // Each message's select-all checkbox stays checked only while all of its own files are
            // selected.
            Messages.Map(m => m.AllFilesSelected = m.Attachments.Files.All(f => f.IsSelected));
        }
    }

    // To scroll to the message within the email
    private void FocusMessage(ConversationMessageResponse message, int defaultIndex = 0)
    {
        // With a null message, defaultIndex is used; index 0 is the newest message with files,
        // since Messages is filled newest first.
        var index = defaultIndex;

        if (message != null)
        {
            var wrapper = Messages.FirstOrDefault(m => m.Message == message);

            // If no wrapper matches, IndexOf returns -1 and the range check below skips scrolling.
            index = Messages.IndexOf(wrapper);
        }

        if (index >= 0 && index < MessageControl.ItemContainerGenerator.Items.Count)
        {
            // Without a generated container, nothing is scrolled.
            if (MessageControl.ItemContainerGenerator.ContainerFromIndex(index) is ContentPresenter cp)
            {
                cp.BringIntoView();
            }
        }
    }

    private void ForwardDialog_ContentRendered(object sender, EventArgs e)
    {
        // Unsubscribing makes this run only on the first render.
        ContentRendered -= ForwardDialog_ContentRendered;

        if (_hasAttachments)
        {
            if (_calledfromforward)
            {
                SelectAttachmentsofCurrentMessage();
            }
            else
            {
                SelectAttachmentsofCurrentDraft();
            }
        }
    }

    private void GetAllFiles(IMelvimexMessageOutlookEmail message)
    {
        // Iterated in reverse so the newest files come first in the list.
        foreach (var f in message.Conversation.IncomingMessage.Conversation.Files.Reverse())
        {
            var file = new MelvimexIncomingFileWrapper(f.Value, Dispatcher);
            file.PropertyChanged += File_PropertyChanged;

            Files.Add(file);

            // The flag becomes true as soon as one file has been added.
            if (Files.Any())
            {
                _hasAttachments = true;
            }


        }
    }

    private void LatestMessageRadio_Click(object sender, RoutedEventArgs e) => SelectAttachmentsofLatestEmail();

    private void LoadTheFiles(IMelvimexMessageOutlookEmail message)
    {
        // Messages without files get no wrapper, so every entry in Messages has at least one file.
        message.Conversation.IncomingMessage.Conversation.Messages.Reverse().Where(m => m.Files.Count > 0).Map(m =>
        {
            Messages.Add(new MessageWrapper(Dispatcher, m, message.Conversation.IncomingMessage));
        });
    }

    // ZX2-29674 //Selectie van bijlagen die overeenkomen met huidig bericht/draft//
    private void PreSelectAttachments()
    {
        // The choice mirrors the render handler: forwarding selects the current message's files, a
        // draft keeps its own files.
        if (_hasAttachments)
        {
            if (_calledfromforward)// forwarding, default = current email
            {
                SelectAttachmentsofCurrentMessage();
            }
            else//draft, default = current draft
            {
                SelectAttachmentsofCurrentDraft();
            }
        }
    }

    private void SelectAllButton_Click(object sender, RoutedEventArgs e) => Files.Map(f => f.IsSelected = true);

    // ZX2-29674 //Selectie van bijlagen die overeenkomen met huidig bericht/draft//
    private void SelectAttachmentsofCurrentDraft()
    {
        // Selection follows the files already on the draft, while the view scrolls to the message
        // the draft belongs to.
        var idOnServer = _message.Conversation.IncomingMessage.MessageIndex;

        var currentMessage = _message.Conversation.IncomingMessage.Conversation.Messages.FirstOrDefault(m => m.Id == idOnServer);

        // This query is lazy and is re-evaluated on every Contains call below.
        var fileIds = _message.MessageFiles.Files.Select(f => f.Identifier.ID);

        FocusMessage(currentMessage, 0);

        // Select the files on this message, and deselect the rest..
        Files.Where(f => fileIds.Contains(f.Item.IdOnServer)).Map(f => f.IsSelected = true);
        // Files not on the draft are explicitly deselected, overwriting any earlier choice.
        Files.Where(f => !fileIds.Contains(f.Item.IdOnServer)).Map(f => f.IsSelected = false);
    }

    // ZX2-29674 //Selectie van bijlagen die overeenkomen met huidig bericht/draft//
    private void SelectAttachmentsofCurrentMessage()
    {
        // If no message matches this index, fileIds stays empty and every file is deselected.
        var id = _message.Conversation.IncomingMessage.MessageIndex;

        var currentMessage = _message.Conversation.IncomingMessage.Conversation.Messages.FirstOrDefault(m => m.Id == id);

        var fileIds = new List<string>();

        if (currentMessage != null)
        {
            fileIds = currentMessage.Files.Select(f => f.Id).ToList();

            FocusMessage(currentMessage, 0);
        }

        // Files whose server id matches one of the current message's file ids are selected; all
        // others are cleared.
        Files.Where(f => fileIds.Contains(f.Item.IdOnServer)).Map(f => f.IsSelected = true);
        Files.Where(f => !fileIds.Contains(f.Item.IdOnServer)).Map(f => f.IsSelected = false);
    }

    private void SelectAttachmentsofLatestEmail()
    {
        // The last entry in conversation order is treated as the latest message.
        var latestmessage = _message.Conversation.IncomingMessage.Conversation.Messages.LastOrDefault();
        var idlist = latestmessage.Files.Select(f => f.Id);

        // Index 0 in Messages is the newest message with files, matching the message whose files
        // are selected here.
        FocusMessage(null, 0); //Select last message as default

        Files.Where(f => idlist.Contains(f.Item.IdOnServer)).Map(f => f.IsSelected = true);
        Files.Where(f => !idlist.Contains(f.Item.IdOnServer)).Map(f => f.IsSelected = false);
    }

    private void SelectNoneButton_Click(object sender, RoutedEventArgs e) => Files.Map(f => f.IsSelected = false);

    private void ThisMessageRadio_Click(object sender, RoutedEventArgs e) => SelectAttachmentsofCurrentMessage();

    private class CustomMessageWrapper
    {
        public ObservableCollection<MelvimexIncomingFileWrapper> Files { get; set; }
        public MessageWrapper Message { get; set; }
    }
}
