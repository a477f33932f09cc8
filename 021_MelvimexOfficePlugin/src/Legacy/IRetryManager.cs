/*
 * Declares factories for Polly retry policies, both synchronous and async, that handle either a
 * given exception type or results of a given type. Overloads without retryCount leave the number
 * of retries to the implementation. The isLinear and interval parameters choose how the waits
 * between attempts are spaced, with intervals given in seconds.
 */
namespace Melvimex.OfficePlugin.Legacy
{
    using Polly;
    using System;

    public interface IRetryManager
    {
        Policy GetPolicyForExceptionHandling<TException>(bool isLinear = false) where TException : Exception;
        Policy GetPolicyForExceptionHandling<TException>(int retryCount, bool isLinear = false) where TException : Exception;
        AsyncPolicy GetAsyncPolicyForExceptionHandling<TException>(bool isLinear = false) where TException : Exception;
        AsyncPolicy<TResult> GetAsyncPolicyForResultHandling<TResult>(bool isLinear = false);
        Policy<TResult> GetPolicyForResultHandling<TResult>(bool isLinear = false);
        AsyncPolicy<TResult> GetAsyncPolicyForResultHandling<TResult>(int retryCount, bool isLinear = false);
        Policy<TResult> GetPolicyForResultHandling<TResult>(int retryCount, bool isLinear = false);
        Policy<TResult> GetPolicyForResultHandlingWithFixedInterval<TResult>(int retryCount);
        Policy<TResult> GetPolicyForResultHandlingWithInterval<TResult>(int retryCount, int intervalInSeconds);
        Policy<T> GetPolicyForResultHandlingWithInterval<T>(int intervalInSeconds);
    }
}
