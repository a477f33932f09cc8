/*
 * Stands in for a real target updater during a trial run. Every operation succeeds at once with
 * status OK and the details "Trial run", echoing the given resources back. The only state is a set
 * of known user e-mail addresses: SetChanges seeds it from the current target users, and
 * CreateUser and UpdateUser add to it. CreateUser keeps only delegates whose addresses are already
 * in the set, so SetChanges must run before the create calls, and the order of user creations
 * decides which delegates survive. Each result carries the Description text of the matching
 * interface method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.DataModel;
using Melvimex.Synctool.Worker.Extensions;
using Melvimex.Synctool.Worker.Utils;

namespace Melvimex.Synctool.Worker.Target.Updater
{
    internal class TargetUpdaterTrialRun : ITargetUpdaterTrialRun
    {
        public bool IsTrialRun => true;

        public bool IsValid => true;
        /// <summary>
        /// Because this is a hash set, adding an address that is already present has no effect. The
        /// set lives as long as this instance and nothing here clears it.
        /// </summary>
        private readonly HashSet<EmailAddress> _knownUserEmailAddresses = new HashSet<EmailAddress>();

        public Task<UpdateResult<Group>> CreateGroup(Group source, Dictionary<Resource, Resource> sourceTargetMapping, ISyncProgress progress)
        {
            // The source group itself is returned as the target result, as if the target had
            // stored it unchanged.
            return Task.FromResult(new UpdateResult<Group>
            {
                Source = source,
                UpdateType = EUpdateType.Add,
                Success = true,
                TargetResult = source,
                ResponseCode = HttpStatusCode.OK,
                ResponseDetails = "Trial run",
                MethodDescription = GeneralUtils.GetDescriptionInStack(typeof(ITargetUpdater), nameof(CreateGroup))
            });
        }


        public Task<UpdateResult<User>> CreateUser(User source, ISyncProgress progress)
        {
            // The user's own addresses are added first, so a delegate that points to one of them
            // is kept. Example: SetChanges saw a@x and this user has b@x; then delegates [a@x,
            // c@x] become [a@x], unless c@x arrived through an earlier create or update.
            _knownUserEmailAddresses.AddRange(source.AllMailAddresses);
            // Builds a copy that sets only these fields; any User property not listed here keeps
            // its default.
            User target = new User
            {
                Delegates = source.Delegates.Where(e => _knownUserEmailAddresses.Contains(e)).ToList(),
                Aliases = source.Aliases,
                InternalId = source.InternalId,
                IsActive = source.IsActive,
                Name = source.Name,
                OrganizationalUnitId = source.OrganizationalUnitId,
                PhoneNumber = source.PhoneNumber,
                PrimaryEmailAddress = source.PrimaryEmailAddress
            };
            return Task.FromResult(new UpdateResult<User>
            {
                Source = source,
                UpdateType = EUpdateType.Add,
                Success = true,
                TargetResult = target,
                ResponseCode = HttpStatusCode.OK,
                ResponseDetails = "Trial run",
                MethodDescription = GeneralUtils.GetDescriptionInStack(typeof(ITargetUpdater), nameof(CreateUser))
            });
        }

        public Task<UpdateResult<Group>> DeleteGroup(Group target, ISyncProgress progress)
        {
            // Delete and disable results carry no source; the resource passed in is reported as
            // the target result.
            return Task.FromResult(new UpdateResult<Group>
            {
                UpdateType = EUpdateType.Delete,
                Success = true,
                TargetResult = target,
                ResponseCode = HttpStatusCode.OK,
                ResponseDetails = "Trial run",
                MethodDescription = GeneralUtils.GetDescriptionInStack(typeof(ITargetUpdater), nameof(DeleteGroup))
            });
        }

        public Task<UpdateResult<User>> DeleteUser(User target, ISyncProgress progress)
        {
            return Task.FromResult(new UpdateResult<User>
            {
                UpdateType = EUpdateType.Delete,
                Success = true,
                TargetResult = target,
                ResponseCode = HttpStatusCode.OK,
                ResponseDetails = "Trial run",
                MethodDescription = GeneralUtils.GetDescriptionInStack(typeof(ITargetUpdater), nameof(DeleteUser))
            });
        }

        public Task<UpdateResult<Group>> DisableGroup(Group target, ISyncProgress progress)
        {
            return Task.FromResult(new UpdateResult<Group>
            {
                UpdateType = EUpdateType.Disable,
                Success = true,
                TargetResult = target,
                ResponseCode = HttpStatusCode.OK,
                ResponseDetails = "Trial run",
                MethodDescription = GeneralUtils.GetDescriptionInStack(typeof(ITargetUpdater), nameof(DisableGroup))
            });
        }

        public Task<UpdateResult<User>> DisableUser(User target, ISyncProgress progress)
        {
            return Task.FromResult(new UpdateResult<User>
            {
                UpdateType = EUpdateType.Disable,
                Success = true,
                TargetResult = target,
                ResponseCode = HttpStatusCode.OK,
                ResponseDetails = "Trial run",
                MethodDescription = GeneralUtils.GetDescriptionInStack(typeof(ITargetUpdater), nameof(DisableUser))
            });
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Collects every address of users already on the target, so later CreateUser calls can
        /// keep delegates that point at them.
        /// </summary>
        public void SetChanges(ResourceChanges changes)
        {
            changes.Target.Users.SelectMany(u => u.AllMailAddresses).ForEach(e => _knownUserEmailAddresses.Add(e));
        }

        public Task<UpdateResult<Group>> UpdateGroup(ResourceChange<Group> changes, Dictionary<Resource, Resource> sourceTargetMapping, ISyncProgress progress)
        {
            // Reports the change's target side unchanged as the result and attaches the change
            // itself for the extended report.
            return Task.FromResult(new UpdateResult<Group>
            {
                Source = changes.Source,
                UpdateType = EUpdateType.Update,
                Success = true,
                TargetResult = changes.Target,
                Change = changes,
                ResponseCode = HttpStatusCode.OK,
                ResponseDetails = "Trial run",
                MethodDescription = GeneralUtils.GetDescriptionInStack(typeof(ITargetUpdater), nameof(UpdateGroup))
            });
        }

        public Task<UpdateResult<User>> UpdateUser(ResourceChange<User> changes, ISyncProgress progress)
        {
            // Records only the source side's addresses, which makes this user a valid delegate for
            // users created afterwards.
            _knownUserEmailAddresses.AddRange(changes.Source.AllMailAddresses);
            return Task.FromResult(new UpdateResult<User>
            {
                Source = changes.Source,
                UpdateType = EUpdateType.Update,
                Success = true,
                TargetResult = changes.Target,
                Change = changes,
                ResponseCode = HttpStatusCode.OK,
                ResponseDetails = "Trial run",
                MethodDescription = GeneralUtils.GetDescriptionInStack(typeof(ITargetUpdater), nameof(UpdateUser))
            });
        }

        /// <summary>
        /// Unlike UpdateUser, this records no addresses.
        /// </summary>
        public Task<UpdateResult<User>> UpdateUserDelegations(ResourceChange<User> changes, ISyncProgress progress)
        {
            return Task.FromResult(new UpdateResult<User>
            {
                Source = changes.Source,
                UpdateType = EUpdateType.Update,
                Success = true,
                TargetResult = changes.Target,
                Change = changes,
                ResponseCode = HttpStatusCode.OK,
                ResponseDetails = "Trial run",
                MethodDescription = GeneralUtils.GetDescriptionInStack(typeof(ITargetUpdater), nameof(UpdateUserDelegations))
            });
        }

        public Task<UpdateResult<User>> UpdateUserSecret(User targer, User source, ISyncProgress progress)
        {
            // No target result is set here, so the report's target section is empty and Filter
            // sees only the source.
            return Task.FromResult(new UpdateResult<User>
            {
                Source = source,
                UpdateType = EUpdateType.Update,
                Success = true,
                ResponseCode = HttpStatusCode.OK,
                ResponseDetails = "Trial run",
                MethodDescription = GeneralUtils.GetDescriptionInStack(typeof(ITargetUpdater), nameof(UpdateUserSecret))
            }) ;
        }
    }
}
