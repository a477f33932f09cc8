/*
 * Holds a user's profile fields and fills them from the profile API on demand. The registration
 * constructor seeds the fields directly and marks the profile loaded. The account-only constructor
 * leaves the fields null until LoadProfile succeeds. LoadProfile returns the same instance on
 * every path, and a failed or non-OK request keeps the previous values.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Melvimex.Accounts;
using Melvimex.Common;
using Melvimex.Common.Utils;
using Melvimex.Communication;
using Melvimex.Communication.Api.Resources.Profile;
using Melvimex.Core.Config;
using Melvimex.Core.Http.Service.Contracts;
using Melvimex.Http;
using Melvimex.Internal.Models.Interfaces;

namespace Melvimex.Internal.Models
{
    public class MelvimexProfile : MelvimexBase, IMelvimexProfile
    {
        private readonly IMelvimexAccount _account;
        private readonly SimpleAsyncLock _reloadLock = new SimpleAsyncLock();
        /// <summary>
        /// Becomes true only after every field has been filled, either by the registration
        /// constructor or by an OK response; LoadProfile checks it to skip repeat requests.
        /// </summary>
        private bool _isLoaded = false;

        public string FullName { get; private set; }

        public string Language { get; private set; }

        public string NickName { get; private set; }

        public string OrganizationName { get; private set; }

        public string OrganizationPictureURL { get; private set; }

        public string PhoneNumber { get; private set; }

        public string PictureURL { get; private set; }

        public MelvimexProfile(IMelvimexAccount account)
        {
            _account = account;
        }

        /// <summary>
        /// Used in the login registration process.
        /// </summary>
        public MelvimexProfile(string fullName, string nickName, string phoneNumber, string language, string organizationName, string organizationLogo, string picture, IMelvimexAccount account) : this(account)
        {
            FullName = fullName;
            NickName = nickName;
            PhoneNumber = phoneNumber;
            Language = language;
            OrganizationName = organizationName;
            OrganizationPictureURL = organizationLogo;
            // A relative picture path is combined with the configured API base address; an
            // absolute picture address replaces the base entirely.
            Uri melvimexUrl = new Uri(SystemConfigurationFacade.CurrentValue.MelvimexApi);
            PictureURL = new Uri(melvimexUrl, picture).ToString();

            _isLoaded = true;
        }

        public async Task<IMelvimexProfile> LoadProfile(bool forceReload = false)
        {
            // A null account falls through to true via the null-coalescing default, so it is
            // treated like a delegated account and no request is made.
            if (_account?.IsDelegated ?? true)
            {
                return this;
            }

            if (!forceReload && _isLoaded)
            {
                return this;
            }

            try
            {
                // The account is cast to ITokenOwner for the request; if the cast fails, the
                // InvalidCastException lands in the general catch below.
                GetResponse response = await MelvimexCore.Get<IApiService>().Request(apiClient => apiClient.Profile.Get(), (ITokenOwner)_account);
                if (response.HasOKContent())
                {
                    FullName = response.ContentOK.FullName;
                    NickName = response.ContentOK.NickName;
                    PhoneNumber = response.ContentOK.PhoneNumber;
                    Language = response.ContentOK.Language;
                    OrganizationName = response.ContentOK.OrganizationName;
                    OrganizationPictureURL = response.ContentOK.OrganizationLogo;
                    Uri melvimexUrl = new Uri(SystemConfigurationFacade.CurrentValue.MelvimexApi);
                    PictureURL = new Uri(melvimexUrl, response.ContentOK.Picture).ToString();

                    // Only set on OK content, so a non-OK response leaves the flag unchanged and a
                    // later call tries again.
                    _isLoaded = true;
                }
            }
            catch (InvalidOperationException e) when (e.Message.StartsWith("This API call is secured with OAuth"))
            {
                _melvimexLogReporter.LogException(e, Common.Types.ELogLevel.Info, _account, false, nameof(LoadProfile), 103);
            }
            catch (Exception e)
            {
                _melvimexLogReporter.LogException(e, Common.Types.ELogLevel.Error, _account, false, nameof(LoadProfile), 107);
            }

            return this;
        }
    }
}
