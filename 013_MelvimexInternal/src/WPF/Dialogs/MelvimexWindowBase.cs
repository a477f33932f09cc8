/*
 * Base window that takes shared services when a window is built. On the first ContentRendered it
 * optionally activates itself and then calls the OnFirstShown hook exactly once.
 * RunOnDispatcherThread lets subclasses start UI work from any thread.
 */
using System;
using System.Windows;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Extensions.Analytics;

namespace Melvimex.Internal.WPF.Dialogs
{
    /// <summary>
    /// Base window that resolves shared services from MelvimexCore when constructed and runs
    /// OnFirstShown once, after the first render.
    /// </summary>
    public class MelvimexWindowBase : Window
    {
        /// <summary>
        /// When true, the window is activated on first render so that it comes to the foreground.
        /// </summary>
        private readonly bool _forceOnTop;

        /// <summary>
        /// Guards OnFirstShown against running more than once.
        /// </summary>
        private bool _shown;

        public bool IsTestVersion => _melvimexMain.IsTestVersion;

        public string TestVersionMessage => _melvimexMain.TestVersionMessage;

        /// <summary>
        /// These fields are resolved per window at construction, so MelvimexCore must be set up
        /// before any window is created.
        /// </summary>
        protected readonly IAnalyticsLogger _melvimexAnalyticsLogger = MelvimexCore.Get<IAnalyticsLogger>();

        protected readonly IApiClientFactory _melvimexApiClientFactory = MelvimexCore.Get<IApiClientFactory>();

        protected readonly ILogger _melvimexLogReporter = MelvimexCore.Get<ILogger>();

        protected readonly MelvimexMain _melvimexMain = MelvimexCore.Get<MelvimexMain>();

        protected readonly IPluginCaller _melvimexPluginCaller = MelvimexCore.Get<IPluginCaller>();

        protected readonly ITaskScheduler _melvimexTaskScheduler = MelvimexCore.Get<ITaskScheduler>();

        protected readonly IUIController _melvimexUIController = MelvimexCore.Get<IUIController>();

        public MelvimexWindowBase(bool forceOnTop = true)
        {
            _forceOnTop = forceOnTop;
            ContentRendered += MelvimexWindowBase_ContentRendered;
            Loaded += MelvimexWindowBase_Loaded;
        }

        /// <summary>
        /// CenterOwner places the window relative to its Owner; MessageBox calls this after
        /// InitializeComponent.
        /// </summary>
        public void InitBase()
        {
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        /// <summary>
        /// Override for work that needs the window on screen; it runs after the first render and
        /// after any activation.
        /// </summary>
        protected virtual void OnFirstShown()
        {
        }

        /// <summary>
        /// On the UI thread the work runs at once. From any other thread it is queued with
        /// BeginInvoke and the call returns before the work runs, so its exceptions surface on the
        /// dispatcher, not in the caller.
        /// </summary>
        protected void RunOnDispatcherThread(Action work)
        {
            if (Dispatcher.CheckAccess())
            {
                work();
            }
            else
            {
                Dispatcher.BeginInvoke((Action)(() =>
                {
                    work();
                }));
            }
        }

        private void MelvimexWindowBase_ContentRendered(object sender, EventArgs e)
        {
            if (!_shown)
            {
                _shown = true;
                // Unsubscribing stops the handler from being called on later renders.
                ContentRendered -= MelvimexWindowBase_ContentRendered;
                if (_forceOnTop)
                    Activate();
                OnFirstShown();
            }
        }

        private void MelvimexWindowBase_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= MelvimexWindowBase_Loaded;
        }
    }
}
