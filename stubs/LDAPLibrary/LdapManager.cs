// Stand-in for LDAPLibrary (an LDAP client library): written from the Synctool worker's calls only.
// It connects, binds and searches with the LDAP client that Mono ships (Novell.Directory.Ldap).
using System;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;
using System.Linq;
using LDAPLibrary.Enums;
using LDAPLibrary.Interfarces;
using Novell.Directory.Ldap;
using LdapConnection = Novell.Directory.Ldap.LdapConnection;

namespace LDAPLibrary
{
    public class LdapManager : ILdapManager
    {
        private const int DefaultPort = 389;

        private readonly ILdapUser _adminUser;
        private readonly LDAPAdminMode _adminMode;
        private readonly string _server;
        private readonly string _searchBaseDn;
        private readonly bool _secureSocketLayer;
        private readonly bool _transportSocketLayer;
        private readonly ILogger _logger;
        private readonly string _userObjectClass;
        private readonly string _matchFieldUsername;
        private readonly TimeSpan _timeout;
        private readonly int _pageSize;
        private LdapConnection _connection;

        /// <summary>
        /// The authentication type and the client certificate are taken for the caller's sake: the
        /// bind is a simple bind (over SSL or StartTLS when asked).
        /// </summary>
        public LdapManager(ILdapUser adminUser, LDAPAdminMode adminMode, string server, string searchBaseDn, AuthType authType,
            bool secureSocketLayerFlag, bool transportSocketLayerFlag, bool clientCertificateFlag, string clientCertificatePath,
            ILogger logger, string userObjectClass, string matchFieldUsername, TimeSpan connectTimeout, int pageSize)
        {
            _adminUser = adminUser;
            _adminMode = adminMode;
            _server = server;
            _searchBaseDn = searchBaseDn;
            _secureSocketLayer = secureSocketLayerFlag;
            _transportSocketLayer = transportSocketLayerFlag;
            _logger = logger;
            _userObjectClass = string.IsNullOrEmpty(userObjectClass) ? "*" : userObjectClass;
            _matchFieldUsername = string.IsNullOrEmpty(matchFieldUsername) ? "cn" : matchFieldUsername;
            _timeout = connectTimeout;
            _pageSize = pageSize;
        }

        /// <summary>"host:port" (or just "host") and the admin bind; false, with the reason logged, when either fails.</summary>
        public bool Connect()
        {
            try
            {
                var separator = _server.LastIndexOf(':');
                var host = separator > 0 ? _server.Substring(0, separator) : _server;
                var port = separator > 0 && int.TryParse(_server.Substring(separator + 1), out var p) ? p : DefaultPort;

                _connection = new LdapConnection { SecureSocketLayer = _secureSocketLayer };
                _connection.Connect(host, port);
                if (_transportSocketLayer)
                {
                    _connection.startTLS();
                }
                if (_adminMode != LDAPAdminMode.Anonymous)
                {
                    var password = (_adminUser as LdapUser)?.GetPassword() ?? "";
                    var name = _adminMode == LDAPAdminMode.NTLM ? _adminUser.GetUserSn() : _adminUser.GetUserDn();
                    _connection.Bind(LdapConnection.Ldap_V3, name, password);
                }
                _logger.Write(_logger.BuildLogMessage("Connected to " + _server, LdapState.LdapConnectionSuccess));
                return true;
            }
            catch (Exception ex)
            {
                _logger.Write(_logger.BuildLogMessage(ex.Message, LdapState.LdapConnectionError));
                Dispose();
                return false;
            }
        }

        public bool SearchUsers(List<string> otherReturnedAttributes, IProgress<double> progress, out IList<ILdapUser> users)
            => SearchCustom(otherReturnedAttributes, $"(&(objectClass={_userObjectClass})({_matchFieldUsername}=*))", progress, out users);

        /// <summary>Every entry under the search base that matches the filter, with the asked attributes.</summary>
        public bool SearchCustom(List<string> otherReturnedAttributes, string searchFilter, IProgress<double> progress, out IList<ILdapUser> users)
        {
            users = new List<ILdapUser>();
            if (_connection == null)
            {
                _logger.Write(_logger.BuildLogMessage("Not connected", LdapState.LdapSearchUserError));
                return false;
            }
            try
            {
                var constraints = _connection.SearchConstraints;
                constraints.MaxResults = 0;
                constraints.BatchSize = _pageSize > 0 ? _pageSize : 1;
                constraints.TimeLimit = (int)Math.Min(int.MaxValue, _timeout.TotalMilliseconds);
                var results = _connection.Search(_searchBaseDn, LdapConnection.SCOPE_SUB, searchFilter, otherReturnedAttributes?.ToArray(), false, constraints);
                while (results.hasMore())
                {
                    users.Add(ToUser(results.next()));
                }
                progress?.Report(1);
                _logger.Write(_logger.BuildLogMessage($"Found {users.Count} entries", LdapState.LdapSearchUserSuccess));
                return true;
            }
            catch (Exception ex)
            {
                _logger.Write(_logger.BuildLogMessage(ex.Message, LdapState.LdapSearchUserError));
                return false;
            }
        }

        private static ILdapUser ToUser(LdapEntry entry)
        {
            var attributes = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
            foreach (LdapAttribute attribute in entry.getAttributeSet())
            {
                attributes[attribute.Name] = attribute.StringValueArray.ToList();
            }
            string First(string name) => attributes.TryGetValue(name, out var values) ? values.FirstOrDefault() : null;
            return new LdapUser(entry.DN, First("cn"), First("sn"), attributes);
        }

        public void Dispose()
        {
            if (_connection?.Connected == true)
            {
                _connection.Disconnect();
            }
            _connection = null;
        }
    }
}
