/*
 * Checks RetryManager's policies: the result policies retry while the call returns its type's
 * default value, and the exception policy retries only some exception types. The constructor puts
 * a logger in the shared locator when none is there.
 */
using System;
using System.IO;
using System.Net.Http;
using Melvimex.Common;
using Melvimex.Internal;
using Melvimex.Internal.Utils;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Melvimex.Tests.Internal
{
    /// <summary>
    /// Part 013 (Melvimex.Internal): the retry rules the backend calls rest on (the image caches need WPF, which does not load here).
    /// </summary>
    public class RetryManagerTests
    {
        public RetryManagerTests()
        {
#pragma warning disable CS0618
            if (MelvimexCore.Get<Melvimex.Common.Interfaces.ILogger>() == null)
            {
                MelvimexCore.Set<Melvimex.Common.Interfaces.ILogger>(new MelvimexLoggerFacade(NullLoggerFactory.Instance));
            }
#pragma warning restore CS0618
        }

        [Fact]
        public void Result_policy_retries_while_the_result_is_default_and_returns_the_first_real_one()
        {
            var calls = 0;
            // The call returns null twice and then a value, so the policy stops at the third call
            // and returns that value.
            var result = new RetryManager().GetPolicyForResultHandlingWithInterval<string>(5, 0)
                .Execute(() => ++calls < 3 ? null : "session");

            Assert.Equal("session", result);
            Assert.Equal(3, calls);
        }

        [Fact]
        public void Bounded_result_policy_gives_up_after_its_retries_and_treats_zero_as_no_result()
        {
            var calls = 0;
            // With 2 retries and a call that always returns 0, the policy makes 1 + 2 = 3 calls
            // and then returns 0 rather than throwing.
            var result = new RetryManager().GetPolicyForResultHandlingWithInterval<int>(2, 0)
                .Execute(() => { calls++; return 0; });

            Assert.Equal(0, result);
            Assert.Equal(3, calls);
        }

        [Fact]
        public void Exception_policy_retries_network_failures_and_lets_other_exceptions_through_at_once()
        {
            var policy = new RetryManager().GetPolicyForExceptionHandling<IOException>(1, isLinear: true);

            var calls = 0;
            // ArgumentException is not retried: one call, then it is rethrown.
            // HttpRequestException is retried once although the type argument is IOException,
            // giving two calls before it is rethrown.
            Assert.Throws<ArgumentException>(() => policy.Execute(() => { calls++; throw new ArgumentException(); }));
            Assert.Equal(1, calls);

            calls = 0;
            Assert.Throws<HttpRequestException>(() => policy.Execute(() => { calls++; throw new HttpRequestException(); }));
            Assert.Equal(2, calls);
        }
    }
}
