/*
 * Hosts a compose-side WPF control in an Outlook inspector pane for replies. Before it is shown,
 * it sizes itself from the inspector's height and then refreshes the controller from InspectorObj.
 * It also refreshes on inspector activation and selection change. Unlike the read inspector pane,
 * it has no handler for a new inspector.
 */
using System;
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
  internal partial class ReplyConversationInspectorPane : BasePane {
    public ReplyConversationInspectorPane() {
      InitializeComponent();
      InitializeBase();
      SetText(Localization.Provider.ResourceProvider.GetString("melvimexOutlookMessageReadInfoPan_Title"));
    }

    public override void SetMessage(ILegacyMelvimexMessageBase message) {
      // Any message that is not an IMelvimexMessageOutlookEmail reaches the control as null.
      this.contentReadComposePaneControl.SetMessage(message as Internal.Models.Interfaces.IMelvimexMessageOutlookEmail);
    }

    protected override void BeforeShow() {
      var inspector = InspectorObj as Outlook.Inspector;

      if (inspector != null) {
        // This is a quarter of the inspector height, clamped to 100..300. An 800-pixel inspector
        // gives 200, a 2000-pixel one gives 300 and a 300-pixel one gives 100. If InspectorObj is
        // not an Outlook.Inspector, the height is left as it was.
        this.Height = Math.Min(300, Math.Max(100, inspector.Height / 4));
      }

      // The height is set before the base BeforeShow and the controller refresh run.
      base.BeforeShow();

      RefreshController();
    }

    protected override BasePaneController CreateController() {
      return new ReplyConversationInspectorPaneController(AddinModule as IAddinModule, this);
    }

    protected override void HandleADXInspectorActivate() {
      base.HandleADXInspectorActivate();

      RefreshController();
    }

    protected override void HandleADXSelectionChange() {
      base.HandleADXSelectionChange();

      RefreshController();
    }

    private void RefreshController() {
      SetControllerMessage(InspectorObj);
    }
  }
}
