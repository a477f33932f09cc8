/*
 * Resolves which account an open inspector session sends from. It looks up the session by id,
 * reads the send-using account's SMTP address from the session's mail item, and switches to the
 * draft's sender address when that address fails validation. The resulting address is then wrapped
 * as an EmailAddress and looked up in the account repository.
 */
using Melvimex.Accounts;
using Melvimex.Core.Account.Provider.Contracts;
using Melvimex.Interop.Model.Contracts;
using Melvimex.Interop.Provider.Contracts;
using Melvimex.Mail;
using Melvimex.Office.Interop.Mail;

namespace Melvimex.Core.Account.Provider
{
    using IAccount = Melvimex.Accounts.IAccount;
    public class ActiveAccountProvider : IActiveAccountProvider
    {
        private readonly IInspectorSessionProvider _inspectorSessionProvider;
        private readonly IAccountRepository _accountRepository;
        private readonly ISmtpAddressProvider _smtpAddressProvider;
        private readonly IEmailAddressUtilities _emailAddressUtilities;

        public ActiveAccountProvider(
            IInspectorSessionProvider inspectorSessionProvider,
            IAccountRepository accountRepository,
            ISmtpAddressProvider smtpAddressProvider,
            IEmailAddressUtilities emailAddressUtilities)
        {
            _inspectorSessionProvider = inspectorSessionProvider;
            _accountRepository = accountRepository;
            _smtpAddressProvider = smtpAddressProvider;
            _emailAddressUtilities = emailAddressUtilities;
        }

        /// <summary>
        /// Returns null when the session provider finds no session for the id; otherwise it returns
        /// the repository's lookup result.
        /// </summary>
        public IAccount ByInspectorSessionId(int id)
        {
            IInspectorSession inspectorSession = _inspectorSessionProvider.ById(id);

            if (inspectorSession is null)
            {
                return null;
            }

            return GetFromInspectorSession(inspectorSession);
        }

        private IAccount GetFromInspectorSession(IInspectorSession inspectorSession)
        {
            // Expects the session to carry a mail item with a send-using account set.
            string smtpAddress = inspectorSession.MailItem.SendUsingAccount.SmtpAddress;

            // When validation fails, the sender address comes from the draft itself instead.
            if (!_emailAddressUtilities.IsValidEmailAddress(smtpAddress))
            {
                smtpAddress = _smtpAddressProvider.GetSenderSmtpAddressOfDraft(inspectorSession.MailItem);
            }

            return _accountRepository.Find(new EmailAddress(smtpAddress));
        }
    }
}
