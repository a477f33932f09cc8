/*
 * Gathers the outcome of comparing two resource sets. It keeps one list per kind of difference
 * (changed, disabled, missing on either side), the unchanged resources, both full sets and a
 * resource-to-resource map. Every member starts as an empty collection, so counting works on a
 * fresh instance.
 */
using System.Collections.Generic;

namespace Melvimex.Synctool.Worker.DataModel
{
    public class ResourceChanges
    {
        #region Properties

        public List<ResourceChange<Group>> ChangedGroups { get; set; } = new List<ResourceChange<Group>>();

        public List<ResourceChange<User>> ChangedUsers { get; set; } = new List<ResourceChange<User>>();

        public List<Group> DisabledGroups { get; set; } = new List<Group>();

        public List<User> DisabledUsers { get; set; } = new List<User>();

        public List<Group> MissingGroupsInSource { get; set; } = new List<Group>();

        public List<Group> MissingGroupsInTarget { get; set; } = new List<Group>();

        public List<User> MissingUsersInSource { get; set; } = new List<User>();

        public List<User> MissingUsersInTarget { get; set; } = new List<User>();

        public SourceResources Source { get; set; } = new SourceResources();

        public Dictionary<Resource, Resource> SourceTargetMapping { get; set; } = new Dictionary<Resource, Resource>();

        public TargetResources Target { get; set; } = new TargetResources();

        /// <summary>
        /// Sums only the eight difference lists. The unchanged lists and the Source and Target sets
        /// are excluded, so a run with no differences yields zero.
        /// </summary>
        public int TotalCount => ChangedGroups.Count + ChangedUsers.Count + DisabledGroups.Count + DisabledUsers.Count +
                                 MissingGroupsInSource.Count + MissingGroupsInTarget.Count +
                                 MissingUsersInSource.Count + MissingUsersInTarget.Count;

        public List<Group> UnChangedGroups { get; set; } = new List<Group>();

        public List<User> UnChangedUsers { get; set; } = new List<User>();

        #endregion
    }
}
