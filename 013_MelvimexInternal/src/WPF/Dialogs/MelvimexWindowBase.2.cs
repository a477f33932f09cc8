using System;
using System.Windows;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Extensions.Analytics;

namespace Melvimex.Internal.WPF.Dialogs
{
    /// <summary>
    /// Base Window with default functionality with protected members inside
    /// </summary>
    public class MelvimexWindowBase : Window
    {
        // If true, window will be forced to the top when first shown
        private readonly bool _forceOnTop;
        /// <summary>
        /// Guards against running the first-shown logic more than once.
        /// </summary>
        private bool _shown;

        public MelvimexWindowBase(bool forceOnTop = true)
        {
            _forceOnTop = forceOnTop;

            ContentRendered += MelvimexWindowBase_ContentRendered;
            Loaded += MelvimexWindowBase_Loaded;
        }

        public bool IsTestVersion => _melvimexMain.IsTestVersion;

        public string TestVersionMessage => _melvimexMain.TestVersionMessage;

        /// <summary>
        /// This analytics logger should be used when generating new analytics events.
        /// </summary>
        protected readonly IAnalyticsLogger _melvimexAnalyticsLogger = MelvimexCore.Get<IAnalyticsLogger>();

        /// <summary>
        /// Reference to the APIClientFactory
        /// </summary>
        protected readonly IApiClientFactory _melvimexApiClientFactory = MelvimexCore.Get<IApiClientFactory>();

        /// <summary>
        /// LogReporter, used to report on exceptions.
        /// </summary>
        protected readonly ILogger _melvimexLogReporter = MelvimexCore.Get<ILogger>();

        /// <summary>
        /// Reference to the (renewed) Main Application.
        /// </summary>
        protected readonly MelvimexMain _melvimexMain = MelvimexCore.Get<MelvimexMain>();

        /// <summary>
        /// For calling plugin methods
        /// </summary>
        protected readonly IPluginCaller _melvimexPluginCaller = MelvimexCore.Get<IPluginCaller>();

        /// <summary>
        /// Reference to the global Taskscheduler
        /// </summary>
        protected readonly ITaskScheduler _melvimexTaskScheduler = MelvimexCore.Get<ITaskScheduler>();

        /// <summary>
        /// Reference to the UI Controller
        /// </summary>
        protected readonly IUIController _melvimexUIController = MelvimexCore.Get<IUIController>();

        /// <summary>
        /// Should be called when initializing the (inheriting) window (after InitializeComponent())
        /// </summary>
        public void InitBase()
        {
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        /// <summary>
        /// Gets called when the window is shown on the foreground first
        /// </summary>
        protected virtual void OnFirstShown() { }

        /// <summary>
        /// Runs work directly when called on the UI thread; otherwise it is queued asynchronously,
        /// so the caller does not wait for it.
        /// </summary>
        protected void RunOnDispatcherThread(Action work)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(() => work()));
            }
            else
            {
                work();
            }
        }

        /// <summary>
        /// ContentRendered fires after the first layout and render, so Activate and OnFirstShown
        /// run when the window is visible.
        /// </summary>
        private void MelvimexWindowBase_ContentRendered(object sender, EventArgs e)
        {
            if (!_shown)
            {
                _shown = true;
                // The handler unsubscribes itself after the first call, and the flag also blocks
                // repeat calls.
                ContentRendered -= MelvimexWindowBase_ContentRendered;
                if (_forceOnTop) Activate();
                OnFirstShown();
            }
        }

        private void MelvimexWindowBase_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= MelvimexWindowBase_Loaded;
        }
    }
}
