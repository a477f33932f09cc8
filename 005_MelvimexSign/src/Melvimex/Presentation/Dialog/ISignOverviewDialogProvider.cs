using Melvimex.Accounts;

namespace Melvimex.Presentation.Dialog
{
    /// <summary>
    /// Gives the window with the overview of an account's sign documents.
    /// </summary>
    public interface ISignOverviewDialogProvider
    {
        System.Windows.Window GetSignOverviewDialog(IAccount account);
    }
}
