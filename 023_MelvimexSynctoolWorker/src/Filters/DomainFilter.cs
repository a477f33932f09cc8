/*
 * Excludes users and groups whose primary address ends in one of the configured domains, and
 * strips matching aliases, delegates and members from the resources it keeps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.DataModel;

namespace Melvimex.Synctool.Worker.Filters
{
    internal class DomainFilter : IFilter
    {
        private readonly List<string> _domains;

        public DomainFilter(List<string> domains)
        {
            // The domains are lowercased once here; addresses are compared through their Canonical
            // form.
            _domains = domains.Select(d => d.ToLower()).ToList();
        }

        public IEnumerable<Group> FilterGroups(IEnumerable<Group> groups)
        {
            foreach (Group group in groups)
            {
                if (AcceptEmail(group.PrimaryEmailAddress))
                {
                    group.Aliases = group.Aliases.Where(AcceptEmail).ToList();
                    group.Members = group.Members.Where(m => AcceptEmail(m.PrimaryEmailAddress)).ToList();
                    yield return group;
                }
            }
        }

        public IEnumerable<User> FilterUsers(IEnumerable<User> users)
        {
            foreach (User user in users)
            {
                if (AcceptEmail(user.PrimaryEmailAddress))
                {
                    user.Aliases = user.Aliases.Where(AcceptEmail).ToList();
                    user.Delegates = user.Delegates.Where(AcceptEmail).ToList();
                    yield return user;
                }
            }
        }

        private bool AcceptEmail(EmailAddress email)
        {
            // Returns true when the address matches none of the domains, so a match means the
            // resource is excluded. A null email also ends up accepted.
            return !_domains.Any(d => MatchesDomain(email?.Canonical, d));
        }

        private static bool MatchesDomain(string address, string domain)
        {
            if (address == null || !address.EndsWith(domain)) return false;
            int boundary = address.Length - domain.Length - 1;
            // A domain that is empty or starts with "@" or "." matches on the suffix alone.
            return domain.Length == 0 || domain.StartsWith("@") || domain.StartsWith(".")
                || (boundary >= 0 && (address[boundary] == '@' || address[boundary] == '.'));
        }
    }
}
