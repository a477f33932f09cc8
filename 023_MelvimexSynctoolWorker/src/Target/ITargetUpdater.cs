/*
 * Applies single changes to the target: create, disable, update and delete for users and groups,
 * plus user delegation and secret updates. Each call is asynchronous and returns an UpdateResult
 * typed to the resource kind. Each method carries a Description attribute naming its operation.
 * IsTrialRun and IsValid expose the updater's mode and state, and the updater is disposable.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.DataModel;

namespace Melvimex.Synctool.Worker.Target
{
    interface ITargetUpdater : IDisposable
    {
        bool IsTrialRun
        {
            get;
        }
        bool IsValid
        {
            get;
        }

        [Description("Create user")]
        Task<UpdateResult<User>> CreateUser(User source, ISyncProgress progress);

        /// <summary>
        /// Group creation and update also take the source-to-target resource dictionary, the same
        /// shape that IResourceMapper.Map returns.
        /// </summary>
        [Description("Greate group")]
        Task<UpdateResult<Group>> CreateGroup(Group source, Dictionary<Resource, Resource> sourceTargetMapping, ISyncProgress progress);

        [Description("Disable user")]
        Task<UpdateResult<User>> DisableUser(User target, ISyncProgress progress);

        [Description("Disable group")]
        Task<UpdateResult<Group>> DisableGroup(Group target, ISyncProgress progress);

        /// <summary>
        /// Updates receive a ResourceChange rather than a bare resource, unlike the create, disable
        /// and delete calls.
        /// </summary>
        [Description("Update user")]
        Task<UpdateResult<User>> UpdateUser(ResourceChange<User> changes, ISyncProgress progress);

        [Description("Update group")]
        Task<UpdateResult<Group>> UpdateGroup(ResourceChange<Group> changes, Dictionary<Resource, Resource> sourceTargetMapping, ISyncProgress progress);

        [Description("Update user delegations")]
        Task<UpdateResult<User>> UpdateUserDelegations(ResourceChange<User> changes, ISyncProgress progress);

        /// <summary>
        /// Takes both the target user and the source user, unlike the other single-user calls.
        /// </summary>
        [Description("Update user secret")]
        Task<UpdateResult<User>> UpdateUserSecret(User targer, User source, ISyncProgress progress);

        [Description("Delete user")]
        Task<UpdateResult<User>> DeleteUser(User target, ISyncProgress progress);

        [Description("Delete user")]
        Task<UpdateResult<Group>> DeleteGroup(Group target, ISyncProgress progress);
    }
}
