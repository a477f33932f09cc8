/*
 * Builds Polly retry policies of two kinds. Exception policies retry on TException,
 * HttpRequestException or WebException. Result policies retry while the delegate returns
 * default(T), which is null for references, 0 for numbers and false for bool. Waits come from
 * CalculateSleepDuration (exponential by default, 1 second when linear), from a fixed 1-second
 * interval or from a caller-given interval. Each policy retries either a given number of times or
 * forever, and result retries are reported through ProcessResult.
 */
using System;
using Polly;
using Polly.Retry;
using Melvimex.Common;
using Melvimex.Common.Types;
using Melvimex.OfficePlugin.Legacy;
using System.Diagnostics;
using Melvimex.Common.Interfaces;
using Melvimex.Core.Time.Extensions;

namespace Melvimex.Internal.Utils
{
  public sealed class RetryManager : IRetryManager
  {
    public const int DEFAULT_RETRY_COUNT = 5;
    public const int FIXED_INTERVAL_RETRY_COUNT = 30;

    private const int EXPONENTIAL_BACKOFF_BASE = 2;

    private const int LINEAR_BACKOFF_IN_SECONDS = 1;

    /// <summary>
    /// Fixed one-second wait used by GetPolicyForResultHandlingWithFixedInterval.
    /// </summary>
    private TimeSpan _interval = TimeSpan.FromSeconds(LINEAR_BACKOFF_IN_SECONDS);

    public Polly.Policy GetPolicyForExceptionHandling<TException>(bool isLinear = false) where TException : Exception
    {
      // Retries without limit and logs each caught exception as a warning before the wait.
      return Policy.Handle<TException>()
        .Or<System.Net.Http.HttpRequestException>()
        .Or<System.Net.WebException>()
        .WaitAndRetryForever(retryAttempt => CalculateSleepDuration(retryAttempt, isLinear: isLinear),
        (exception, timeSpan) =>
        {
          MelvimexCore.Get<ILogger>().LogException(exception, ELogLevel.Warning);
        });
    }

    public Policy GetPolicyForExceptionHandling<TException>(int retryCount, bool isLinear = false) where TException : Exception
    {
      // Has no retry callback, so only the attempt message from CalculateSleepDuration is logged;
      // after retryCount retries the last exception propagates to the caller.
      return Policy.Handle<TException>()
        .Or<System.Net.Http.HttpRequestException>()
        .Or<System.Net.WebException>()
        .WaitAndRetry(retryCount, retryAttempt => CalculateSleepDuration(retryAttempt, retryCount, isLinear));
    }

    public AsyncPolicy GetAsyncPolicyForExceptionHandling<TException>(bool isLinear = false) where TException : Exception
    {
      return Policy.Handle<TException>()
        .Or<System.Net.Http.HttpRequestException>()
        .Or<System.Net.WebException>()
        .WaitAndRetryForeverAsync(retryAttempt => CalculateSleepDuration(retryAttempt, isLinear: isLinear),
        (exception, timeSpan) =>
        {
          MelvimexCore.Get<ILogger>().LogException(exception, ELogLevel.Warning);
        });
    }

    public AsyncPolicy<T> GetAsyncPolicyForResultHandling<T>(bool isLinear = false)
    {
      // A result equal to default(T) triggers another attempt, so with unlimited retries a
      // delegate that keeps returning it never completes.
      return Policy<T>.HandleResult(default(T)).WaitAndRetryForeverAsync(retryAttempt => CalculateSleepDuration(retryAttempt, isLinear: isLinear),
        (result, timeSpan) =>
        {
          ProcessResult(result, timeSpan);
        });
    }

    public Polly.Policy<T> GetPolicyForResultHandling<T>(bool isLinear = false)
    {
      return Policy<T>.HandleResult(default(T)).WaitAndRetryForever(retryAttempt => CalculateSleepDuration(retryAttempt, isLinear: isLinear),
        (result, timeSpan) =>
        {
          ProcessResult(result, timeSpan);
        });
    }

    public AsyncPolicy<T> GetAsyncPolicyForResultHandling<T>(int retryCount, bool isLinear = false)
    {
      return Policy<T>.HandleResult(default(T)).WaitAndRetryAsync(retryCount,
        retryAttempt => CalculateSleepDuration(retryAttempt, retryCount, isLinear),
        (result, timeSpan) =>
        {
          ProcessResult(result, timeSpan);
        });
    }

    public Polly.Policy<T> GetPolicyForResultHandling<T>(int retryCount, bool isLinear = false)
    {
      // After retryCount retries the last result, which may still be default(T), is returned to
      // the caller.
      return Policy<T>.HandleResult(default(T)).WaitAndRetry(retryCount,
          retryAttempt => CalculateSleepDuration(retryAttempt, retryCount, isLinear),
          (result, timeSpan) =>
          {
            ProcessResult(result, timeSpan);
          });
    }

    public Polly.Policy<T> GetPolicyForResultHandlingWithFixedInterval<T>(int retryCount)
    {
      return Policy<T>.HandleResult(default(T)).WaitAndRetry(retryCount,
          retryAttempt => _interval,
          (result, timeSpan) =>
          {
            ProcessResult(result, timeSpan);
          });
    }

    public Polly.Policy<T> GetPolicyForResultHandlingWithInterval<T>(int retryCount, int intervalInSeconds)
    {
      return Policy<T>.HandleResult(default(T)).WaitAndRetry(retryCount,
            retryAttempt => TimeSpan.FromSeconds(intervalInSeconds),
            (result, timeSpan) =>
            {
              ProcessResult(result, timeSpan);
            });
    }

    public Polly.Policy<T> GetPolicyForResultHandlingWithInterval<T>(int intervalInSeconds)
    {
      return Policy<T>.HandleResult(default(T)).WaitAndRetryForever(
            retryAttempt => TimeSpan.FromSeconds(intervalInSeconds),
            (result, timeSpan) =>
            {
              ProcessResult(result, timeSpan);
            });
    }

    private bool IsDefault<T>(T value)
    {
      // Checking null first avoids calling Equals on a null reference; otherwise the result is
      // compared with its type's default.
      return value == null || value.Equals(default(T));
    }

    private static TimeSpan CalculateSleepDuration(int retryAttempt, int? retryCount = null, bool isLinear = false)
    {
      // Formats the attempt as "3/5" when a count is known, or just "3" for unlimited policies.
      var attemptInfo = retryCount.HasValue ? $"{retryAttempt}/{retryCount}" : $"{retryAttempt}";
      MelvimexCore.Get<ILogger>().LogMessage($"Policy retry {attemptInfo}.", ELogLevel.Debug);
      // Polly counts attempts from 1, so five exponential retries wait 2, 4, 8, 16 and 32 seconds
      // before Randomize, while linear waits stay at 1 second.
      double sleepDurationInSeconds = isLinear ? LINEAR_BACKOFF_IN_SECONDS : Math.Pow(EXPONENTIAL_BACKOFF_BASE, retryAttempt);
      return TimeSpan.FromSeconds(sleepDurationInSeconds).Randomize(0.25);
    }

    private void ProcessResult<T>(DelegateResult<T> result, TimeSpan timeSpan)
    {
      if (result == null)
      {
        // quietly return
        return;
      }

      var stackTrace = new StackTrace();
      // Frame 1 is the method one level above ProcessResult on the current stack.
      var method = stackTrace.GetFrame(1).GetMethod().Name;
      // Only default results are logged, together with any exception carried by the outcome.
      if (IsDefault(result.Result))
      {
        MelvimexCore.Get<ILogger>().LogMessage($"Policy retry attempt for '{method}' returned: {result.Result}. Next potential attempt in {timeSpan.TotalSeconds} seconds.", ELogLevel.Debug);

        if (result.Exception != null)
        {
          MelvimexCore.Get<ILogger>().LogException(result?.Exception);
        }
      }
    }
  }
}
