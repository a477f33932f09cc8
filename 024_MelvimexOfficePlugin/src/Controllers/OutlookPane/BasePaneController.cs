/*
 * Base for pane controllers that holds the active message and reruns the subclass's Refresh
 * whenever that message changes. Subclasses supply the pane and the visibility test, so setting
 * CurrentActiveMessage is enough to bring the pane in line with the message. CloseFromInspector
 * closes this controller when handed an inspector that matches its pane's.
 */
using System;
using Microsoft.Office.Interop.Outlook;
using Melvimex.Common;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Messages;
using Melvimex.OfficePlugin.Addin;
using Melvimex.OfficePlugin.Addin.OutlookPane;
using Melvimex.OfficePlugin.Utils;
using Melvimex.OfficePlugin.Controllers.OutlookUtils;
using Exception = System.Exception;

namespace Melvimex.OfficePlugin.Controllers.OutlookPane;

public abstract class BasePaneController : AddinControllerBase
{
    protected abstract BasePane? PaneInstance { get; }

    private IMelvimexMessageBase? _currentActiveMessage;
    public IMelvimexMessageBase? CurrentActiveMessage
    {
        get => _currentActiveMessage;
        set
        {
            // Interface references compare by identity, so assigning the same object again is
            // ignored and triggers no redundant refresh.
            if (_currentActiveMessage == value) return;
            _currentActiveMessage = value;
            Refresh();
        }
    }

    public ILegacyMelvimexMessageBase? CurrentActiveLegacyMessage => CurrentActiveMessage as ILegacyMelvimexMessageBase;

    public IMelvimexIncomingMessage? CurrentActiveLegacyIncomingMessage =>
        CurrentActiveMessage as IMelvimexIncomingMessage;

    protected BasePaneController(IAddinModule addin) : base(addin)
    {
    }

    public void CloseFromInspector(object inspector)
    {
        try
        {
            var paneInspector = PaneInstance!.InspectorObj as Inspector;
            var targetInspector = inspector as Inspector;

            // since we're doing a reference check, only the correct pane gets closed. No 'encrypt' mail gets closed if other inspector is closed.
            if (paneInspector == targetInspector)
            {
                Close();
                return;
            }

            // When the references differ, the inspectors are compared by window handle instead, so
            // two distinct inspector objects for the same window still count as a match.
            var paneOutlookWin32Window = new OutlookWin32Window(paneInspector);

            var targetOutlookWin32Window = new OutlookWin32Window(targetInspector);

            if (paneOutlookWin32Window.Handle == targetOutlookWin32Window.Handle)
                Close();
        }
        catch (Exception e)
        {
            // Any failure, such as a null pane instance, is logged and the pane is left open.
            _melvimexLogReporter.LogException(e);
        }
    }


    public void RefreshMailFromController() => PaneInstance?.RefreshFromMainController();

    protected abstract bool IsVisible();

    public abstract void Refresh();
}
