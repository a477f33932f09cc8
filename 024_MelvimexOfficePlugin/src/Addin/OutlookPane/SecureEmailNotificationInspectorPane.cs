/*
 * Inspector counterpart of the explorer notification pane: it shows the secure-email notification
 * bar for the message open in an inspector window. The refresh triggers are BeforeShow, inspector
 * activation and the creation of a new inspector, and each one calls RefreshController.
 * RefreshController passes InspectorObj to SetControllerMessage in BasePane. SetMessage forwards
 * the provider of incoming messages to the WPF bar and ignores any other kind of message.
 */
namespace Melvimex.OfficePlugin.Addin.OutlookPane
{
    using config = Melvimex.OfficePlugin.Controllers.OutlookPane;

    internal class SecureEmailNotificationInspectorPane
        : BasePane
    {
        public SecureEmailNotificationInspectorPane()
        {
            InitializeComponent();
            // Base setup follows InitializeComponent, so the designer controls exist by then.
            InitializeBase();
        }

        public override void SetMessage(Internal.Models.Interfaces.ILegacyMelvimexMessageBase message)
        {
            // A message that is not an IMelvimexIncomingMessage, or a null message, leaves the bar
            // unchanged and still showing its previous provider.
            if (message is Internal.Models.Interfaces.IMelvimexIncomingMessage incomingMessage)
            {
                this.secureEmailNotificationPaneControl.SetProvider(incomingMessage.NTA7516Provider);
            }
        }

        #region event initialization


        protected override void BeforeShow()
        {
            base.BeforeShow();

            // The base runs first, and then the open item's message is loaded before the pane is
            // shown.
            this.RefreshController();
        }

        protected override Controllers.OutlookPane.BasePaneController CreateController()
        {
            return new config.SecureEmailNotificationInspectorPaneController(this.AddinModule as IAddinModule, this);
        }

        protected override void HandleADXInspectorActivate()
        {
            base.HandleADXInspectorActivate();

            this.RefreshController();
        }

        protected override void HandleADXNewInspector()
        {
            base.HandleADXNewInspector();

            // A newly created inspector triggers a refresh as well, so the bar reflects the item
            // in that window and not the one in a previously active window.
            this.RefreshController();
        }

        private void RefreshController()
        {
            // Reads InspectorObj, unlike the explorer panes, which read ExplorerObj.
            this.SetControllerMessage(this.InspectorObj);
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

        private System.Windows.Forms.Integration.ElementHost secureEmailNotificationContentHost;
        /// <summary>
        /// The WPF bar that the host shows. SetMessage writes to it directly.
        /// </summary>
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

            // secureEmailNotificationContentHost
            this.secureEmailNotificationContentHost.Dock = System.Windows.Forms.DockStyle.Fill;
            this.secureEmailNotificationContentHost.Location = new System.Drawing.Point(0, 0);
            this.secureEmailNotificationContentHost.Name = "wpfNotificationContentHost";
            this.secureEmailNotificationContentHost.Size = new System.Drawing.Size(322, 32);
            this.secureEmailNotificationContentHost.TabIndex = 0;
            this.secureEmailNotificationContentHost.Text = "elementHost1";
            this.secureEmailNotificationContentHost.Child = this.secureEmailNotificationPaneControl;

            // OutlookMessageNotificationPane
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
