/*
 * Runs the send workflow for one Outlook e-mail message as a chain of asynchronous steps, each
 * delegating to Message.Sender, and reports progress through Running and SendState change
 * notifications. The three public entry points all go through StartWork, which refuses to start
 * while a workflow is running, registers this instance on the given ISender, creates a fresh
 * cancellation source and runs the chosen workflow. Each workflow hands RepeatWhileUndecided the
 * same five checks followed by its own final step. A Cancel that arrives while no workflow is
 * running is kept in _canceled, so the next workflow starts already canceled; the flag is cleared
 * when that workflow ends. Property changes on Message are re-raised as Message notifications.
 */
using Melvimex.Common.Types;
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Model;
using Melvimex.Common.Model.Contracts;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Messages;

#nullable enable

// ReSharper disable once CheckNamespace
namespace Melvimex.Internal.Models
{

  /// <inheritdoc cref="Interfaces.IMelvimexSender" />
  public class MelvimexSender : MelvimexBase, IDisposable, Interfaces.IMelvimexSender
  {
    /// <summary>
    /// Guards _canceled and _cancelSource together, so a Cancel racing with StartWork either
    /// cancels the new source directly or leaves the flag for StartWork to apply.
    /// </summary>
    private readonly object _cancelLock = new();
    /// <summary>
    /// Cleared when a workflow ends, so a Cancel only affects the workflow that is running or
    /// about to start.
    /// </summary>
    private bool _canceled;

    /// <summary>
    /// Replaced by StartWork on every run and null before the first one, in which case Cancel only
    /// sets the flag.
    /// </summary>
    private CancellationTokenSource? _cancelSource;

    /// <summary>
    /// Written through Running so listeners are notified; StartWork reads the field to refuse a
    /// second, overlapping workflow.
    /// </summary>
    private bool _running;

    private ESendState _sendState;

    public MelvimexSender(IMelvimexMessageOutlookEmail message)
    {
      Message = message;

      // Removed again in Dispose.
      Message.PropertyChanged += Message_PropertyChanged;
    }

    public IMelvimexMessageOutlookEmail Message { get; }

    public bool Running
    {
      get => _running;
      private set
      {
        if (_running != value)
        {
          _running = value;
          OnPropertyChanged(EPropertyChanged.Running, null, null);
        }
      }
    }

    public ESendState SendState
    {
      get => _sendState;
      set
      {
        if (_sendState != value)
        {
          _sendState = value;
          OnPropertyChanged(EPropertyChanged.SendState, null, null);
        }
      }
    }

    /// <summary>
    /// The check steps see the canceled token and return false, and RepeatWhileUndecided turns a
    /// TaskCanceledException into false, so the workflow ends with false.
    /// </summary>
    public void Cancel()
    {
      lock (_cancelLock)
      {
        _canceled = true;
        _cancelSource?.Cancel();
      }
    }

    public void SendWithoutChecksClicked()
    {
      Message.Sender.SendWithoutChecksClicked = true;
    }

    public void CancelledByUser()
    {
      // The sender is flagged and the body marked as not finalized before the cancellation is
      // signalled.
      Message.Sender.CanceledByUser = true;

      Message.IsBodyFinalized = false;

      Cancel();
    }

    /// <summary>
    /// Unsubscribes before Close so no further Message changes are forwarded; as an async void
    /// method, the caller does not wait for Close to finish.
    /// </summary>
    async void IDisposable.Dispose()
    {
      if (Message != null)
        Message.PropertyChanged -= Message_PropertyChanged;

      await Close();
    }

    /// <summary>
    /// Returns false at once if another workflow is running, and also when the workflow fails or is
    /// canceled.
    /// </summary>
    public async Task<bool> CheckIfAllowedToSendWithoutMelvimexAsync(ISender sender)
    {
      var result = await StartWork(CheckIfAllowedToSendWithoutMelvimex, sender);

      return result;
    }

    public async Task<bool> TrySendWithMelvimexAsync(ISender sender)
    {
      var result = await StartWork(DoSendWithMelvimex, sender);

      return result;
    }

    public async Task<bool> TryValidateForMailSubmission(ISender sender)
    {
      var result = await StartWork(ValidateMailSubmission, sender);

      return result;
    }

    /// <summary>
    /// Each step sets SendState first so listeners see the active stage, then returns false without
    /// calling Message.Sender when there is no message or cancellation was requested; a null from
    /// Message.Sender means undecided and makes RepeatWhileUndecided start over from the first
    /// step.
    /// </summary>
    private async Task<bool?> CheckFileUploads(CancellationToken cancelToken)
    {
      SendState = ESendState.CheckUploads;

      var result = Message == null || cancelToken.IsCancellationRequested
        ? false
        : await Message.Sender.CheckFileUploadsAsync(cancelToken);

      return result;
    }

    private async Task<bool?> CheckUserFileWarnings(CancellationToken cancelToken)
    {
      SendState = ESendState.CheckFiles;

      var result = Message is null || cancelToken.IsCancellationRequested
        ? false
        : await Message.Sender.CheckUserFileWarnings(cancelToken);

      return result;
    }

    private async Task<bool?> CheckValidation(CancellationToken cancelToken)
    {
      SendState = ESendState.Validate;

      var result = Message == null || cancelToken.IsCancellationRequested
        ? false
        : await Message.Sender.CheckValidation(cancelToken);

      return result;
    }

    private async Task<bool?> CheckViolations(CancellationToken cancelToken)
    {
      SendState = ESendState.Violations;

      var result = Message == null || cancelToken.IsCancellationRequested
        ? false
        : await Message.Sender.CheckViolations(cancelToken);

      return result;
    }

    private async Task<bool?> Call_SendToMelvimex(CancellationToken cancelToken)
    {
      SendState = ESendState.SendMessage;

      // The precondition is stored in the nullable result, and Message.Sender is only called when
      // it holds true.
      bool? result = Message is not null && !cancelToken.IsCancellationRequested;

      if (result == true)
        result = await Message.Sender.SendToMelvimex(cancelToken);

      return result;
    }

    private async Task<bool?> CheckIfAllowedToSendWithoutMelvimexAsync(CancellationToken cancelToken)
    {
      SendState = ESendState.SendMessage;

      var result = Message == null || cancelToken.IsCancellationRequested
        ? false
        : await Message.Sender.CheckIfAllowedToSendWithoutMelvimex(cancelToken);

      return result;
    }

    private async Task<bool?> Call_SendWithMailSubmission(CancellationToken cancelToken)
    {
      SendState = ESendState.SendMessage;

      var result = Message == null || cancelToken.IsCancellationRequested
        ? false
        : await Message.Sender.SendWithMailSubmission(cancelToken);

      return result;
    }

    private async Task<bool?> CheckShowSendConfirmation(CancellationToken cancelToken)
    {
      SendState = ESendState.SendConfirmation;

      var result = Message == null || cancelToken.IsCancellationRequested
        ? false
        : await Message.Sender.CheckSendConfirmation(cancelToken);

      return result;
    }

    /// <returns>
    /// True if user may send without Melvimex
    /// </returns>
    private async Task<bool> CheckIfAllowedToSendWithoutMelvimex(CancellationToken cancelToken)
    {
      // Exceptions from any step are logged, and the method then returns false, as it does when it
      // is canceled before starting.
      try
      {
        if (!cancelToken.IsCancellationRequested && Message is not null)
          return await RepeatWhileUndecided(cancelToken,
            CheckFileUploads,
            CheckUserFileWarnings,
            CheckValidation,
            CheckViolations,
            CheckShowSendConfirmation,
            CheckIfAllowedToSendWithoutMelvimexAsync);
      }
      catch (Exception ex)
      {
        _melvimexLogReporter.LogException(ex, account: Message?.Account);
      }

      return false;
    }

    private void Message_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      OnPropertyChanged(EPropertyChanged.Message, sender, e);
    }

    /// <summary>
    /// Runs the tests in order and stops at the first result that is not true, so it returns true
    /// only when every test returns true. A null restarts the whole list: for example, true, true,
    /// null runs the first test again, and a later pass of all true returns true.
    /// </summary>
    private async Task<bool> RepeatWhileUndecided(
      CancellationToken cancelToken,
      params Func<CancellationToken, Task<bool?>>[] tests)
    {
      bool? result = null;

      while (!result.HasValue)
      {
        foreach (var test in tests)
        {
          try
          {
            _melvimexLogReporter.LogMessage($"Awaiting {test.Method.Name}", ELogLevel.Info);
            result = await test(cancelToken);
          }
          catch (TaskCanceledException)
          {
            _melvimexLogReporter.LogMessage($"Task has been cancelled", ELogLevel.Info);
            // A canceled await ends both loops with false, because the while condition now sees a
            // value.
            result = false;

            break;
          }

          if (result != true)
            break;
        }
      }

      return result ?? false;
    }

    private async Task<bool> DoSendWithMelvimex(CancellationToken cancelToken)
    {
      try
      {
        if (!cancelToken.IsCancellationRequested && Message is not null)
          return await RepeatWhileUndecided(cancelToken,
            CheckFileUploads,
            CheckUserFileWarnings,
            CheckValidation,
            CheckViolations,
            CheckShowSendConfirmation,
            Call_SendToMelvimex);
      }
      catch (Exception ex)
      {
        _melvimexLogReporter.LogException(ex, account: Message?.Account);
      }

      return false;
    }

    private async Task<bool> StartWork(Func<CancellationToken, Task<bool>> work, ISender sender)
    {
      // The field is read without the lock, and a refusal is logged and returns false without
      // touching the cancellation state.
      if (_running)
      {
        MelvimexCore.Get<ILogger>().LogMessage("MelvimexSender is already running!", ELogLevel.Info);

        return false;
      }

      Running = true;
      var workResult = false;

      // The ISender is given this instance before any step runs.
      sender.SetSender(this);

      try
      {
        lock (_cancelLock)
        {
          _cancelSource = new CancellationTokenSource();

          // A Cancel received while idle pre-cancels the new token, so the first step returns
          // false at once.
          if (_canceled)
            _cancelSource.Cancel();
        }

        // The continuation clears the cancel flag when the work ends, so a Cancel during this run
        // does not carry over to the next one, and it passes on the work's boolean result.
        workResult = await work.Invoke(_cancelSource.Token)
          .ContinueWith(
            t =>
            {
              lock (_cancelLock)
                _canceled = false;

              Running = false;
              return t.IsCompleted && t.GetAwaiter().GetResult();
            }
          );
      }
      catch (Exception ex)
      {
        // Exceptions are logged and leave workResult false.
        MelvimexCore.Get<ILogger>().LogException(ex, account: Message?.Account);
      }

      // Repeated here so Running is also reset when an exception skipped the continuation.
      Running = false;

      return workResult;
    }

    private async Task<bool> ValidateMailSubmission(CancellationToken cancelToken)
    {
      try
      {
        if (!cancelToken.IsCancellationRequested && Message is not null)
          return await RepeatWhileUndecided(cancelToken,
            CheckFileUploads,
            CheckUserFileWarnings,
            CheckValidation,
            CheckViolations,
            CheckShowSendConfirmation,
            Call_SendWithMailSubmission);
      }
      catch (Exception ex)
      {
        _melvimexLogReporter.LogException(ex, account: Message?.Account);
      }

      return false;
    }
  }

}
