// Stand-in for LDAPLibrary (an LDAP client library): written from the Synctool worker's calls only.
using System.Collections.Generic;
using System.Linq;
using LDAPLibrary.Interfarces;

namespace LDAPLibrary
{
    /// <summary>An entry read from (or a user given to) the directory: its names and all its attributes.</summary>
    public class LdapUser : ILdapUser
    {
        private readonly string _dn;
        private readonly string _cn;
        private readonly string _sn;
        private readonly Dictionary<string, List<string>> _attributes;

        public LdapUser(string userDn, string userCn, string userSn, Dictionary<string, List<string>> userAttributes)
        {
            _dn = userDn;
            _cn = userCn;
            _sn = userSn;
            _attributes = userAttributes ?? new Dictionary<string, List<string>>();
        }

        public Dictionary<string, List<string>> GetUserAttributes() => _attributes.ToDictionary(a => a.Key, a => a.Value.ToList());

        public string GetUserCn() => _cn;

        public string GetUserDn() => _dn;

        public string GetUserSn() => _sn;

        internal string GetPassword() => _attributes.TryGetValue("userPassword", out var values) ? values.FirstOrDefault() : null;
    }
}
