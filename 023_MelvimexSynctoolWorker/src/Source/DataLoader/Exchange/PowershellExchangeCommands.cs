/*
 * Runs Exchange PowerShell queries through one connection taken from the factory registry and
 * turns the output into mailbox lists or lists of user names. Mailbox-style queries go through
 * GetListFromCommand, which builds an unbounded command that can be limited to an OU and maps each
 * non-null result with ExchangeMailBox.Create. Membership and permission queries filter the result
 * objects and expand each one that passes into several candidate names with
 * GetUserNameFromPermission. All commands share the connection, so InitializeConnection must come
 * before any query, and CloseConnection and Dispose after the last one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.Extensions;
using Melvimex.Synctool.Worker.Infrastructure;
using Melvimex.Synctool.Worker.Settings.Current;

namespace Melvimex.Synctool.Worker.Source.DataLoader.Exchange
{
    internal class PowershellExchangeCommands : SourceWorkerBase, IPowershellExchangeCommands, IDisposable
    {
        /// <summary>
        /// Set in the constructor and cleared by Dispose; the queries and the lifecycle calls all
        /// go through it, so none of them may be used after Dispose.
        /// </summary>
        private IPowershellExchangeConnection _connection;
     
        public PowershellExchangeCommands(SourceSettings source, SyncSettings settings, TypeRegistery factories) : base(source, settings, factories)
        {
            _connection = _factories.Create<IPowershellExchangeConnection>(source, settings);
        }

        public void Dispose()
        {
            if (_connection != null)
            {
                _connection.Dispose();
                _connection = null;
            }
               
        }

        public ResultList<string> GetADGroupMember(string identity, ISyncProgress progress)
        {
            return GetMembers("Get-ADGroupMember", identity, progress);
        }

        /// <summary>
        /// Passes the mailbox as a positional argument and keeps only entries whose AccessRights
        /// text contains ExtendedRight and whose ExtendedRights text contains "Send - As"; a
        /// missing property gives null, which fails the == true test, so the entry is dropped.
        /// </summary>
        public ResultList<string> GetADPermissionSendAs(string mailBox, ISyncProgress progress)
        {
            var command = new PSCommand();
            command.AddCommand("Get-ADPermission");
            command.AddArgument(mailBox);


            PSResult result = _connection.RunCommand(command, progress);

            if (result.IsSucces)
            {
                return new ResultList<string>
                {
                    Items = result.Results.WhereNotNull().Where(r => r.Properties["AccessRights"]?.Value?.ToString()?.Contains("ExtendedRight") == true && r.Properties["ExtendedRights"]?.Value?.ToString()?.Contains("Send - As") == true)
                    .SelectMany(GetUserNameFromPermission).ToList()
                };
            }         

            // On failure only IsSuccess is set; Items keeps the ResultList default.
            return new ResultList<string> {IsSuccess = false };
        }

        public List<ExchangeMailBox> GetDistributionGroup(string organizationalUnit, ISyncProgress progress)
        {
            return GetListFromCommand("Get-DistributionGroup", organizationalUnit, progress);
        }

        public ResultList<string> GetDistributionGroupMember(string identity, ISyncProgress progress)
        {
            return GetMembers("Get-DistributionGroupMember", identity, progress);
        }

       
        public List<ExchangeMailBox> GetDynamicDistributionGroup(string organizationalUnit, ISyncProgress progress)
        {
            return GetListFromCommand("Get-DynamicDistributionGroup", organizationalUnit, progress);
        }
        public List<ExchangeMailBox> GetMailbox(string organizationalUnit, ISyncProgress progress)
        {
             // The EXO cmdlet, with its Properties and PropertySets parameters, is used only when
             // both settings are on; otherwise the classic Get-Mailbox runs.
             if(_source.ExchangeSettings.UseExoCommands && _source.ExchangeSettings.IsExchangeO365)
            {
                return GetListFromCommand("Get-EXOMailbox", organizationalUnit, progress, true);
            }
            else
            {
                return GetListFromCommand("Get-Mailbox", organizationalUnit, progress);
            }
        }

        public ResultList<string> GetMailboxPermission(string mailBox, ISyncProgress progress)
        {
            var command = new PSCommand();
            command.AddCommand("Get-MailboxPermission");
            command.AddArgument(mailBox);

            PSResult result = _connection.RunCommand(command, progress);


            if (result.IsSucces)
            {
                var resultList = new ResultList<string>();
                // Keeps explicit FullAccess grants that are not the SELF entry; IsInherited is
                // compared as the text "False", so an entry without that property is also dropped.
                resultList.Items = result.Results.WhereNotNull().
                  Where(p => p.Properties["IsInherited"]?.Value?.ToString() == "False").
                  Where(p => p.Properties["User"]?.Value?.ToString() != "NT AUTHORITY\\SELF").
                  Where(p => p.Properties["AccessRights"]?.Value?.ToString()?.Contains("FullAccess") == true).
                  SelectMany(GetUserNameFromPermission)
                  .Where(p => p != null).ToList();

                   

                return resultList;
            }

            return new ResultList<string> { IsSuccess = false };
        }

        /// <summary>
        /// Runs Get-Recipient with the mailbox as a positional argument and applies the same
        /// AccessRights/ExtendedRights Send-As filter as GetADPermissionSendAs.
        /// </summary>
        public ResultList<string> GetRecipient(string mailBox, ISyncProgress progress)
        {
            var command = new PSCommand();
            command.AddCommand("Get-Recipient");
            command.AddArgument(mailBox);

            PSResult result = _connection.RunCommand(command, progress);

            if (result.IsSucces)
            {
                return new ResultList<string>
                {
                    Items = result.Results.WhereNotNull().Where(r => r.Properties["AccessRights"]?.Value?.ToString()?.Contains("ExtendedRight") == true && r.Properties["ExtendedRights"]?.Value?.ToString()?.Contains("Send - As") == true)
                    .SelectMany(GetUserNameFromPermission).ToList()
                };
            }
            
            return new ResultList<string> { IsSuccess = false };
        }



        public List<ExchangeMailBox> GetRemoteMailbox(string organizationalUnit, ISyncProgress progress)
        {
            return GetListFromCommand("Get-RemoteMailbox", organizationalUnit, progress);
        }

        public void InitializeConnection(ISyncProgress progress)
        {
            _connection.InitializeConnection(progress);
        }

        public void CloseConnection(ISyncProgress progress)
        {
            _connection.CloseConnection(progress);
        }

        private List<ExchangeMailBox> GetListFromCommand(string commandName, string organizationalUnit, ISyncProgress progress, bool IsExoCommand = false)
        {
            progress.ReportStatus("Getting Exchange data from " + commandName, EEventId.ExchangeRunCommand);
            var command = new PSCommand();
            command.AddCommand(commandName);
            command.AddParameter("ResultSize", "unlimited");
            // Both helpers always return at least one entry because they append a fixed name, so
            // EXO commands always get these parameters; each helper is evaluated twice here.
            if (IsExoCommand && GetExoProperties().Length > 0)
                command.AddParameter("Properties", GetExoProperties());
            if (IsExoCommand && GetExoPropertySets().Length > 0)
                command.AddParameter("PropertySets", GetExoPropertySets());
            // A null, empty or whitespace OU adds no OrganizationalUnit parameter.
            if (!string.IsNullOrWhiteSpace(organizationalUnit))
                command.AddParameter("OrganizationalUnit", organizationalUnit);

            PSResult result = _connection.RunCommand(command, progress);
            // A failed command yields an empty list, not a failure flag, so callers get the same
            // result as for a query that found nothing.
            if (result.IsSucces)
                return result.Results.WhereNotNull().Select(ExchangeMailBox.Create).ToList();
            return new List<ExchangeMailBox>();
        }

        private ResultList<string> GetMembers(string commandName, string identity, ISyncProgress progress)
        {
     
            var command = new PSCommand();
            command.AddCommand(commandName);
            command.AddParameter("Identity", identity);

            PSResult result = _connection.RunCommand(command, progress);
            
            if (result.IsSucces)
            {
                return new ResultList<string>
                {
                    Items = result.Results.WhereNotNull().SelectMany(GetUserNameFromPermission).ToList()
                };
            }

            return new ResultList<string> { IsSuccess = false };
        }
        private List<string> GetUserNameFromPermission(PSObject pso)
        {
            var userNames = new List<string>();
            userNames.Add(pso.Properties["User"]?.Value?.ToString()?.Split('\\')?.Skip(1)?.LastOrDefault());
            userNames.Add(pso.Properties["Name"]?.Value?.ToString());
            userNames.Add(pso.Properties["User"]?.Value?.ToString());

            userNames.Add(pso.Properties["User"]?.Value?.ToString()?.Split('@')?.AsEnumerable()?.Reverse()?.Skip(1)?.FirstOrDefault());
            userNames.Add(pso.Properties["distinguishedName"]?.Value?.ToString());
            userNames.Add(pso.Properties["DistinguishedName"]?.Value?.ToString());

            return userNames.WhereNotNull().ToList();
        }
        /// <summary>
        /// Splits the comma-separated setting, trims the parts and drops blanks; Distinct keeps
        /// first occurrences. Example: " Title, ,Office" gives Title, Office, AccountDisabled, and
        /// a null setting gives only AccountDisabled.
        /// </summary>
        private string[] GetExoProperties()
        {
            // we always add "AccountDisabled" as well
            return (_source.ExchangeSettings.ExoCommandProperties ?? "").Split(',').Select(s => s.Trim()).WhereNot(string.IsNullOrWhiteSpace).Append("AccountDisabled").Distinct().ToArray();
        }

        /// <summary>
        /// Parses the setting in the same way as GetExoProperties but appends Minimum, so a null or
        /// blank setting gives only Minimum.
        /// </summary>
        private string[] GetExoPropertySets()
        {
            return (_source.ExchangeSettings.ExoCommandPropertySets ?? "").Split(',').Select(s => s.Trim()).WhereNot(string.IsNullOrWhiteSpace).Append("Minimum").Distinct().ToArray();
        }
    }
}
