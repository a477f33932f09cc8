/*
 * Keeps one shared list of pane controllers for inspector windows and drives them from inspector
 * events. New and activated inspectors refresh every listed controller. A closing inspector lets
 * each controller decide whether to close. It can also find an open inspector by its mail's entry
 * id and discard it, or bring a mail up through Display. Refresh, close-by-id and display failures
 * are logged through the base class's reporter instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Outlook;
using Melvimex.Office.Interop;
using Melvimex.OfficePlugin.Addin;
using Melvimex.OfficePlugin.Controllers.Interfaces;
using Melvimex.OfficePlugin.Controllers.OutlookControllerOperations.Interfaces;
using Melvimex.OfficePlugin.Controllers.OutlookPane;
using Exception = System.Exception;

namespace Melvimex.OfficePlugin.Controllers.OutlookControllerOperations
{
    /// <summary>
    /// Keeps the pane controllers of the inspector windows: refreshes them when an inspector is
    /// opened or activated and closes the panes of an inspector that closes.
    /// </summary>
    internal class InspectorOperations : OperationsBase, IInspectorOperations
    {
        private readonly IAddinModule _addin;
        private readonly IOutlookController _outlookController;
        private readonly ICurrentMessageOperations _currentMessageOperations;
        private readonly IComObjectManager _comObjectManager;
        private readonly IApplicationState _applicationState;
        /// <summary>
        /// Holds the controllers of all open inspectors together, not one list per inspector. A
        /// controller is listed at most once because AddInspectorController checks Contains.
        /// </summary>
        private readonly List<BasePaneController> _inspectorControllers = new List<BasePaneController>();

        public InspectorOperations(IAddinModule addin, IOutlookController outlookController,
            ICurrentMessageOperations currentMessageOperations, IComObjectManager comObjectManager,
            IApplicationState applicationState)
        {
            _addin = addin;
            _outlookController = outlookController;
            _currentMessageOperations = currentMessageOperations;
            _comObjectManager = comObjectManager;
            _applicationState = applicationState;
        }

        /// <summary>
        /// A read-only view over the live list, so callers see later adds and removes but cannot
        /// change the list.
        /// </summary>
        public ICollection<BasePaneController> InspectorControllers => _inspectorControllers.AsReadOnly();

        public void AddInspectorController(BasePaneController controller)
        {
            if (controller != null && !_inspectorControllers.Contains(controller))
            {
                _inspectorControllers.Add(controller);
            }
        }

        /// <summary>
        /// Removing a controller that is not listed does nothing.
        /// </summary>
        public void RemoveInspectorController(BasePaneController controller)
        {
            _inspectorControllers.Remove(controller);
        }

        /// <summary>
        /// Has the shape of an event handler. Anything that is not an Inspector is ignored, and a
        /// new inspector is handled exactly like an activated one.
        /// </summary>
        public void OnNewInspector(object sender, object inspector)
        {
            if (inspector is Inspector typedInspector)
            {
                OnInspectorActivate(typedInspector);
            }
        }

        public void OnInspectorActivate(Inspector inspector)
        {
            if (inspector == null)
            {
                return;
            }

            // Every listed controller is refreshed, not only the ones tied to this inspector.
            // Iterating a ToList copy keeps a Refresh that adds or removes controllers from
            // breaking the loop, and one failing controller is logged without stopping the rest.
            foreach (var controller in _inspectorControllers.ToList())
            {
                try
                {
                    controller.Refresh();
                }
                catch (Exception ex)
                {
                    _melvimexLogReporter.LogException(ex);
                }
            }
        }

        /// <summary>
        /// Each controller closes only if its pane belongs to this inspector (see
        /// BasePaneController.CloseFromInspector); closing removes it from the list.
        /// </summary>
        public void OnInspectorClose(Inspector inspector)
        {
            // Iterates a copy because closing removes the controller from _inspectorControllers,
            // which would otherwise make the enumerator throw. Errors here are not caught.
            foreach (var controller in _inspectorControllers.ToList())
            {
                controller.CloseFromInspector(inspector);
            }
        }

        /// <summary>
        /// Returns true after closing the first inspector whose mail has this entry id. It returns
        /// false for an empty id, no Outlook application, no match, or a COM error, which is
        /// logged.
        /// </summary>
        public bool TryCloseInspectorRelatedToMail(string entryIdOfMailToClose)
        {
            if (string.IsNullOrEmpty(entryIdOfMailToClose))
            {
                return false;
            }

            try
            {
                var inspectors = _addin.OutlookApp?.Inspectors;
                if (inspectors == null)
                {
                    return false;
                }

                // Takes a snapshot first, since closing an inspector changes Outlook's live
                // Inspectors collection.
                foreach (Inspector inspector in inspectors.Cast<Inspector>().ToList())
                {
                    if (inspector.CurrentItem is MailItem mail && mail.EntryID == entryIdOfMailToClose)
                    {
                        // olDiscard closes the window without saving, so unsaved edits in it are
                        // lost.
                        inspector.Close(OlInspectorClose.olDiscard);
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                _melvimexLogReporter.LogException(ex);
            }

            return false;
        }

        /// <summary>
        /// Shows the mail in its inspector, opening one when it has none.
        /// </summary>
        public void ActivateInspector(MailItem mailItem)
        {
            try
            {
                // A null mail does nothing, and a failure from Display is logged rather than
                // thrown.
                mailItem?.Display();
            }
            catch (Exception ex)
            {
                _melvimexLogReporter.LogException(ex);
            }
        }
    }
}
