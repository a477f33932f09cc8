/*
 * Base WPF user control that gives derived controls the plugin-caller and UI-controller services,
 * a helper for running work on the control's dispatcher thread, and logging of unhandled
 * dispatcher exceptions. The constructor subscribes each dispatcher's UnhandledException event
 * once, tracking dispatchers by hash code in a static set. On Loaded, it switches the hosting
 * window's rendering to software only.
 */
using System.Collections.Generic;
using System.Windows;
using Melvimex.Common.Interfaces;
using Melvimex.Common;
using Melvimex.Core.Config;

namespace Melvimex.Internal.WPF.Controls {
    public class ContentHostedControl : System.Windows.Controls.UserControl {
        /// <summary>
        /// Shared by all instances; HashSet.Add returns false for a hash code already present, so a
        /// second control on the same dispatcher does not attach the handler again.
        /// </summary>
        private static readonly HashSet<int> _dispatchers = new HashSet<int>();
        protected readonly IPluginCaller _melvimexPluginCaller = MelvimexCore.Get<IPluginCaller>();
        protected readonly IUIController _melvimexUIController = MelvimexCore.Get<IUIController>();

        public ContentHostedControl() {
            Loaded += ContentHostedControl_Loaded;
            if (Dispatcher != null) {
                try {
                    if (_dispatchers.Add(Dispatcher.GetHashCode()))
                        Dispatcher.UnhandledException += Dispatcher_UnhandledException;
                }
                catch (System.Exception e) {
                    MelvimexCore.Get<ILogger>().LogException(e);
                }
            }
        }

        /// <summary>
        /// Runs work inline when already on this control's dispatcher thread, otherwise queues it
        /// with BeginInvoke without waiting. The queued work is wrapped again because it runs after
        /// the outer WrapCall has returned.
        /// </summary>
        protected void OnUIThread(System.Action work) {
            CallWrapper.WrapCall(() => {
                if (Dispatcher.CheckAccess()) {
                    work();
                } else {
                    Dispatcher.BeginInvoke(new System.Action(() => CallWrapper.WrapCall(work)));
                }
            });
        }

        /// <summary>
        /// The logger lookup is null-checked here, unlike in the constructor. e.Handled is never
        /// set, so the exception continues as unhandled after logging.
        /// </summary>
        private static void Dispatcher_UnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e) {
            MelvimexCore.Get<ILogger>()?.LogException(e.Exception);
            if (SystemConfigurationFacade.CurrentValue.ShowXamlExceptions) {
                MessageBox.Show(e.Exception.ToString());
            }
        }

        private void ContentHostedControl_Loaded(object sender, System.Windows.RoutedEventArgs e) {
            // FromVisual returns null when the control is not connected to a presentation source,
            // and the pattern match then skips non-Hwnd targets.
            var source = System.Windows.PresentationSource.FromVisual(this);
            if (source?.CompositionTarget is System.Windows.Interop.HwndTarget target) {
                target.RenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;
            }
        }
    }
}
