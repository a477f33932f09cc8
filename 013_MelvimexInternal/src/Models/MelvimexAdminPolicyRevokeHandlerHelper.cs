using Melvimex.Common.Model.Contracts;
using Melvimex.Core.Organization.Model.Contracts;
using Melvimex.Internal.Models.Interfaces;

namespace Melvimex.Internal.Models
{
    /// <summary>
    /// One per account: relays the account's admin revoke/delete policy changes to the messages that
    /// listen to it, and records which class hooked it in the account's AdminPolicyEventHandlerInClass.
    /// </summary>
    public class MelvimexAdminPolicyRevokeHandlerHelper : MelvimexBase, IMelvimexAdminPolicyRevokeHandlerHelper
    {
        private readonly IMelvimexMessageOutlookEmail _message;
        private readonly string _className;

        public MelvimexAdminPolicyRevokeHandlerHelper(IMelvimexMessageOutlookEmail message, string className)
        {
            _message = message;
            _className = className;
            UpdatePropertyChangedEvents();
        }

        public void UpdatePropertyChangedEvents()
        {
            var account = _message.Account;
            IMelvimexBase policy = account.AdminPolicyRevokeDelete;
            policy.PropertyChanged -= Relay_PropertyChanged;
            policy.PropertyChanged += Relay_PropertyChanged;

            if (!account.AdminPolicyEventHandlerInClass.Contains(_className))
            {
                account.AdminPolicyEventHandlerInClass.Add(_className);
            }
        }
    }
}
