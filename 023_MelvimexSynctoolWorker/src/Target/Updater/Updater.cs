/*
 * Applies a computed set of source-to-target differences to a target system through an
 * ITargetUpdater, in a fixed sequence of steps. Update checks the updater, copies the
 * source-to-target mapping, sizes a counting progress from the enabled settings, then runs the
 * steps one after another while progress allows. Each step hands its setting flag and item list to
 * RunUpdate, which loops over the items, reports progress and logs each outcome, while the step's
 * lambda records results into one shared UpdateResults. The mapping field is the state the steps
 * share: user and group creation add entries that the later delegation, group and secret steps
 * read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Melvimex.Synctool.Worker.Settings.Current;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.DataModel;
using Melvimex.Synctool.Worker.Target.Updater;
using Melvimex.Synctool.Worker.Infrastructure;

namespace Melvimex.Synctool.Worker.Target.Updater
{
    /// <summary>
    /// Implements IUpdater on top of WorkerBase, whose _settings and _logger every step uses.
    /// </summary>
    internal class Updater : WorkerBase, IUpdater
    {
        /// <summary>
        /// Maps source resources to their target counterparts. Each UpdateImpl call replaces it
        /// with a copy of the changes' mapping. AddUsers and AddGroups add an entry for each
        /// successful creation, so later steps can find targets created in the same run.
        /// </summary>
        private Dictionary<Resource, Resource> _updateMapping = new Dictionary<Resource, Resource>();
        
        public Updater(TypeRegistery factories, SyncSettings settings) : base(settings, factories)
        {
        }

        public async Task<UpdateResults> Update(ResourceChanges changes, ITargetUpdater updater, ISyncProgress progress) =>
            await UpdateImpl(changes, updater, progress);

        /// <summary>
        /// Creates each group missing in the target. CreateGroup receives the mapping, which by
        /// this step also holds the users added earlier in the run. Only a successful creation
        /// enters the mapping, but failures are still listed in AddedGroups.
        /// </summary>
        private async Task AddGroups(ResourceChanges changes, ICountProgress progress, ITargetUpdater updater,
            UpdateResults result) =>
            await RunUpdate(_settings.UpdateSettings.AddGroups, changes.MissingGroupsInTarget, progress, "add",
                "group",
                async group =>
                {
                    var added = await updater.CreateGroup(group, _updateMapping, progress);
                    result.AddedGroups.Add(added);
                    if (added.Success)
                    {
                        _logger.Log($"Group added: {added.TargetResult}", ESyncLogLevel.Trace);
                        _updateMapping[group] = added.TargetResult;
                        _logger.Log($"Added group added to SourceTargetMapping {added.TargetResult}",
                            ESyncLogLevel.Trace);
                    }
                    else
                        _logger.Log("Group addition " + group.ToShortString() + " failed.", ESyncLogLevel.Trace);

                    return added;
                }, cnt => result.TotalSkipped += cnt);

        /// <summary>
        /// Creates missing users in ascending order of delegate count, with null counting as zero,
        /// so users with 0, 2 and 1 delegates are created in the order 0, 1, 2. ChangeDelegates
        /// later sends delegations for users whose delegates are among the newly created addresses.
        /// </summary>
        private async Task AddUsers(ResourceChanges changes, ICountProgress progress, ITargetUpdater updater,
            UpdateResults result) =>
            await RunUpdate(_settings.UpdateSettings.AddUsers,
                changes.MissingUsersInTarget.OrderBy(u => u.Delegates?.Count ?? 0).ToList(), progress, "add", "user",
                async user =>
                {
                    var added = await updater.CreateUser(user, progress);
                    result.AddedUsers.Add(added);
                    if (added.Success)
                    {
                        _updateMapping[user] = added.TargetResult;
                        _logger.Log($"Added user added to SourceTargetMapping {added.TargetResult}",
                            ESyncLogLevel.Trace);
                    }

                    return added;
                }, cnt => result.TotalSkipped += cnt);

        /// <summary>
        /// Sums the sizes of the item lists whose setting is on, giving the total for
        /// CountProgress. For example, with AddUsers on and 3 missing users, UpdateGroups on and 2
        /// changed groups, and every other flag off, the total is 5.
        /// </summary>
        private int CalculateUpdatingItems(ResourceChanges changes)
        {
            var itemsCount = 0;

            if (_settings.UpdateSettings.AddUsers)
                itemsCount += changes.MissingUsersInTarget.Count;
            if (_settings.UpdateSettings.UpdateUsers)
                itemsCount += changes.ChangedUsers.Count;
            if (_settings.UpdateSettings.AddGroups)
                itemsCount += changes.MissingGroupsInTarget.Count;
            if (_settings.UpdateSettings.UpdateGroups)
                itemsCount += changes.ChangedGroups.Count;
            if (_settings.UpdateSettings.DisableUsers)
                itemsCount += changes.MissingUsersInSource.Count;
            if (_settings.UpdateSettings.DisableGroups)
                itemsCount += changes.MissingGroupsInSource.Count;
            if (_settings.UpdateSettings.DeleteDisabledUsers)
                itemsCount += changes.DisabledUsers.Count;
            if (_settings.UpdateSettings.DeleteDisabledGroups)
                itemsCount += changes.DisabledGroups.Count;
            if (_settings.UpdateSettings.UpdateUserSecrets)
                itemsCount += changes.Source.Users.Count;

            return itemsCount;
        }

        private async Task ChangeDelegates(ResourceChanges changes, ICountProgress progress, ITargetUpdater updater, UpdateResults result)
        {
            // Every address of every newly missing user, used to find delegates that point at
            // accounts created in this run.
            var newEmails = changes.MissingUsersInTarget.SelectMany(u => u.AllMailAddresses).ToHashSet();

            // Keeps users that have delegates, were created successfully (present in the mapping
            // after AddUsers) and have at least one delegate address in newEmails. Each becomes a
            // change that targets the created user and sets the Delegates field to the user's
            // delegates, keyed by canonical address.
            var delegates = changes.MissingUsersInTarget.Where(user => user.Delegates?.Any() == true)
                .Where(_updateMapping.ContainsKey)
                .Where(user => user.Delegates?.Any(newEmails.Contains) == true)
                .Select(
                    user => new ResourceChange<User>
                    {
                        Source = user,
                        Target = _updateMapping[user] as User,
                        Changes = new List<Change>(Change.CreateMany("Delegates", EChange.Update, user.Delegates,
                            e => e.Canonical))
                    }).ToList();

            // Gated by the AddUsers flag. No whenSkipped is passed, so this step never adds to
            // TotalSkipped.
            await RunUpdate(_settings.UpdateSettings.AddUsers, delegates, progress, "update user delegates",
                "user",
                async user =>
                {
                    var added = await updater.UpdateUserDelegations(user, progress);
                    result.UpdatedUsers.Add(added);
                    return added;
                });
        }

        private async Task ChangeGroups(ResourceChanges changes, ICountProgress progress, ITargetUpdater updater,
                                UpdateResults result) =>
                    await RunUpdate(_settings.UpdateSettings.UpdateGroups, changes.ChangedGroups, progress, "update",
                        "group",
                        async group =>
                        {
                            var newGroup = await updater.UpdateGroup(group, _updateMapping, progress);
                            // A change list counts as an update unless every change is IsActive
                            // set to false.ToString(), which is "False". For example,
                            // {IsActive=False} alone skips UpdatedGroups but triggers the disable
                            // below, while {Name, IsActive=False} does both.
                            if (group.Changes.Any(change =>
                                    change.ChangedFieldName != nameof(Group.IsActive) || change.Value != false.ToString()
                                    ) is true)
                                result.UpdatedGroups.Add(newGroup);
                            if (group.Changes.Any(change =>
                                    change.ChangedFieldName == nameof(Group.IsActive) &&
                                    change.Value == false.ToString()) is true)
                            {
                                // The disable is a separate request on the existing target group,
                                // sent after UpdateGroup has run.
                                var disabled = await updater.DisableGroup(group.Target, progress);
                                result.DisabledGroups.Add(disabled);
                            }

                            return newGroup;
                        }, cnt => result.TotalSkipped += cnt);

        private async Task ChangeUsers(ResourceChanges changes, ICountProgress progress, ITargetUpdater updater,
            UpdateResults result) =>
            await RunUpdate(_settings.UpdateSettings.UpdateUsers, changes.ChangedUsers, progress, "update",
                "user",
                async user =>
                {
                    var newUser = await updater.UpdateUser(user, progress);
                    // Uses the same update rule as groups. A deactivation, however, is recorded in
                    // DisabledUsers using the UpdateUser result, and no separate disable call is
                    // made.
                    if (user.Changes.Any(changedUser =>
                            changedUser.ChangedFieldName != nameof(User.IsActive) ||
                            changedUser.Value != false.ToString()
                        ) is true)
                        result.UpdatedUsers.Add(newUser);
                    if (user.Changes.Any(changedUser =>
                            changedUser.ChangedFieldName == nameof(User.IsActive) &&
                            changedUser.Value == false.ToString()) is true)
                        result.DisabledUsers.Add(newUser);

                    // When NoSSOLogin is false, a changed primary email triggers a secret refresh
                    // for the target user. Its result is not stored in UpdatedUserSecrets.
                    if (_settings.UpdateSettings.NoSSOLogin is false)
                    {
                        if (user.Changes.Any(changedUser =>
                                changedUser.ChangedFieldName == nameof(User.PrimaryEmailAddress)) is true)
                        {
                            await updater.UpdateUserSecret(user.Target, user.Source, progress);
                            _logger.Log($"User secret updated after email change: {user.ToShortString()}",
                                ESyncLogLevel.Debug);
                        }
                    }

                    return newUser;
                }, cnt => result.TotalSkipped += cnt);

        /// <summary>
        /// Deletes the groups listed as disabled. No whenSkipped is passed, so skipped deletions
        /// are logged but not counted in TotalSkipped.
        /// </summary>
        private async Task DeleteGroups(ResourceChanges changes, ICountProgress progress, ITargetUpdater updater,
                    UpdateResults result) =>
                await RunUpdate(_settings.UpdateSettings.DeleteDisabledGroups, changes.DisabledGroups, progress, "delete",
                    "group", async group =>
                    {
                        var deleted = await updater.DeleteGroup(group, progress);
                        result.RemovedGroups.Add(deleted);
                        return deleted;
                    });

        /// <summary>
        /// Same pattern as DeleteGroups: skipped user deletions are not counted in TotalSkipped.
        /// </summary>
        private async Task DeleteUsers(ResourceChanges changes, ICountProgress progress, ITargetUpdater updater,
            UpdateResults result) =>
            await RunUpdate(_settings.UpdateSettings.DeleteDisabledUsers, changes.DisabledUsers, progress, "delete",
                "user", async user =>
                {
                    var deleted = await updater.DeleteUser(user, progress);
                    result.RemovedUsers.Add(deleted);
                    return deleted;
                });

        /// <summary>
        /// Disables target groups that no longer exist in the source. Skips are counted in
        /// TotalSkipped.
        /// </summary>
        private async Task DisableGroups(ResourceChanges changes, ICountProgress progress, ITargetUpdater updater,
            UpdateResults result) =>
            await RunUpdate(_settings.UpdateSettings.DisableGroups, changes.MissingGroupsInSource, progress, "disable",
                "group", async group =>
                {
                    var disabled = await updater.DisableGroup(group, progress);
                    result.DisabledGroups.Add(disabled);
                    return disabled;
                }, cnt => result.TotalSkipped += cnt);

        private async Task DisableUsers(ResourceChanges changes, ICountProgress progress, ITargetUpdater updater,
            UpdateResults result) =>
            await RunUpdate(_settings.UpdateSettings.DisableUsers, changes.MissingUsersInSource, progress, "disable",
                "user", async user =>
                {
                    var disabled = await updater.DisableUser(user, progress);
                    result.DisabledUsers.Add(disabled);
                    return disabled;
                }, cnt => result.TotalSkipped += cnt);

        /// <summary>
        /// Shared loop for every step, with four cases. Flag on with items runs them, flag on with
        /// no items reports a status, flag off with items calls whenSkipped with the count and
        /// logs, and flag off with no items only logs.
        /// </summary>
        private async Task RunUpdate<T, U>(bool condition, List<T> items, ICountProgress progress,
                                string operation, string unit,
            Func<T, Task<UpdateResult<U>>> update, Action<int>? whenSkipped = null)
                where T : IToStringEx where U: Resource
            {
                if (condition && items.Any()) {
                    progress.ReportStatus($"Starting to {operation} {items.Count} {unit}s",
                        EEventId.UpdaterStartOperations);

                    foreach (var item in items) {
                        // Checked before each item, so a stop request ends the step between items
                        // and leaves the rest unprocessed.
                        if (progress.CanContinue is false)
                            break;

                        try
                        {
                            // Incremented before the call, so the counter advances even for items
                            // that fail or throw.
                            progress.Increment($"Now {operation} {unit}: {item.ToShortString()}", EEventId.UpdaterStartOperation);
                            var updatedItem = await update(item);
                            // A failed result is only logged here. The item stays in whichever
                            // result list the lambda already added it to.
                            if (updatedItem.Success is false)
                                _logger.Log($"Failed to {operation} {unit} {item.ToShortString()}, {updatedItem.ResponseCode}.",
                                    ESyncLogLevel.Debug);
                            else
                                _logger.Log($"Succeeded to {operation} {unit} {item.ToShortString()}.",
                                    ESyncLogLevel.Trace);
                        }
                        catch (Exception e)
                        {
                            // Exceptions are reported as non-fatal (second argument false), and
                            // the loop moves on to the next item.
                            progress.ReportError($"Failed to {operation} {unit} {item.ToShortString()}.", false,
                                EEventId.UpdaterOperationFailedError, e.ToString());
                        }
                    }
                }
                else if (condition && items.Any() is false)
                    progress.ReportStatus($"No {unit} to {operation}", EEventId.UpdaterSkipOperations);
                else if (condition is false && items.Any()) {
                    whenSkipped?.Invoke(items.Count);
                    _logger.Log($"Not going to {operation} {items.Count} {unit}s",
                        ESyncLogLevel.Trace);
                }
                else
                    _logger.Log($"Not going to {operation} {unit}s and no changes",
                        ESyncLogLevel.Trace);
            }

        private async Task<UpdateResults> UpdateImpl(ResourceChanges changes, ITargetUpdater updater,
                ISyncProgress progress)
                    {
                        // Execution continues past this report with the fatal flag set; the
                        // CanContinue check below decides whether anything runs.
                        if (updater.IsValid is false)
                            progress.ReportError("Invalid data updater", true,
                                EEventId.UpdaterUpdateError);

                        var result = new UpdateResults();

                        if (progress.CanContinue is false)
                            return result;

                        // ToDictionary builds a new dictionary, so entries added during this run
                        // do not alter the changes' own mapping.
                        _updateMapping = changes.SourceTargetMapping.ToDictionary(k => k.Key, v => v.Value);

                        var itemsCount = CalculateUpdatingItems(changes);

                        // Wraps the caller's progress with the total from CalculateUpdatingItems,
                        // so each RunUpdate increment counts against that total.
                        var newProgress = new CountProgress(progress, itemsCount);

                        // Order matters: users are created before the delegation and group steps
                        // so those steps find new users in the mapping. Disables run before
                        // deletes, and secrets run last, over a mapping that includes every user
                        // created in this run.
                        await
                            WhileCanContinue(changes, newProgress, updater, result,
                                AddUsers,
                                ChangeUsers,
                                ChangeDelegates,
                                AddGroups,
                                ChangeGroups,
                                DisableUsers,
                                DisableGroups,
                                DeleteUsers,
                                DeleteGroups,
                                UpdateUsersSecrets);

                        return result;
                    }
        
        /// <summary>
        /// Refreshes secrets for every source user that has a target in the mapping, including
        /// users created earlier in this run. Because of the filter, each item reaching the lambda
        /// has a mapped target.
        /// </summary>
        private async Task UpdateUsersSecrets(ResourceChanges changes, ICountProgress progress, ITargetUpdater updater,
            UpdateResults result) =>
            await RunUpdate(_settings.UpdateSettings.UpdateUserSecrets,
                changes.Source.Users.Where(_updateMapping.ContainsKey).ToList(), progress, "update secret",
                "user",
                async source =>
                {
                    UpdateResult<User> updatedUser;

                    if (_updateMapping.ContainsKey(source))
                    {
                        updatedUser = await updater.UpdateUserSecret(_updateMapping[source] as User, source, progress);
                        result.UpdatedUserSecrets.Add(updatedUser);
                    }
                    else
                        updatedUser = new UpdateResult<User>
                        {
                            Source = source,
                            ResponseDetails = "Cannot find target for source to update."
                        };

                    return updatedUser;
                });

        /// <summary>
        /// Runs the steps in the given order with the same shared arguments. A step starts only if
        /// CanContinue is true at that moment.
        /// </summary>
        private async Task WhileCanContinue(ResourceChanges changes, ICountProgress progress, ITargetUpdater updater,
            UpdateResults result, params
                Func<ResourceChanges, ICountProgress, ITargetUpdater, UpdateResults, Task>[] list)
            {
                foreach (var function in list)
                {
                    if (progress.CanContinue)
                        await function(changes, progress, updater, result);
                }
            }
    }
}
