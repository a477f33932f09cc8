using System;
using System.Runtime.InteropServices;
using AddinExpress.OL;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Extensions.Logging;
using Melvimex.Accounts;
using Melvimex.Common;
using Melvimex.Common.Model;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Messages;
using Melvimex.OfficePlugin.Controllers.OutlookPane;
using Melvimex.OfficePlugin.Events;
using System.Collections.Specialized;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace Melvimex.OfficePlugin.Addin.OutlookPane
{
    public class BasePane : ADXOlForm
    {
        #region Private fields

        /// <summary>
        /// This may be set from a non-UI thread and read later in the UI-thread call, so volatile
        /// keeps that read current.
        /// </summary>
        private volatile bool _show;
        private bool _busySettingMessage;
        private string _text = string.Empty;

        #endregion

        #region Constructor

        public BasePane()
        {
            _logger = MelvimexCore.Get<ILogger<BasePane>>();

            InitializeComponent();
        }

        #endregion

        #region Public methods

        public void InitializeBase()
        {
            // Without the add-in module loaded, no pane events are wired and the pane stays
            // hidden.
            if (Melvimex.OfficePlugin.Addin.AddinModule.IsLoaded)
            {
                ADXAfterFormHide += OnHandleADXAfterFormHide;
                ADXAfterFormShow += OnHandleADXAfterFormShow;
                ADXBeforeFormShow += OnHandleADXBeforeFormShow;
                ADXInspectorActivate += OnHandleADXInspectorActivate;
                ADXNewInspector += OnHandleADXNewInspector;
                ADXSelectionChange += OnHandleADXSelectionChange;
            }
            else
            {
                Hide();
            }
        }

        /// <summary>
        /// Close underlaying UI element and release any object held by it.
        /// </summary>
        public void ReallyClose()
        {
            // The active message's handlers are detached first, since they call the controller
            // without a null check. The controller is set to null after closing, and the next
            // before-show creates a new one.
            if (_controller != null)
            {
                UpdateSetActiveMessage(null);
            }

            _controller?.Close();
            _controller = null;
        }

        public void RefreshFromMainController()
        {
            HandleRefreshFromMainController();
        }

        /// <summary>
        /// Some events are coming in on a non-UI thread. This function runs
        /// a work package in an asynchronous call from the UI thread.
        /// </summary>
        public void RunOnUIThread(Action work)
        {
            // Before the window handle exists, BeginInvoke cannot be used, so the work is silently
            // dropped. A null action is dropped as well.
            if (IsHandleCreated && work != null)
            {
                BeginInvoke((Action)(() =>
                {
                    Internal.Utils.AddinCallWrapper.TryExecute(work);
                }));
            }
        }

        public virtual void SetMessage(ILegacyMelvimexMessageBase message)
        {
            throw new NotImplementedException();
        }

        public void SetText(string text)
        {
            _text = text ?? string.Empty;
            if (_text != null)
            {
                Text = _text;
            }
        }

        /// <summary>
        /// Display or remove display of this pane.
        /// </summary>
        /// <param name="show">True to show pane on screen.</param>
        public void ShowPane(bool show, bool firstTime = false)
        {
            if (firstTime)
            {
                // Work around being unable to translate Text property at initialization
                Text = _text;
            }

            // A repeated request for the state already recorded is ignored, unless this is the
            // first-time call made before the form shows.
            if ((show == _show) && (firstTime == false))
            {
                return;
            }

            // The state is recorded before the UI call is queued, so ShowPaneImpl reads the latest
            // requested value rather than the one current when it was queued.
            _show = show;
            RunOnUIThread(() => { ShowPaneImpl(); });
        }

        #endregion

        #region Protected methods

        protected virtual void AfterShow()
        {
            Activate();
        }

        protected virtual void BeforeShow()
        {
        }

        protected virtual BasePaneController CreateController()
        {
            throw new NotImplementedException();
        }

        protected virtual void HandleADXAfterFormHide()
        {
        }

        protected virtual void HandleADXAfterFormShow()
        {
        }

        protected virtual void HandleADXBeforeFormShow()
        {
            Outlook.Inspector OutlookInspector = InspectorObj as Outlook.Inspector;

            // A new controller is created whenever the pane belongs to an inspector, even if one
            // already exists. An explorer pane keeps its first controller.
            if (_controller == null || OutlookInspector is not null)
            {
                _controller = CreateController();
                RefreshFromMainController();
            }

            BeforeShow();
            // The pane's show state is re-applied with firstTime set, so the early return in
            // ShowPane is bypassed and the title text is set again.
            ShowPane(_show, true);
        }

        protected virtual void HandleADXInspectorActivate()
        {
        }

        protected virtual void HandleADXNewInspector()
        {
        }

        protected virtual void HandleADXSelectionChange()
        {
        }

        protected virtual void HandleRefreshFromMainController()
        {
        }

        protected void SetControllerMessage(object context)
        {
            if (!ApplicationStateInstance.Instance.Value.IsMailViewEnabled)
            {
                return;
            }

            // Setting the active message can raise further events that re-enter this method on the
            // same thread. The flag drops those nested calls, and the finally block clears it even
            // when an exception is thrown.
            if (!_busySettingMessage)
            {
                _busySettingMessage = true;

                try
                {
                    // When explorer is loading the application, the controller might be null
                    // overriding implementations still call this from explorer's event handlers
                    if (_controller != null)
                    {
                        IAddinModule Module = AddinModule as IAddinModule;

                        if (Module != null)
                        {
                            // The active window can be an Explorer or an Inspector, and the check
                            // below depends on which one it is.
                            object ActiveInspectorOrExplorer = Module.OutlookApp.ActiveWindow();

                            // Explorer and inspector events both arrive here. If the active window
                            // is of the other kind, the event belongs to a window the user is not
                            // looking at, and acting on it would swap the pane's message from
                            // behind.
                            if ((context is Outlook.Explorer && ActiveInspectorOrExplorer is Outlook.Inspector) ||
                                (context is Outlook.Inspector && ActiveInspectorOrExplorer is Outlook.Explorer))
                            {
                                // The context is not the same as the active window. Return to prevent updates outside the context.
                                _logger.LogTrace("Active window is not the same type as the context. Current active message will not be updated. ");
                                return;
                            }

                            ILegacyMelvimexMessageBase NewMessage = (ILegacyMelvimexMessageBase)MelvimexCore.Get<IActiveContextEvents>().GetMessageFromContext(context);
                            IMelvimexMessageBase OldMessage = _controller.CurrentActiveMessage;

                            if ((NewMessage == null) && (OldMessage == null))
                            {
                                return;
                            }

                            // Null cases are handled before the id check, so the Equals call on
                            // the new message's id only runs when both messages are present. A
                            // message with the same id as the current one is ignored, which avoids
                            // re-subscribing and refreshing for the same item.
                            if (((NewMessage == null) && (OldMessage != null)) ||
                                ((NewMessage != null) && (OldMessage == null)) ||
                                (NewMessage.MelvimexMessageId.Equals(OldMessage?.MelvimexMessageId) == false))
                            {
                                UpdateSetActiveMessage(NewMessage);
                            }
                        }
                    }
                }
                catch (Exception Ex)
                {
                    _logger.LogError(Ex);
                }
                finally
                {
                    _busySettingMessage = false;
                }
            }
        }

        protected void UpdateSetActiveMessage(ILegacyMelvimexMessageBase messageToSetAsActive)
        {
            // Handlers are detached from the old message and its account before the new ones are
            // attached. Without this, every message that was ever active would keep refreshing
            // this pane.
            ILegacyMelvimexMessageBase OldMessage = (ILegacyMelvimexMessageBase)_controller.CurrentActiveMessage;

            if (OldMessage != null)
            {
                OldMessage.PropertyChangedWeak -= Message_PropertyChanged;

                if ((OldMessage as IMelvimexMessageOutlookEmail) is IMelvimexMessageOutlookEmail OldOutlookEmailMessage)
                {
                    MelvimexCore.Get<Melvimex.Accounts.IAccountStore>().CollectionChanged -= OnAccountStoreCollectionChanged;

                    if (OldOutlookEmailMessage.Account != null)
                    {
                        OldOutlookEmailMessage.Account.PropertyChanged -= Account_PropertyChanged;
                    }
                }
            }

            if (messageToSetAsActive != null)
            {
                messageToSetAsActive.PropertyChangedWeak += Message_PropertyChanged;

                if ((messageToSetAsActive as IMelvimexMessageOutlookEmail) is IMelvimexMessageOutlookEmail NewOutlookEmailMessage)
                {
                    // Removed again above when this email message stops being the active one.
                    MelvimexCore.Get<Melvimex.Accounts.IAccountStore>().CollectionChanged += OnAccountStoreCollectionChanged;

                    if (NewOutlookEmailMessage.Account != null)
                    {
                        NewOutlookEmailMessage.Account.PropertyChanged += Account_PropertyChanged;
                    }
                }
            }

            // The controller is assigned last so that the new message's events are already wired
            // when the controller sees it.
            _controller.CurrentActiveMessage = messageToSetAsActive;

        }

        #endregion

        #region Private methods

        private void Message_PropertyChanged(object sender, Melvimex.Common.Model.PropertyChangedEventArgs e)
        {
            // Only the controller is refreshed here.
            _controller.Refresh();

            // NEVER run pane code here or you may loop eternally.
        }

        private void Account_PropertyChanged(object sender, Melvimex.Common.Model.PropertyChangedEventArgs e)
        {
            if (e.ChangedProperty == EPropertyChanged.ConnectionStatus)
            {
                _controller.Refresh();
            }

            // NEVER run pane code here or you may loop eternally.
        }

        private void OnAccountStoreCollectionChanged(
            object sender, NotifyCollectionChangedEventArgs e)
        {
            // In case new rules are available fe we need to refresh the attachment level.
            _controller.Refresh();
        }

        /// <summary>
        /// Some events coming from the add-in architecture cannot be processed during the event itself but only after
        /// Outlook has made some progress in its own stuff. Use BeginInvoke with no delay to do that.
        /// </summary>
        private void DelayedStart(System.Action work)
        {
            BeginInvoke((Action)(() =>
            {
                Internal.Utils.AddinCallWrapper.WrapCall(new System.Action(() =>
                {
                    work();
                }));

            }));
        }

        private void DelayedStartNoWait(System.Action work)
        {
            BeginInvoke((Action)(() =>
            {
                Internal.Utils.AddinCallWrapper.TryExecute(work);

            }));
        }

        private void OnHandleADXAfterFormHide(object sender, ADXAfterFormHideEventArgs e)
        {
            DelayedStart(HandleADXAfterFormHide);
        }

        private void OnHandleADXAfterFormShow()
        {
            DelayedStart(HandleADXAfterFormShow);
        }

        private void OnHandleADXBeforeFormShow()
        {
            // BeginInvoke needs a window handle, and this event can come before one exists. The
            // handle is created first so the queued call below can be posted.
            if (!IsHandleCreated)
            {
                CreateHandle();
            }

            // The work is queued instead of run during the event, so it runs after Outlook has
            // finished its own show processing.
            DelayedStartNoWait(HandleADXBeforeFormShow);
        }

        private void OnHandleADXInspectorActivate(object sender, ADXInspectorActivateEventArgs args)
        {
            DelayedStart(HandleADXInspectorActivate);
        }

        private void OnHandleADXNewInspector(object sender, ADXNewInspectorEventArgs args)
        {
            DelayedStart(HandleADXNewInspector);

            // New inspector sometimes fails to call the before form event.
            OnHandleADXBeforeFormShow();
        }

        private void OnHandleADXSelectionChange()
        {
            // If the current active message is a draft, we want to reset and deselect it,
            // because we assume it was closed, but outlook forgot to send the event.
            if (_controller != null)
            {
                // This clears the draft and detaches its handlers directly on the event thread,
                // before the delayed selection handler runs, so the handler does not see a draft
                // that may already be closed.
                if (_controller.CurrentActiveMessage?.IsDraft ?? false)
                {
                    UpdateSetActiveMessage(null);
                }
            }

            DelayedStart(HandleADXSelectionChange);
        }

        /// <summary>
        /// Display or remove display of this pane.
        /// </summary>
        private void ShowPaneImpl()
        {
            try
            {
                if (_show)
                {
                    // AfterShow runs whether or not the form was already visible, so a repeated
                    // show request still activates the pane.
                    if (Visible == false)
                    {
                        Show();
                        AfterShow();
                    }
                    else
                    {
                        AfterShow();
                    }
                }
                else
                {
                    if (Visible)
                    {
                        Hide();
                    }
                }
            }
            catch (Exception Ex)
            {
                _logger.LogError(Ex);
            }
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BasePane));
            this.SuspendLayout();
            // 
            // BasePane
            // 
            this.AutoScroll = false;
            this.ClientSize = new System.Drawing.Size(225, 81);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Location = new System.Drawing.Point(0, 0);
            this.Name = "OutlookBasePane";
            this.Text = "MelvimexBasePane";
            this.ResumeLayout(false);
        }

        #endregion

        #region Protected fields

        protected readonly ILogger<BasePane> _logger;
        protected BasePaneController _controller;

        #endregion
    }
}
