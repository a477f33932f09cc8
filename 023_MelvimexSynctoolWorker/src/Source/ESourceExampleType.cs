/*
 * Kinds of example file, each carrying a Description attribute with a readable label.
 */
using System.ComponentModel;

namespace Melvimex.Synctool.Worker.Source
{
    public enum ESourceExampleType
    {
        [Description("Example Excel")]
        Excel,
        [Description("Example User CSV")]
        UserCSV,
        [Description("Example Group CSV")]
        GroupCSV
    }
}
