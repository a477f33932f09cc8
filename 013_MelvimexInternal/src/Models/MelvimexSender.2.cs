/*
 * Runs one message through a fixed chain of asynchronous send checks and reports progress through
 * property-change events. Each public entry point passes a chain method to StartWork, which holds
 * the single-run guard, creates the cancellation token and clears the cancel flag when the work
 * ends. Each chain lists step methods for RepeatWhileUndecided; every step sets SendState first,
 * then delegates to Message.Sender unless the token is cancelled. Cancel may arrive from another
 * thread at any time: it is recorded in a flag under a lock, so a request made before a run starts
 * still cancels that run's token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Model;
using Melvimex.Common.Types;
using Melvimex.Core.Config;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Messages;
using Melvimex.Validation;

namespace Melvimex.Internal.Models
{
    public class MelvimexSender : MelvimexBase, IDisposable, IMelvimexSender
    {
        #region Public Properties 

        /// <summary>
        /// Raises EPropertyChanged.Running only when the value actually changes, so setting it
        /// false twice at the end of StartWork raises at most one event.
        /// </summary>
        public bool Running 
        {
            get { return _running; }
            private set
            {
                if (_running != value)
                {
                    _running = value;

                    OnPropertyChanged(EPropertyChanged.Running);
                }
            }
        }

        public IMelvimexMessageOutlookEmail Message { get; }

        /// <summary>
        /// Raises EPropertyChanged.SendState only on a real change; each step sets this before its
        /// cancellation check, so observers see the step even when it returns false at once.
        /// </summary>
        public ESendState SendState
        {
            get { return _sendState; }
            set
            {
                if (_sendState != value)
                {
                    _sendState = value;
                    OnPropertyChanged(EPropertyChanged.SendState);
                }
            }
        }

        #endregion

        #region Public Methods 

        /// <summary>
        /// Subscribes to the message's property changes so they can be re-raised from this sender;
        /// Dispose removes the subscription.
        /// </summary>
        public MelvimexSender(IMelvimexMessageOutlookEmail message)
        {
            Message = message;
            Message.PropertyChanged += Message_PropertyChanged;
        }

        /// <summary>
        /// The flag is set under the same lock that StartWork uses to create the token source. If
        /// no run is active, the flag stays true and the next run starts with an already cancelled
        /// token.
        /// </summary>
        public void Cancel()
        {
            lock (_cancelLock)
            {
                _canceled = true;

                if (_cancelSource != null)
                {
                    _cancelSource.Cancel();
                }
            }
        }

        public void SendWithoutChecksClicked()
        {
            Message.Sender.SendWithoutChecksClicked = true;
        }

        /// <summary>
        /// Marks the message as cancelled by the user and no longer finalized before cancelling, so
        /// those flags are set by the time the running steps see the cancelled token.
        /// </summary>
        public void CancelledByUser()
        {
            Message.Sender.CanceledByUser = true;
            Message.IsBodyFinalized = false;
            Cancel();
        }

        async void IDisposable.Dispose()
        {
            if (Message != null)
            {
                Message.PropertyChanged -= Message_PropertyChanged;
            }

            await Close();
        }

        /// <summary>
        /// Runs the five shared checks, then asks Message.Sender whether sending without Melvimex
        /// is permitted; returns false if another run is active.
        /// </summary>
        public async Task<bool> CheckIfAllowedToSendWithoutMelvimexAsync(ISender sender)
        {
            return await StartWork(CheckIfAllowedToSendWithoutMelvimex, sender);
        }

        public async Task<bool> TrySendWithMelvimexAsync(ISender sender)
        {
            return await StartWork(DoSendWithMelvimex, sender);
        }

        public async Task<bool> TryValidateForMailSubmission(ISender sender)
        {
            return await StartWork(ValidateMailSubmission, sender);
        }

        #endregion

        #region Private Methods 

        /// <summary>
        /// Each step returns true to continue, false to stop the chain, or null to restart it from
        /// the first step; a missing message or a cancelled token gives false.
        /// </summary>
        private async Task<bool?> CheckFileUploads(CancellationToken cancelToken)
        {
            SendState = ESendState.CheckUploads;
            return Message != null && !cancelToken.IsCancellationRequested
                ? await Message.Sender.CheckFileUploadsAsync(cancelToken)
                : false;
        }

        private async Task<bool?> CheckUserFileWarnings(CancellationToken cancelToken)
        {
            SendState = ESendState.CheckFiles;

            return Message != null && !cancelToken.IsCancellationRequested
                ? await Message?.Sender.CheckUserFileWarnings(cancelToken)
                : false;
        }

        private async Task<bool?> CheckValidation(CancellationToken cancelToken)
        {
            SendState = ESendState.Validate;

            return Message != null && !cancelToken.IsCancellationRequested
                ? await Message.Sender.CheckValidation(cancelToken)
                : false;
        }

        private async Task<bool?> CheckViolations(CancellationToken cancelToken)
        {
            SendState = ESendState.Violations;

            return Message != null && !cancelToken.IsCancellationRequested
                ? await Message.Sender.CheckViolations(cancelToken)
                : false;
        }

        private async Task<bool?> Call_SendToMelvimex(CancellationToken cancelToken)
        {
            SendState = ESendState.SendMessage;

            return Message != null && !cancelToken.IsCancellationRequested
                ? await Message.Sender.SendToMelvimex(cancelToken, finalize: true)
                : false;
        }

        private async Task<bool?> CheckIfAllowedToSendWithoutMelvimexAsync(CancellationToken cancelToken)
        {
            SendState = ESendState.SendMessage;

            return Message != null && !cancelToken.IsCancellationRequested
                ? await Message.Sender.CheckIfAllowedToSendWithoutMelvimex(cancelToken)
                : false;
        }

        private async Task<bool?> Call_SendWithMailSubmission(CancellationToken cancelToken)
        {
            SendState = ESendState.SendMessage;

            return Message != null && !cancelToken.IsCancellationRequested
                ? await Message.Sender.SendWithMailSubmission(cancelToken, finalize: true)
                : false;
        }

        private async Task<bool?> CheckShowSendConfirmation(CancellationToken cancelToken)
        {
            SendState = ESendState.SendConfirmation;

            return Message != null && !cancelToken.IsCancellationRequested
                ? await Message.Sender.CheckSendConfirmation(cancelToken)
                : false;
        }

        /// <summary>
        /// Returns false without running any step if the token is already cancelled or there is no
        /// message; exceptions from the chain are logged and also give false.
        /// </summary>
        private async Task<bool> CheckIfAllowedToSendWithoutMelvimex(CancellationToken cancelToken)
        {
            try
            {
                if (!cancelToken.IsCancellationRequested && Message != null)
                {
                    Func<CancellationToken, Task<bool?>>[] tests = {
                        CheckFileUploads,
                        CheckUserFileWarnings,
                        CheckValidation,
                        CheckViolations,
                        CheckShowSendConfirmation,
                        CheckIfAllowedToSendWithoutMelvimexAsync
                    };

                    return await RepeatWhileUndecided(cancelToken, tests);
                }
            }
            catch (Exception ex)
            {
                _melvimexLogReporter.LogException(ex, account: Message?.Account);
            }

            return false;
        }

        /// <summary>
        /// Re-raises every change on the message as EPropertyChanged.Message, passing the original
        /// sender and arguments through.
        /// </summary>
        private void Message_PropertyChanged(object sender, Common.Model.PropertyChangedEventArgs e)
        {
            OnPropertyChanged(EPropertyChanged.Message, sender, e);
        }

        /// <summary>
        /// Runs the steps in order until one returns something other than true. For example, true,
        /// true, null restarts the loop at the first step; true, false ends with false; six trues
        /// end with true. A TaskCanceledException from any step ends the run with false.
        /// </summary>
        private async Task<bool> RepeatWhileUndecided(CancellationToken cancelToken, params Func<CancellationToken, Task<bool?>>[] tests)
        {
            bool? result = null;

            while (result == null)
            {
                foreach (var test in tests)
                {
                    try
                    {
                        _melvimexLogReporter.LogMessage($"Awaiting {test.Method.Name}");
                        result = await test(cancelToken);
                    }
                    catch (TaskCanceledException)
                    {
                        _melvimexLogReporter.LogMessage("Task has been cancelled");

                        result = false;
                        break;
                    }

                    // Breaking on both false and null ends this pass; the outer loop then repeats
                    // only when the result is null.
                    if (result != true)
                    {
                        break;
                    }
                }
            }

            return result.Value;
        }

        private async Task<bool> DoSendWithMelvimex(CancellationToken cancelToken)
        {
            try
            {
                if (!cancelToken.IsCancellationRequested && Message != null)
                {
                    Func<CancellationToken, Task<bool?>>[] tests = {
                            CheckFileUploads,
                            CheckUserFileWarnings,
                            CheckValidation,
                            CheckViolations,
                            CheckShowSendConfirmation,
                            Call_SendToMelvimex
                        };

                    return await RepeatWhileUndecided(cancelToken, tests);
                }
            }
            catch (Exception ex)
            {
                _melvimexLogReporter.LogException(ex, account: Message?.Account);
            }

            return false;
        }

        /// <summary>
        /// Only one run may be active at a time; a second call while _running is set logs and
        /// returns false without touching the current token source.
        /// </summary>
        private async Task<bool> StartWork(Func<CancellationToken, Task<bool>> work, ISender sender)
        {
            if (_running)
            {
                MelvimexCore.Get<ILogger>().LogMessage("MelvimexSender is already running!");

                return false;
            }

            Running = true;
            bool workResult = false;

            sender.SetSender(this);

            try
            {
                // A fresh source is created for every run. Checking _canceled under the lock
                // carries over a Cancel that arrived before this point.
                lock (_cancelLock)
                {
                    _cancelSource = new CancellationTokenSource();

                    if (_canceled)
                    {
                        _cancelSource.Cancel();
                    }
                }

                // The continuation resets the cancel flag and Running as soon as the work
                // finishes, whether it succeeded or not; GetResult rethrows a fault from the work,
                // and the catch below logs it.
                workResult = await work(_cancelSource.Token).ContinueWith(t =>
                {
                    lock (_cancelLock)
                    {
                        _canceled = false;
                    }

                    Running = false;

                    return t.IsCompleted && t.GetAwaiter().GetResult();
                });
            }
            catch (Exception ex)
            {
                MelvimexCore.Get<ILogger>().LogException(ex, account: Message?.Account);
            }

            // Set again here so that Running is cleared even when the await above throws.
            Running = false;
            return workResult;
        }

        /// <summary>
        /// Same chain as DoSendWithMelvimex, ending with a mail submission send instead.
        /// </summary>
        private async Task<bool> ValidateMailSubmission(CancellationToken cancelToken)
        {
            try
            {
                if (!cancelToken.IsCancellationRequested && Message != null)
                {
                    Func<CancellationToken, Task<bool?>>[] tests = {
                            CheckFileUploads,
                            CheckUserFileWarnings,
                            CheckValidation,
                            CheckViolations,
                            CheckShowSendConfirmation,
                            Call_SendWithMailSubmission
                        };

                    return await RepeatWhileUndecided(cancelToken, tests);
                }
            }
            catch (Exception ex)
            {
                _melvimexLogReporter.LogException(ex, account: Message?.Account);
            }

            return false;
        }

        #endregion

        #region Private Member Vars 


        /// <summary>
        /// Records a cancel request that arrives before or during a run; StartWork clears it after
        /// each run.
        /// </summary>
        private bool _canceled = false;

        /// <summary>
        /// Guards _canceled and _cancelSource between Cancel and StartWork, which may run on
        /// different threads.
        /// </summary>
        private readonly object _cancelLock = new object();

        /// <summary>
        /// Replaced at the start of each run; Cancel only acts on it once it exists.
        /// </summary>
        private CancellationTokenSource _cancelSource = null;

        private bool _running = false;

        private ESendState _sendState;

        #endregion
    }
}
