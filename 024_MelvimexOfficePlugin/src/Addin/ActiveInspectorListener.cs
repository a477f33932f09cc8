using System;
using AddinExpress.MSO;
using Microsoft.Office.Interop.Outlook;

namespace Melvimex.OfficePlugin.Addin
{
    /// <summary>
    /// Watches Outlook's active inspector on the UI thread and raises InspectorActivate when another
    /// inspector window becomes the active one, with the folder name of the item it shows. It stops
    /// once the add-in no longer has an Outlook application.
    /// </summary>
    internal class ActiveInspectorListener : IDisposable
    {
        private const int PollIntervalInMilliseconds = 500;

        private readonly ADXAddinModule _addin;
        private readonly System.Windows.Forms.Timer _timer;
        private Inspector _activeInspector;

        public event ADXOlInspector_EventHandler InspectorActivate;

        public ActiveInspectorListener(ADXAddinModule addin)
        {
            _addin = addin;
            _timer = new System.Windows.Forms.Timer { Interval = PollIntervalInMilliseconds };
            _timer.Tick += (sender, e) => CheckActiveInspector();
            _timer.Start();
        }

        /// <summary>
        /// Raises InspectorActivate when the active inspector differs from the one seen last; no active
        /// inspector clears the last one, so the same window raises the event again when it returns.
        /// </summary>
        public void CheckActiveInspector()
        {
            var outlookApp = _addin.HostApplication as _Application;
            if (outlookApp == null)
            {
                Dispose();
                return;
            }

            var inspector = outlookApp.ActiveInspector();
            if (ReferenceEquals(inspector, _activeInspector))
            {
                return;
            }

            _activeInspector = inspector;

            if (inspector != null)
            {
                var folderName = ((inspector.CurrentItem as MailItem)?.Parent as MAPIFolder)?.Name;
                InspectorActivate?.Invoke(this, inspector, folderName);
            }
        }

        public void Dispose()
        {
            _timer.Stop();
            _timer.Dispose();
        }
    }
}
