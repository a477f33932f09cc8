/*
 * Mutable session snapshot. AccountSessionProvider reads only IsCurrent and treats a null or
 * non-current session as needing re-sign-in.
 */
using System;
using System.Net.Http.Headers;
using Melvimex.Communication.Api.Resources.Sessions.Current;

namespace Melvimex.Core.Authentication.Model
{
    public class Session
    {
        public bool IsCurrent { get; set; }
        public bool MfaRequired { get; set; }
        public TimeSpan ExpiresIn { get; set; }
    }
}
