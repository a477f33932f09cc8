/*
 * Tallies per-item results after changes are applied, with one list per action kind and resource
 * type. The success and failure totals are not stored: each read rescans all nine lists. Only the
 * skipped total is a plain counter that callers set themselves.
 */
using System.Collections.Generic;
using System.Linq;
using Melvimex.Synctool.Worker.Target;

namespace Melvimex.Synctool.Worker.DataModel
{
    public class UpdateResults
    {
        #region Properties

        public List<UpdateResult<Group>> AddedGroups { get; set; } = new List<UpdateResult<Group>>();

        public List<UpdateResult<User>> AddedUsers { get; set; } = new List<UpdateResult<User>>();

        public List<UpdateResult<Group>> DisabledGroups { get; set; } = new List<UpdateResult<Group>>();

        public List<UpdateResult<User>> DisabledUsers { get; set; } = new List<UpdateResult<User>>();

        public List<UpdateResult<Group>> RemovedGroups { get; set; } = new List<UpdateResult<Group>>();

        public List<UpdateResult<User>> RemovedUsers { get; set; } = new List<UpdateResult<User>>();

        public List<UpdateResult<Group>> UpdatedGroups { get; set; } = new List<UpdateResult<Group>>();

        public List<UpdateResult<User>> UpdatedUsers { get; set; } = new List<UpdateResult<User>>();

        public List<UpdateResult<User>> UpdatedUserSecrets { get; set; } = new List<UpdateResult<User>>();

        /// <summary>
        /// Covers successes and failures only. For example, 3 succeeded, 1 failed and 2 skipped
        /// give TotalCount 4, with the 2 kept apart in TotalSkipped.
        /// </summary>
        public int TotalCount => TotalFailed + TotalSuccess;

        public int TotalFailed => CountSuccess(false);

        /// <summary>
        /// Not derived from the lists; it stays zero unless a caller assigns it.
        /// </summary>
        public int TotalSkipped { get; set; }

        public int TotalSuccess => CountSuccess(true);

        #endregion

        #region Methods

        /// <summary>
        /// Counts the entries whose Success equals the given flag across all nine lists. Each Total
        /// property calls this afresh, so reading TotalCount walks every list twice.
        /// </summary>
        private int CountSuccess(bool success)
        {
            return AddedGroups.Count(r => r.Success == success) 
                   + AddedUsers.Count(r => r.Success == success) 
                   + DisabledGroups.Count(r => r.Success == success)
                   + DisabledUsers.Count(r => r.Success == success)
                   + RemovedGroups.Count(r => r.Success == success)
                   + RemovedUsers.Count(r => r.Success == success)
                   + UpdatedGroups.Count(r => r.Success == success)
                   + UpdatedUsers.Count(r => r.Success == success)
                   + UpdatedUserSecrets.Count(r => r.Success == success);
        }

        #endregion
    }
}
