/*
 * Hosts a WPF read/compose content control inside a WinForms pane, through an ElementHost, and
 * feeds it the Outlook email behind the current explorer. Before the pane is shown, and whenever
 * the inspector activates, the selection changes or the main controller asks for a refresh, the
 * pane calls RefreshController. RefreshController passes the explorer object to
 * SetControllerMessage in BasePane. SetMessage is the override through which a message reaches the
 * WPF control. The controller type is fixed by CreateController.
 */
namespace Melvimex.OfficePlugin.Addin.OutlookPane
{
    using config = Melvimex.OfficePlugin.Controllers.OutlookPane;

    internal class ReplyConversationExplorerPane
        : BasePane
    {
        public ReplyConversationExplorerPane()
        {
            this.InitializeComponent();
            // Runs after InitializeComponent, so the designer-built host and WPF control already
            // exist when the base setup runs.
            this.InitializeBase();

            // The localized title is set after the designer has assigned its own placeholder Text,
            // so the resource string is what the pane shows.
            this.SetText(Localization.Provider.ResourceProvider.GetString("melvimexOutlookMessageReadInfoPan_Title"));
        }

        public override void SetMessage(Melvimex.Internal.Models.Interfaces.ILegacyMelvimexMessageBase message)
        {
            // Any message that is not an IMelvimexMessageOutlookEmail, or null, reaches the control
            // as null because of the "as" cast.
            this.contentReadComposePaneControl.SetMessage(message as Melvimex.Internal.Models.Interfaces.IMelvimexMessageOutlookEmail);
        }

        #region event initialization
        protected override void BeforeShow()
        {
            base.BeforeShow();

            // The base handling runs first, and then the pane pulls the current explorer message
            // so it is up to date before it becomes visible.
            this.RefreshController();
        }

        protected override Controllers.OutlookPane.BasePaneController CreateController()
        {
            // The "as" cast gives the controller null when AddinModule does not implement
            // IAddinModule.
            return new config.ReplyConversationExplorerPaneController(this.AddinModule as IAddinModule, this);
        }

        protected override void HandleADXInspectorActivate()
        {
            base.HandleADXInspectorActivate();

            this.RefreshController();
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

        /// <summary>
        /// Every refresh path in this pane ends here, so each one reads the same ExplorerObj.
        /// </summary>
        private void RefreshController()
        {
            this.SetControllerMessage(this.ExplorerObj);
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

        /// <summary>
        /// The WinForms host that docks to fill the pane and carries the WPF control as its Child.
        /// </summary>
        private System.Windows.Forms.Integration.ElementHost wpfReadOnlyContentHost;
        private Melvimex.Internal.WPF.Controls.ContentReadComposePaneControl contentReadComposePaneControl;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConversationInspectorPane));
            this.wpfReadOnlyContentHost = new System.Windows.Forms.Integration.ElementHost();
            this.contentReadComposePaneControl = new Melvimex.Internal.WPF.Controls.ContentReadComposePaneControl();
            this.SuspendLayout();
            // 
            // wpfReadOnlyContentHost
            // 
            this.wpfReadOnlyContentHost.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wpfReadOnlyContentHost.Location = new System.Drawing.Point(0, 0);
            this.wpfReadOnlyContentHost.Name = "wpfReadOnlyContentHost";
            this.wpfReadOnlyContentHost.Size = new System.Drawing.Size(379, 139);
            this.wpfReadOnlyContentHost.TabIndex = 0;
            this.wpfReadOnlyContentHost.Text = "elementHost1";
            this.wpfReadOnlyContentHost.Child = this.contentReadComposePaneControl;
            // 
            // ConversationInspectorPane
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(379, 139);
            this.Controls.Add(this.wpfReadOnlyContentHost);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Location = new System.Drawing.Point(0, 0);
            this.Name = "OutlookMessageReadInfoPane";
            this.Tag = "melvimexMessageReadInfoPane";
            this.Text = "<Melvimex attachments>";
            this.ResumeLayout(false);
        }

        #endregion
        #endregion
    }
}
