using System.Drawing;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Forms.Integration;

namespace Melvimex.OfficePlugin.Addin.OutlookPane {
  partial class TopBarInspectorPane {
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

    private System.Windows.Forms.Integration.ElementHost wpfNotificationContentHost;
    private Melvimex.Internal.WPF.Controls.DraftBarPaneControl contentNotificationPaneControl;
  }
}
