/*
 * Connects to an LDAP directory built from the source's LDAP settings, either to test that a
 * connection succeeds or to load its entries as LDAPObject records. Each public call builds a
 * fresh manager through GetLdapManagerFromSyncSettings, which also replaces the shared
 * _ldapLogger, so the logger read after a failure holds only messages from that call's manager.
 * Failures are reported to the sync progress with the first line of the last logged LDAP message
 * appended. GetObjects answers any failure with an empty list instead of throwing.
 */
namespace Melvimex.Synctool.Worker.Source.DataLoader.LDAP
{
    using System.Collections.Generic;
    using System.Linq;
    using LDAPLibrary;
    using LDAPLibrary.Enums;
    using LDAPLibrary.Interfarces;
    using Melvimex.Synctool.Worker.Common;
    using Melvimex.Synctool.Worker.Extensions;
    using Melvimex.Synctool.Worker.Infrastructure;
    using Melvimex.Synctool.Worker.Settings.Current;

    internal class LDAPConnection : SourceWorkerBase, ILDAPConnection
    {
        /// <summary>
        /// Collects every message the LDAP library writes; it is reassigned on each
        /// GetLdapManagerFromSyncSettings call, so it must be read only after that call within the
        /// same operation.
        /// </summary>
        private LDAPLogger _ldapLogger;

        public LDAPConnection(SourceSettings source, SyncSettings settings, TypeRegistery factories)
            : base(source, settings, factories)
        {
        }

        public bool CheckConnection(ISyncProgress progress)
        {
            try
            {
                // If the manager could not be created this is null, so Connect throws and the
                // catch below turns that into false.
                using var ldapManager = this.GetLdapManagerFromSyncSettings();
                var isConnected       = ldapManager.Connect();
                if (!isConnected)
                {
                    // Takes the first line of the newest log entry; with no entries this is null
                    // and the message simply ends after the dash.
                    var lastLog
                        = this._ldapLogger.Logs?.LastOrDefault()?.Split("\n")
                            ?.First();
                    progress.ReportError(
                        $"Unable to connect to LDAP - {lastLog}",
                        true,
                        EEventId.LDAPLoadConnectionError);
                }

                return isConnected;
            }
            catch (System.Exception ex)
            {
                // Unlike a refused connection, an exception is only logged here and not reported
                // to progress.
                this._logger.LogError("Unable to connect to ldap", ex, ESyncLogLevel.Error);
                return false;
            }
        }

        public List<LDAPObject> GetObjects(ISyncProgress progress)
        {
            try
            {
                progress.ReportStatus(
                    "Loading data objects from LDAP",
                    EEventId.LDAPLoadObjects);

                using var ldapManager = this.GetLdapManagerFromSyncSettings();
                // A null manager means construction failed and was already logged, so it is
                // treated like a refused connection.
                if (ldapManager is null || !ldapManager.Connect())
                {
                    var connectLog
                        = this._ldapLogger.Logs?.LastOrDefault()?.Split("\n")
                            ?.First();
                    progress.ReportError(
                        $"Unable to connect to LDAP - {connectLog}",
                        true,
                        EEventId.LDAPLoadConnectionError);

                    return new List<LDAPObject>();
                }

                // The single "*" attribute asks the server for all attributes of each entry.
                var attr         = new List<string> { "*" };
                var isSucces     = false;
                IList<ILdapUser> users;
                // A blank search query falls back to the library's user search; otherwise the
                // configured query runs as a custom search, and both fill users.
                if (string.IsNullOrWhiteSpace(this._source.LdapSyncSettings.LdapSearchQuery))
                {
                    isSucces = ldapManager.SearchUsers(attr, progress, out users);
                }
                else
                {
                    isSucces = ldapManager.SearchCustom(attr, this._source.LdapSyncSettings.LdapSearchQuery, progress, out users);
                }

                if (isSucces)
                {
                    // Each returned entry is flattened into an LDAPObject holding its attribute
                    // map and its CN, SN and DN.
                    return users.Select(
                        u => new LDAPObject
                                 {
                                     Attributes = u.GetUserAttributes(),
                                     Cn         = u.GetUserCn(),
                                     Sn         = u.GetUserSn(),
                                     Dn         = u.GetUserDn()
                                 })
                        .ToList();
                }

                var lastLog = this._ldapLogger.Logs?.LastOrDefault()?.Split("\n")?.First();
                progress.ReportError(
                    $"Unable to get objects from LDAP - {lastLog}",
                    true,
                    EEventId.LDAPLoadObjectsError);
                return new List<LDAPObject>();
            }
            catch (System.Exception e)
            {
                // Exceptions get their own event id and carry the full exception text as detail.
                progress.ReportError(
                    "Unable to get object from LDAP",
                    true,
                    EEventId.LDAPGenericLoadObjectsError,
                    e.ToString());
                return new List<LDAPObject>();
            }
        }

        private ILdapManager GetLdapManagerFromSyncSettings()
        {
            var sourceSettings = this._source.LdapSyncSettings;

            // Created before the manager so that the manager writes into this instance, replacing
            // the logger of any earlier call.
            this._ldapLogger = new LDAPLogger(this._logger);
            // Arguments are days, hours, minutes and seconds, giving 30 minutes.
            var connectTimeout
                = new System.TimeSpan(0, 0, 30, 0);
            // The admin account passed to the manager is built from the admin SN setting, with its
            // password carried as the userPassword attribute.
            var ldapAdminUser = new LdapUser(
                sourceSettings.LdapAdminUserSn,
                sourceSettings.LdapAdminUserSn,
                sourceSettings.LdapAdminUserSn,
                new Dictionary<string, List<string>> { { "userPassword", new List<string> { sourceSettings.LdapAdminPassword } } });

            ILdapManager ldapManager = null;

            try
            {
                // The server address joins location and port with a colon, e.g. ldap.example.org
                // and 389 give ldap.example.org:389.
                ldapManager = new LdapManager(
                    ldapAdminUser,
                    sourceSettings.AdminMode,
                    sourceSettings.LdapServerLocation + ":" + sourceSettings.LdapServerPort,
                    sourceSettings.LdapSearchBaseDn,
                    sourceSettings.LdapAuthType,
                    sourceSettings.SecureSocketLayerFlag,
                    sourceSettings.TransportSocketLayerFlag,
                    sourceSettings.ClientCertificationFlag,
                    sourceSettings.ClientCertificatePath,
                    this._ldapLogger,
                    "*",
                    sourceSettings.LdapMatchFieldUsername,
                    connectTimeout,
                    sourceSettings.LdapSearchPaging);
            }
            catch (System.Exception e)
            {
                // Construction errors are swallowed here and null is returned, so every caller
                // must handle a null manager.
                this._logger.LogError("Failed to create LDAP mamanger", e, ESyncLogLevel.Error);
            }

            return ldapManager;
        }

        /// <summary>
        /// Adapter for the LDAP library's logger interface that forwards each message to the sync
        /// logger at Info level and also keeps it in memory for later error reports.
        /// </summary>
        private class LDAPLogger : ILogger
        {
            private readonly ISyncLogger _logger;

            private readonly List<string> _logs;

            public LDAPLogger(ISyncLogger logger)
            {
                this._logger = logger;
                this._logs   = new List<string>();
            }

            public List<string> Logs => this._logs;

            public string BuildLogMessage(string message, LdapState state)
            {
                // Puts the state's text between the fixed prefix and the message.
                return "LDAP => " + state + " - " + message;
            }

            public void Write(string message)
            {
                this._logs.Add(message);
                this._logger.Log(message, ESyncLogLevel.Info);
            }
        }
    }
}
