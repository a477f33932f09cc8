using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Outlook;
using Melvimex.Common;
using Melvimex.Office.Interop;
using Melvimex.Office.Interop.Mail;
using Melvimex.OfficePlugin.Controllers.OutlookControllerOperations.Interfaces;
using Melvimex.OfficePlugin.Controllers.OutlookPane;
using Exception = System.Exception;

namespace Melvimex.OfficePlugin.Controllers.OutlookControllerOperations
{
    /// <summary>
    /// Keeps the pane controllers of the explorer windows and refreshes them when an explorer is
    /// activated or its selection changes, so the panes follow the mail in the reading pane.
    /// </summary>
    internal class ExplorerOperations : OperationsBase, IExplorerOperations
    {
        private readonly IComObjectManager _comObjectManager;
        private readonly IMailStore _mailStore;
        private readonly IApplicationState _applicationState;
        private readonly List<BasePaneController> _explorerControllers = new List<BasePaneController>();
        private Explorer _activeExplorer;

        public ExplorerOperations(IComObjectManager comObjectManager, IMailStore mailStore, IApplicationState applicationState)
        {
            _comObjectManager = comObjectManager;
            _mailStore = mailStore;
            _applicationState = applicationState;
        }

        public ICollection<BasePaneController> ExplorerControllers => _explorerControllers.AsReadOnly();

        public void AddExplorerController(BasePaneController controller)
        {
            if (controller != null && !_explorerControllers.Contains(controller))
            {
                _explorerControllers.Add(controller);
            }
        }

        public void OnExplorerActivate(Explorer explorer)
        {
            if (explorer == null)
            {
                return;
            }

            _activeExplorer = explorer;
            RefreshPanes();
        }

        public void OnExplorerSelectionChange()
        {
            RefreshPanes();
        }

        /// <summary>
        /// The explorer last activated, else Outlook's active explorer.
        /// </summary>
        public Explorer GetActiveExplorer()
        {
            return _activeExplorer ?? MelvimexCore.Get<IOutlookApplication>()?.GetActiveExplorer();
        }

        /// <summary>
        /// True when Outlook's active window is an explorer (not an inspector).
        /// </summary>
        public bool IsExplorerActive()
        {
            try
            {
                return MelvimexCore.Get<IOutlookApplication>()?.GetActiveWindow() is Explorer;
            }
            catch (Exception ex)
            {
                _melvimexLogReporter.LogException(ex);
                return false;
            }
        }

        public void ClearExplorerSelection()
        {
            try
            {
                GetActiveExplorer()?.ClearSelection();
            }
            catch (Exception ex)
            {
                _melvimexLogReporter.LogException(ex);
            }
        }

        /// <summary>
        /// Each explorer pane shows or hides itself for the current message; one failing pane does
        /// not keep the others from refreshing.
        /// </summary>
        public void RefreshPanes()
        {
            foreach (var controller in _explorerControllers.ToList())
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
    }
}
