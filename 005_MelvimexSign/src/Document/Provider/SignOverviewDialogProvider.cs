/*
 * Hands out the sign overview window for an account and leaves its creation entirely to the dialog
 * factory.
 */
using Melvimex.Accounts;
using Melvimex.Presentation.Dialog;
using Melvimex.Sign.Presentation.Factory.Contracts;

namespace Melvimex.Sign.Document.Provider
{
    public class SignOverviewDialogProvider : ISignOverviewDialogProvider
    {
        private readonly IDialogFactory _dialogFactory;

        public SignOverviewDialogProvider(IDialogFactory dialogFactory)
        {
            _dialogFactory = dialogFactory;
        }

        public System.Windows.Window GetSignOverviewDialog(IAccount account)
        {
            return _dialogFactory.CreateSignOverviewDialog(account);
        }
    }
}
