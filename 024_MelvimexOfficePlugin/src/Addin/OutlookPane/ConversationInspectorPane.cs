/*
 * Shows the same read-only content control as the explorer read pane, but inside an Outlook
 * inspector. The controller is refreshed from the current InspectorObj in four cases: before the
 * pane is shown, when an inspector is activated, when a new inspector appears, and on selection
 * change. Each time, the base handler runs before the refresh.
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
  internal partial class ConversationInspectorPane : BasePane {
    public ConversationInspectorPane() {
      InitializeComponent();
      InitializeBase();
      SetText(Localization.Provider.ResourceProvider.GetString("melvimexOutlookMessageReadInfoPan_Title"));
    }

    /// <summary>
    /// Any message that is not an IMelvimexIncomingMessage reaches the control as null.
    /// </summary>
    public override void SetMessage(ILegacyMelvimexMessageBase message) {
      this.contentReadInfoPaneControl.SetMessage(message as IMelvimexIncomingMessage, true);
    }

    protected override void BeforeShow() {
      // Unlike the explorer pane, which activates itself after showing, this pane refreshes the
      // controller before it is shown.
      base.BeforeShow();

      RefreshController();
    }

    protected override BasePaneController CreateController() {
      return new ConversationInspectorPaneController(AddinModule as IAddinModule, this);
    }

    protected override void HandleADXInspectorActivate() {
      base.HandleADXInspectorActivate();

      RefreshController();
    }

    protected override void HandleADXNewInspector() {
      base.HandleADXNewInspector();

      RefreshController();
    }

    protected override void HandleADXSelectionChange() {
      base.HandleADXSelectionChange();

      RefreshController();
    }

    private void RefreshController() {
      // The inspector object is passed unchecked; any type filtering happens past this call.
      SetControllerMessage(InspectorObj);
    }
  }
}
