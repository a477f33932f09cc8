/*
 * Kinds of update applied to the target, each with a Description label; the label for Delete reads
 * Remove. Declaration order gives Delete 0, Disable 1, Update 2 and Add 3.
 */
using Newtonsoft.Json;
using System.ComponentModel;
using System.Xml.Serialization;
using Melvimex.Synctool.Worker;

namespace Melvimex.Synctool.Worker.Target
{
    public enum EUpdateType
    {
        [Description("Remove")]
        Delete,
        [Description("Disable")]
        Disable,

        [Description("Update")]
        Update,

        [Description("Add")]
        Add
    }
}
