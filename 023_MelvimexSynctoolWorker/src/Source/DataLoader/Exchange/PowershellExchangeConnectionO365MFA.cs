/*
 * Opens and closes an Exchange Online session inside a given PowerShell runspace through the
 * ExchangeOnlineManagement module. SetupConnection imports the module and then runs
 * Connect-ExchangeOnline with the admin user name. When the workaround setting is on, it also
 * passes an access token obtained by interactive sign-in through Microsoft.Identity.Client. Close
 * runs Disconnect-ExchangeOnline. Both catch every exception and report it through progress
 * instead of throwing: connect failures with the flag true, close failures with false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation.Runspaces;
using System.Management.Automation;
using System.Security;
using Melvimex.Synctool.Worker.Settings.Current;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.Infrastructure;
using Microsoft.Identity.Client;

namespace Melvimex.Synctool.Worker.Source.DataLoader.Exchange
{
    class PowershellExchangeConnectionO365MFA : PowershellExchangeConnection
    {
        public PowershellExchangeConnectionO365MFA(SourceSettings source, SyncSettings settings, TypeRegistery factories) : base(source, settings, factories)
        {
        }

        /// <summary>
        /// Accepts a null progress, which is checked before each use.
        /// </summary>
        protected override void Close(ISyncProgress progress, Runspace runspace)
        {
            try
            {
                if (progress != null)
                    progress.ReportStatus("Closing connection with Exchange O365 with MFA", EEventId.ExchangeO365MFAInitConnection);

                using (var powershell = PowerShell.Create())
                {
                    var command = new PSCommand();
                    command.AddCommand("Disconnect-ExchangeOnline");
                    // Confirm set to false suppresses the confirmation prompt, which would
                    // otherwise block a host with no user.
                    command.AddParameter("Confirm", false);
                    powershell.Commands = command;
                    // Binding the runspace makes the disconnect act on the session opened there by
                    // SetupConnection.
                    powershell.Runspace = runspace;
                    powershell.Invoke();
                }                
            }
            catch (System.Exception e)
            {
                progress?.ReportError("Failed to close connection to exchange with MFA", false, EEventId.ExchangeO365MFAInitConnectionError, e.ToString());
            }
        }

        protected override void SetupConnection(ISyncProgress progress, Runspace runspace)
        {
            try
            {
                progress.ReportStatus("Setting up connection with Exchange O365 with MFA", EEventId.ExchangeO365MFAInitConnection);

                using (var powershell = PowerShell.Create())
                {
                    var command = new PSCommand();
                    command.AddCommand("Import-Module");
                    command.AddArgument("ExchangeOnlineManagement");
                    powershell.Commands = command;
                    powershell.Runspace = runspace;
                    powershell.Invoke();

                    // Invoke does not throw for non-terminating errors, so HadErrors is turned
                    // into an exception that the catch below reports. A failed import stops the
                    // connect step from running.
                    if (powershell.HadErrors)
                        throw new Exception(string.Join(" - ", powershell.Streams.Error.Select(e => e.ErrorDetails.Message + " action: " + e.ErrorDetails.RecommendedAction)));


                    command = new PSCommand();
                    command.AddCommand("Connect-ExchangeOnline");
                    // With the workaround on, a token is fetched first and passed as AccessToken,
                    // so Connect-ExchangeOnline uses it instead of signing in itself.
                    if(_source.ExchangeSettings.UseMFAWorkaround)
                    {
                        var app = PublicClientApplicationBuilder
                            .Create("YOUR_CLIENT_ID")
                            .WithDefaultRedirectUri()
                            .Build();

                        // .Result blocks until the interactive sign-in finishes or fails. A
                        // failure surfaces as an AggregateException and reaches the catch. The
                        // ".default" scope asks for the application's configured permissions on
                        // that resource.
                        var authResult = app.AcquireTokenInteractive(new List<string>(){"https://outlook.office365.com/.default"}).ExecuteAsync().Result;
                        command.AddParameter("AccessToken", authResult.AccessToken);
                    }
                    // UserPrincipalName is passed in both paths, with or without a token.
                    command.AddParameter("UserPrincipalName", _source.ExchangeSettings.ExchangeAdminUserName);
                    powershell.Commands = command;
                    powershell.Runspace = runspace;
                    powershell.Invoke();

                    if (powershell.HadErrors)
                        throw new Exception(string.Join(" - ", powershell.Streams.Error.Select(e => e.ErrorDetails.Message + " action: " + e.ErrorDetails.RecommendedAction)));
                }
            }
            catch (System.Exception e)
            {
                // Every failure from import, sign-in or connect is reported here with the flag
                // true.
                progress.ReportError("Failed to connect to exchange O365-MFA", true, EEventId.ExchangeO365MFAInitConnectionError, e.ToString());
            }
        }
    }
}
