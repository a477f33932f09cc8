/*
 * Filters sequences of groups and users, each method returning a sequence of the same element
 * type.
 */
using System.Collections.Generic;
using Melvimex.Synctool.Worker.DataModel;

namespace Melvimex.Synctool.Worker.Filters
{
    interface IFilter
    {
        IEnumerable<Group> FilterGroups(IEnumerable<Group> groups);
        IEnumerable<User> FilterUsers(IEnumerable<User> users);
    }
}
