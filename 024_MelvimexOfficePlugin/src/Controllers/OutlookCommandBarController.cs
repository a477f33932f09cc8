/*
 * Handles the Outlook command bar menu. Main menu clicks open the about, account overview and
 * tutorial dialogs, or start the configured support URL. The update button follows the updater's
 * status. Visible and ButtonUpdate must be set before Initialize is called, because only when
 * Visible is true does Initialize subscribe to status changes and set the button's first state.
 */
namespace Melvimex.OfficePlugin.Controllers;

using Melvimex;
using Melvimex.Accounts;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.OfficePlugin.Addin;
using Melvimex.OfficePlugin.Controllers.Interfaces;
using Melvimex.OfficePlugin.Views;
using AddinExpress.MSO;
using Core.Config;
using Common;
using System.Diagnostics;
using Melvimex.OfficePlugin.Views.Dialogs;

internal class OutlookCommandBarController : AddinControllerBase, IOutlookCommandBarController
{
    private readonly IOutlookController _outlookController;

    public ADXCommandBarButton ButtonUpdate { get; set; }

    public bool Visible { get; set; }

    public OutlookCommandBarController(IAddinModule addin, IOutlookController outlookController) : base(addin)
    {
        _outlookController = outlookController;
    }

    public void Initialize()
    {
        if (Visible == true)
        {
            Updater.UpdateStatusChanged += Updater_UpdateStatusChanged;
            UpdateUpdateButton();
        }
    }

    public void OnAboutMainMenuButtonClicked(object sender)
    {
        MelvimexCore.Get<IDialogService>().ShowDialog<AboutDialog>();
    }

    public void OnAccountsMainMenuButtonClicked(object? sender)
    {
        _melvimexUIController.ShowAccountOverviewDialog(null, false, false);
    }

    public void OnHelpMainMenuClicked()
    {
        var url = SystemConfigurationFacade.CurrentValue.MelvimexSupport;
        // Process.Start passes the configured value to the shell, which opens it with its default
        // handler.
        Process.Start(url);
    }

    public void OnTutorialMainMenuClicked()
    {
        _melvimexUIController.ShowTutorialWizard();
    }

    private void Updater_UpdateStatusChanged(object sender, Updater.EUpdateStatus e)
    {
        UpdateUpdateButton();
    }

    private void UpdateUpdateButton()
    {
        // Each listed status maps to one image index and a visibility; a status not listed leaves
        // the button as it was.
        switch (Updater.Status)
        {
            case Updater.EUpdateStatus.Unknown:
                ButtonUpdate.Image = 7;
                ButtonUpdate.Visible = true;
                break;

            case Updater.EUpdateStatus.CannotUpdate:
                // When no update is possible the button is hidden and its image is left unchanged.
                ButtonUpdate.Visible = false;
                break;

            case Updater.EUpdateStatus.UpdateAvaiable:
                ButtonUpdate.Image = 9;
                ButtonUpdate.Visible = true;
                break;

            case Updater.EUpdateStatus.UpToDate:
                ButtonUpdate.Image = 8;
                ButtonUpdate.Visible = true;
                break;
        }
    }
}
