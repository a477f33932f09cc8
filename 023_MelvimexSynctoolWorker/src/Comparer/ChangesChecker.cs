/*
 * Checks a computed set of resource changes before they are applied and removes the parts that
 * would point at addresses that will not exist afterwards. It first builds one set of accepted
 * email addresses from the users that will be present after the sync, according to the update
 * settings. It then drops unknown delegates from new and changed users, and unknown members from
 * new and changed groups, reporting each one. Finally it checks user secrets, which are the SSO
 * account key or the password depending on the SSO setting, for being empty or over 72 characters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.DataModel;
using Melvimex.Synctool.Worker.Extensions;
using Melvimex.Synctool.Worker.Infrastructure;
using Melvimex.Synctool.Worker.Settings.Current;

namespace Melvimex.Synctool.Worker.Comparer
{
    class ChangesChecker : WorkerBase, IChangesChecker
    {
        public ChangesChecker(SyncSettings settings, TypeRegistery factories) : base(settings, factories)
        {
        }

        public void Check(ResourceChanges changes, ISyncProgress progress)
        {
            progress.ReportStatus("Checking update integrity.", EEventId.CheckingUpdate);
            // Every filtering step below reads this set, so it must be fully built before any
            // delegate or member is checked.
            var acceptedEmailAddress = new HashSet<EmailAddress>();
            // When users are updated, the users left after the sync are the unchanged ones, the
            // source side of the changed ones and the ones missing in source; otherwise the
            // target's current users are kept as they are.
            if (_settings.UpdateSettings.UpdateUsers)
            {
                acceptedEmailAddress.AddRange(changes.UnChangedUsers.SelectMany(m => m.Aliases.Append(m.PrimaryEmailAddress)));
                acceptedEmailAddress.AddRange(changes.ChangedUsers.SelectMany(m => m.Source.Aliases.Append(m.Source.PrimaryEmailAddress)));
                acceptedEmailAddress.AddRange(changes.MissingUsersInSource.SelectMany(m => m.Aliases.Append(m.PrimaryEmailAddress)));
            }
            else
            {
                acceptedEmailAddress.AddRange(changes.Target.Users.SelectMany(m => m.Aliases.Append(m.PrimaryEmailAddress)));
            }
            // New users count as valid addresses only when they will actually be added.
            if (_settings.UpdateSettings.AddUsers)
            {
                acceptedEmailAddress.AddRange(changes.MissingUsersInTarget.SelectMany(m => m.Aliases.Append(m.PrimaryEmailAddress)));
            }

            if (_settings.UpdateSettings.AddUsers)
            {
                changes.MissingUsersInTarget.Where(u => u.Delegates.Any(d => !acceptedEmailAddress.Contains(d))).ForEach(u =>
                {
                    string unknownDelegates = u.Delegates.Where(d => !acceptedEmailAddress.Contains(d)).Select(d => d.Original).Stringify(", ");
                    progress.ReportError($"Unknown delegate email address ({unknownDelegates}) for {u.PrimaryEmailAddress}", false, EEventId.CheckingUpdateUnknownDelegate,
                        "Unknown delegates: " + unknownDelegates);
                    // The unknown delegates are removed from the new user itself, so the user is
                    // still created but without them.
                    u.Delegates.RemoveAll(d => !acceptedEmailAddress.Contains(d));
                });
            }
            if (_settings.UpdateSettings.UpdateUsers)
            {
                changes.ChangedUsers.Where(u => u.Source.Delegates.Any(d => !acceptedEmailAddress.Contains(d))).ForEach(u =>
                {
                    string unknownDelegates = u.Source.Delegates.Where(d => !acceptedEmailAddress.Contains(d)).Select(d => d.Original).Stringify(", ");
                    progress.ReportError($"Unknown delegate email address ({unknownDelegates}) for {u.Source.PrimaryEmailAddress}", false, EEventId.CheckingUpdateUnknownDelegate,
                        "Unknown delegates: " + unknownDelegates);
                    // Only the pending changes to the Delegates field whose address is unknown are
                    // dropped; the Source.Delegates list itself is left as it is.
                    u.Changes.RemoveAll(c => c.ChangedFieldName == nameof(User.Delegates) && !acceptedEmailAddress.Contains(c.GetValue<EmailAddress>()));
                });
            }
            if (_settings.UpdateSettings.AddGroups)
            {
                // Members are matched by their primary address only, so a member known only under
                // an alias counts as unknown.
                changes.MissingGroupsInTarget.Where(g => g.Members.Any(d => !acceptedEmailAddress.Contains(d.PrimaryEmailAddress))).ForEach(g =>
                {
                    string unknownDelegates = g.Members.Where(d => !acceptedEmailAddress.Contains(d.PrimaryEmailAddress)).Select(d => d.PrimaryEmailAddress.Original).Stringify(", ");
                    progress.ReportError($"Unknown members email address ({unknownDelegates}) for {g.PrimaryEmailAddress}", false, EEventId.CheckingUpdateUnknownMembers, "Unknown members: " + unknownDelegates);
                    g.Members.RemoveAll(d => !acceptedEmailAddress.Contains(d.PrimaryEmailAddress));
                });
            }
            if (_settings.UpdateSettings.UpdateGroups)
            {
                changes.ChangedGroups.Where(g => g.Source.Members.Any(d => !acceptedEmailAddress.Contains(d.PrimaryEmailAddress))).ForEach(g =>
                {
                    string unknownDelegates = g.Source.Members.Where(d => !acceptedEmailAddress.Contains(d.PrimaryEmailAddress)).Select(d => d.PrimaryEmailAddress.Original).Stringify(", ");
                    progress.ReportError($"Unknown members email address ({unknownDelegates}) for {g.Source.PrimaryEmailAddress}", false, EEventId.CheckingUpdateUnknownMembers,
                        "Unknown members: " + unknownDelegates);
                    g.Changes.RemoveAll(c => c.ChangedFieldName == nameof(Group.Members) && !acceptedEmailAddress.Contains(c.GetValue<Resource>().PrimaryEmailAddress));
                });
            }

            var useSSO = !_settings.UpdateSettings.NoSSOLogin;
            if (_settings.UpdateSettings.AddUsers)
            {
                // With SSO in use the SSO account key is the secret; without it the password is.
                // The error is attached to the user through its Errors list.
                changes.MissingUsersInTarget.Where(u => (string.IsNullOrWhiteSpace(u.SsoAccountKey) & useSSO) || (!useSSO && string.IsNullOrWhiteSpace(u.Password)))
                    .ForEach(e => e.Errors.Add(progress.ReportResourceError($"User ({e.PrimaryEmailAddress}) secret cannot be empty when creating secrets", false, true, EEventId.CheckingUpdateInvalidSecret)));
                // A null secret gives a null length, which the lifted comparison treats as false,
                // so only non-null values are checked: 73 characters is flagged and 72 passes.
                changes.MissingUsersInTarget.Where(u => u.SsoAccountKey?.Length > 72 & useSSO || (!useSSO && u.Password?.Length > 72))
                    .ForEach(e => e.Errors.Add(progress.ReportResourceError($"User ({e.PrimaryEmailAddress}) secret cannot be longer then 72 characters when creating secrets", false, true, EEventId.CheckingUpdateInvalidSecret)));
            }
            if (_settings.UpdateSettings.UpdateUserSecrets)
            {
                // Every source user is counted, not only the changed ones, and one error carrying
                // the count is reported instead of one per user.
                int emptyCount = changes.Source.Users.Count(u => (string.IsNullOrWhiteSpace(u.SsoAccountKey) & useSSO) || (!useSSO && string.IsNullOrWhiteSpace(u.Password)));
                if (emptyCount > 0)
                {
                    progress.ReportError($"User ({emptyCount}) secret cannot be empty when updating secrets", true, EEventId.CheckingUpdateInvalidSecret);
                }
                int forTooLongCount = changes.Source.Users.Count(u => (u.SsoAccountKey?.Length > 72 & useSSO) || (!useSSO && u.Password?.Length > 72));
                if (forTooLongCount > 0)
                {
                    progress.ReportError($"User ({forTooLongCount}) secret cannot be longer then 72 characters when updating secrets", true, EEventId.CheckingUpdateInvalidSecret);
                }
            }

        }
    }
}
