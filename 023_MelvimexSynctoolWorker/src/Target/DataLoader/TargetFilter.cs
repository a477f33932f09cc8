/*
 * Decides which target groups and users pass a text filter defined in the API settings. The
 * constructor reads the filter variable once, case-insensitively, to enable filtering for groups
 * and/or users and to choose whether a resource's primary email or its name is compared.
 * FilterGroups and FilterUsers return the input unchanged for a kind that is not enabled,
 * otherwise a lazily evaluated Where over Check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melvimex.Synctool.Worker.DataModel;
using Melvimex.Synctool.Worker.Infrastructure;
using Melvimex.Synctool.Worker.Settings.Current;
using Melvimex.Synctool.Worker.Utils;

namespace Melvimex.Synctool.Worker.Target.DataLoader
{
    internal class TargetFilter : WorkerBase, ITargetFilter
    {
        #region Public Constructors

        public TargetFilter(SyncSettings settings, TypeRegistery factories) : base(settings, factories)
        {
            // With ApplyFilter off or a blank variable every field keeps its default, so both
            // Filter methods pass their input straight through.
            if (settings.ApiSettings.ApplyFilter && !string.IsNullOrWhiteSpace(settings.ApiSettings.FilterVariable))
            {
                if (settings.ApiSettings.FilterVariable.ToLowerInvariant().Contains("group"))
                {
                    _filterGroups = true;
                }
                if (settings.ApiSettings.FilterVariable.ToLowerInvariant().Contains("user"))
                {
                    _filterUsers = true;
                }
                if (settings.ApiSettings.FilterVariable.ToLowerInvariant().Contains("email"))
                {
                    _extractor = x => x.PrimaryEmailAddress.Original;
                }
                // Example: a variable of "UserEmail" filters only users, by email; when both
                // "email" and "name" appear, this later assignment wins.
                if (settings.ApiSettings.FilterVariable.ToLowerInvariant().Contains("name"))
                {
                    _extractor = x => x.Name;
                }
                _positiveFilter = settings.ApiSettings.AsPositiveFilter;
                _compareText = settings.ApiSettings.FilterText;
            }
        }

        #endregion Public Constructors

        #region Public Methods

        public IEnumerable<Group> FilterGroups(IEnumerable<Group> groups)
        {
            return _filterGroups ? groups.Where(Check) : groups;
        }

        public IEnumerable<User> FilterUsers(IEnumerable<User> users)
        {
            return _filterUsers ? users.Where(Check) : users;
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Keeps a resource when the match result equals _positiveFilter, so a positive filter
        /// keeps matches and a negative one keeps non-matches.
        /// </summary>
        private bool Check(Resource resource)
        {
            return _positiveFilter == FilterUtils.MatchesCriteria(_extractor(resource), _compareText);
        }

        #endregion Private Methods

        #region Private Fields

        private readonly string _compareText;
        private readonly bool _filterGroups = false;
        private readonly bool _filterUsers = false;
        private readonly bool _positiveFilter = false;

        /// <summary>
        /// Used when the variable names neither email nor name; every resource then yields the same
        /// empty text for comparison.
        /// </summary>
        private readonly Func<Resource, string> _extractor = e => string.Empty;

        #endregion Private Fields
    }
}
