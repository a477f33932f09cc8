/*
 * Cleans loaded users and groups before syncing and records problems on each resource through the
 * progress reporter. A single address map is shared by all passes. The user pass runs first and
 * registers each valid primary and alias address. The group pass registers group addresses in the
 * same map. Members are then resolved to the resource objects stored in the map. Finally nested
 * groups are either flattened or removed, depending on the source settings.
 */
using PhoneNumbers;
using System;
using System.Collections.Generic;
using System.Linq;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.DataModel;
using Melvimex.Synctool.Worker.Extensions;
using Melvimex.Synctool.Worker.Infrastructure;
using Melvimex.Synctool.Worker.Settings.Current;

namespace Melvimex.Synctool.Worker.Source.DataLoader
{
    internal class SourceDataSanitizer : WorkerBase, ISourceDataSanitizer
    {
        public SourceDataSanitizer(SyncSettings settings, TypeRegistery factories)
                                :base(settings, factories)
        {
        }

        public void SanitizeFull(SourceResources source, ISyncProgress progress)
        {
            // With a null source, source?.ReplaceGroupMemberWithMembers is never true, so nested
            // groups are always removed and reported.
            SanitizePartial(source, null, progress);
        }

        public void SanitizePartial(SourceResources data, SourceSettings source, ISyncProgress progress)
        {
            progress.ReportStatus("Sanitizing the data", EEventId.SanitizeData);
            // Two passes over the groups advance the counter and the last pass does not, so 10
            // users and 3 groups give a total of 16.
            var progress2 = new CountProgress(progress, data.Users.Count + (2 * data.Groups.Count));
            // Maps each valid address to the resource that owns it. Users and groups share it, and
            // group members are later swapped for the instances it holds.
            var userMap = new Dictionary<EmailAddress, Resource>();

            foreach (var u in data.Users)
            {
                progress2++;

                if (!u.PrimaryEmailAddress.IsValid)
                {
                    u.Errors.Add(progress.ReportResourceError($"User with invalid email address ({u.PrimaryEmailAddress.Original})", false, true, EEventId.SanitizeDataUserEmailError));
                }
                // The primary address is removed from aliases and delegates so that it is never
                // checked against itself as a duplicate.
                u.Aliases.Remove(u.PrimaryEmailAddress);
                u.Delegates.Remove(u.PrimaryEmailAddress);

                if (u.Aliases.Any(a => !a.IsValid))
                {
                    u.Errors.Add(progress.ReportResourceError($"User with invalid alias address ({u.PrimaryEmailAddress})", false, false, EEventId.SanitizeDataUserAliasError));
                }
                if (u.Delegates.Any(a => !a.IsValid))
                {
                    u.Errors.Add(progress.ReportResourceError($"User with invalid delegate address ({u.PrimaryEmailAddress})", false, false, EEventId.SanitizeDataUserDelegateError));
                }

                if (u.PhoneNumber != null && !u.PhoneNumber.IsValid)
                {
                    u.Errors.Add(progress.ReportResourceError($"User ({u.PrimaryEmailAddress}) with invalid phone number {u.PhoneNumber.Original}", false, false, EEventId.SanitizeDataUserPhonenumberError));
                }

                // Invalid aliases and delegates are reported once above and then dropped.
                u.Aliases.RemoveAll(a => !a.IsValid);
                u.Delegates.RemoveAll(a => !a.IsValid);

                // Only one credential kind is kept: the SSO key is cleared when SSO login is off,
                // otherwise the password is cleared.
                if (_settings.UpdateSettings.NoSSOLogin)
                {
                    u.SsoAccountKey = null;
                }
                else
                {
                    u.Password = null;
                }

                // The addresses are copied with ToList because the loop may remove entries from
                // u.Aliases.
                foreach (var a in u.Aliases.Append(u.PrimaryEmailAddress).Where(a => a.IsValid).ToList())
                {
                    if (userMap.ContainsKey(a))
                    {
                        // If the clash is an alias of the current user, the current user loses it.
                        // If it is the earlier owner's alias, the earlier owner loses it and the
                        // current user takes the address. If it is a primary address on both, the
                        // error is recorded and the earlier owner keeps the map entry. Example: A
                        // has primary x@d and B has alias x@d, so B loses x@d.
                        if (u.Aliases.Contains(a))
                        {
                            u.Errors.Add(progress.ReportResourceError($"Email address alias {a} is used for multiple users ({u.PrimaryEmailAddress} and {userMap[a].PrimaryEmailAddress})", false, false, EEventId.SanitizeDataGroupDuplicateError));
                            u.Aliases.Remove(a);
                        }
                        else if (userMap[a].Aliases?.Contains(a) == true)
                        {
                            u.Errors.Add(progress.ReportResourceError($"Email address alias {a} is used for multiple users ({u.PrimaryEmailAddress} and {userMap[a].PrimaryEmailAddress})", false, false, EEventId.SanitizeDataGroupDuplicateError));
                            userMap[a].Aliases.Remove(a);
                            userMap[a] = u;
                        }
                        else
                        {
                            u.Errors.Add(progress.ReportResourceError($"Email address {a} is used as primary email for multiple users", false, true, EEventId.SanitizeDataGroupDuplicateError));
                        }
                    }
                    else
                    {
                        userMap[a] = u;
                    }
                }
            }

            foreach (var g in data.Groups)
            {
                progress2++;

                if (!g.PrimaryEmailAddress.IsValid)
                {
                    var e = progress.ReportResourceError($"Group with invalid email address ({g.PrimaryEmailAddress})", false, true, EEventId.SanitizeDataGroupEmailError);
                    g.Errors.Add(e);
                }
                g.Aliases.Remove(g.PrimaryEmailAddress);

                if (g.Aliases.Any(a => !a.IsValid))
                {
                    g.Errors.Add(progress.ReportResourceError($"Group with invalid alias address ({g.PrimaryEmailAddress})", false, false, EEventId.SanitizeDataGroupAliasError));
                }

                g.Aliases.RemoveAll(e => !e.IsValid);

                // The map already holds every user address, so a group address that clashes with a
                // user goes through the same three cases.
                foreach (var a in g.Aliases.Append(g.PrimaryEmailAddress).Where(a => a.IsValid).ToList())
                {
                    if (userMap.ContainsKey(a))
                    {
                        if (g.Aliases.Contains(a))
                        {
                            g.Errors.Add(progress.ReportResourceError($"Email address alias {a} is used for multiple groups ({g.PrimaryEmailAddress} and {userMap[a].PrimaryEmailAddress})", false, false, EEventId.SanitizeDataGroupDuplicateError));
                            g.Aliases.Remove(a);
                        }
                        else if (userMap[a].Aliases?.Contains(a) == true)
                        {
                            // Unlike the user pass, this error is recorded on the earlier owner,
                            // which then loses the alias to the group.
                            userMap[a].Errors.Add(progress.ReportResourceError($"Email address alias {a} is used for multiple groups ({g.PrimaryEmailAddress} and {userMap[a].PrimaryEmailAddress})", false, false, EEventId.SanitizeDataGroupDuplicateError));
                            userMap[a].Aliases.Remove(a);
                            userMap[a] = g;
                        }
                        else
                        {
                            var e = progress.ReportResourceError($"Email address {a} is used as primary email for multiple groups", false, true, EEventId.SanitizeDataGroupDuplicateError);
                            g.Errors.Add(e);
                        }
                    }
                    else
                    {
                        userMap[a] = g;
                    }
                }
            }

            foreach (var g in data.Groups)
            {
                progress2++;

                // Members whose address is not yet known are registered first. Each member is then
                // replaced by the map's instance for its address, with duplicates by address
                // removed. A member whose address belongs to a loaded group therefore becomes that
                // Group object.
                g.Members.Where(m => !userMap.ContainsKey(m.PrimaryEmailAddress)).ToList().ForEach(m => userMap[m.PrimaryEmailAddress] = m);
                g.Members = g.Members.DistinctBy(m => m.PrimaryEmailAddress).Select(m => userMap[m.PrimaryEmailAddress]).ToList();
            }

            foreach (var g in data.Groups)
            {
                // Flattening replaces each nested group with its members, recursively, and keeps
                // only non-group members. The continue statement skips the IsActive update for
                // that group.
                if (source?.ReplaceGroupMemberWithMembers == true)
                {
                    if (g.Members.Any(m => m is Group))
                    {
                        g.Members = AddMembersOfGroups(g.Members.Where(m => m is Group).Cast<Group>(), g.Members.ToHashSet()).WhereNot(m => m is Group).ToList();
                        continue;
                    }
                }
                // Without flattening, nested groups are reported and removed from the member list.
                if (g.Members.Any(m => m is Group))
                {
                    g.Errors.Add(progress.ReportResourceError($"Group with member that is also a group ({g.PrimaryEmailAddress}: {g.Members.Where(m => m is Group).Select(m => m.PrimaryEmailAddress.Canonical).Stringify(", ")})", false, false, EEventId.SanitizeDataGroupMemberError));
                    g.Members.RemoveAll(m => m is Group);
                }

                // A group left with no members becomes inactive; an inactive group is never
                // reactivated here.
                g.IsActive &= g.Members.Any();
            }
        }

        /// <summary>
        /// Adds the members of each group to the set and recurses only into groups that were newly
        /// added, which stops on cycles. Example: A contains B and B contains A. With to={B},
        /// adding A succeeds, so A is recursed into; B is already present, so the recursion stops.
        /// </summary>
        private HashSet<Resource> AddMembersOfGroups(IEnumerable<Group> from, HashSet<Resource> to)
        {
            var groups = new List<Group>();

            foreach (var g in from)
            {
                foreach (var m in g.Members)
                {
                    var added = to.Add(m);
                    if (m is Group && added)
                    {
                        groups.Add(m as Group);
                    }
                }
            }

            if (groups.Any())
            {
                AddMembersOfGroups(groups, to);
            }

            return to;
        }
    }
}
