using System;
using System.Threading.Tasks;
using Melvimex.Communication;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Resources.Organization.MessageExpirationPolicy;
using Melvimex.Core.Http.Service.Contracts;
using Melvimex.Core.Organization.Model;
using Melvimex.Core.Organization.Model.Contracts;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Model;
using Melvimex.Common.Model.Contracts;
using Melvimex.Common.Utils;
using Melvimex.Internal.WPF.Custom;
using static System.Math;

namespace Melvimex.Internal.Models
{
    /// <summary>
    /// Caches one organisation's expiry policy per instance, but the lock is static, so refreshes
    /// from every account run one at a time.
    /// </summary>
    public class MelvimexAdminPolicyRevokeDelete : MelvimexBase, IMelvimexAdminPolicyRevokeDelete
    {
        public MelvimexAdminPolicyRevokeDelete(IMelvimexAccount account)
        {
            _account = account;
        }

        /// <summary>
        /// Returns the current policy
        /// </summary>
        public Task<AdminPolicyStructure> AdminPolicyExpiration
        {
            get => GetAdminPolicy();
        }

        /// <summary>
        /// Tries to retrieve the admin policy from the server
        /// or retrieve the locally stored/updated policy
        /// when the process is invalid it uses a fallback policy
        /// and triggers the internal logger
        /// 
        /// this function does handle a internal/global locking so no thread locking is needed
        /// </summary>
        private async Task<AdminPolicyStructure> GetAdminPolicy()
        {
            if (string.IsNullOrWhiteSpace(_account?.Profile?.OrganizationName))
            {
                //if the account settings are invalid, return no policy
                // this does also occurs when the accounts does not exists
                // this is not 'cached' due if no organization name is set, it is assumed to
                // be a invalid account, when the account changes it the policy should update itselves instantly
                return null;
            }

            // fast eval
            if (!PolicyRefreshPeriodExpired)
            {
                // May still be null if a refresh lands between the check and this read; callers
                // must accept a null policy.
                return _adminPolicyExpiration;
            }

            using SimpleAsyncLock.UnLocker unLock = await _syncLock.LockAsync();

            AdminPolicyStructure returnValue = null;
            try
            {
                GetResponse response = await MelvimexCore.Get<IApiService>()
                    .Request(x => x.Organization.MessageExpirationPolicy.Get(), _account);

                // A policy without automatic scheduled expiration is treated like a failed fetch
                // and replaced by the default below.
                if (response.HasOKContent() && response.ContentOK.AutomaticScheduledExpiration)
                {
                    returnValue = new AdminPolicyStructure
                    {
                        AutomaticScheduledExpiration = true,
                    };

                    // Without defaults the policy keeps automatic expiration but leaves the
                    // default action and duration unset.
                    if(response.ContentOK.Defaults != null)
                    {
                        returnValue.DefaultAction = DateTimeOffsetHelper.FromAPIEnum(response.ContentOK.Defaults.Action);
                        returnValue.DefaultDuration = DateTimeOffsetHelper.DateTimeOffsetToTimeConstruct(response.ContentOK.Defaults.Duration);
                    }

                    SetAdminRevokePolicy(returnValue);
                    return _adminPolicyExpiration;
                }
            }
            catch (Exception e)
            {
                // Logged at Debug only, so a failing server is quiet and each caller just gets the
                // fallback.
                MelvimexCore.Get<ILogger>().LogException(e, Common.Types.ELogLevel.Debug);
                //note: we do not want to break the UI when the admin-policy fetching process fails
                // we do not throw an exception here since the functionality is almost not directly involved with any user input
            }

            // fallback to the default
            returnValue = new AdminPolicyStructure
            {
                DefaultAction = Messages.ExpirationMethod.Delete,
                DefaultDuration = DateTimeOffsetHelper.GetTimeConstruct(30, TimeConstructType.Day),
            };
            // The fallback also stamps the update time, so a failing server is asked again only
            // after the minimum interval.
            SetAdminRevokePolicy(returnValue);

            return _adminPolicyExpiration;

        }

        /// <summary>
        /// Checks the period when the admin-policy should be re-fetched from the server
        /// </summary>
        private bool PolicyRefreshPeriodExpired
        {
            get
            {
                if (!_lastUpdateRevokeDeleteAdminPolicy.HasValue)
                {
                    return true;
                }

                // Uses local time, so a clock change can shorten or stretch the wait.
                return DateTime.Now - _lastUpdateRevokeDeleteAdminPolicy > Common.Resources.MinimumTimeBetweenRevokeDeleteUpdating;
            }
        }

        public void SetAdminRevokePolicy(AdminPolicyStructure policyToSet)
        {
            // Raises the change event only when the value really differs, so listeners are not
            // woken by each refresh with the same policy.
            if (_adminPolicyExpiration == null && policyToSet != null ||
                _adminPolicyExpiration?.Equals(policyToSet) == false)
            {
                _adminPolicyExpiration = policyToSet;
                OnPropertyChanged(EPropertyChanged.AdminPolicyExpiration);
            }
            // Set even when nothing changed; the refresh interval counts from the last attempt.
            _lastUpdateRevokeDeleteAdminPolicy = DateTime.Now;
        }

        static readonly SimpleAsyncLock _syncLock = new SimpleAsyncLock();
        private readonly IMelvimexAccount _account;
        private DateTime? _lastUpdateRevokeDeleteAdminPolicy = null;
        private AdminPolicyStructure _adminPolicyExpiration = null;
    }
}
