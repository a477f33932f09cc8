using System.Collections.Generic;
using Melvimex.Synctool.Worker.DataModel;

namespace Melvimex.Synctool.Worker.Target.DataLoader
{
    /// <summary>
    /// Drops the target's users and groups that the sync settings leave out.
    /// </summary>
    interface ITargetFilter
    {
        IEnumerable<Group> FilterGroups(IEnumerable<Group> groups);
        IEnumerable<User> FilterUsers(IEnumerable<User> users);
    }
}
