/*
 * Contract for authenticating an email address by one of three methods: a refresh token, a
 * password, or an authorization code. Each method returns an AuthConfirmation and takes the
 * lifetime to use for the refresh token.
 */
using System;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Models;
using Melvimex.Core.Authentication.Model;
using Melvimex.Http;
using Melvimex.Mail;

namespace Melvimex.Core.Authentication.Service.Contracts
{
    public interface IMultiMethodAuthenticationService
    {
        /// <summary>
        /// grantType defaults to EGrantType.RefreshToken when the caller omits it.
        /// </summary>
        Task<AuthConfirmation> AuthenticateWithToken(EmailAddress emailAddress, Token refreshToken, TimeSpan refreshTokenLifetime, EGrantType grantType = EGrantType.RefreshToken);

        Task<AuthConfirmation> AuthenticateWithPassword(EmailAddress emailAddress, string password, TimeSpan refreshTokenLifetime);

        Task<AuthConfirmation> AuthenticateWithAuthorizationCode(EmailAddress emailAddress, string authorizationCode, TimeSpan refreshTokenLifetime);
    }
}
