/*
 * Base user control that gets the plugin and UI services, runs work on its dispatcher's thread,
 * and switches its window to software rendering once loaded. The constructor hooks one static
 * handler to each dispatcher's unhandled-exception event. A shared static set, keyed by dispatcher
 * hash code, makes later controls on the same dispatcher skip that step. The handler logs each
 * exception and can also show it in a message box.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Core.Config;

namespace Melvimex.Internal.WPF.Controls
{
    public class ContentHostedControl : UserControl
    {
        protected readonly IPluginCaller _melvimexPluginCaller = MelvimexCore.Get<IPluginCaller>();
        protected readonly IUIController _melvimexUIController = MelvimexCore.Get<IUIController>();
        private static readonly HashSet<int> _dispatchers = new HashSet<int>();

        public ContentHostedControl()
        {
            this.Loaded += ContentHostedControl_Loaded;

            if (Dispatcher != null)
            {
                try
                {
                    // HashSet.Add returns false for a hash already present, so only the first
                    // control built on a dispatcher subscribes.
                    if (_dispatchers.Add(Dispatcher.GetHashCode()))
                    {
                        Dispatcher.UnhandledException += Dispatcher_UnhandledException;
                    }
                }
                catch (Exception ex)
                {
                    MelvimexCore.Get<ILogger>().LogException(ex);
                }
            }
        }

        /// <summary>
        /// Runs work at once when called on the dispatcher's thread, otherwise queues it
        /// asynchronously; the queued call is wrapped again because it runs after the outer
        /// CallWrapper has returned.
        /// </summary>
        protected void OnUIThread(Action work)
        {
            CallWrapper.WrapCall(() =>
            {
                if (Dispatcher.CheckAccess())
                {
                    work();
                }
                else
                {
                    Dispatcher.BeginInvoke((Action)(() => CallWrapper.WrapCall(work)));
                }
            });
        }

        private static void Dispatcher_UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            MelvimexCore.Get<ILogger>()?.LogException(e.Exception);

            // The configuration value is read again on every exception, so changing it takes
            // effect without rebuilding controls.
            if (SystemConfigurationFacade.CurrentValue.ShowXamlExceptions)
                MessageBox.Show(e.Exception.ToString());
        }

        private void ContentHostedControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The composition target is an HwndTarget when the control sits in an HwndSource;
            // other presentation sources keep their render mode.
            if ((PresentationSource.FromVisual(this)?.CompositionTarget) is HwndTarget hwndTarget)
            {
                hwndTarget.RenderMode = RenderMode.SoftwareOnly;
            }
        }
    }
}
