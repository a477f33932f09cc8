// Stand-in for LDAPLibrary (an LDAP client library): written from the Synctool worker's calls only.
// The namespace keeps the library's own spelling ("Interfarces"), which the callers use.
using System;
using System.Collections.Generic;
using LDAPLibrary.Enums;

namespace LDAPLibrary.Interfarces
{
    public interface ILogger
    {
        string BuildLogMessage(string message, LdapState state);
        void Write(string message);
    }

    public interface ILdapUser
    {
        Dictionary<string, List<string>> GetUserAttributes();
        string GetUserCn();
        string GetUserDn();
        string GetUserSn();
    }

    public interface ILdapManager : IDisposable
    {
        bool Connect();
        bool SearchUsers(List<string> otherReturnedAttributes, IProgress<double> progress, out IList<ILdapUser> users);
        bool SearchCustom(List<string> otherReturnedAttributes, string searchFilter, IProgress<double> progress, out IList<ILdapUser> users);
    }
}
