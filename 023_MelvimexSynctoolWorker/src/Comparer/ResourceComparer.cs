/*
 * Compares a source and a target set of users and groups and fills one shared ResourceChanges
 * object with what differs between them. Compare runs three phases in a fixed order. CreateMapper
 * builds SourceTargetMapping, first through a resolved IResourceMapper and then by matching email
 * addresses. FindMissing uses the mapping's keys and values to find unmatched, disabled and
 * inactive resources. FindChanges diffs each mapped pair field by field. The later phases read the
 * mapping, so it must be complete before they run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.DataModel;
using Melvimex.Synctool.Worker.Extensions;
using Melvimex.Synctool.Worker.Infrastructure;
using Melvimex.Synctool.Worker.Settings;
using Melvimex.Synctool.Worker.Settings.Current;

namespace Melvimex.Synctool.Worker.Comparer;

/// <summary>
/// Uses the _settings, _factories and _logger members it gets from WorkerBase.
/// </summary>
internal class ResourceComparer : WorkerBase, IResourceComparer
{
    public ResourceComparer(SyncSettings settings, TypeRegistery factories) : base(settings, factories)
    {
    }

    /// <summary>
    /// Returns the same ResourceChanges object it creates, so a caller that stops early still gets
    /// Source, Target and whatever mapping was built.
    /// </summary>
    public ResourceChanges Compare(SourceResources source, TargetResources target, ISyncProgress progress)
    {
        progress.ReportStatus("Finding changes between source and target", EEventId.ComparerCompare);

        var changes = new ResourceChanges { Source = source, Target = target };

        // The phases are given the overall progress ranges 0–0.4, 0.4–0.75 and 0.75–1, so mapping
        // counts for the largest share.
        CreateMapper(changes, new SubSyncProgress(progress, 0, 0.4));

        // Cancellation is checked only here, after mapping. If it stops, the missing, disabled and
        // changed lists keep whatever values the ResourceChanges initializer left them.
        if (!progress.CanContinue) return changes;

        FindMissing(changes, new SubSyncProgress(progress, 0.4, 0.75));

        FindChanges(changes, new SubSyncProgress(progress, 0.75, 1));

        return changes;
    }

    /// <summary>
    /// Whatever the resolved mapper returns replaces SourceTargetMapping outright.
    /// MapByEmailAddress then only adds entries for resources that are not already keys, so the
    /// mapper's matches take priority over email matches.
    /// </summary>
    private void CreateMapper(ResourceChanges changes, ISyncProgress progress)
    {
        var mapper = _factories.Create<IResourceMapper>(_settings);
        changes.SourceTargetMapping = mapper.Map(changes.Source, changes.Target, new SubSyncProgress(progress, 0, 0.5));

        MapByEmailAddress(changes, new SubSyncProgress(progress, 0.5, 1));
    }


    private void FindChanges(ResourceChanges changes, ISyncProgress progress)
    {
        // Keeps only non-blocked source users whose mapped counterpart is a User. A source user
        // the mapper paired with a non-User is left out of the diff entirely.
        var userPairs = changes.Source.Users
            .WhereNot(r => r.IsBlocked == true)
            .Where(s => changes.SourceTargetMapping.ContainsKey(s) && changes.SourceTargetMapping[s] is User)
            .Select(s => (s, changes.SourceTargetMapping[s] as User))
            .ToList();

        progress.Report(0.2);

        var groupPairs = changes.Source.Groups
            .WhereNot(r => r.IsBlocked == true)
            .Where(s => changes.SourceTargetMapping.ContainsKey(s) && changes.SourceTargetMapping[s] is Group)
            .Select(s => (s, changes.SourceTargetMapping[s] as Group))
            .ToList();

        progress.Report(0.4);

        
        // Each pair is diffed, then changes whose ChangedFieldName is in UpdateUserExceptions are
        // dropped. Only pairs with a remaining change are kept. For example, if a pair differs
        // only in "Name" and "Name" is an exception, the pair counts as unchanged.
        var userChanges = userPairs
            .Select(t => (t, FindUserChanges(t.Item1, t.Item2)))
            .Select(t => (t.t, t.Item2.WhereNot(c => _settings.UpdateSettings.UpdateUserExceptions.Contains(c.ChangedFieldName)).ToList()))
            .Where(t => t.Item2.Any())
            .Select(t => new ResourceChange<User>
            {
                Source = t.t.Item1,
                Target = t.t.Item2,
                Changes = t.Item2
            }).ToList();
        _logger.Log($"Found {userChanges.Count} changed users", ESyncLogLevel.Debug);
            
        // Unchanged users are the mapped targets minus the targets of changed pairs. This relies
        // on the equality of User to match them.
        var unChangedUsers = userPairs
            .Select(u => u.Item2)
            .Except(userChanges.Select(u => u.Target))
            .ToList();
        progress.Report(0.7);


        // Same filtering as for users, but FindGroupChanges also needs the full mapping to
        // translate group members.
        var groupChanges = groupPairs
            .Select(t => (t, FindGroupChanges(changes, t.Item1, t.Item2)))
            .Select(t => (t.t, t.Item2.WhereNot(c => _settings.UpdateSettings.UpdateGroupExceptions.Contains(c.ChangedFieldName)).ToList()))
            .Where(t => t.Item2.Any())
            .Select(t => new ResourceChange<Group>
            {
                Source = t.t.Item1,
                Target = t.t.Item2,
                Changes = t.Item2
            }).ToList();
        _logger.Log($"Found {groupChanges.Count} changed groups", ESyncLogLevel.Debug);

        var unchangedGroups = groupPairs
            .Select(u => u.Item2)
            .Except(groupChanges.Select(u => u.Target))
            .ToList();
        progress.Report(1);


        // The four result lists are assigned only at the end, after both diffs have finished.
        changes.ChangedUsers = userChanges;
        changes.ChangedGroups = groupChanges;

        changes.UnChangedUsers = unChangedUsers;
        changes.UnChangedGroups = unchangedGroups;
    }

    /// <summary>
    /// Member changes are keyed by PrimaryEmailAddress.Canonical. Source members are translated
    /// through the mapping before comparing with target members. An unmapped source member can
    /// never equal a target member, so it always counts as added. Example: source members A (mapped
    /// to A2) and B (unmapped), target members A2 and C. That gives added [B] and removed [C].
    /// </summary>
    private List<Change> FindGroupChanges(ResourceChanges changes, Group source, Group target)
    {
        var resourceChanges = FindResourceChanges(source, target);

        var membersIn = source.Members
            .Where(changes.SourceTargetMapping.ContainsKey)
            .Select(m => changes.SourceTargetMapping[m]).ToList();

        var membersOutOnly = source.Members.WhereNot(changes.SourceTargetMapping.ContainsKey).ToList();

        var addedMembers = membersIn
            .Except(target.Members)
            .Concat(membersOutOnly).ToList();

        var removedMembers = target.Members
            .Except(membersIn)
            .ToList();

        if (addedMembers.Any())
        {
            resourceChanges.AddRange(
                Change.CreateMany("Members", EChange.Add, addedMembers, m => m.PrimaryEmailAddress.Canonical));
            _logger.Log($"Found {addedMembers.Count} added <Members> for source {source.ToShortString()} ",
                ESyncLogLevel.Trace);
        }

        if (removedMembers.Any())
        {
            resourceChanges.AddRange(
                Change.CreateMany("Members", EChange.Remove, removedMembers, m => m.PrimaryEmailAddress.Canonical));
            _logger.Log($"Found {removedMembers.Count} removed <Members> for source {source.ToShortString()} ",
                ESyncLogLevel.Trace);
        }

        return resourceChanges;
    }

    /// <summary>
    /// A source resource is missing in the target when it is non-blocked, active and not a mapping
    /// key. Except&lt;Resource&gt; compares against the Resource keys, and Cast restores the
    /// concrete type. Groups also need at least one member to count.
    /// </summary>
    private void FindMissing(ResourceChanges changes, ISyncProgress progress)
    {
        changes.MissingUsersInTarget = changes.Source.Users
            .WhereNot(r => r.IsBlocked == true)
            .Except<Resource>(changes.SourceTargetMapping.Keys).Cast<User>()
            .Where(t => t.IsActive)
            .ToList();
        _logger.Log($"Found {changes.MissingUsersInTarget.Count} missing users in target", ESyncLogLevel.Debug);
        progress.Report(0.2);

        changes.MissingGroupsInTarget = changes.Source.Groups
            .WhereNot(r => r.IsBlocked == true)
            .Except<Resource>(changes.SourceTargetMapping.Keys).Cast<Group>()
            .Where(t => t.IsActive)
            .Where(t => t.Members.Any())
            .ToList();
        _logger.Log($"Found {changes.MissingGroupsInTarget.Count} missing groups in target", ESyncLogLevel.Debug);
        progress.Report(0.4);

        // The reverse direction compares target resources with the mapping's values, so a target
        // counts as missing in the source only if no source resource was mapped to it.
        changes.MissingUsersInSource = changes.Target.Users
            .WhereNot(r => r.IsBlocked == true)
            .Except<Resource>(changes.SourceTargetMapping.Values).Cast<User>()
            .Where(t => t.IsActive)
            .ToList();
        _logger.Log($"Found {changes.MissingUsersInSource.Count} missing users in source", ESyncLogLevel.Debug);
        progress.Report(0.6);
        
        changes.MissingGroupsInSource = changes.Target.Groups
            .WhereNot(r => r.IsBlocked == true)
            .Except<Resource>(changes.SourceTargetMapping.Values).Cast<Group>()
            .Where(t => t.IsActive)
            .Where(t => t.Members.Any())
            .ToList();
        _logger.Log($"Found {changes.MissingGroupsInSource.Count} missing groups in source", ESyncLogLevel.Debug);
        progress.Report(0.8);

        // Starts from non-blocked inactive target groups and removes those reached through
        // SelectFromMap from active source groups. The second Where ignores its element and
        // depends only on OnlyDeleteMissing. When false it passes no source groups, so that Except
        // removes nothing. When true, every source group is passed to SelectFromMap.
        changes.DisabledGroups = changes.Target.Groups
            .WhereNot(r => r.IsBlocked == true)
            .WhereNot(u => u.IsActive)
            .Except(changes.Source.Groups.Where(u => u.IsActive).SelectFromMap(changes.SourceTargetMapping))
            .Except(changes.Source.Groups.Where(u => _settings.UpdateSettings.OnlyDeleteMissing).SelectFromMap(changes.SourceTargetMapping))
            .Cast<Group>()
            .ToList();
        _logger.Log($"Found {changes.DisabledGroups.Count} disabled groups in target", ESyncLogLevel.Debug);
        progress.Report(0.9);

        // Same rule as for groups, applied to users.
        changes.DisabledUsers = changes.Target.Users
            .WhereNot(r => r.IsBlocked == true)
            .WhereNot(u => u.IsActive)
            .Except(changes.Source.Users.Where(u => u.IsActive).SelectFromMap(changes.SourceTargetMapping))
            .Except(changes.Source.Users.Where(u => _settings.UpdateSettings.OnlyDeleteMissing).SelectFromMap(changes.SourceTargetMapping))
            .Cast<User>()
            .ToList();
        _logger.Log($"Found {changes.DisabledUsers.Count} disabled users in target", ESyncLogLevel.Debug);
        progress.Report(1);
    }

    /// <summary>
    /// Compares the shared Resource fields with the != operators of their types. Each difference is
    /// recorded as an Update carrying the source value, so the source side is what a change moves
    /// the target toward. Aliases are compared as sets rather than as one value.
    /// </summary>
    private List<Change> FindResourceChanges(Resource source, Resource target)
    {
        var resourceChanges = new List<Change>();
        if (source.Name != target.Name)
        {
            resourceChanges.Add(Change.Create("Name", EChange.Update, source.Name));
            _logger.Log(
                $"Found <Name> change for source {source.ToShortString()} from {target.Name} to {source.Name}",
                ESyncLogLevel.Trace);
        }

        if (source.IsActive != target.IsActive)
        {
            resourceChanges.Add(Change.Create("IsActive", EChange.Update, source.IsActive, a => a.ToString()));
            _logger.Log(
                $"Found <IsActive> change for source {source.ToShortString()} from {target.IsActive} to {source.IsActive}",
                ESyncLogLevel.Trace);
        }

        if (source.OrganizationalUnitId != target.OrganizationalUnitId)
        {
            resourceChanges.Add(Change.Create("OrganizationalUnitId", EChange.Update, source.OrganizationalUnitId));
            _logger.Log(
                $"Found <OrganizationalUnitId> change for source {source.ToShortString()} from {target.OrganizationalUnitId} to {source.OrganizationalUnitId}",
                ESyncLogLevel.Trace);
        }

        if (source.PrimaryEmailAddress != target.PrimaryEmailAddress)
        {
            resourceChanges.Add(Change.Create("PrimaryEmailAddress", EChange.Update, source.PrimaryEmailAddress,
                s => s.Canonical));
            _logger.Log(
                $"Found <PrimaryEmailAddress> change for source {source.ToShortString()} from {target.PrimaryEmailAddress} to {source.PrimaryEmailAddress}",
                ESyncLogLevel.Trace);
        }

        var sourceAliases = source.Aliases;
        var targetAliases = target.Aliases;

        // Except is a set operation, so duplicates collapse and order is ignored. Example: source
        // aliases [a, b] and target aliases [b, c] give added [a] and removed [c].
        var addedAliases = sourceAliases.Except(targetAliases).ToList();
        var removedAliases = targetAliases.Except(sourceAliases).ToList();


        if (addedAliases.Any())
        {
            resourceChanges.AddRange(
                Change.CreateMany("Aliases", EChange.Add, addedAliases, e => e.Canonical));
            _logger.Log($"Found {addedAliases.Count} added <Aliases> for source {source.ToShortString()} ",
                ESyncLogLevel.Trace);
        }

        if (removedAliases.Any())
        {
            resourceChanges.AddRange(Change.CreateMany("Aliases", EChange.Remove, removedAliases,
                e => e.Canonical));
            _logger.Log($"Found {removedAliases.Count} removed <Aliases> for source {source.ToShortString()} ",
                ESyncLogLevel.Trace);
        }


        return resourceChanges;
    }

    private List<Change> FindUserChanges(User source, User target)
    {
        var userChanges = FindResourceChanges(source, target);

        // Phone numbers are compared only when at least one side is valid. Two differing numbers
        // that are both null or invalid produce no change. The recorded value may be null through
        // p?.Canonical.
        if (source.PhoneNumber?.IsValid == true || target.PhoneNumber?.IsValid == true)
        {
            if (source.PhoneNumber != target.PhoneNumber)
            {
                userChanges.Add(Change.Create("PhoneNumber", EChange.Update, source.PhoneNumber, p => p?.Canonical));
                _logger.Log(
                    $"Found <PhoneNumber> change for source {source.ToShortString()} from {target.PhoneNumber} to {source.PhoneNumber}",
                    ESyncLogLevel.Trace);
            }
        }

        // These two checks only log. The actual exclusion of such delegates happens in the next
        // step.
        if (source.Delegates.Intersect(source.Aliases.Append(source.PrimaryEmailAddress)).Any())
            _logger.Log(
                $"Found Alias of primary email in delegates for source {source.ToShortString()}, not considered a change",
                ESyncLogLevel.Trace);

        if (target.Delegates.Intersect(target.Aliases.Append(target.PrimaryEmailAddress)).Any())
            _logger.Log(
                $"Found Alias of primary email in delegates for target {target.ToShortString()}, not considered a change",
                ESyncLogLevel.Trace);

        // A user's own aliases and primary address are removed from its delegate list before
        // diffing, so listing oneself never produces a change. Example: source delegates [x, own
        // primary] against target delegates [x] gives no change.
        var sourceDelegates = source.Delegates
            .Except(source.Aliases.Append(source.PrimaryEmailAddress))
            .Distinct();
        var targetDelegates = target.Delegates
            .Except(target.Aliases.Append(target.PrimaryEmailAddress))
            .Distinct();

        var addedDelegates = sourceDelegates.Except(targetDelegates).ToList();
        var removedDelegates = targetDelegates.Except(sourceDelegates).ToList();


        if (addedDelegates.Any())
        {
            userChanges.AddRange(
                Change.CreateMany("Delegates", EChange.Add, addedDelegates, e => e.Canonical));
            _logger.Log($"Found {addedDelegates.Count} added <Delegates> for source {source.ToShortString()} ",
                ESyncLogLevel.Trace);
        }

        if (removedDelegates.Any())
        {
            userChanges.AddRange(Change.CreateMany("Delegates", EChange.Remove, removedDelegates,
                e => e.Canonical));
            _logger.Log($"Found {removedDelegates.Count} removed <Delegates> for source {source.ToShortString()} ",
                ESyncLogLevel.Trace);
        }

        return userChanges;
    }

    /// <summary>
    /// Builds a lookup from every target address (aliases plus primary, groups before users) to its
    /// owning resource. When an address appears twice, the first owner keeps it and an error is
    /// reported. Still-unmapped source resources are then matched on primary address first, and on
    /// aliases only if that fails.
    /// </summary>
    private void MapByEmailAddress(ResourceChanges changes, ISyncProgress progress)
    {
        var targetEmailMap = new Dictionary<EmailAddress, Resource>();
        foreach (var resource in changes.Target.Groups.Cast<Resource>().Concat(changes.Target.Users.Cast<Resource>()))
        {
            foreach (var r in resource.Aliases.Append(resource.PrimaryEmailAddress).Distinct())
            {
                if (targetEmailMap.ContainsKey(r))
                {
                    progress.ReportError($"Email ({r} appeared twice in target", true, EEventId.CompareEmailTwiceError, null);
                    continue;
                }

                targetEmailMap[r] = resource;
            }
        }

        progress.Report(0.2);

        // MemberUser entries of source groups are added as candidates. This lets group members
        // that are not among Source.Users get a mapping too, which FindGroupChanges relies on to
        // translate members.
        var notFoundTargetMembers = changes.Source.Groups.SelectMany(g => g.Members)
            .Where(m => m is MemberUser)
            .Distinct()
            .ToList();

        progress.Report(0.4);

        // The Where reads the mapping lazily while the loop adds to it. A resource that appears
        // again later in the sequence, once mapped, is skipped the second time.
        foreach (var resource in changes.Source.Groups.Cast<Resource>().Concat(changes.Source.Users.Cast<Resource>()).Concat(notFoundTargetMembers)
                     .Where(r => !changes.SourceTargetMapping.ContainsKey(r)))
        {
            Resource? targetResource = null;
            if (targetEmailMap.ContainsKey(resource.PrimaryEmailAddress))
            {
                targetResource = targetEmailMap[resource.PrimaryEmailAddress];
                _logger.Log(
                    $"Found match on primary email ({resource.ToShortString()} - {targetResource.ToShortString()})",
                    ESyncLogLevel.Trace);
            }
            else
            {
                _logger.Log($"Found no match on primary email {resource.ToShortString()}", ESyncLogLevel.Trace);

                // Null Aliases yield a null list, which is treated the same as no alias match.
                var targetResources = resource.Aliases?
                    .Where(targetEmailMap.ContainsKey)
                    .Select(e => targetEmailMap[e])
                    .Distinct()
                    .ToList();


                // Distinct means several aliases that point to one target count as one match.
                // Aliases that point to two different targets are ambiguous, so the resource is
                // flagged and left unmapped.
                if (targetResources?.Count > 1)
                {
                    var log = progress.ReportResourceError(
                        $"Found multiple ({targetResources.Count}) targets for source {resource.ToShortString()}",
                        false,
                        true,
                        EEventId.CompareMultipleTargetsError,
                        null);
                    resource.Errors.Add(log);
                    continue;
                }

                if (targetResources?.Count == 1)
                {
                    targetResource = targetResources.First();
                    _logger.Log(
                        $"Found match on alias email ({resource.ToShortString()} - {targetResource.ToShortString()})",
                        ESyncLogLevel.Trace);
                }
                else
                {
                    _logger.Log($"Found no match for {resource.ToShortString()}", ESyncLogLevel.Trace);
                }
            }

            if (targetResource is null) continue;


            // A source user or member mapped to a target group, or a source group mapped to a
            // target user, is rejected. The error log is attached to both resources and no mapping
            // is added.
            if (resource is User || resource is MemberUser)
                if (targetResource is Group)
                {
                    var log1 = progress.ReportResourceError(
                        $"Found source and target mismatch: source user {resource.ToShortString()} and target group {targetResource.ToShortString()}",
                        false,
                        true,
                        EEventId.CompareUserMismatchError,
                        null);
                    resource.Errors.Add(log1);
                    targetResource.Errors.Add(log1);
                    continue;
                }

            if (resource is Group && targetResource is User)
            {
                var log1 = progress.ReportResourceError(
                    $"Found source and target mismatch: source group {resource.ToShortString()} and target user {targetResource.ToShortString()}",
                    false,
                    true,
                    EEventId.CompareGroupMismatchError,
                    null);
                resource.Errors.Add(log1);
                targetResource.Errors.Add(log1);
                continue;
            }

            // This is the only place email matching adds to the mapping, and only resources that
            // were not already keys reach it, so no existing entry is overwritten.
            changes.SourceTargetMapping[resource] = targetResource;
        }

        progress.Report(1);
    }
}
