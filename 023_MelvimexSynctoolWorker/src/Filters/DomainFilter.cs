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
            // Entries are lower-cased once here, so matching against Canonical assumes that form
            // is lower-case too.
            _domains = domains.Select(d => d.ToLower()).ToList();
        }

        public IEnumerable<Group> FilterGroups(IEnumerable<Group> groups)
        {
            foreach (Group group in groups)
            {
                // A group whose primary address is excluded is dropped whole; otherwise only its
                // excluded aliases and members are removed.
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
            // An empty domain list accepts every address.
            return !_domains.Any(d => email?.Canonical?.EndsWith(d) == true);
        }
    }
}
