/*
 * Shows a WPF draft bar for the selected Outlook email inside a WinForms pane, and resizes the
 * pane to fit the bar's content. Selection changes, main-controller refreshes and BeforeShow all
 * route through RefreshController to SetControllerMessage. The message then comes back through
 * SetMessage. SetMessage keeps one weak PropertyChanged subscription on the current message.
 * Height is recalculated both when the bar reports a height change and when the message changes
 * after its security compliance results exist. Both of these paths marshal onto the UI thread
 * before they resize the pane.
 */
namespace Melvimex.OfficePlugin.Addin.OutlookPane
{
    using config = Controllers.OutlookPane;

    internal class TopBarExplorerPane
        : BasePane
    {
        /// <summary>
        /// The message this pane is currently subscribed to. It is kept so the subscription can be
        /// removed when another message replaces it.
        /// </summary>
        private Internal.Models.Interfaces.IMelvimexMessageOutlookEmail _message; 

        public TopBarExplorerPane()
        {
            this.InitializeComponent();
            this.InitializeBase();

            // The bar reports its content height through this event, and the pane size follows it.
            this.contentNotificationPaneControl.HeightChanged += this.ContentNotificationPaneControl_HeightChanged;
        }

        public override void SetMessage(Melvimex.Internal.Models.Interfaces.ILegacyMelvimexMessageBase message)
        {
            // The bar receives the message on every call, including when it is the same message as
            // before.
            this.contentNotificationPaneControl.SetMessage(message as Melvimex.Internal.Models.Interfaces.IMelvimexMessageOutlookEmail);

            Melvimex.Internal.Models.Interfaces.IMelvimexMessageOutlookEmail newMessage = message as Melvimex.Internal.Models.Interfaces.IMelvimexMessageOutlookEmail;
            // This is a reference comparison. Passing A and then A again leaves the single
            // subscription in place. Passing A and then B unsubscribes A and subscribes B. Passing
            // A and then a non-email message unsubscribes A and leaves _message null.
            if(this._message != newMessage)
            {
                if(this._message != null)
                {
                    this._message.PropertyChangedWeak -= this.Message_PropertyChanged;
                }

                this._message = newMessage;

                if(this._message != null)
                {
                    this._message.PropertyChangedWeak += this.Message_PropertyChanged;
                }
            }
        }

        #region event initialization

        protected override void BeforeShow()
        {
            base.BeforeShow();

            this.RefreshController();
        }

        protected override Controllers.OutlookPane.BasePaneController CreateController()
        {
            return new config.TopBarExplorerPaneController(this.AddinModule as IAddinModule, this);
        }

        protected override void HandleADXSelectionChange()
        {
            base.HandleADXSelectionChange();

            this.RefreshController();
        }

        protected override void HandleRefreshFromMainController()
        {
            base.HandleRefreshFromMainController();

            this.RefreshController();
        }

        private void ContentNotificationPaneControl_HeightChanged(object sender, double e)
        {
            // Height and Refresh are WinForms operations, so the resize is queued onto the UI
            // thread rather than run on the thread that raised the event.
            this.RunOnUIThread(() =>
            {
                this.SetHeight();
            });
        }

        private void Message_PropertyChanged(object sender, Melvimex.Common.Model.PropertyChangedEventArgs e)
        {
            this.RunOnUIThread(() =>
            {
                // The pane resizes only once security compliance results are present. When there
                // is no current message, the null-conditional operator skips the resize.
                if (this._message?.Validation.SecurityComplianceResults != null)
                {
                    this.SetHeight();
                }
            });
        }

        private void RefreshController()
        {
            this.SetControllerMessage(this.ExplorerObj);
        }

        private void SetHeight()
        {
            // Adds 5 pixels of padding, and the cast truncates. For example, an inner height of
            // 37.6 gives 42.
            var newValue = (int)(this.contentNotificationPaneControl.ActualInnerHeight + 5);
            var delta = System.Math.Abs(this.Height - newValue);
            // Changes of 5 pixels or less are ignored so the pane does not jitter. For example, a
            // current Height of 40 and a newValue of 42 give a delta of 2, so Height stays the
            // same. A newValue of 55 gives a delta of 15, so Height becomes 55.
            if (delta > 5)
            {
                this.Height = newValue;
            }
            // Runs whether or not the height changed, so the pane repaints on every call.
            this.Refresh();
        }
        #endregion event handlers

        #region designer generated 
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private System.Windows.Forms.Integration.ElementHost wpfNotificationContentHost;
        /// <summary>
        /// The draft bar control whose ActualInnerHeight drives SetHeight.
        /// </summary>
        private Melvimex.Internal.WPF.Controls.DraftBarPaneControl contentNotificationPaneControl;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TopBarExplorerPane));
            this.wpfNotificationContentHost = new System.Windows.Forms.Integration.ElementHost();
            this.contentNotificationPaneControl = new Melvimex.Internal.WPF.Controls.DraftBarPaneControl();
            this.SuspendLayout();
            // 
            // wpfNotificationContentHost
            // 
            this.wpfNotificationContentHost.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wpfNotificationContentHost.Location = new System.Drawing.Point(0, 0);
            this.wpfNotificationContentHost.Name = "wpfNotificationContentHost";
            this.wpfNotificationContentHost.Size = new System.Drawing.Size(322, 32);
            this.wpfNotificationContentHost.TabIndex = 0;
            this.wpfNotificationContentHost.Text = "elementHost1";
            this.wpfNotificationContentHost.Child = this.contentNotificationPaneControl;
            // 
            // OutlookMessageNotificationPane
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(322, 32);
            this.Controls.Add(this.wpfNotificationContentHost);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "OutlookMessageNotificationPane";
            this.Text = "OutlookMessageNotificationPane";
            this.ResumeLayout(false);
        }

        #endregion
        #endregion
    }
}
