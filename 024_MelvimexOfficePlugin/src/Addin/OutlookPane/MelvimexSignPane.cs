/*
 * Hosts a WPF signing view inside an Add-in Express Outlook pane through an ElementHost. The
 * constructor subscribes to load, dispose, hide and draft-message events before building the
 * controls. A draft-message change starts a signing session in the view, and disposal ends it. The
 * pane hides itself once loaded.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms.Integration;
using AddinExpress.OL;
using Microsoft.Extensions.Logging;
using Melvimex.Common;
using Melvimex.Messages;
using Melvimex.Sign.Presentation.View;
using Melvimex.Sign.Session;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace Melvimex.OfficePlugin.Addin.OutlookPane
{
    public class MelvimexSignPane : BasePane
    {
        private IContainer components;

        private ElementHost wpfHost;
        private MelvimexSignPaneView melvimexSignPaneView;

        private readonly IMelvimexDraftMessageEventPublisher _melvimexDraftMessageEventPublisher = MelvimexCore.Get<IMelvimexDraftMessageEventPublisher>();

        public MelvimexSignPane()
        {
            Load += OnLoad;
            Disposed += OnDisposed;
            ADXAfterFormHide += OnADXAfterFormHide;
            _melvimexDraftMessageEventPublisher.CurrentMessageChanged += CurrentMessage_Changed;
            InitializeComponent();
        }

        /// <summary>
        /// Unsubscribes only after a session starts. If starting throws SignSessionStartException,
        /// the error is logged and the handler stays attached, so the next message change tries
        /// again.
        /// </summary>
        private void CurrentMessage_Changed(object sender, MelvimexDraftMessageChangeEventArgs e)
        {
            try
            {
                melvimexSignPaneView.StartSession(e.MelvimexDraftMessage);
                _melvimexDraftMessageEventPublisher.CurrentMessageChanged -= CurrentMessage_Changed;
            }
            catch (SignSessionStartException ex)
            {
                MelvimexCore.Get<ILogger>().LogError(ex);
            }
        }

        private void OnADXAfterFormHide(object sender, ADXAfterFormHideEventArgs e)
        {
            melvimexSignPaneView.OnAfterHide();
        }

        private void OnLoad(object sender, EventArgs e)
        {
            Visible = false;
            Hide();
        }

        private void OnDisposed(object sender, EventArgs e)
        {
            // Detaches here as well, because the handler stays attached while no session has
            // started.
            _melvimexDraftMessageEventPublisher.CurrentMessageChanged -= CurrentMessage_Changed;
            melvimexSignPaneView.EndSession();
        }

        protected override void Dispose(bool disposing)
        {
            // components is disposed only on explicit disposal, not from a finalizer.
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            wpfHost = new System.Windows.Forms.Integration.ElementHost();
            melvimexSignPaneView = new Melvimex.Sign.Presentation.View.MelvimexSignPaneView();
            SuspendLayout();
            wpfHost.Dock = System.Windows.Forms.DockStyle.Fill;
            wpfHost.Location = new System.Drawing.Point(0, 0);
            wpfHost.Margin = new System.Windows.Forms.Padding(0);
            wpfHost.Name = "wpfHost";
            wpfHost.Size = new System.Drawing.Size(375, 300);
            wpfHost.TabIndex = 0;
            wpfHost.Text = "wpfHost";
            wpfHost.Child = melvimexSignPaneView;
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            ClientSize = new System.Drawing.Size(375, 300);
            Controls.Add(wpfHost);
            Location = new System.Drawing.Point(0, 0);
            MinimumSize = new System.Drawing.Size(375, 0);
            Name = "MelvimexSignPane";
            Text = "MelvimexSignPane";
            ResumeLayout(false);
        }
    }
}
