/*
 * Guards a sync against mass changes by comparing each kind of change count with the number of
 * target users or groups. Check works on the planned ResourceChanges and runs each check only when
 * the matching UpdateSettings flag enables that operation. DoubleCheck repeats the same checks on
 * the counts in UpdateResults without consulting those flags. Every check funnels into CheckImpl,
 * which decides whether the count is too large and then reports an error, an allowed status or
 * only a trace log.
 */
using System.Linq;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.DataModel;
using Melvimex.Synctool.Worker.Infrastructure;
using Melvimex.Synctool.Worker.Settings.Current;

namespace Melvimex.Synctool.Worker.Comparer
{
    internal class SafetyChecker : WorkerBase, ISafetyChecker
    {
        public SafetyChecker(SyncSettings settings, TypeRegistery factories) : base(settings, factories)
        {
        }

        public void Check(ResourceChanges changes, ISyncProgress progress, bool block)
        {
            CheckAddUsersThreshold(changes, progress, block);
            CheckAddGroupsThreshold(changes, progress, block);
            CheckDisableUsersThreshold(changes, progress, block);
            CheckDisableGroupsThreshold(changes, progress, block);
            CheckDeleteUsers(changes, progress, block);
            CheckDeleteGroups(changes, progress, block);
            CheckUpdateSecrets(changes, progress, block);
        }

        /// <summary>
        /// Result counts are measured against changes.Target, the same totals Check uses.
        /// </summary>
        public void DoubleCheck(UpdateResults updateResults, ResourceChanges changes, ISyncProgress progress, bool block)
        {
            CheckImpl(ESafetyFeatures.AddUsersThreshold, updateResults.AddedUsers.Count, changes.Target.Users.Count, progress, block);
            CheckImpl(ESafetyFeatures.AddGroupsThreshold, updateResults.AddedGroups.Count, changes.Target.Groups.Count, progress, block);
            CheckImpl(ESafetyFeatures.DisableUsersThreshold, updateResults.DisabledUsers.Count, changes.Target.Users.Count, progress, block);
            CheckImpl(ESafetyFeatures.DisableGroupsThreshold, updateResults.DisabledGroups.Count, changes.Target.Groups.Count, progress, block);
            CheckImpl(ESafetyFeatures.DeleteUsers, updateResults.RemovedUsers.Count, changes.Target.Users.Count, progress, block);
            CheckImpl(ESafetyFeatures.DeleteGroups, updateResults.RemovedGroups.Count, changes.Target.Groups.Count, progress, block);
            CheckImpl(ESafetyFeatures.UpdateSecrets, updateResults.UpdatedUserSecrets.Count, changes.Target.Users.Count, progress, block);
        }

        private void CheckAddGroupsThreshold(ResourceChanges changes, ISyncProgress progress, bool block)
        {
            if (_settings.UpdateSettings.AddGroups)
            {
                // Planned additions are the groups missing in the target, compared against the
                // current target group count.
                CheckImpl(ESafetyFeatures.AddGroupsThreshold, changes.MissingGroupsInTarget.Count, changes.Target.Groups.Count, progress, block);
            }
        }

        private void CheckAddUsersThreshold(ResourceChanges changes, ISyncProgress progress, bool block)
        {
            if (_settings.UpdateSettings.AddUsers)
            {
                CheckImpl(ESafetyFeatures.AddUsersThreshold, changes.MissingUsersInTarget.Count, changes.Target.Users.Count, progress, block);
            }
        }

        private void CheckDeleteGroups(ResourceChanges changes, ISyncProgress progress, bool block)
        {
            // Deletion is measured by the DisabledGroups count and is checked only when
            // DeleteDisabledGroups is set.
            if (_settings.UpdateSettings.DeleteDisabledGroups)
            {
                CheckImpl(ESafetyFeatures.DeleteGroups, changes.DisabledGroups.Count, changes.Target.Groups.Count, progress, block);
            }
        }

        private void CheckDeleteUsers(ResourceChanges changes, ISyncProgress progress, bool block)
        {
            if (_settings.UpdateSettings.DeleteDisabledUsers)
            {
                CheckImpl(ESafetyFeatures.DeleteUsers, changes.DisabledUsers.Count, changes.Target.Users.Count, progress, block);
            }
        }

        private void CheckDisableGroupsThreshold(ResourceChanges changes, ISyncProgress progress, bool block)
        {
            if (_settings.UpdateSettings.DisableGroups || _settings.UpdateSettings.UpdateGroups)
            {
                // Counts groups missing from the source plus changed groups whose IsActive change
                // carries the value "False" (false.ToString()); for example, 3 missing and 2
                // deactivated give 5, with each part included only when its flag is on.
                var disabledCount =
                    (_settings.UpdateSettings.DisableGroups ? changes.MissingGroupsInSource.Count : 0) +
                    (_settings.UpdateSettings.UpdateGroups ? changes.ChangedGroups.Where(u => u.Changes.Any(c => (c.ChangedFieldName == "IsActive") && c.Value == false.ToString())).Count() : 0);
                CheckImpl(ESafetyFeatures.DisableGroupsThreshold, disabledCount, changes.Target.Groups.Count, progress, block);
            }
        }

        private void CheckDisableUsersThreshold(ResourceChanges changes, ISyncProgress progress, bool block)
        {
            if (_settings.UpdateSettings.DisableUsers || _settings.UpdateSettings.UpdateUsers)
            {
                var disabledCount =
                    (_settings.UpdateSettings.DisableUsers ? changes.MissingUsersInSource.Count : 0) +
                    (_settings.UpdateSettings.UpdateUsers ? changes.ChangedUsers.Where(u => u.Changes.Any(c => (c.ChangedFieldName == "IsActive") && c.Value == false.ToString())).Count() : 0);
                CheckImpl(ESafetyFeatures.DisableUsersThreshold, disabledCount, changes.Target.Users.Count, progress, block);
            }
        }

        private void CheckImpl(ESafetyFeatures feature, int changeCount, int totalCount, ISyncProgress progress, bool block)
        {
            string name;
            string action;
            bool warning;

            switch (feature)
            {
                case ESafetyFeatures.AddUsersThreshold:
                case ESafetyFeatures.AddGroupsThreshold:
                    // A warning needs both the ratio and the absolute minimum to be exceeded. With
                    // AddThreshold 0.1, 200 target users and AddMinimum 10, adding 25 warns (25 >
                    // 20 and 25 > 10) while 15 does not; with an empty target, any count above the
                    // minimum warns.
                    warning = changeCount > _settings.SafetyOverrides.AddThreshold * totalCount && changeCount > _settings.SafetyOverrides.AddMinimum;
                    action = @"added";
                    break;
                case ESafetyFeatures.DisableUsersThreshold:
                case ESafetyFeatures.DisableGroupsThreshold:
                    // The comparisons are strict, so a count exactly equal to the limit does not
                    // warn; for example, exactly 20 of 200 at 0.1 passes.
                    warning = changeCount > _settings.SafetyOverrides.DisableThreshold * totalCount && changeCount > _settings.SafetyOverrides.DisableMinimum;
                    action = @"disabled";
                    break;
                case ESafetyFeatures.UpdateSecrets:
                    warning = changeCount > 0;
                    action = @"updated";
                    break;
                // Among the features this class passes in, only DeleteUsers and DeleteGroups land
                // here, so a single deletion already warns.
                default:
                    warning = changeCount > 0;
                    action = @"deleted";
                    break;
            }
            
            switch(feature)
            {
                case ESafetyFeatures.AddGroupsThreshold:
                case ESafetyFeatures.DeleteGroups:
                // Only the three group features are labelled groups; every other feature,
                // including UpdateSecrets, is reported as users.
                case ESafetyFeatures.DisableGroupsThreshold: name = "groups"; break;
                default: name = "users"; break;
            }

            if (warning)
            {
                // An override for this feature downgrades the failure to a status message;
                // otherwise the error goes out with the caller's block flag.
                if (!_settings.SafetyOverrides.Allow(feature))
                {
                    progress.ReportError($"Too many {name} are being {action} at once: {changeCount} of {totalCount}", block, EEventId.SafetyCheckFailed);
                }
                else
                {
                    progress.ReportStatus($"More {name} than threshold are {action} at once, but are allowed by user: {changeCount} of {totalCount}", EEventId.SafetyCheckAllowed);
                }
            }
            else
            {
                _logger.Log($"No warning for too many {action} {name}: {changeCount} of {totalCount}", ESyncLogLevel.Trace);
            }
        }

        private void CheckUpdateSecrets(ResourceChanges changes, ISyncProgress progress, bool block)
        {
            if (_settings.UpdateSettings.UpdateUserSecrets)
            {
                // Counts source users that have an entry in SourceTargetMapping, so with this
                // setting on, any mapped user makes the check warn, because the secrets rule warns
                // on any count above zero.
                CheckImpl(ESafetyFeatures.UpdateSecrets, changes.Source.Users.Where(changes.SourceTargetMapping.ContainsKey).Count(), changes.Target.Users.Count, progress, block);
            }
        }
    }
}
