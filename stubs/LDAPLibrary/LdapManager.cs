// Stand-in for LDAPLibrary (an LDAP client library): written from the Synctool worker's calls only.
// It connects and searches over System.DirectoryServices.Protocols.
using System;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using LDAPLibrary.Enums;
using LDAPLibrary.Interfarces;

namespace LDAPLibrary
{
    public class LdapManager : ILdapManager
    {
        private readonly ILdapUser _adminUser;
        private readonly LDAPAdminMode _adminMode;
        private readonly string _server;
        private readonly string _searchBaseDn;
        private readonly AuthType _authType;
        private readonly bool _secureSocketLayer;
        private readonly bool _transportSocketLayer;
        private readonly bool _clientCertificate;
        private readonly string _clientCertificatePath;
        private readonly ILogger _logger;
        private readonly string _userObjectClass;
        private readonly string _matchFieldUsername;
        private readonly TimeSpan _timeout;
        private readonly int _pageSize;
        private LdapConnection _connection;

        public LdapManager(ILdapUser adminUser, LDAPAdminMode adminMode, string server, string searchBaseDn, AuthType authType,
            bool secureSocketLayerFlag, bool transportSocketLayerFlag, bool clientCertificateFlag, string clientCertificatePath,
            ILogger logger, string userObjectClass, string matchFieldUsername, TimeSpan connectTimeout, int pageSize)
        {
            _adminUser = adminUser;
            _adminMode = adminMode;
            _server = server;
            _searchBaseDn = searchBaseDn;
            _authType = authType;
            _secureSocketLayer = secureSocketLayerFlag;
            _transportSocketLayer = transportSocketLayerFlag;
            _clientCertificate = clientCertificateFlag;
            _clientCertificatePath = clientCertificatePath;
            _logger = logger;
            _userObjectClass = string.IsNullOrEmpty(userObjectClass) ? "*" : userObjectClass;
            _matchFieldUsername = string.IsNullOrEmpty(matchFieldUsername) ? "cn" : matchFieldUsername;
            _timeout = connectTimeout;
            _pageSize = pageSize > 0 ? pageSize : 1000;
        }

        public bool Connect()
        {
            try
            {
                _connection = new LdapConnection(new LdapDirectoryIdentifier(_server), null, _authType) { Timeout = _timeout };
                _connection.SessionOptions.ProtocolVersion = 3;
                _connection.SessionOptions.SecureSocketLayer = _secureSocketLayer;
                if (_clientCertificate && !string.IsNullOrEmpty(_clientCertificatePath))
                {
                    _connection.ClientCertificates.Add(new X509Certificate(_clientCertificatePath));
                }
                if (_transportSocketLayer)
                {
                    _connection.SessionOptions.StartTransportLayerSecurity(null);
                }

                var password = (_adminUser as LdapUser)?.GetPassword();
                switch (_adminMode)
                {
                    case LDAPAdminMode.Anonymous:
                        _connection.AuthType = AuthType.Anonymous;
                        _connection.Bind();
                        break;
                    case LDAPAdminMode.NTLM:
                        _connection.Bind(new NetworkCredential(_adminUser.GetUserSn(), password));
                        break;
                    default:
                        _connection.Bind(new NetworkCredential(_adminUser.GetUserDn(), password));
                        break;
                }
                _logger.Write(_logger.BuildLogMessage("Connected to " + _server, LdapState.LdapConnectionSuccess));
                return true;
            }
            catch (Exception ex)
            {
                _logger.Write(_logger.BuildLogMessage(ex.Message, LdapState.LdapConnectionError));
                _connection?.Dispose();
                _connection = null;
                return false;
            }
        }

        public bool SearchUsers(List<string> otherReturnedAttributes, IProgress<double> progress, out IList<ILdapUser> users)
            => SearchCustom(otherReturnedAttributes, $"(&(objectClass={_userObjectClass})({_matchFieldUsername}=*))", progress, out users);

        /// <summary>Pages through every entry under the search base that matches the filter.</summary>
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
                var request = new SearchRequest(_searchBaseDn, searchFilter, SearchScope.Subtree, otherReturnedAttributes?.ToArray());
                var paging = new PageResultRequestControl(_pageSize);
                request.Controls.Add(paging);
                while (true)
                {
                    var response = (SearchResponse)_connection.SendRequest(request);
                    foreach (SearchResultEntry entry in response.Entries)
                    {
                        users.Add(ToUser(entry));
                    }
                    progress?.Report(0.5);
                    var pageResponse = response.Controls.OfType<PageResultResponseControl>().FirstOrDefault();
                    if (pageResponse == null || pageResponse.Cookie == null || pageResponse.Cookie.Length == 0)
                    {
                        break;
                    }
                    paging.Cookie = pageResponse.Cookie;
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

        private static ILdapUser ToUser(SearchResultEntry entry)
        {
            var attributes = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
            foreach (DirectoryAttribute attribute in entry.Attributes.Values)
            {
                attributes[attribute.Name] = attribute.GetValues(typeof(string)).Cast<string>().ToList();
            }
            string First(string name) => attributes.TryGetValue(name, out var values) ? values.FirstOrDefault() : null;
            return new LdapUser(entry.DistinguishedName, First("cn"), First("sn"), attributes);
        }

        public void Dispose()
        {
            _connection?.Dispose();
            _connection = null;
        }
    }
}
