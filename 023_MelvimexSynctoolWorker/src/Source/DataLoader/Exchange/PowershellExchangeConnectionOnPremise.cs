/*
 * Opens a remote PowerShell session to an on-premise Exchange server and imports its commands into
 * a runspace supplied by the caller, so that later commands run in that runspace can use the
 * Exchange cmdlets. SetupConnection runs three separate PowerShell pipelines on the same runspace,
 * in order: create the session, set the execution policy for the process, then import the session.
 * Any exception raised along the way is caught and reported through the progress object instead of
 * being thrown.
 */
using System;
using System.Linq;
using System.Management.Automation.Runspaces;
using System.Management.Automation;
using System.Security;
using Melvimex.Synctool.Worker.Settings.Current;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.Infrastructure;

namespace Melvimex.Synctool.Worker.Source.DataLoader.Exchange
{
    class PowershellExchangeConnectionOnPremise : PowershellExchangeConnection
    {
        public PowershellExchangeConnectionOnPremise(SourceSettings source, SyncSettings settings, TypeRegistery factories) : base(source, settings, factories)
        {
        }

        /// <summary>
        /// The runspace is shared by all three pipelines and is neither opened nor disposed here,
        /// so its lifetime stays with the caller.
        /// </summary>
        protected override void SetupConnection(ISyncProgress progress, Runspace runspace)
        {
            try
            {
                progress.ReportStatus("Setting up connection with Exchange on premise", EEventId.ExchangeOnPremiseInitConnection);


                // Create Exchange's connection object
                Object results = null;
                using (var powershell = PowerShell.Create())
                {
                    // PSCredential accepts the password only as a SecureString, so the configured
                    // plain string is copied into one character by character.
                    var password = new SecureString();
                    foreach (char c in _source.ExchangeSettings.ExchangeAdminUserPassword)
                    {
                        password.AppendChar(c);
                    }

                    PSCredential credential = null;
                    credential = new PSCredential(_source.ExchangeSettings.ExchangeAdminUserName, password);
                    var command = new PSCommand();
                    command.AddCommand("New-PSSession");
                    command.AddParameter("ConfigurationName", "Microsoft.Exchange");
                    // If the configured server location is not a valid absolute URI, new Uri
                    // throws, and the catch block below reports it.
                    command.AddParameter("ConnectionUri", new Uri(_source.ExchangeSettings.ExchangeServerLocation));
                    command.AddParameter("Credential", credential);
                    // Using Kerberos relies on a required Service Principal Name being set up in Active Directory - see here: https://docs.microsoft.com/en-us/Exchange/sending-email/set-up-an-email-app-that-uses-exchange-web-services-ews-in-your-organization#set-up-oauth-2-0-authentication-for-an-ews-java-etc-App-on-Windows
                    command.AddParameter("Authentication", _source.ExchangeSettings.UseKerberos ? "Kerberos" : "Basic");
                    powershell.Commands = command;
                    powershell.Runspace = runspace;
                    var commandResults = powershell.Invoke();

                    // Invoke does not throw for non-terminating errors, so the error stream is
                    // checked here. Each error's message and recommended action are joined with "
                    // - " into one exception.
                    if (powershell.HadErrors)
                        throw new Exception(string.Join(" - ", powershell.Streams.Error.Select(e => e.ErrorDetails.Message + " action: " + e.ErrorDetails.RecommendedAction)));

                    // The first output object is the new session. It is kept outside the using
                    // block so the import step can pass it on.
                    results = commandResults[0];
                }

                // Setup powershell connection
                using (var powershell = PowerShell.Create())
                {
                    var command = new PSCommand();
                    command.AddCommand("Set-ExecutionPolicy");
                    // Scope Process limits the policy change to the current process, and this step
                    // runs before Import-PSSession.
                    command.AddParameter("Scope", "Process");
                    command.AddParameter("ExecutionPolicy", "Unrestricted");
                    powershell.Commands = command;
                    powershell.Runspace = runspace;
                    powershell.Invoke();
                }

                using (var powershell = PowerShell.Create())
                {
                    var command = new PSCommand();
                    command.AddCommand("Import-PSSession");
                    // The session created in the first step is passed here, and importing it makes
                    // the remote commands callable in the runspace.
                    command.AddParameter("Session", results);
                    powershell.Commands = command;
                    powershell.Runspace = runspace;
                    powershell.Invoke();
                }              
            }
            catch (System.Exception e)
            {
                // The method returns normally after reporting, with the full exception text and
                // the true flag, so callers never receive the exception.
                progress.ReportError("Failed to connect to exchange", true, EEventId.ExchangeOnPremiseInitConnectionError, e.ToString());
            }
        }
    }
}
