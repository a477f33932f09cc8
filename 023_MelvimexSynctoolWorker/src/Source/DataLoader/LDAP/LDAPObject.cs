/*
 * Holds one directory entry: attribute values by name, plus member lists that the member mapper
 * fills in.
 */
using System.Collections.Generic;

namespace Melvimex.Synctool.Worker.Source.DataLoader.LDAP
{
    public class LDAPObject
    {
        public Dictionary<string, List<string>> Attributes { get; set; } = new Dictionary<string, List<string>>();
        public string Cn { get; set; }
        public string Dn { get; set; }
        public string Sn { get; set; }
        /// <summary>
        /// DNs of nested member entries.
        /// </summary>
        public List<string> TreeMembers { get; set; } = new List<string>();
        public List<string> UserMembers { get; set; } = new List<string>();
    }
}
