/*
 * A WPF control that shows one document view model, turns its button clicks into events for the
 * host, and keeps the document's preparation status in step with recipient changes. Most click
 * handlers wrap the bound Document in DocumentAwareEventArgs and raise the matching event. The
 * delete handler also calls the delete controller after notifying listeners. When a recipient is
 * added, removed, or switched between signer and reviewer, the handlers move the status between
 * Prepared and ShouldPrepare, re-prepare or refresh through the controllers using the bound
 * Account, and then notify listeners. The Document, ReadMode and Account dependency properties are
 * the state every handler reads.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Melvimex.Communication.Sign.Models;
using Melvimex.Sign.Document.Controller;
using Melvimex.Sign.Document.Controller.Contracts;
using Melvimex.Sign.Presentation.Event;
using Melvimex.Core;
using Melvimex.Presentation.Component;
using Melvimex.Sign.Presentation.ViewModel;
namespace Melvimex.Sign.Presentation.Component
{
    public partial class DocumentControl : ContainerAwareControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Controllers are obtained through ContainerAwareControl.Get as field initializers, so
        /// they are assigned before the constructor body runs InitializeComponent.
        /// </summary>
        private readonly UploadController _uploadController = ContainerAwareControl.Get<UploadController>();
        private readonly DeleteController _deleteController = ContainerAwareControl.Get<DeleteController>();
        private readonly SelectFileController _selectFileController = ContainerAwareControl.Get<SelectFileController>();
        private readonly IPrepareController _prepareController = ContainerAwareControl.Get<IPrepareController>();
        private readonly IGetController _getController = ContainerAwareControl.Get<IGetController>();

        /// <summary>
        /// Document has no change callback, so assigning a new view model does not by itself raise
        /// PropertyChanged for ShowSigningOrder.
        /// </summary>
        public static readonly DependencyProperty DocumentProperty = DependencyProperty.Register(nameof (Document), typeof (DocumentViewModel), typeof (DocumentControl), new PropertyMetadata((PropertyChangedCallback)null));
        public static readonly DependencyProperty HeadingTextProperty = DependencyProperty.Register(nameof (HeadingText), typeof (string), typeof (DocumentControl), new PropertyMetadata(default(string)));
        /// <summary>
        /// ReadMode defaults to false; when it is true, ShowSigningOrder is false whatever the
        /// recipients are.
        /// </summary>
        public static readonly DependencyProperty ReadModeProperty = DependencyProperty.Register(nameof (ReadMode), typeof (bool), typeof (DocumentControl), new PropertyMetadata(false));
        /// <summary>
        /// Account defaults to null and is passed to each controller call made by the handlers
        /// below.
        /// </summary>
        public static readonly DependencyProperty AccountProperty = DependencyProperty.Register(nameof (Account), typeof (Melvimex.Accounts.IAccount), typeof (DocumentControl), new PropertyMetadata(default(Melvimex.Accounts.IAccount)));
        
        public event EventHandler<DocumentAwareEventArgs> Upload;
        public event EventHandler<DocumentAwareEventArgs> Delete;
        public event EventHandler<DocumentAwareEventArgs> DownloadOriginal;
        public event EventHandler<DocumentAwareEventArgs> DownloadReport;
        public event EventHandler<DocumentAwareEventArgs> DownloadSigned;
        public event EventHandler<DocumentAwareEventArgs> Sign;
        public event EventHandler<DocumentAwareEventArgs> Prepare;
        public event EventHandler<DocumentAwareEventArgs> View;
        public event EventHandler<RecipientAwareEventArgs> RecipientTypeChanged;
        /// <summary>
        /// Raised here for ShowSigningOrder, which is computed rather than a dependency property
        /// and so has no change notification of its own.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        
        public DocumentViewModel Document
        {
            get => (DocumentViewModel) GetValue(DocumentProperty);
            set => SetValue(DocumentProperty, value);
        }

        public string HeadingText
        {
            get => (string) GetValue(HeadingTextProperty);
            set => SetValue(HeadingTextProperty, value);
        }

        public bool ReadMode
        {
            get => (bool) GetValue(ReadModeProperty);
            set => SetValue(ReadModeProperty, value);
        }
        public Melvimex.Accounts.IAccount Account
        {
            get => (Melvimex.Accounts.IAccount) GetValue(AccountProperty);
            set => SetValue(AccountProperty, value);
        }
        /// <summary>
        /// True when not in read mode and at least one recipient is not the current user. For
        /// example, a list holding only the current user gives false, and adding one other
        /// recipient gives true.
        /// </summary>
        public bool ShowSigningOrder => !this.ReadMode && Document.Recipients.Any(r => !r.IsCurrentUser);
        
        public DocumentControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Raises Upload with the bound Document. The local copy of the delegate keeps the null
        /// check and the call on the same handler list even if a handler unsubscribes in between.
        /// </summary>
        private void OnSelectFile(object sender, EventArgs e)
        {
            EventHandler<DocumentAwareEventArgs> upload = this.Upload;
            if (upload == null)
                return;
            upload(this, new DocumentAwareEventArgs(this.Document));
        }

        /// <summary>
        /// Listeners hear Delete first; the delete controller then runs only when a model document
        /// is attached, so with no model document the event is the only effect. Being async void,
        /// the await completes after the click handler has returned.
        /// </summary>
        private async void OnDelete(object sender, EventArgs e)
        {
            EventHandler<DocumentAwareEventArgs> delete = this.Delete;
            if (delete != null)
                delete(this, new DocumentAwareEventArgs(this.Document));
            if (this.Document.Document == null)
                return;
            await _deleteController.Delete(this.Document.Document, Account);
        }

        private void OnDownloadOriginal(object sender, EventArgs e)
        {
            EventHandler<DocumentAwareEventArgs> downloadOriginal = this.DownloadOriginal;
            if (downloadOriginal == null)
                return;
            downloadOriginal(this, new DocumentAwareEventArgs(this.Document));
        }

        private void OnDownloadReport(object sender, EventArgs e)
        {
            EventHandler<DocumentAwareEventArgs> downloadReport = this.DownloadReport;
            if (downloadReport == null)
                return;
            downloadReport(this, new DocumentAwareEventArgs(this.Document));
        }

        private void OnDownloadSigned(object sender, EventArgs e)
        {
            EventHandler<DocumentAwareEventArgs> downloadSigned = this.DownloadSigned;
            if (downloadSigned == null)
                return;
            downloadSigned(this, new DocumentAwareEventArgs(this.Document));
        }

        /// <summary>
        /// Like the other relay handlers, this only raises the event; the signing work itself is
        /// left to subscribers.
        /// </summary>
        private void OnSign(object sender, EventArgs e)
        {
            EventHandler<DocumentAwareEventArgs> sign = this.Sign;
            if (sign == null)
                return;
            sign(this, new DocumentAwareEventArgs(this.Document));
        }

        private void OnPrepare(object sender, EventArgs e)
        {
            EventHandler<DocumentAwareEventArgs> prepare = this.Prepare;
            if (prepare == null)
                return;
            prepare(this, new DocumentAwareEventArgs(this.Document));
        }

        /// <summary>
        /// Keeps document status consistent when a recipient changes role. A null e or a null model
        /// document makes every check false, so the event is still raised at the end. Example: the
        /// status is Prepared and a recipient becomes Reviewer; the user confirms, Prepare runs
        /// with Document and Account, the event is raised once, and the method returns before the
        /// ShouldPrepare check.
        /// </summary>
        private async void OnRecipientTypeChanged(object sender, RecipientAwareEventArgs e)
        {
            // A new signer invalidates a prepared document, so Prepared drops to ShouldPrepare;
            // any other status is left alone.
            if (e?.Recipient.Type == ViewModel.RecipientType.Signer)
            {
                Melvimex.Sign.Document.Model.Document document = this.Document.Document;
                bool? nullable;
                if (document == null)
                {
                    nullable = new bool?();
                }
                else
                {
                    EDocumentStatus? documentStatus = document.DocumentStatus;
                    EDocumentStatus eDocumentStatus = EDocumentStatus.Prepared;
                    // True only when the status has a value equal to Prepared; a null status gives
                    // false.
                    nullable = documentStatus.GetValueOrDefault() == eDocumentStatus & documentStatus.HasValue;
                }
                if (nullable.GetValueOrDefault())
                    this.Document.Document.DocumentStatus = EDocumentStatus.ShouldPrepare;
            }
            if (e?.Recipient.Type == ViewModel.RecipientType.Reviewer)
            {
                Melvimex.Sign.Document.Model.Document doc = this.Document.Document;
                bool? nullable;
                if (doc == null)
                {
                    nullable = new bool?();
                }
                else
                {
                    EDocumentStatus? documentStatus = doc.DocumentStatus;
                    EDocumentStatus eDocumentStatus = EDocumentStatus.Prepared;
                    nullable = documentStatus.GetValueOrDefault() == eDocumentStatus & documentStatus.HasValue;
                }
                if (nullable.GetValueOrDefault())
                {
                    // Asks the user to confirm with OK or Cancel before re-preparing; the texts
                    // come from localized resources. Closing the box counts as Cancel for
                    // OKCancel.
                    MessageBoxResult warningAnswer = MessageBox.Show(Melvimex.Localization.Properties.Resources.melvimexSign_PlaceholderRemovalNotificationCaption, Melvimex.Localization.Properties.Resources.melvimexSign_PlaceholderRemovalNotificationTitle, MessageBoxButton.OKCancel);
                    switch (warningAnswer)
                    {
                        case MessageBoxResult.Cancel:
                            // Cancel undoes the role change, keeps the status Prepared, and
                            // returns without raising RecipientTypeChanged, so listeners never see
                            // the reverted change.
                            e.Recipient.Type = ViewModel.RecipientType.Signer;
                            this.Document.Document.DocumentStatus = EDocumentStatus.Prepared;
                            return;
                        default:
                            // OK re-prepares the document with the new roles, then raises the
                            // event and returns, skipping the ShouldPrepare check below.
                            await this._prepareController.Prepare(this.Document, Account);
                            this.RecipientTypeChanged?.Invoke(this, e);
                            return;
                    }
                }
            }
            // Reached for a Reviewer only when the status was not Prepared. ShouldPrepare means a
            // change is pending, so the document is refreshed through the get controller before
            // listeners hear of it.
            if (e?.Recipient.Type == ViewModel.RecipientType.Reviewer)
            {
                Melvimex.Sign.Document.Model.Document tmpDoc = this.Document.Document;
                bool? nullable;
                if (tmpDoc == null)
                {
                    nullable = new bool?();
                }
                else
                {
                    EDocumentStatus? documentStatus = tmpDoc.DocumentStatus;
                    EDocumentStatus eDocumentStatus = EDocumentStatus.ShouldPrepare;
                    nullable = documentStatus.GetValueOrDefault() == eDocumentStatus & documentStatus.HasValue;
                }
                if (nullable.GetValueOrDefault())
                    await this._getController.Refresh(this.Document, Account);
            }
            this.RecipientTypeChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Reacts to changes in the recipient list. An added signer marks a prepared document
        /// ShouldPrepare, and a removal while the status is ShouldPrepare triggers a refresh.
        /// Replace, Move and Reset only lead to the ShowSigningOrder notification.
        /// </summary>
        private async void OnRecipientCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e != null && e.Action == NotifyCollectionChangedAction.Add)
            {
                // Only the first added item is inspected; a batch add of several recipients checks
                // just that one.
                RecipientViewModel newRecipient = e.NewItems[0] as RecipientViewModel;
                if (newRecipient != null && newRecipient.Type == ViewModel.RecipientType.Signer)
                {
                    Melvimex.Sign.Document.Model.Document document = this.Document.Document;
                    bool? nullable;
                    if (document == null)
                    {
                        nullable = new bool?();
                    }
                    else
                    {
                        EDocumentStatus? documentStatus = document.DocumentStatus;
                        EDocumentStatus eDocumentStatus = EDocumentStatus.Prepared;
                        nullable = documentStatus.GetValueOrDefault() == eDocumentStatus & documentStatus.HasValue;
                    }
                    if (nullable.GetValueOrDefault())
                        this.Document.Document.DocumentStatus = EDocumentStatus.ShouldPrepare;
                }
            }
            // The removed recipient's role is not checked; any removal while the status is
            // ShouldPrepare refreshes the document.
            if (e != null && e.Action == NotifyCollectionChangedAction.Remove)
            {
                Melvimex.Sign.Document.Model.Document document = this.Document.Document;
                bool? nullable;
                if (document == null)
                {
                    nullable = new bool?();
                }
                else
                {
                    EDocumentStatus? documentStatus = document.DocumentStatus;
                    EDocumentStatus eDocumentStatus = EDocumentStatus.ShouldPrepare;
                    nullable = documentStatus.GetValueOrDefault() == eDocumentStatus & documentStatus.HasValue;
                }
                if (nullable.GetValueOrDefault())
                    await this._getController.Refresh(this.Document, Account);
            }
            // Raised after any refresh has completed, so bindings re-read ShowSigningOrder against
            // the updated recipients. It is also raised when e is null.
            PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if (propertyChanged != null)
                propertyChanged(this, new PropertyChangedEventArgs("ShowSigningOrder"));
        }

        private void OnView(object sender, EventArgs e)
        {
            EventHandler<DocumentAwareEventArgs> view = this.View;
            if (view == null)
                return;
            view(this, new DocumentAwareEventArgs(this.Document));
        }
    }
}
