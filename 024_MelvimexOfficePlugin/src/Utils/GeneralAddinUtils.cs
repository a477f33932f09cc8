using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Automation;
using Microsoft.Extensions.Logging;
using Melvimex.Extensions.Logging;

namespace Melvimex.OfficePlugin.Utils
{
    /// <summary>
    /// Small helpers for work the add-in starts from Outlook's events: delayed work back on the
    /// calling (UI) thread, background work nobody waits for, and the inline response's discard button.
    /// </summary>
    public static class GeneralAddinUtils
    {
        private static ILogger Logger => PreApplicationHostLogger.Instance<AddinLog>();

        /// <summary>
        /// Runs the action once after the delay, on the synchronization context of the caller when
        /// there is one (the Outlook UI thread), else on a thread-pool thread. Exceptions are logged.
        /// </summary>
        public static void DelayedStart(Action action, TimeSpan delay)
        {
            var context = SynchronizationContext.Current;

            Task.Delay(delay).ContinueWith(_ =>
            {
                if (context != null)
                {
                    context.Post(__ => Execute(action), null);
                }
                else
                {
                    Execute(action);
                }
            }, TaskScheduler.Default);
        }

        public static void DelayedStart(Action action, int delayInMilliseconds)
            => DelayedStart(action, TimeSpan.FromMilliseconds(delayInMilliseconds));

        /// <summary>
        /// Starts the work on a thread-pool thread without waiting for it; a failure is only logged.
        /// </summary>
        public static void RunAndForget(Func<Task> work)
        {
            _ = Task.Run(async () =>
            {
                try
                {
                    await work();
                }
                catch (Exception ex)
                {
                    Logger.LogError(ex, "Background work failed.");
                }
            });
        }

        /// <summary>
        /// Finds the Discard button of the inline response in the active Outlook window and presses it.
        /// Returns false when there is no such button or UI Automation is not available.
        /// </summary>
        public static bool TryInvokeDiscardButtonInInlineResponse()
        {
            try
            {
                return InvokeDiscardButton();
            }
            catch (Exception ex)
            {
                // Also where UI Automation's assemblies are missing: they load with the method below.
                Logger.LogWarning(ex, "Could not invoke the discard button of the inline response.");
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool InvokeDiscardButton()
        {
            var window = AutomationElement.FocusedElement;
            while (window != null && window.Current.ControlType != ControlType.Window)
            {
                window = TreeWalker.ControlViewWalker.GetParent(window);
            }

            var button = window?.FindFirst(TreeScope.Descendants, new AndCondition(
                new PropertyCondition(AutomationElement.ControlTypeProperty, ControlType.Button),
                new PropertyCondition(AutomationElement.NameProperty, "Discard")));

            if (button?.GetCurrentPattern(InvokePattern.Pattern) is InvokePattern invoke)
            {
                invoke.Invoke();
                return true;
            }

            return false;
        }

        private static void Execute(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Delayed work failed.");
            }
        }

        private sealed class AddinLog
        {
        }
    }
}
