/*
 * Hosts a notification bar at the top of an Outlook inspector and keeps the pane's height fitted
 * to the bar's content. The controller is refreshed from InspectorObj before showing, on inspector
 * activation, on a new inspector and on refreshes from the main controller. SetMessage hands the
 * message to the bar and moves a single PropertyChangedWeak subscription onto it, so an attached
 * file can trigger a resize. Resizes from the bar's HeightChanged event and from that subscription
 * both reach SetHeight through RunOnUIThread.
 */
using System;
using System.Windows.Forms.Integration;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.ComponentModel;
using AddinExpress.Utils;
using Outlook = Microsoft.Office.Interop.Outlook;
using Melvimex.OfficePlugin.Controllers.OutlookPane;
using Melvimex.Internal.Models.Interfaces;

namespace Melvimex.OfficePlugin.Addin.OutlookPane {
  internal partial class TopBarInspectorPane : BasePane {
    /// <summary>
    /// This is the one message whose PropertyChangedWeak this pane is subscribed to. It is null
    /// when the current item is not an IMelvimexMessageOutlookEmail.
    /// </summary>
    private IMelvimexMessageOutlookEmail _message;

    public TopBarInspectorPane() {
      InitializeComponent();
      InitializeBase();

      contentNotificationPaneControl.HeightChanged += ContentNotificationPaneControl_HeightChanged;
    }

    public override void SetMessage(ILegacyMelvimexMessageBase message) {
      contentNotificationPaneControl.SetMessage(message as IMelvimexMessageOutlookEmail);
      IMelvimexMessageOutlookEmail mail = message as IMelvimexMessageOutlookEmail;
      // Setting the same message again does nothing, so the handler is never added twice. A null
      // or non-email message drops the old subscription and leaves none.
      if (_message != mail) {
        if (_message != null) {
          _message.PropertyChangedWeak -= Message_PropertyChanged;
        }
        _message = mail;
        if (_message != null) {
          _message.PropertyChangedWeak += Message_PropertyChanged;
        }
      }
    }

    protected override void BeforeShow() {
      base.BeforeShow();

      RefreshController();
    }

    protected override BasePaneController CreateController() {
      return new TopBarInspectorPaneController(AddinModule as IAddinModule, this);
    }

    protected override void HandleADXInspectorActivate() {
      base.HandleADXInspectorActivate();

      RefreshController();
    }

    protected override void HandleADXNewInspector() {
      base.HandleADXNewInspector();

      RefreshController();
    }

    protected override void HandleRefreshFromMainController() {
      base.HandleRefreshFromMainController();

      RefreshController();
    }

    private void ContentNotificationPaneControl_HeightChanged(object sender, double e) {
      // The new height passed in e is not used; SetHeight reads ActualInnerHeight itself.
      RunOnUIThread(() => {
        SetHeight();
      }
      );
    }

    private void Message_PropertyChanged(object sender, Common.Model.PropertyChangedEventArgs e) {
      if (e.ChangedProperty == Common.Model.EPropertyChanged.FileAttached) {
        // A resize happens only when a message is tracked and it has security compliance results.
        if (_message?.Validation.SecurityComplianceResults != null) {
          RunOnUIThread(() => {
            SetHeight();
          }
          );
        }
      }
    }

    private void RefreshController() {
      SetControllerMessage(InspectorObj);
    }

    private void SetHeight() {
      Padding = new Padding(5, 5, 5, 0);
      // This is the inner height plus 5, truncated to an int, so 37.6 gives 42.
      int requiredHeight = (int)(contentNotificationPaneControl.ActualInnerHeight + 5);
      var difference = Math.Abs((Height - requiredHeight));
      // Differences of 5 or less are ignored. At Height 40 the pane stays at 40, while at Height
      // 32 it becomes 42. Refresh below runs in both cases.
      if (difference > 5) {
        Height = requiredHeight;
      }

      Refresh();
    }
  }
}
