/*
 * Runs a resource collection through a chain of filters, with separate chains for source and
 * target.
 */
using System.Collections.Generic;
using System.Linq;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.DataModel;

namespace Melvimex.Synctool.Worker.Filters
{
    class FilterSet : IFilterSet
    {
        private readonly List<IFilter> _sourceFilters;
        private readonly List<IFilter> _targetFilters;

        public FilterSet(List<IFilter> targetFilters, List<IFilter> sourceFilters)
        {
            _targetFilters = targetFilters;
            _sourceFilters = sourceFilters;
        }

        public SourceResources Apply(SourceResources resources, ISyncProgress progress)
        {
            // Each filter wraps the enumerable returned by the one before it, and ToList runs the
            // whole chain at once; the new container still holds the same user and group objects,
            // which filters may have modified.
            if (_sourceFilters.Any())
            {
                return new SourceResources()
                {
                    Users = _sourceFilters.Aggregate(resources.Users.AsEnumerable(), (a, f) => f.FilterUsers(a)).ToList(),
                    Groups = _sourceFilters.Aggregate(resources.Groups.AsEnumerable(), (a, f) => f.FilterGroups(a)).ToList(),
                };
            }
            // With no filters the same instance is returned unchanged.
            return resources;
        }

        public TargetResources Apply(TargetResources resources, ISyncProgress progress)
        {
            if (_targetFilters.Any())
            {
                return new TargetResources
                {
                    Users = _targetFilters.Aggregate(resources.Users.AsEnumerable(), (a, f) => f.FilterUsers(a)).ToList(),
                    Groups = _targetFilters.Aggregate(resources.Groups.AsEnumerable(), (a, f) => f.FilterGroups(a)).ToList(),
                };
            }
            return resources;
        }
    }
}
