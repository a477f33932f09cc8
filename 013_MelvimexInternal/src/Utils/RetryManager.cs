/*
 * Builds Polly retry policies. Exception policies retry on the given exception type plus
 * HttpRequestException and WebException. Result policies retry while the delegate returns the
 * type's default value. Delays come from CalculateSleepDuration, which gives either 2 to the power
 * of the attempt number in seconds or one second, or from a fixed interval. The Forever variants
 * never give up; counted ones stop after retryCount retries.
 */
using Polly;
using Polly.Retry;
using System;
using System.Net;
using System.Net.Http;
using Melvimex.Common;
using Melvimex.Common.Types;
using Melvimex.Core.Time.Extensions;
using Melvimex.OfficePlugin.Legacy;

namespace Melvimex.Internal.Utils
{
	public sealed class RetryManager : IRetryManager
	{
		public const int DEFAULT_RETRY_COUNT = 5;

		/// <summary>
		/// 30 retries with 1 second interval in between. ~ 30 seconds
		/// </summary>
		public const int FIXED_INTERVAL_RETRY_COUNT = 30;

		private const int EXPONENTIAL_BACKOFF_BASE = 2;
		private const int LINEAR_BACKOFF_IN_SECONDS = 1;

		private static TimeSpan CalculateSleepDuration(int retryAttempt, int? retryCount = null, bool isLinear = false)
		{
            // Logs "n/count" for counted policies and just "n" for the forever ones.
            var retryLog = retryCount != null ? $"{retryAttempt}/{retryCount}" : $"{retryAttempt}";

            MelvimexCore.Get<Common.Interfaces.ILogger>().LogMessage($"Policy retry {retryLog}.");

			// Exponential: attempt 1 gives 2 s, attempt 3 gives 8 s and attempt 10 gives 1024 s,
			// with no cap; linear is always 1 s, and either value then goes through
			// Randomize(0.25).
			var backOff = isLinear ? LINEAR_BACKOFF_IN_SECONDS : Math.Pow(EXPONENTIAL_BACKOFF_BASE, retryAttempt);
			return TimeSpan.FromSeconds(backOff).Randomize(0.25);
		}

		public Policy GetPolicyForExceptionHandling<TException>(bool isLinear = false)
			where TException : Exception
		{
			// Each handled failure is logged at Warn before the sleep; listed exception types
			// never escape this policy, only other types do.
			return Policy
				.Handle<TException>()
				.Or<HttpRequestException>()
				.Or<WebException>()
				.WaitAndRetryForever(
					retryAttempt => CalculateSleepDuration(retryAttempt, isLinear: isLinear),
					(exception, timeSpan) =>
					{
						MelvimexCore.Get<Common.Interfaces.ILogger>().LogException(exception, ELogLevel.Warn);
					}
				);
		}

		public Policy GetPolicyForExceptionHandling<TException>(int retryCount, bool isLinear = false)
			where TException : Exception
		{
			// After retryCount retries the last handled exception is rethrown; only the attempt
			// message from CalculateSleepDuration is logged along the way.
			return Policy.Handle<TException>()
				.Or<HttpRequestException>()
				.Or<WebException>()
						.WaitAndRetry(
							retryCount: retryCount,
							retryAttempt => CalculateSleepDuration(retryAttempt, retryCount, isLinear)
						);
		}

		public AsyncPolicy GetAsyncPolicyForExceptionHandling<TException>(bool isLinear = false)
			where TException : Exception
		{
			return Policy
				.Handle<TException>()
				.Or<HttpRequestException>()
				.Or<WebException>()
				.WaitAndRetryForeverAsync(
					retryAttempt => CalculateSleepDuration(retryAttempt, isLinear: isLinear),
					(exception, timeSpan) =>
					{
						MelvimexCore.Get<Common.Interfaces.ILogger>().LogException(exception, ELogLevel.Warn);
					}
				);
		}

		public AsyncPolicy<T> GetAsyncPolicyForResultHandling<T>(bool isLinear = false)
		{
			return Policy
				.HandleResult<T>(default)
				.WaitAndRetryForeverAsync(
					retryAttempt => CalculateSleepDuration(retryAttempt, isLinear: isLinear),
					(result, timeSpan) =>
					{
						ProcessResult(result, timeSpan);
					}
				);
		}

		public Policy<T> GetPolicyForResultHandling<T>(bool isLinear = false)
		{
			return Policy
				.HandleResult<T>(default)
				.WaitAndRetryForever(
					retryAttempt => CalculateSleepDuration(retryAttempt, isLinear: isLinear),
					(result, timeSpan) =>
					{
						ProcessResult(result, timeSpan);
					}
				);
		}

		public AsyncPolicy<T> GetAsyncPolicyForResultHandling<T>(int retryCount, bool isLinear = false)
		{
			return Policy
				.HandleResult<T>(default)
				.WaitAndRetryAsync(
					retryCount: retryCount,
					retryAttempt => CalculateSleepDuration(retryAttempt, retryCount, isLinear),
					(result, timeSpan) =>
					{
						ProcessResult(result, timeSpan);
					}
				);
		}

		public Policy<T> GetPolicyForResultHandling<T>(int retryCount, bool isLinear = false)
		{
			return Policy
				.HandleResult<T>(default)
				.WaitAndRetry(
					retryCount: retryCount,
					retryAttempt => CalculateSleepDuration(retryAttempt, retryCount, isLinear),
					(result, timeSpan) =>
					{
						ProcessResult(result, timeSpan);
					}
				);
		}

		public Policy<T> GetPolicyForResultHandlingWithFixedInterval<T>(int retryCount)
		{
			return Policy
				.HandleResult<T>(default)
				.WaitAndRetry(
					retryCount: retryCount,
					_ => _interval,
					(result, timeSpan) =>
					{
						ProcessResult(result, timeSpan);
					}
				);
		}

		public Policy<T> GetPolicyForResultHandlingWithInterval<T>(int retryCount, int intervalInSeconds)
		{
			return Policy
				.HandleResult<T>(default)
				.WaitAndRetry(retryCount: retryCount, _ => TimeSpan.FromSeconds(intervalInSeconds), (result, timeSpan) =>
				{
					ProcessResult(result, timeSpan);
				});
		}

		public Policy<T> GetPolicyForResultHandlingWithInterval<T>(int intervalInSeconds)
		{
			return Policy
				.HandleResult<T>(default)
				.WaitAndRetryForever(_ => TimeSpan.FromSeconds(intervalInSeconds), (result, timeSpan) =>
				{
					ProcessResult(result, timeSpan);
				});
		}

		private bool IsDefault<T>(T value)
		{
			// The null check comes first so Equals is never called on a null reference.
			return value == null || value.Equals(default(T));
		}

		private void ProcessResult<T>(DelegateResult<T> result, TimeSpan timeSpan)
		{
			if (result == null)
			{
				return;
			}

			// Frame 1 is the method that called ProcessResult, which is the policy's retry
			// callback, not the code that executes the policy.
			var invokingMethodName = new System.Diagnostics.StackTrace().GetFrame(1).GetMethod().Name;

			// Logs the attempt with its next delay and, when the outcome carries an exception,
			// logs that exception at Warn.
			if (IsDefault(result.Result))
			{
				MelvimexCore.Get<Common.Interfaces.ILogger>()
					.LogMessage(
						$"Policy retry attempt for '{invokingMethodName}' returned: {result.Result}. Next potential attempt in {timeSpan.TotalSeconds} seconds.");

				if (result.Exception != null)
				{
					MelvimexCore.Get<Common.Interfaces.ILogger>().LogException(result?.Exception, ELogLevel.Warn);
				}
			}
		}

		private TimeSpan _interval = TimeSpan.FromSeconds(LINEAR_BACKOFF_IN_SECONDS);
	}
}
