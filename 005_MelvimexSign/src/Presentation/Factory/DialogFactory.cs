/*
 * Builds the windows for the signing, preparing, viewing and sign-overview dialogs. Each method
 * asks the injected URI builder for the page address that matches the dialog and builds a
 * controller from the view models passed in. It then wraps the controller and the address in a new
 * MelvimexSignDialog and returns it as a Window. The caller is left to show the returned window.
 */
using System.Collections.Generic;
using Melvimex.Accounts;
using Melvimex.Core.Message.ViewModel.Contracts;
using Melvimex.Sign.Document.Builder.Contracts;
using Melvimex.Sign.Presentation.Controller;
using Melvimex.Sign.Presentation.Factory.Contracts;
using Melvimex.Sign.Presentation.View;
using Melvimex.Sign.Presentation.ViewModel;
using System.Windows;

namespace Melvimex.Sign.Presentation.Factory;

public class DialogFactory : IDialogFactory
{
    private readonly ISignDocumentUriBuilder _signDocumentUriBuilder;

    public DialogFactory(ISignDocumentUriBuilder signDocumentUriBuilder)
    {
        _signDocumentUriBuilder = signDocumentUriBuilder;
    }

    public Window CreateSignDialog(DocumentViewModel document, IMessageViewModel message, IEnumerable<DocumentViewModel> documents)
    {
        // The sign URI is built from this one document, while the controller also gets the whole
        // document list and the message.
        var uri = _signDocumentUriBuilder.BuildSignUri(document);
        return new MelvimexSignDialog(new SignDialogController(document, message, documents), uri);
    }

    public Window CreatePrepareDialog(DocumentViewModel document, IAccount account, IEnumerable<DocumentViewModel> documents)
    {
        var uri = _signDocumentUriBuilder.BuildPrepareUri(document);
        return new MelvimexSignDialog(new PrepareDialogController(document, account), uri);
    }

    public Window CreateSignOverviewDialog(IAccount account)
    {
        // The overview address needs no document, so the overview dialog depends only on the
        // account.
        var uri = _signDocumentUriBuilder.BuildSignOverviewUri();
        return new MelvimexSignDialog(new SignOverviewController(account), uri);
    }

    public Window CreateViewDialog(DocumentViewModel document, IMessageViewModel message)
    {
        var uri = _signDocumentUriBuilder.BuildViewUri(document);
        return new MelvimexSignDialog(new ViewDialogController(document, message), uri);
    }
}
