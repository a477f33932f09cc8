/*
 * Creates WPF windows for the sign feature, one each for signing, preparing and viewing a
 * document, plus one for the sign overview.
 */
using System.Collections.Generic;
using System.Windows;
using Melvimex.Core.Message.ViewModel.Contracts;
using Melvimex.Sign.Presentation.ViewModel;

namespace Melvimex.Sign.Presentation.Factory.Contracts
{
    public interface IDialogFactory
    {
        /// <summary>
        /// The sign and prepare dialogs also receive the full document list, while the view dialog
        /// gets only the document and its message.
        /// </summary>
        Window CreateSignDialog(DocumentViewModel document, IMessageViewModel message, IEnumerable<DocumentViewModel> documents);
        Window CreatePrepareDialog(DocumentViewModel document, Accounts.IAccount account, IEnumerable<DocumentViewModel> documents);
        Window CreateSignOverviewDialog(Accounts.IAccount account);
        Window CreateViewDialog(DocumentViewModel document, IMessageViewModel message);
    }
}
