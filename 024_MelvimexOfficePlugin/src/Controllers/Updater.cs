/*
 * Tracks whether the add-in's MSI deployment can update and whether an update exists, and shares
 * that status process-wide. Every status write goes through Status, which raises
 * UpdateStatusChanged only when the value actually changes. CheckForUpdates runs the check with
 * user dialogs and may ask to install. StartUpdate launches an update without asking and reports
 * the outcome as a tri-state. SetCanUpdate records only whether updating is possible, without
 * checking for a new version.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using Microsoft.Extensions.Options;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Types;
using Melvimex.Core;
using Melvimex.Extensions.Logging;
using Melvimex.Localization.Provider;
using Melvimex.OfficePlugin.Addin;

namespace Melvimex.OfficePlugin.Controllers
{
    internal static class Updater
    {
        /// <summary>
        /// Static, so once the install prompt has been shown it is never shown again while the
        /// process runs, even if the user declined it.
        /// </summary>
        private static bool _alreadyAsked = false;
        /// <summary>
        /// Starts as Unknown, the enum's zero value.
        /// </summary>
        private static EUpdateStatus _status;

        public static EUpdateStatus Status
        {
            get => _status;

            private set
            {
                // Skipping equal values means subscribers see only real transitions; for example,
                // two checks in a row that both find UpToDate raise the event once.
                if (value == _status)
                    return;

                _status = value;
                // The sender is null because the class is static and has no instance to pass.
                UpdateStatusChanged?.Invoke(null, _status);
            }
        }

        public static event EventHandler<EUpdateStatus> UpdateStatusChanged;

        /// <summary>
        ///     Checks for MSI updates.
        /// </summary>
        /// <param name="showFailureDialogs">Indicates whether to show dialogs when no update is started.</param>
        public static void CheckForUpdates(IAddinModule addin, bool showFailureDialogs = true, bool startUpdate = true)
        {
            IUIController uiController = MelvimexCore.Get<IUIController>();
            var module = addin as AddinModule;
            if (module == null)
            {
                MelvimexCore.Get<ILogger>()
                   .LogMessage("Failed to validate AddinModule instance.", ELogLevel.Warning);
                return;
            }
            // Both deployment conditions must hold; otherwise the else branch marks the status
            // CannotUpdate.
            if (module.IsMSINetworkDeployed() && module.IsMSIUpdatable())
            {
                string appPath = null;
                try
                {
                    // A non-empty path means a newer package was found; a null or empty result is
                    // treated as up to date.
                    appPath = module.CheckForMSIUpdates();
                }
                catch (Exception e)
                {
                    MelvimexCore.Get<ILogger>()
                               .LogException(e, ELogLevel.Error);
                    // After a failed check the status stays Unknown and the branches below are
                    // skipped, so only one dialog is shown.
                    Status = EUpdateStatus.Unknown;

                    if (showFailureDialogs)
                        uiController.ShowUpdateNotFound();
                    return;
                }

                if (!string.IsNullOrEmpty(appPath))
                {
                    Status = EUpdateStatus.UpdateAvaiable;
                    // With startUpdate false, or after an earlier prompt, the method only sets the
                    // status and shows no dialog.
                    if (startUpdate && !_alreadyAsked)
                    {
                        _alreadyAsked = true;
                        if (uiController.ShowUpdatePerformDialog() == DialogResult.Yes)
                            module.LaunchMSIUpdates(appPath);
                    }
                }
                else
                {
                    Status = EUpdateStatus.UpToDate;
                    // The name says failure, but this flag also governs the up-to-date notice.
                    if (showFailureDialogs)
                        uiController.ShowUpdateUptoDate();
                }
            }
            else
            {
                Status = EUpdateStatus.CannotUpdate;
                if (showFailureDialogs)
                    uiController.ShowUpdateNotPossible();
            }
        }

        public static void SetCanUpdate(IAddinModule addin)
        {
            var module = addin as AddinModule;
            if (module == null)
            {
                MelvimexCore.Get<ILogger>()
                           .LogMessage("Failed to validate AddinModule instance.", ELogLevel.Warning);
                return;
            }
            if (module.IsMSINetworkDeployed() && module.IsMSIUpdatable())
            {
                Status = EUpdateStatus.Unknown;
                // Writes the capability into the shared telemetry scope properties, so later
                // telemetry carries it.
                MelvimexCore.Get<IOptions<Extensions.Logging.TelemetryScopeProviderOptions>>().Value.Properties.Add("CanUpdate", true);
            }
            else
            {
                Status = EUpdateStatus.CannotUpdate;
                MelvimexCore.Get<IOptions<Extensions.Logging.TelemetryScopeProviderOptions>>().Value.Properties.Add("CanUpdate", false);
            }
        }

        /// <summary>
        /// Returns true when an update was launched, false when none is available, and null when no
        /// check could be made. An invalid module returns null and leaves the status unchanged.
        /// </summary>
        public static bool? StartUpdate(IAddinModule addin)
        {
            try
            {
                var module = addin as AddinModule;
                if (module == null)
                {
                    MelvimexCore.Get<ILogger>()
                               .LogMessage("Failed to validate AddinModule instance.", ELogLevel.Warning);
                    return null;
                }
                if (module.IsMSINetworkDeployed() && module.IsMSIUpdatable())
                {

                    string appPath = null;
                    try
                    {
                        appPath = module.CheckForMSIUpdates();
                    }
                    catch (Exception e)
                    {
                        MelvimexCore.Get<ILogger>()
                               .LogException(e, ELogLevel.Error);
                        // A failed check returns before reaching the CannotUpdate fallback, so the
                        // status stays Unknown.
                        Status = EUpdateStatus.Unknown;
                        return null;
                    }

                    if (!string.IsNullOrEmpty(appPath))
                    {
                        Status = EUpdateStatus.UpdateAvaiable;
                        module.LaunchMSIUpdates(appPath);

                        return true;
                    }
                    else
                    {
                        Status = EUpdateStatus.UpToDate;
                        return false;
                    }
                }
            }
            catch (Exception e)
            {
                MelvimexCore.Get<ILogger>()
                           .LogException(e, ELogLevel.Error);
            }

            // Reached when the deployment is not updatable, and also after an exception from an
            // outer step such as LaunchMSIUpdates. In the second case an UpdateAvaiable status is
            // overwritten with CannotUpdate.
            Status = EUpdateStatus.CannotUpdate;
            return null;
        }

        internal enum EUpdateStatus
        {
            Unknown = 0,
            UpToDate = 1,
            UpdateAvaiable = 2,
            CannotUpdate = 3,
        }
    }
}
