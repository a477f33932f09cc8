/*
 * Drives the session, password and MFA services against a local listener through TestBackend. Each
 * test queues one canned reply with Answer, runs the service call, then awaits the task Answer
 * returned before reading what the listener recorded (method, path or body). The shared token is
 * passed to every call, and a fixed clock pins "now" so expiry arithmetic is exact. Refused or
 * partial replies are expected to surface as each service's own exception type, with a reason
 * where the type carries one.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Models;
using Melvimex.Core.Authentication.Exception;
using Melvimex.Core.Authentication.Model;
using Melvimex.Core.Authentication.Service;
using Melvimex.Core.Time.Service.Contracts;
using Melvimex.Http;
using Xunit;

namespace Melvimex.Tests.Core
{
    /// <summary>
    /// Sign-in services (part 004) against a listener on localhost: session retrieval and password change.
    /// </summary>
    public class AuthenticationTests
    {
        private static readonly Token AccessToken = new Token("eyJa.eyJb.sig", TimeSpan.FromHours(1));

        /// <summary>
        /// Now and UtcNow return the same instant, so times derived from the reply don't depend on
        /// when the test runs.
        /// </summary>
        private sealed class FixedClock : IClockService
        {
            public static readonly DateTimeOffset At = new DateTimeOffset(2026, 1, 1, 12, 0, 0, TimeSpan.Zero);
            public DateTimeOffset Now() => At;
            public DateTimeOffset UtcNow() => At;
        }

        [Fact]
        public async Task Current_session_gives_its_state_and_time_left()
        {
            using var backend = new TestBackend();
            // The reply's refresh expiry lies two hours after the clock's instant and its access
            // expiry five minutes after, so the two hours expected below mean ExpiresIn is counted
            // to the refresh expiry.
            var answered = backend.Answer(HttpStatusCode.OK,
                "{\"id\":\"s-1\",\"isCurrent\":true,\"mfaRequired\":true,\"accessExpiry\":\"2026-01-01T12:05:00+00:00\",\"created\":\"2026-01-01T11:00:00+00:00\",\"refreshExpiry\":\"2026-01-01T14:00:00+00:00\"}");

            var session = await new SessionService(backend, new FixedClock()).GetCurrent(AccessToken);
            // Awaited only after the service call has returned, so the listener's side is finished
            // before its recorded request is checked.
            await answered;

            Assert.True(session.IsCurrent);
            Assert.True(session.MfaRequired);
            Assert.Equal(TimeSpan.FromHours(2), session.ExpiresIn);
            Assert.Equal("GET", backend.Method);
        }

        [Fact]
        public async Task Session_refused_by_the_backend_is_reported_as_unauthorized()
        {
            using var backend = new TestBackend();
            // A 401 reply is expected to map to the Unauthorized reason, not to a general failure.
            var answered = backend.Answer(HttpStatusCode.Unauthorized, "{\"message\":\"expired\"}");

            var exception = await Assert.ThrowsAsync<SessionRetrievalException>(() => new SessionService(backend, new FixedClock()).GetCurrent(AccessToken));
            await answered;

            Assert.Equal(SessionRetrievalErrorReason.Unauthorized, exception.Reason);
        }

        [Fact]
        public async Task Password_change_refused_by_the_backend_throws()
        {
            using var backend = new TestBackend();
            var answered = backend.Answer(HttpStatusCode.BadRequest, "{\"message\":\"old password wrong\"}");

            await Assert.ThrowsAsync<PasswordChangeException>(() => new PasswordService(backend).ChangePassword("old", "new password 1", AccessToken));
            await answered;

            // Even though the call fails, the request body must have carried the new password.
            Assert.Contains("new password 1", backend.Body);
        }

        /// <summary>
        /// Factor shared by the MFA tests; its id f-1 is what SendCode is expected to put at the
        /// end of the request path.
        /// </summary>
        private static readonly MFAOption EmailFactor = new MFAOption("f-1", "E-mail", "Code", "123456", null, EFactorType.Email);

        [Fact]
        public async Task Code_send_that_is_only_queued_is_reported_with_reason_queued()
        {
            using var backend = new TestBackend();
            // A 202 Accepted with an empty body counts as a failure: the code was only queued, not
            // sent.
            var answered = backend.Answer(HttpStatusCode.Accepted, "{}");

            var exception = await Assert.ThrowsAsync<MFACodeSendException>(() => new MFAService(backend).SendCode(EmailFactor, AccessToken));
            await answered;

            Assert.Equal(MFACodeSendReason.Queued, exception.Reason);
            Assert.Equal("POST", backend.Method);
            // TrimEnd allows for a trailing slash on the recorded path.
            Assert.EndsWith("/f-1", backend.Path.TrimEnd('/'));
        }

        [Fact]
        public async Task Code_verification_passes_only_when_no_further_factor_is_required()
        {
            using (var backend = new TestBackend())
            {
                // One listener per reply: mfa_required false lets VerifyCode return normally and
                // the entered code must be in the body, while true makes it throw.
                var answered = backend.Answer(HttpStatusCode.OK, "{\"mfa_required\":false}");
                await new MFAService(backend).VerifyCode(EmailFactor, "424242", AccessToken);
                await answered;
                Assert.Contains("424242", backend.Body);
            }

            using (var backend = new TestBackend())
            {
                var answered = backend.Answer(HttpStatusCode.OK, "{\"mfa_required\":true}");
                await Assert.ThrowsAsync<MFACodeVerificationException>(() => new MFAService(backend).VerifyCode(EmailFactor, "000000", AccessToken));
                await answered;
            }
        }
    }
}
