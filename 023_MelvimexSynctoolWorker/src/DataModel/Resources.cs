/*
 * Holds a set of groups and users. Both lists start empty, and TotalCount adds their sizes.
 */
using System.Collections.Generic;

namespace Melvimex.Synctool.Worker.DataModel
{
    public class Resources
    {
        #region Properties

        public List<Group> Groups { get; set; } = new List<Group>();

        public int TotalCount => Groups.Count + Users.Count;

        public List<User> Users { get; set; } = new List<User>();

        #endregion
    }
}
