/*
 * Holds one PowerShell runspace and a reusable PowerShell instance bound to it, and runs the
 * Exchange query commands on them. InitializeConnection opens the runspace in or out of process,
 * lets a subclass prepare the session through SetupConnection, and then binds the PowerShell
 * instance; RunCommand depends on that having happened. CloseConnection calls the subclass's Close
 * hook on the same runspace. Dispose first closes the connection if it is still open, then
 * releases the PowerShell instance, the runspace and _instance in that order.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.Extensions;
using Melvimex.Synctool.Worker.Infrastructure;
using Melvimex.Synctool.Worker.Settings.Current;
using AuthenticationResult = Microsoft.Identity.Client.AuthenticationResult;

namespace Melvimex.Synctool.Worker.Source.DataLoader.Exchange
{
    internal abstract class PowershellExchangeConnection : SourceWorkerBase, IDisposable, IPowershellExchangeConnection
    {
        private PowerShell _powerShell;
        /// <summary>
        /// Starts true, so disposing a connection that was never initialized skips Close; it turns
        /// false only after setup has returned and the PowerShell instance is bound.
        /// </summary>
        private bool _closed = true;
        private Runspace _runspace;
        // PowerShellStandard.Library has no PowerShellProcessInstance: the runspace starts its own process.
        private IDisposable _instance;
        protected abstract void SetupConnection(ISyncProgress progress, Runspace runspace);

        protected PowershellExchangeConnection(SourceSettings source, SyncSettings settings, TypeRegistery factories)
            : base(source, settings, factories) { }

        void IDisposable.Dispose()
        {
            // The finally block releases every held object even if Close throws; Close gets null
            // progress here, so overrides must handle a null progress.
            try
            {
                if (!_closed)
                    CloseConnection(null);
            }
            finally
            {
                if (_powerShell != null)
                {
                    _powerShell.Dispose();
                    _powerShell = null;
                }

                if (_runspace != null)
                {
                    _runspace.Dispose();
                    _runspace = null;
                }

                if (_instance != null)
                {
                    _instance.Dispose();
                    _instance = null;
                }
            }
        }

        public void CloseConnection(ISyncProgress progress)
        {
            // Runs even if the connection was never opened, in which case Close receives a null
            // runspace.
            Close(progress, _runspace);
            _closed = true;
        }

        public void InitializeConnection(ISyncProgress progress)
        {
            if (_source.ExchangeSettings.RunPSOutOfProcess)
            {
                // The out-of-process runspace gets an empty TypeTable; the in-process one uses the
                // defaults.
                _runspace = RunspaceFactory.CreateOutOfProcessRunspace(new TypeTable(new string[0]));
            }
            else
            {
                _runspace = RunspaceFactory.CreateRunspace();
            }

            _runspace.Open();

            // The runspace must already be open, because subclasses run their session setup
            // commands on it.
            SetupConnection(progress, _runspace);

            _powerShell = PowerShell.Create();
            _powerShell.Runspace = _runspace;
            _closed = false;
        }

        protected virtual void Close(ISyncProgress progress, Runspace runspace)
        {
        }

        public PSResult RunCommand(PSCommand command, ISyncProgress progress)
        {
            try
            {
                LogPsCommand(command);
                // The same PowerShell instance is reused for every command, so its Error stream
                // keeps earlier errors; counting before Invoke lets only new errors count as a
                // failure. Example: 3 errors before and 5 after means Skip(3) returns the 2 from
                // this call.
                int errors = _powerShell.Streams.Error.Count;
                _powerShell.Commands = command;
                Collection<PSObject> result = _powerShell.Invoke();
                if (_powerShell.Streams.Error.Count != errors)
                {
                    // there was an error running the cmdlet
                    var errorList =  _powerShell.Streams.Error.Skip(errors).ToList();
                    // Errors are only logged here, at Info level; the caller gets them in
                    // PSResult.Errors.
                    errorList.ForEach(er => _logger.Log($"Powershell error: {er}", ESyncLogLevel.Info));
                    return  new PSResult {Errors = errorList, IsSucces = false};
                }
                else
                {
                    _logger.Log($"Successful result from {command.Commands.First().CommandText} exchange: {result.Count} items returned",
                        ESyncLogLevel.Trace);
                    return  new PSResult {IsSucces = true, Results = result};
                }
            }
            catch (Exception e)
            {
                // Exceptions, including one from using the instance before InitializeConnection,
                // are reported through progress and returned in the PSResult instead of being
                // thrown.
                progress.ReportError($"Powershell exception: {e}", false, eventId: EEventId.ExchangeRunCommandException);
                return new PSResult {Exception = e, IsSucces = false};
            }
        }

        /// <summary>
        /// Builds a one-line form of the command for Trace logging: the positional argument first,
        /// then named string values in quotes, then other named values unquoted, then switches with
        /// null values. Example: Get-Mailbox with ResultSize "unlimited" logs as timestamp &gt;
        /// Get-Mailbox -ResultSize "unlimited".
        /// </summary>
        private void LogPsCommand(PSCommand command)
        {
            try
            {
                // Single throws for a pipeline with more than one command; the catch below turns
                // that into a log entry, so logging never makes RunCommand fail.
                var singleCommand = command.Commands.Single();
                var firstNonNamedValue = singleCommand.Parameters
                    .FirstOrDefault(a => a.Name == null)?.Value; // get value of the parameter that has no name
                var strings = singleCommand.Parameters.Where(p => p.Name != null && p.Value != null && p.Value is string)
                    .Select(p => $"-{p.Name.Trim()} \"{p.Value}\"").ToList();
                strings = strings.Concat(singleCommand.Parameters
                    .Where(p => p.Name != null && p.Value != null && !(p.Value is string))
                    .Select(p => $"-{p.Name.Trim()} {p.Value}")).ToList();
                var strings2 = singleCommand.Parameters.Where(p => p.Name != null && p.Value == null)
                    .Select(p => "-" + p.Name.Trim()).ToList();
                var prettyCommandString = DateTimeOffset.Now.ToString("G") + " > " +
                                          ($"{singleCommand.CommandText}"
                                           + (firstNonNamedValue == null ? " " : $" {firstNonNamedValue} ")
                                           + string.Join(" ", strings.Concat(strings2))).Trim() + "\n";
                _logger.Log(prettyCommandString, ESyncLogLevel.Trace);
            }
            catch(Exception e)
            {
                _logger.LogError("Error while logging PS command",e,ESyncLogLevel.Trace);
            }
        }
    }
}
