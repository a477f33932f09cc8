/*
 * Builds the filter set from the settings, adding one domain filter when email filtering is on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melvimex.Synctool.Worker.Infrastructure;
using Melvimex.Synctool.Worker.Settings.Current;

namespace Melvimex.Synctool.Worker.Filters
{
    class FilterSetFactory : FactoryBase<IFilterSet>
    {
        public override IFilterSet Create(SyncSettings settings)
        {
            List<IFilter> filters = new List<IFilter>();
            if (settings.ApplyEmailFilter)
            {
                string[] separators = new string[] { ",", ";", "\n", "\r", " " };
                // "a.com; b.org" splits into "a.com" and "b.org"; empty pieces are dropped.
                List<string> domains = settings.EmailFilterText.Trim().Split(separators, StringSplitOptions.RemoveEmptyEntries).Where(s => !string.IsNullOrWhiteSpace(s)).ToList();
                filters.Add(new DomainFilter(domains));
            }
            // The same filter list is passed as both the target and the source chain.
            return new FilterSet(filters, filters);
        }
    }
}
