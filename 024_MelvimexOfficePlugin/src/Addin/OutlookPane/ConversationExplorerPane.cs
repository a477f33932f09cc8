/*
 * Shows a read-only WPF content control in an Outlook explorer pane and keeps it following the
 * explorer. Selection changes and refreshes from the main controller each run their base handler
 * first. They then pass the current ExplorerObj to SetControllerMessage through RefreshController.
 */
using System.Windows.Forms.Integration;
using System.Windows;
using System.Windows.Forms;
using AddinExpress.Extensions;
using AddinExpress.Utils;
using Microsoft.Office.Core;
using Outlook = Microsoft.Office.Interop.Outlook;
using Melvimex.OfficePlugin.Controllers.OutlookPane;
using Melvimex.Internal.Models.Interfaces;

namespace Melvimex.OfficePlugin.Addin.OutlookPane {
  internal partial class ConversationExplorerPane : BasePane {
    public ConversationExplorerPane() {
      InitializeComponent();
      InitializeBase();
      SetText(Localization.Provider.ResourceProvider.GetString("melvimexMessageReadInfoPane_Caption"));
    }

    /// <summary>
    /// Any message that is not an IMelvimexIncomingMessage reaches the control as null.
    /// </summary>
    public override void SetMessage(ILegacyMelvimexMessageBase message) {
      // The second argument is true here, the same value the inspector read pane passes.
      contentReadInfoPaneControl.SetMessage(message as Internal.Models.Interfaces.IMelvimexIncomingMessage, true);
    }

    protected override void AfterShow() {
      // Once shown, this pane activates itself instead of refreshing the controller.
      Activate();
    }

    protected override BasePaneController CreateController() {
      return new ConversationExplorerPaneController(AddinModule as IAddinModule, this);
    }

    protected override void HandleADXSelectionChange() {
      base.HandleADXSelectionChange();

      RefreshController();
    }

    protected override void HandleRefreshFromMainController() {
      base.HandleRefreshFromMainController();

      RefreshController();
    }

    private void RefreshController() {
      // ExplorerObj is handed on as it stands, with no type check in this class.
      SetControllerMessage(ExplorerObj);
    }
  }
}
