namespace Melvimex.OfficePlugin.Addin.OutlookPane
{
    using config = Melvimex.OfficePlugin.Controllers.OutlookPane;

    internal class SecureEmailNotificationExplorerPane
        : BasePane
    {
        public SecureEmailNotificationExplorerPane()
        {
            InitializeComponent();
            // Base setup runs only after the designer has created the child controls.
            InitializeBase();
        }

        public override void SetMessage(Internal.Models.Interfaces.ILegacyMelvimexMessageBase message)
        {
            // Only incoming messages update the bar. For any other message type, or for null,
            // nothing is called, so the bar keeps the provider it was last given.
            if(message is Internal.Models.Interfaces.IMelvimexIncomingMessage incomingMessage)
            {
                this.secureEmailNotificationPaneControl.SetProvider(incomingMessage.NTA7516Provider);
            }
        }

        #region event initialization

        protected override void BeforeShow()
        {
            base.BeforeShow();

            // The base BeforeShow runs first, and then the current explorer message is pulled in
            // before the pane appears.
            this.RefreshController();
        }

        protected override Controllers.OutlookPane.BasePaneController CreateController()
        {
            // When AddinModule does not implement IAddinModule, the cast hands the controller
            // null.
            return new config.SecureEmailNotificationExplorerPaneController(this.AddinModule as IAddinModule, this);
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

        private void RefreshController()
        {
            // Uses the explorer object, not an inspector, as the source of the message.
            this.SetControllerMessage(this.ExplorerObj);
        }
        #endregion event handlers

        #region designer generated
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

        /// <summary>
        /// The host docks to fill the pane and carries the WPF bar as its Child.
        /// </summary>
        private System.Windows.Forms.Integration.ElementHost secureEmailNotificationContentHost;
        private Melvimex.Internal.WPF.Controls.SecureEmailNotificationBarPaneControl secureEmailNotificationPaneControl;
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SecureEmailNotificationExplorerPane));
            this.secureEmailNotificationContentHost = new System.Windows.Forms.Integration.ElementHost();
            this.secureEmailNotificationPaneControl = new Melvimex.Internal.WPF.Controls.SecureEmailNotificationBarPaneControl();
            this.SuspendLayout();
            // 
            // secureEmailNotificationContentHost
            // 
            this.secureEmailNotificationContentHost.Dock = System.Windows.Forms.DockStyle.Fill;
            this.secureEmailNotificationContentHost.Location = new System.Drawing.Point(0, 0);
            this.secureEmailNotificationContentHost.Name = "wpfNotificationContentHost";
            this.secureEmailNotificationContentHost.Size = new System.Drawing.Size(322, 32);
            this.secureEmailNotificationContentHost.TabIndex = 0;
            this.secureEmailNotificationContentHost.Text = "elementHost1";
            this.secureEmailNotificationContentHost.Child = this.secureEmailNotificationPaneControl;
            // 
            // OutlookMessageNotificationPane
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(322, 32);
            this.Controls.Add(this.secureEmailNotificationContentHost);
            this.Name = "OutlookMessageNotificationPane";
            this.Text = "OutlookMessageNotificationPane";
            this.ResumeLayout(false);

        }

        #endregion
        #endregion
    }
}
