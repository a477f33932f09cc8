using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Integration;

namespace Melvimex.OfficePlugin.Addin.OutlookPane {
  partial class ReplyConversationInspectorPane {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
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
      // OutlookMessageReadInfoPane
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

    private System.Windows.Forms.Integration.ElementHost wpfReadOnlyContentHost;
    private Melvimex.Internal.WPF.Controls.ContentReadComposePaneControl contentReadComposePaneControl;
  }
}
