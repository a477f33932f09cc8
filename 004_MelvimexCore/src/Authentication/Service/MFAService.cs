/*
 * Lists a user's multi-factor options, triggers a chosen factor and checks the code the user
 * enters, with each call authorized by an access token. GetMFAOptions turns each server factor
 * into an MFAOption, whose localized description, label and placeholder come from the three
 * Generate methods. The other methods take one of those options and post to the endpoint addressed
 * by its Id. Selecting, sending and verifying all post to that same factor endpoint. They differ
 * only in whether a response code is included and how the status is read.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Melvimex.Communication;
using Melvimex.Communication.Api.Models;
using Melvimex.Core.Authentication.Exception;
using Melvimex.Core.Authentication.Model;
using Melvimex.Core.Authentication.Service.Contracts;
using Melvimex.Core.Http.Service.Contracts;
using Melvimex.Http;
using Melvimex.Localization.Provider;
using ApiByUuid = Melvimex.Communication.Api.Resources.Authentication.Multifactor.FactorByUuid;

namespace Melvimex.Core.Authentication.Service
{
    public class MFAService : IMFAInteractionService, IMFACodeVerificationService
    {
        private readonly IApiService _apiService;

        public MFAService(IApiService apiService)
        {
            _apiService = apiService;
        }

        public async Task<Dictionary<string, MFAOption>> GetMFAOptions(Token accessToken)
        {
            var response = await _apiService.Request(
                apiClient => apiClient.Authentication.Multifactor.Get(),
                accessToken);

            if (response.HasOKContent())
            {
                // Options are keyed by factor Id so a caller can look up the user's choice. Two
                // factors with the same Id would make ToDictionary throw an ArgumentException.
                return response
                    .ContentOK
                    .Factors
                    .ToDictionary(
                        f => f.Id,
                        f => new MFAOption(
                            f.Id,
                            GenerateFactorDescription(f),
                            GenerateFactorChallengeLabel(f),
                            GenerateFactorChallengePlaceholder(f),
                            f.ChallengeInformation,
                            f.FactorType));

            }

            // Any response without OK content, whatever its status, is reported as a retrieval
            // failure.
            throw new MFAOptionsRetrievalException(MFACodeRetrievalReason.Failed);
        }

        public async Task SelectMFAOption(MFAOption mfaOption, Token accessToken)
        {
            var response = await _apiService.Request(
                apiClient => apiClient.Authentication.Multifactor.FactorByUuid.Post(mfaOption.Id, new ApiByUuid.PostRequestParameter()),
                accessToken);

            // A 202 Accepted reply counts as a successful selection even when IsOK does not report
            // it.
            if (!response.IsOK && response.StatusCode != HttpStatusCode.Accepted)
            {
                throw new MFAOptionSelectionException();
            }
        }

        public async Task SendCode(MFAOption mfaOption, Token accessToken)
        {
            var response = await _apiService.Request(
                apiClient => apiClient.Authentication.Multifactor.FactorByUuid.Post(mfaOption.Id, new ApiByUuid.PostRequestParameter()),
                accessToken);

            // This posts the same empty request as SelectMFAOption but turns 202 Accepted into an
            // exception with reason Queued. A queued send therefore reaches callers as an
            // MFACodeSendException rather than as a normal return. This check runs before the IsOK
            // check.
            if (response.StatusCode == HttpStatusCode.Accepted)
            {
                throw new MFACodeSendException(MFACodeSendReason.Queued);
            }

            if (!response.IsOK)
            {
                throw new MFACodeSendException(MFACodeSendReason.Failed);
            }
        }

        public async Task VerifyCode(MFAOption mfaOption, string code, Token accessToken)
        {
            var response = await _apiService.Request(
                apiClient => apiClient.Authentication.Multifactor.FactorByUuid.Post(mfaOption.Id, new ApiByUuid.PostRequestParameter { Response = code }),
                accessToken);

            // Verification passes only when the reply has OK content and does not still demand
            // MFA. A null MfaRequired is treated as satisfied, the same as false.
            if (!response.HasOKContent())
            {
                throw new MFACodeVerificationException();
            }

            if (response.ContentOK.MfaRequired == true)
            {
                throw new MFACodeVerificationException();
            }
        }

        /// <summary>
        /// SMS factors get ChallengeInformation formatted in as argument 0 of the localized text,
        /// and TOTP uses fixed text. Any other type gets an empty description, whereas the label
        /// and placeholder methods return null for it.
        /// </summary>
        private string GenerateFactorDescription(AuthFactor factor)
        {
            switch (factor.FactorType)
            {
                case EFactorType.Sms:
                    return string.Format(ResourceProvider.GetString("melvimexLoginDialogFactorSMSCode_Text"), factor.ChallengeInformation);
                case EFactorType.Rfc6238Totp:
                    return ResourceProvider.GetString("melvimexLoginDialogFactorTOTPCode_Text");
                default:
                    return string.Empty;
            }
        }

        private string GenerateFactorChallengeLabel(AuthFactor factor)
        {
            switch (factor.FactorType)
            {
                case EFactorType.Sms:
                    return string.Format(ResourceProvider.GetString("melvimexLoginDialogFactorChallengeSMSCode_Text"), factor.ChallengeInformation);
                case EFactorType.Rfc6238Totp:
                    return ResourceProvider.GetString("melvimexLoginDialogFactorChallengeTOTPCode_Text");
                default:
                    return null;
            }
        }

        /// <summary>
        /// Placeholders use fixed text for both known types and never include the challenge
        /// information.
        /// </summary>
        private string GenerateFactorChallengePlaceholder(AuthFactor factor)
        {
            switch (factor.FactorType)
            {
                case EFactorType.Sms:
                    return ResourceProvider.GetString("melvimexLoginDialogVerificationPlaceholderSMSCode_Text");
                case EFactorType.Rfc6238Totp:
                    return ResourceProvider.GetString("melvimexLoginDialogVerificationPlaceholderTOTPCode_Text");
                default:
                    return null;
            }
        }
    }
}
