/*
 * Connects the shared runspace to Exchange Online with certificate-based app authentication and
 * disconnects it again. SetupConnection imports the ExchangeOnlineManagement module and runs
 * Connect-ExchangeOnline with the certificate file, its password, the application ID and the
 * organization from the settings. Close runs Disconnect-ExchangeOnline. Each step uses a
 * short-lived PowerShell instance bound to the runspace, so the imported module and the session
 * stay in the runspace for the base class's later commands.
 */
using System;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Security;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.Infrastructure;
using Melvimex.Synctool.Worker.Settings.Current;

namespace Melvimex.Synctool.Worker.Source.DataLoader.Exchange
{
    internal class PowershellExchangeConnectionO365Certificate : PowershellExchangeConnection
    {
        public PowershellExchangeConnectionO365Certificate(SourceSettings source, SyncSettings settings,
            TypeRegistery factories) : base(source, settings, factories)
        {
        }

        protected override void Close(ISyncProgress progress, Runspace runspace)
        {
            try
            {
                // Progress is null when this is called from Dispose, so status is only reported
                // when a sink is given.
                if (progress != null)
                {
                    progress.ReportStatus("Closing connection with Exchange O365 with a certificate", EEventId.ExchangeO365CertificateInitConnection);
                }
                using (var ps = PowerShell.Create())
                {
                    var command = new PSCommand();
                    command.AddCommand("Disconnect-ExchangeOnline");
                    // Confirm set to false keeps the cmdlet from waiting for a confirmation
                    // answer.
                    command.AddParameter("Confirm", false);
                   
                    ps.Commands = command;
                    ps.Runspace = runspace;

                    ps.Invoke();

                }
            }
            catch (Exception e)
            {
                // Failures are only reported, never thrown, so Dispose still goes on to release
                // its objects.
                progress?.ReportError("Failed to close connection to exchange O365-Certificate", false,
                    EEventId.ExchangeO365CertificateInitConnectionError, e.ToString());
            }
        }

        protected override void SetupConnection(ISyncProgress progress, Runspace runspace)
        {
            try
            {
                progress.ReportStatus("Setting up connection with Exchange O365 with a certificate", EEventId.ExchangeO365CertificateInitConnection);
                using (var ps = PowerShell.Create())
                {
                    var command = new PSCommand();
                    command.AddCommand("Import-Module");
                    // The module has to be loaded into the runspace first, because
                    // Connect-ExchangeOnline comes from it.
                    command.AddArgument("ExchangeOnlineManagement");

                    ps.Commands = command;
                    ps.Runspace = runspace;

                    ps.Invoke();

                    // The errors become one exception that joins each error's message and
                    // recommended action with " - ", and the catch blocks below report it.
                    if (ps.HadErrors)
                    {
                        throw new Exception(string.Join(" - ",
                            ps.Streams.Error.Select(e => e.ErrorDetails.Message + " action: " + e.ErrorDetails.RecommendedAction)));
                    }

                    // The password setting is copied character by character into a SecureString,
                    // because CertificatePassword is passed as that type.
                    var password = new SecureString();
                    foreach (var chr in _source.ExchangeSettings.ExchangeCertificatePassword)
                    {
                        password.AppendChar(chr);
                    }

                    command = new PSCommand();
                    command.AddCommand("Connect-ExchangeOnline");
                    command.AddParameter("CertificateFilePath", _source.ExchangeSettings.ExchangeCertificateLocation);
                    command.AddParameter("CertificatePassword", password);
                    command.AddParameter("AppID", _source.ExchangeSettings.ExchangeApplicationId);
                    command.AddParameter("Organization", _source.ExchangeSettings.ExchangeOrganization);

                    ps.Commands = command;
                    ps.Runspace = runspace;

                    ps.Invoke();

                    if (ps.HadErrors)
                    {
                        throw new Exception(string.Join(" - ",
                            ps.Streams.Error.Select(e => e.ErrorDetails.Message + " action: " + e.ErrorDetails.RecommendedAction)));
                    }

                }
            }
            catch (RuntimeException e)
            {
                // Errors from the PowerShell engine put their ErrorRecord in the message. Both
                // catches report with the flag set to true and do not rethrow, so
                // InitializeConnection still binds its PowerShell instance and marks the
                // connection as open.
                progress.ReportError($"Failed to connect to exchange O365-Certificate: {e.ErrorRecord} ", true,
                    EEventId.ExchangeO365CertificateInitConnectionError,e.ToString());
            }
            catch (Exception e)
            {
                progress.ReportError("Failed to connect to exchange O365-Certificate", true,
                    EEventId.ExchangeO365CertificateInitConnectionError, e.ToString());
            }
        }

       
       
    }
}
